/*
 * Set-HealthAgentSettings takes its settings as an argument or from the pipeline. It loads and
 * signature-validates the current health settings, swaps in the new HealthAgentSettings, and
 * assigns the whole set back to the config reader's HealthSettings property, keeping its other
 * parts.
 */
using System;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;

namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Set, "HealthAgentSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    public class Set_HealthAgentSettings : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        public HealthAgentSettings Settings { get; set; }

        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();
            HealthValidationManager hvm = new HealthValidationManager();
            HealthSettings healthSettings = hvm.NacDataUtils.GetHealthAgentSettings();

            GetNacConfigReader().SignatureValidate(healthSettings);

            healthSettings.HealthAgentSettings = Settings;
            GetNacConfigReader().HealthSettings = healthSettings;
            
            // This reads back through the property just assigned, so the health agent is presented
            // only when the new settings have Enforcement on.
            if (GetNacConfigReader().HealthSettings.HealthAgentSettings.Enforcement)
                hvm.PresentHealthAgent();

            WriteCommit("PS-026");
        }
    }
}
