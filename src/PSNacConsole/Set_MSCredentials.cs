/*
 * Set-MSCredentials runs on console and Hars installs without admin rights or the master password.
 * It loads the authentication record, overwrites the ms_credentials username and password from the
 * parameters, saves the record back and logs a commit.
 */
using System;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Set, "MSCredentials", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    [CmdletInstallationSupport(NACInstallationType.Hars)]
    public class Set_MSCredentials : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string Username { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        public string Password { get; set; }
        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();            
            EnforcementMethods er = new EnforcementMethods();

            Authentication auth = er.NacDataUtils.GetAuthentication();

            // Each field is overwritten only when its parameter is not the empty string; otherwise
            // the loaded value is saved back as it was.
            if(Username != string.Empty)
                auth.ms_credentials.username = Username;

            if(Password != string.Empty)
                auth.ms_credentials.password = Password;

            // The whole record is saved, so its other members are written back as they were
            // loaded.
            er.NacDataUtils.SetAuthentication(auth);

            WriteCommit("PS-009");
        }
    }
}
