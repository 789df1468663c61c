/*
 * Writes a whole HealthAgentSettings object, given by position or piped in, into
 * NAC.Config.HealthAgentSettings and replaces what was stored before. The CmdletPermission
 * attribute marks the command as needing admin rights and the master password. The settings object
 * is stored exactly as received, with no checks on its fields.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// Sets the specified health agent settings
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "HealthAgentSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Set_HealthAgentSettings : BaseCmdlet
    {
        private HealthAgentSettings _settings = null;
        private SecureString _masterPassword;

        /// <summary>
        /// Gets or sets the settings to be changed.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public HealthAgentSettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the master password.
        /// </summary>
        /// <value>
        /// The master password.
        /// </value>
        [Parameter(Position = 1, Mandatory = false)]
        public SecureString MasterPassword { get; set; }


        /// <summary>
        /// ProcessRecord runs once for each piped object, so several piped settings objects are
        /// saved in turn and the last one stays stored.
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
            NAC.Config.HealthAgentSettings = _settings;
        }
    }
}
