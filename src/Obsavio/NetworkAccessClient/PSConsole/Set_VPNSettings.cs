/*
 * Replaces NAC.Config.VPNSettings with a VPNSettings object given by position or piped in. The
 * object is stored as received, without field checks. It works like Set-HealthAgentSettings and
 * carries the same admin and master-password requirement.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Set, "VPNSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Set_VPNSettings : BaseCmdlet
    {
        private VPNSettings _settings = null;
        private SecureString _masterPassword;

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public VPNSettings Settings { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public SecureString MasterPassword { get; set; }


        /// <summary>
        /// Runs once per piped object, so piping several VPNSettings objects saves each in turn and
        /// the last one stays stored.
        /// </summary>
        protected sealed override void ProcessRecord()
        {
            // Run our command
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            // Don't need to validate because the input is a serialized object
            _settings = Settings;
            _masterPassword = MasterPassword;

            // Save raw values
            NAC.Config.VPNSettings = _settings;
        }
    }
}
