/*
 * Set-VPNSettings takes a VPNSettings object as an argument or from the pipeline and needs admin
 * rights and the master password. It loads the effectiveness record, replaces its vpnSettings
 * member, saves the record back and logs a commit.
 */
using System;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;

namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Set, "VPNSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    [CmdletInstallationSupport(NACInstallationType.Hars)]
    public class Set_VPNSettings : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public VPNSettings Settings { get; set; }

        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();
            EnforcementMethods em = new EnforcementMethods();

            // The full record is read first so its other members are written back as they were.
            effectiveness eff = em.NacDataUtils.GetEffectiveness();
            eff.vpnSettings = Settings;
            em.NacDataUtils.SetEffectiveness(eff);

            WriteCommit("PS-027");
        }
    }
}
