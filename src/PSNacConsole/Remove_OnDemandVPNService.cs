using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     This class represents the cmdlet used to remove OnDemandVPN service(s) from the OnDemandVPN.xml file.
    ///     It supports removing ALL services in the < services > registry or a particular one, by its unique
    ///     ID in the XML.
    /// </summary>
    [Cmdlet("Remove", "OnDemandVPNService", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [CmdletOSNotSupported(OSType.Mac)]
    [CmdletInstallationSupport(NACInstallationType.FiftyMB)]
    [CmdletInstallationSupport(NACInstallationType.FiveMB)]
    public class Remove_OnDemandVPNService : BaseCmdlet
    {
        /// <summary>
        ///     The ID of the service entry to remove.
        /// </summary>
        private string id;

        /// <summary>
        ///     Switch that is set to true if the cmdlet is supposed
        ///     to delete ALL service entries
        /// </summary>
        private SwitchParameter all;

        /// <summary>
        ///     The ID of the service entry to remove.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false)]
        public string ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                id = value;
            }
        }

        /// <summary>
        ///     This switch defines whether we should remove ALL the entries in <services>
        /// </summary>
        [Parameter(Position = 1, Mandatory = false)]
        public SwitchParameter All
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return all;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                all = value;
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
