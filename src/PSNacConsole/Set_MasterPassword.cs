/*
 * Changes or clears the master password hash held by SCCMManager. -Clear sets the hash to null.
 * Otherwise the given password must pass IsMasterPasswordValid, and then its hash from
 * HashMasterPassword replaces the stored one.
 */
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using CUDACommon.SCCMUtil.SCCMSite;

namespace PSNacConsole
{
    [CmdletInstallationSupport(NACInstallationType.User)]
    [CmdletInstallationSupport(NACInstallationType.Machine)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.Yes)]
    [Cmdlet(VerbsCommon.Set, "MasterPassword", SupportsShouldProcess = false)]
    public class Set_MasterPassword : BaseCmdlet
    {
		#region input_parameters
        [Parameter(Position = 0, Mandatory = false)]
        public string Password { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public SwitchParameter Clear { get; set; }
		#endregion

		protected override void ExecuteCmdlet()
		{
            // Needs either a non-empty password or -Clear. With both, -Clear wins and the password
            // is ignored.
            if (string.IsNullOrEmpty(Password) && !Clear.IsPresent)
            {
                throw new CmdletException("Password is empty");
            }

            if (Clear.IsPresent)
            {
                SCCMManager.Instance.MasterPasswordHash = null;
                return;
            }

			if (SCCMManager.Instance.IsMasterPasswordValid(Password))
            {
                SCCMManager.Instance.MasterPasswordHash = SCCMManager.Instance.HashMasterPassword(Password);
                return;
            }

            // Reached only when IsMasterPasswordValid rejects the password, so the stored hash
            // stays unchanged.
            throw new CmdletException("Provided master password does not match current one");

		}
	}
}
