using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     Cmdlet for adding an OnDemandVPN service to registry. This cmdlet
    ///     requires admin privileges and the master password.
    /// </summary>
    [Cmdlet("Add", "OnDemandVPNService", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [CmdletOSNotSupported(OSType.Mac)]
    [CmdletInstallationSupport(NACInstallationType.FiftyMB)]
    [CmdletInstallationSupport(NACInstallationType.FiveMB)]
    public class Add_OnDemandVPNService : BaseCmdlet
    {
        /// <summary>
        ///     The IP protocol to add an entry for
        /// </summary>
        private string ipProtocol;

        /// <summary>
        ///     The port number corresponding to the specified protocol
        /// </summary>
        private string portNumber;

        /// <summary>
        ///     The IP protocol to add an entry for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public string IPProtocol
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ipProtocol;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ipProtocol = value;
            }
        }

        /// <summary>
        ///     The port number corresponding to the specified protocol. Optional for ICMP.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false)]
        public string PortNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return portNumber;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                portNumber = value;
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
