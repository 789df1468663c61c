/*
 * Removes the stored master password by setting NAC.Config.MasterPassword to null. The command is
 * marked as needing admin rights and the master password.
 */
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// Clears the saved Master Password
    /// </summary>
    [Cmdlet(VerbsCommon.Clear, "MasterPassword", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Clear_MasterPassword : BaseCmdlet
    {
        private SecureString _masterPassword;

        [Parameter(Position = 0, Mandatory = false)]
        public SecureString MasterPassword { get; set; }

        protected sealed override void ProcessRecord()
        {
            // Run our command
            ExecuteCmdlet();
        }


        protected override void ExecuteCmdlet()
        {
            // With the secure string no need to pass any variable to this because the POST will have already validated the master challenge was successful
            _masterPassword = null;
            // Null is the value that Get-MasterPasswordStatus reads as "no master password". After
            // this assignment that command outputs false.
            NAC.Config.MasterPassword = _masterPassword;
        }
    }
}
