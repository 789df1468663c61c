using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     This cmdlet displays all the services that are enabled for OnDemandVPN. It doesn't
    ///     require privileges to run and isn't supported on OSX.
    /// </summary>
    [Cmdlet("Get", "OnDemandVPNService", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    [CmdletOSNotSupported(OSType.Mac)]
    [CmdletInstallationSupport(NACInstallationType.FiftyMB)]
    [CmdletInstallationSupport(NACInstallationType.FiveMB)]
    public class Get_OnDemandVPNService : BaseCmdlet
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
