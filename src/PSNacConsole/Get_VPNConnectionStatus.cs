/*
 * Declares the Get-VPNConnectionStatus PowerShell cmdlet with no parameters, tagged for Enterprise
 * and Server installations and as needing neither admin rights nor a master password.
 */
using System.Management.Automation;
using System.Security;
using CUDACommon;
using CUDACommon.Network.NDPP;

namespace PSNacConsole
{
    /// <summary>
    /// Gets VPN connection status
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "VPNConnectionStatus", SupportsShouldProcess = false)]
    [CmdletInstallationSupport(NACInstallationType.Enterprise)]
    [CmdletInstallationSupport(NACInstallationType.Server)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_VPNConnectionStatus : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
        }
    }
}
