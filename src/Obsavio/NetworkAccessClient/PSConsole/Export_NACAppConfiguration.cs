/*
 * Implements the Export-NACAppConfiguration cmdlet, which needs admin rights and a master
 * password. After the base checks build _securityHelper, ExecuteCmdlet writes the machine-wide and
 * per-user app configuration as JSON files under the configured storage directory. It then writes
 * a third copy to -OutputFile, with or without user settings as the switch chooses.
 */
using System;
using System.Security;
using System.Management.Automation;
using System.IO;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Config;


namespace Obsavio.NetworkAccessClient.PSConsole
{
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [Cmdlet(VerbsData.Export, "NACAppConfiguration", SupportsShouldProcess = false)]
    
    public class Export_NACAppConfiguration : BaseCmdlet
    {
        private SwitchParameter _includeUserSettings = false;
        [Parameter(Position = 0, Mandatory = false)]
        public SwitchParameter IncludeUserSettings
        {
            get { return _includeUserSettings; }
            set { _includeUserSettings = value; }
        }
        
        private string _outputFile = null;
        [Parameter(Position = 1, Mandatory = true)]
        public string OutputFile
        {
            get { return _outputFile; }
            set { _outputFile = value; }
        }

        [Parameter(Position = 2, Mandatory = false)]
        public SecureString MasterPassword
        {
            get { return _masterPassword; }
            set { _masterPassword = value; }
        }

        protected sealed override void ProcessRecord()
        {
            try
            {
                base.ProcessRecord();
                ExecuteCmdlet();
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(new Exception($"Exporting NAC App Configuration Failed with exception; {ex.Message}", ex), "", ErrorCategory.WriteError, null));
            }
        }

        protected override void ExecuteCmdlet()
        {

            string path = _securityHelper.SecurityConfig.AbstractConfigStorageDir;
            string user_appconfig = Path.Combine(path, $"user_{_securityHelper.CurrentUserEffective.UserName}", $"{_securityHelper.SecurityConfig.ClientName}.cfg");
            string machine_appconfig = Path.Combine(path, $"{_securityHelper.SecurityConfig.ClientName}.cfg");

            Json.CreateJsonFile(machine_appconfig, _securityHelper.ToStringAppConfig(true), false);
            Json.CreateJsonFile(user_appconfig, _securityHelper.ToStringAppConfig(false), false);

            // The -IncludeUserSettings switch is passed as the same flag that is true for the
            // machine file and false for the user file above. Without the switch, the output is
            // therefore built the same way as the user file.
            Json.CreateJsonFile(_outputFile, _securityHelper.ToStringAppConfig(_includeUserSettings.ToBool()), false);

        }
    }
}
