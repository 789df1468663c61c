/*
 * Saves a VPNProfile object, passed as a parameter or down the pipeline. It hands the object
 * directly to SCCMManager.Instance.AddOrUpdateVPNProfile, the same call Add-VPNProfile uses.
 */
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using CUDACommon.SCCMUtil.SCCMSite;

namespace PSNacConsole
{
    [CmdletInstallationSupport(NACInstallationType.User)]
    [CmdletInstallationSupport(NACInstallationType.Machine)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [Cmdlet(VerbsCommon.Set, "VPNProfile", SupportsShouldProcess = false)]
    public class Set_VPNProfile : BaseCmdlet
    {
        #region input_parameters

        /// <summary>
        /// ValueFromPipeline lets a VPNProfile object be piped in instead of passed by position.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public VPNProfile Profile { get; set; }

        #endregion
        protected override void ExecuteCmdlet()
        {
            SCCMManager.Instance.AddOrUpdateVPNProfile(Profile);
        }
    }
}
