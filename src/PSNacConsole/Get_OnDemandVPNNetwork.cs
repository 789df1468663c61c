using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     This Cmdlet gets a list of all the VPN networks that OnDemandVPN considers as behind VPN.
    ///     This Cmdlet requires neither elevation nor the master password to run. It's not
    ///     supported on OSX.
    /// </summary>
    [Cmdlet("Get", "OnDemandVPNNetwork", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    [CmdletInstallationSupport(NACInstallationType.FiftyMB)]
    [CmdletInstallationSupport(NACInstallationType.FiveMB)]
    [CmdletOSNotSupported(OSType.Mac)]
    public class Get_OnDemandVPNNetwork : BaseCmdlet
    {
        /// <summary>
        ///     Overrides the BaseCmdlet's ExecuteCmdlet() method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExecuteCmdlet()
        {
        }
    }
}
