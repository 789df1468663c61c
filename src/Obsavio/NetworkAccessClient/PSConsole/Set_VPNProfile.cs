/*
 * Saves changes to an existing VPN profile. The VPNProfile object, given by position or piped in,
 * is passed with the optional master password to VPNProfiles.SetProfile, which does the saving.
 * The admin requirement is context based, while the settings commands always require admin rights.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using System.Management.Automation;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Set, "VPNProfile", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.ContextBased, CmdletRequiresMasterPassword.Yes)]
    public class Set_VPNProfile : BaseCmdlet
    {
        private VPNProfile _profile = null;
        private SecureString _masterPassword;

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public VPNProfile Profile { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public SecureString MasterPassword { get; set; }


        /// <summary>
        /// Runs once per piped profile, so piping several edited profiles saves each one through
        /// SetProfile in turn.
        /// </summary>
        protected sealed override void ProcessRecord()
        {
            // Run our command
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            // Don't need to validate because the input is a serialized object
            _profile = Profile;
            _masterPassword = MasterPassword;

            // Save Profile modifications
            NAC.Config.VPNProfiles.SetProfile(_profile, _masterPassword);
        }
    }
}
