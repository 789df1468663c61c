/*
 * Declares the Disconnect-VPN PowerShell cmdlet with no parameters, tagged for Enterprise and
 * Server installations and as needing neither admin rights nor a master password.
 */
using System.Management.Automation;
using System.Linq;
using System.Security;
using CUDACommon;
using CUDACommon.Network.NDPP;

namespace PSNacConsole
{
    /// <summary>
    /// Cmdlet to disconnect from VPN
    /// </summary>
    [Cmdlet(VerbsCommunications.Disconnect, "VPN", SupportsShouldProcess = false)]
    [CmdletInstallationSupport(NACInstallationType.Enterprise)]
    [CmdletInstallationSupport(NACInstallationType.Server)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Disconnect_VPN : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
        }
    }
}
