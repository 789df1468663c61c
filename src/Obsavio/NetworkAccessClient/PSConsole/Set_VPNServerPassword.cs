/*
 * Encrypts the VPN server password for the current user and stores it. Each SecureString parameter
 * is turned into plain text and passed to gCore.Encryption with TypeOfEncyption.CurrentUser. The
 * encrypted new password, again a SecureString, is then written to NAC.Config.VPNServerPassword,
 * once the old password matches the stored one.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// Saves the VPN server password after encrypting it
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "VPNServerPassword", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Set_VPNServerPassword : BaseCmdlet
    {
        private SecureString _oldPassword;
        private SecureString _newPassword;

        [Parameter(Position = 0, Mandatory = true)]
        public SecureString OldPassword { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        public SecureString NewPassword { get; set; }

        /// <summary>
        /// Both passwords are mandatory, so PowerShell asks for or rejects a missing one before
        /// this method runs.
        /// </summary>
        protected override void ExecuteCmdlet() 
        {
            // These passwords were encrypted by PowerShell script and sent here plain text for plugin to save in an ecrypted manner
            _oldPassword = gCore.Encryption.EncryptStringToSecureString(OldPassword.ToPlainText(), TypeOfEncyption.CurrentUser);
            _newPassword = gCore.Encryption.EncryptStringToSecureString(NewPassword.ToPlainText(), TypeOfEncyption.CurrentUser);

            // The old password must match the stored one; while none is stored, any passes.
            if (!NacConfiguration.MatchesStored(NacConfiguration.CurrentSettings.VPNServerPassword, OldPassword))
                ThrowTerminatingError(new ErrorRecord(new System.Exception("The old password does not match the stored VPN server password"), "", ErrorCategory.InvalidArgument, null));

            NAC.Config.VPNServerPassword = _newPassword;
        }
    }
}
