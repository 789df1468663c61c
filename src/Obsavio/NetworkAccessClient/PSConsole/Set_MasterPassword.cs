/*
 * Saves a new master password. The SecureString parameter is turned into plain text and encrypted
 * for the current user by gCore.Encryption. The resulting SecureString is stored in
 * NAC.Config.MasterPassword. The command needs admin rights and the master password.
 */
using Obsavio.NetworkAccessClient.Common;
using Obsavio.NetworkAccessClient.Common.Helpers;
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// Saves the Master Password after encrypting it
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "MasterPassword", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Set_MasterPassword : BaseCmdlet
    {
        private SecureString _masterPassword;

        [Parameter(Position = 0, Mandatory = true)]
        public SecureString MasterPassword { get; set; }

        /// <summary>
        /// Runs once per invocation, because no parameter takes pipeline input.
        /// </summary>
        protected sealed override void ProcessRecord() 
        {
            // Run our command
            ExecuteCmdlet();
        }


        protected override void ExecuteCmdlet()
        {
            // This password was encrypted by PowerShell script and sent here plain text for plugin to save in an ecrypted manner
            _masterPassword = gCore.Encryption.EncryptStringToSecureString(MasterPassword.ToPlainText(), TypeOfEncyption.CurrentUser);

            // Overwrites any earlier master password; from then on Get-MasterPasswordStatus
            // reports true.
            NAC.Config.MasterPassword = _masterPassword;
        }
    }
}
