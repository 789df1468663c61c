using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     Cmdlet to add a network to the OnDemandVPN networks that it considers as behind VPN. This cmdlet requires
    ///     the process to be running elevated and masterpassword to be set.
    /// </summary>
    [Cmdlet("Add", "OnDemandVPNNetwork", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [CmdletOSNotSupported(OSType.Mac)]
    [CmdletInstallationSupport(NACInstallationType.FiftyMB)]
    [CmdletInstallationSupport(NACInstallationType.FiveMB)]
    public class Add_OnDemandVPNNetwork : BaseCmdlet
    {
        /// <summary>
        ///     The name of the network to add
        /// </summary>
        private string address;

        /// <summary>
        ///     The name of the network to add
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public string Address
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return address;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                address = value;
            }
        }

        /// <summary>
        ///     Overrides the BaseCmdlet's ExecuteCmdlet() method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExecuteCmdlet()
        {
        }
    }
}
