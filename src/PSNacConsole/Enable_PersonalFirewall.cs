/*
 * Declares the Enable-PersonalFirewall cmdlet, which needs neither admin rights nor the master
 * password and adds only a Force switch.
 */
using CUDACommon;
using System.Management.Automation;

namespace PSNacConsole
{
	[Cmdlet("Enable", "PersonalFirewall", SupportsShouldProcess = true)]
	[CmdletInstallationSupport(NACInstallationType.Centrally)]
	[CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
	public class Enable_PersonalFirewall : BaseCmdlet
	{
		/// <summary>
		/// Optional, and can also be passed positionally as the first argument.
		/// </summary>
		[Parameter(Position = 0, Mandatory = false)]
		public SwitchParameter Force {get; set;}
	}
}
