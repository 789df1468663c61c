/*
 * Reads the auth client settings file with the master password held by the base cmdlet and writes
 * the resulting settings object to the pipeline. Any failure, whether the file is missing or
 * cannot be read, is traced and then raised as a single terminating error.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using System.Management.Automation;
using System;
using System.Diagnostics;
using Obsavio.NetworkAccessClient.Common.Styling.PowerShell;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Get, "AuthClientSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]

    public class Get_AuthClientSettings : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            AuthClientSettings settings;
            try
            {
                settings = AuthClient.AuthClientSettings.GetFromFile(AuthClient.GetSettingsFile(), _masterPassword);
                this.WriteOutput(settings);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                // The caught exception goes only to Trace, and the error record carries one fixed
                // message for both a missing file and bad contents, so callers cannot tell the two
                // cases apart.
                this.ThrowTerminatingError(new ErrorRecord(new Exception("Failed to read client settings, file doesn't exist or contents cannot be decrypted"), FailureMessages.FailedToReadSettingsFile, ErrorCategory.FromStdErr, null));
            }
        }
    }
}
