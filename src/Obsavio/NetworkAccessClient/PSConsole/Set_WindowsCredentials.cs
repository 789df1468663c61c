/*
 * Stores a Windows user name and password in NAC.Config, copying both through the private fields
 * unchanged. The password stays the SecureString PowerShell bound and is not run through
 * gCore.Encryption here, unlike the VPN server and master passwords.
 */
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Set, "WindowsCredentials", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Set_WindowsCredentials : BaseCmdlet
    {
        private string _username;
        private SecureString _password;

        [Parameter(Position = 0, Mandatory = true)]
        public string Username { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        public SecureString Password { get; set; }

        protected override void ExecuteCmdlet() 
        {
            _username = Username;
            _password = Password;

            NAC.Config.Username = _username;
            NAC.Config.Password = _password;
        }
    }
}
