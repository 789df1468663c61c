/*
 * Creates a VPN profile from separate parameters and writes out the new profile. Each parameter is
 * copied into a private field, and the certificate path and thumbprint are normalised along the
 * way. The fields are then passed in a fixed order to VPNProfiles.AddProfile, which returns the
 * new profile. Description, Context, AuthType and ServerAddress are mandatory. The certificate,
 * prompt and master-password parameters are optional.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using System.Management.Automation;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Add, "VPNProfile", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.ContextBased, CmdletRequiresMasterPassword.Yes)]
    public class Add_VPNProfile : BaseCmdlet
    {
        private string _description;
        private VPNProfileContext _context;
        private VPNAuthType _authType;
        private string _serverAddress;
        /// <summary>
        /// This empty-string start value is always replaced in ExecuteCmdlet; for a non-Cert
        /// AuthType it can be replaced by null.
        /// </summary>
        private string _certificateOrLicenseFilePath = string.Empty;
        private StoreLocation _certificateStoreLocation;
        private StoreName _certificateStoreName;
        private string _certificateThumbprint = string.Empty;
        private SwitchParameter _promptForUserAndPassword;
        private SecureString _masterPassword;


        [Parameter(Position = 0, Mandatory = true)]
        public string Description { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        public VPNProfileContext Context { get; set; }

        [Parameter(Position = 2, Mandatory = true)]
        public VPNAuthType AuthType { get; set; }

        [Parameter(Position = 3, Mandatory = true)]
        public string ServerAddress { get; set; }

        [Parameter(Position = 4, Mandatory = false)]
        public string CertificateOrLicenseFilePath { get; set; }

        [Parameter(Position = 5, Mandatory = false)]
        public StoreLocation CertificateStoreLocation { get; set; }

        [Parameter(Position = 6, Mandatory = false)]
        public StoreName CertificateStoreName { get; set; }

        [Parameter(Position = 7, Mandatory = false)]
        public string CertificateThumbprint { get; set; }

        [Parameter(Position = 8, Mandatory = false)]
        public SwitchParameter PromptForUserAndPassword { get; set; }

        [Parameter(Position = 9, Mandatory = false)]
        public SecureString MasterPassword { get => base._masterPassword; set => base._masterPassword = value; }

        /// <summary>
        /// No parameter takes pipeline input, so a normal call runs this once and adds exactly one
        /// profile. The base gate runs first; an admin-only VPN also needs admin rights.
        /// </summary>
        protected sealed override void ProcessRecord()
        {
            base.ProcessRecord();
            if (Context.ThisVPNIsAdminOnly())
                CheckPermissions(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes);
            // Run our command
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            _description = Description;
            _context = Context;
            _authType = AuthType;
            _serverAddress = ServerAddress;

            // On environments where path is not specifically set, there would be a prompt to enter these values, this setting will staisfy the prompt
            if (_authType == VPNAuthType.Cert && string.IsNullOrEmpty(CertificateOrLicenseFilePath))
            {
                _certificateOrLicenseFilePath = string.Empty;
            }
            else
            {
                _certificateOrLicenseFilePath = CertificateOrLicenseFilePath;
            }

            // When these are not passed, they hold default(StoreLocation) and default(StoreName),
            // and those values go to AddProfile.
            _certificateStoreLocation = CertificateStoreLocation;
            _certificateStoreName = CertificateStoreName;

            // The thumbprint is normalised for every AuthType, unlike the path: null and empty
            // both become "", so AddProfile never receives null for it.
            if (string.IsNullOrEmpty(CertificateThumbprint))
            {
                _certificateThumbprint = string.Empty;
            }
            else
            {
                _certificateThumbprint = CertificateThumbprint;
            }

            // The switch is false unless -PromptForUserAndPassword is given.
            _promptForUserAndPassword = PromptForUserAndPassword;
            _masterPassword = MasterPassword;

            // Create new VPN profile
            VPNProfile newProfile = NAC.Config.VPNProfiles.AddProfile(_description, _context, _authType, _serverAddress, _certificateOrLicenseFilePath, 
                                                    _certificateStoreLocation, _certificateStoreName, _certificateThumbprint, _promptForUserAndPassword, _masterPassword);

            // Send output
            WriteOutput(newProfile);
        }
    }
}
