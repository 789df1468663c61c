/*
 * Declares the Clear-PolicyServerDHCP PowerShell cmdlet on BaseCmdlet; its attributes tag it for
 * Enterprise installations and mark it as needing neither admin rights nor a master password.
 */
using System.Management.Automation;
using System.Security;
using CUDACommon;
using CUDACommon.Network.NDPP;

namespace PSNacConsole
{
    /// <summary>
    /// Clear DHCP Server
    /// </summary>
    [Cmdlet(VerbsCommon.Clear, "PolicyServerDHCP", SupportsShouldProcess = false)]
    [CmdletInstallationSupport(NACInstallationType.Enterprise)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Clear_PolicyServerDHCP : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
        }
    }
}
