/*
 * Declares the Disable-PersonalFirewall cmdlet; it adds no members, so any behavior it has is
 * inherited from BaseCmdlet.
 */
using CUDACommon;
using System.Management.Automation;

namespace PSNacConsole
{
	[Cmdlet("Disable", "PersonalFirewall", SupportsShouldProcess = false)]
	[CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.Yes)]
	[CmdletInstallationSupport(NACInstallationType.Centrally)]
	public class Disable_PersonalFirewall : BaseCmdlet
	{
	}
}
