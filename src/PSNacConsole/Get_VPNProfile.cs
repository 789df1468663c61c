/*
 * Outputs VPN profiles through SCCMManager. With -All it outputs every profile from
 * GetVPNProfiles, sorted by description. Otherwise it outputs the single profile looked up by -ID.
 * With neither parameter it throws a CmdletException before any lookup.
 */
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using CUDACommon.SCCMUtil.SCCMSite;
using System.Linq;

namespace PSNacConsole
{
    [CmdletInstallationSupport(NACInstallationType.User)]
    [CmdletInstallationSupport(NACInstallationType.Machine)]
    [Cmdlet(VerbsCommon.Get, "VPNProfile", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_VPNProfile : BaseCmdlet
    {
        #region input_parameters
        [Parameter(Position = 0, Mandatory = false)]
        public string ID { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public SwitchParameter All { get; set; }
        #endregion

        protected override void ExecuteCmdlet()
        {
            if (string.IsNullOrEmpty(ID) && !All.IsPresent)
            {
                throw new CmdletException("PROFILE_OR_ALL_PARAM_REQUIRED");
            }

            // -All takes precedence, so ID is ignored when both are given.
            if (All.IsPresent)
            {
                string masterPasswordHash = SCCMManager.Instance.MasterPasswordHash;
                // The current master password hash is passed to GetVPNProfiles. The second
                // WriteObject argument enumerates the sorted sequence, so profiles go down the
                // pipeline one by one.
                WriteObject(SCCMManager.Instance.GetVPNProfiles(masterPasswordHash).Values.OrderBy(x => x.Description), true);
                return;
            }
            WriteObject(SCCMManager.Instance.GetVPNProfileFromSccm(ID));
        }
    }
}
