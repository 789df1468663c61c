/*
 * Checks incoming settings against length limits, then saves them to the NACSettings file under
 * the current master password, optionally with a new one. After saving, it tells the running
 * client over IPC to reload its configuration. ProcessRecord runs once per settings object and
 * calls ExecuteCmdlet directly only when all checks pass.
 */
using System.Management.Automation;
using System.Security;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using System;
using Obsavio.NetworkAccessClient.Common.Styling.PowerShell;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Set, "AuthClientSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]

    public class Set_AuthClientSettings : BaseCmdlet
    {
        AuthClientSettings m_Settings;
        /// <summary>
        /// Holds the optional new password, which is passed to WriteToFile next to the current
        /// password; it stays null when the parameter is omitted.
        /// </summary>
        SecureString m_NewMasterPassword;
        /// <summary>
        /// Because of ValueFromPipeline, each piped settings object gets its own ProcessRecord
        /// call.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public AuthClientSettings Settings { get => m_Settings; set => m_Settings = value; }

        /// <summary>
        /// Despite its name, this parameter supplies the new master password; the current one comes
        /// from the inherited _masterPassword.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false)]
        public SecureString MasterPassword
        {
            get => m_NewMasterPassword; set => m_NewMasterPassword = value;
        }

        protected sealed override void ProcessRecord()
        {
            if (this.m_Settings != null)
            {
                // Checks run in order and stop at the first failure, which writes a
                // non-terminating error and returns, so nothing is saved for this record.
                if (this.m_Settings.CompanyName.Length > AuthClientSettings.MaximumCompanyNameLength)
                {
                    (new ErrorRecord(new Exception(FailureMessages.SettingsCompanyNameMaximumLengthExceeded), FailureMessages.SettingsCompanyNameMaximumLengthExceeded, ErrorCategory.InvalidOperation, null)).WriteAndLogError();
                    return;
                }

                if (this.m_Settings.NACUserName.Length > AuthClientSettings.MaximumNACUserNameLength)
                {
                    (new ErrorRecord(new Exception(FailureMessages.SettingsNACUserNameMaximumLengthExceeded ), FailureMessages.SettingsNACUserNameMaximumLengthExceeded, ErrorCategory.InvalidOperation, null)).WriteAndLogError();
                    return;
                }

                if (this.m_Settings.ConnectionProfileAuthUserName.Length > AuthClientSettings.MaximumConnectionProfileAuthUserNameLength)
                {
                    (new ErrorRecord(new Exception(FailureMessages.SettingsConnectionProfileAuthUserNameMaximumLengthExceeded), FailureMessages.SettingsConnectionProfileAuthUserNameMaximumLengthExceeded, ErrorCategory.InvalidOperation, null)).WriteAndLogError();
                    return;
                }

                // The token limit applies only when a credential API URL is set, so with an empty
                // URL a token of any length gets through.
                if (!string.IsNullOrEmpty(this.m_Settings.CredentialApiUrl) && this.m_Settings.CredentialApiToken.Length > AuthClientSettings.MaximumCredentialApiTokenLength)
                {
                    (new ErrorRecord(new Exception(FailureMessages.SettingsCredApiTokenMaximumLengthExceeded), FailureMessages.SettingsCredApiTokenMaximumLengthExceeded, ErrorCategory.InvalidOperation, null)).WriteAndLogError();
                    return;
                }
            }

            this.ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            try
            {
                // The file is written before the reload is sent, so the client reloads the new
                // contents, and a failed write sends no reload.
                this.m_Settings.WriteToFile(SettingsFileUtils.GetSettingsFile("NACSettings"), _masterPassword,m_NewMasterPassword);
                NACIpcClientV2 nacIpcClientV2 = new NACIpcClientV2();
                // If sending fails, the catch below reports it as a file write failure even though
                // the file has already been written.
                nacIpcClientV2.SendCommand(new NACMessage("Reload Configuration"));
            }
            catch (Exception ex)
            {
                // The caught exception is kept as the inner exception of the reported error.
                this.ThrowTerminatingError(new ErrorRecord(new Exception(FailureMessages.SettingsFileWriteFailure, ex), FailureMessages.SettingsFileWriteFailure, ErrorCategory.WriteError, null));
            }
        }
    }
}
