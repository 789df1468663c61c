/*
 * Declares the Get-AppCertificateAuthority cmdlet, which needs neither admin rights nor a master
 * password; its ExecuteCmdlet asks the SecurityConfig of the helper built by BaseCmdlet for the CA
 * certificates through GetCACert and writes them.
 */
using System.Security;
using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Get, "AppCertificateAuthority", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_AppCertificateAuthority : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            WriteOutput(_securityHelper.SecurityConfig.GetCACert());
        }
    }
}
