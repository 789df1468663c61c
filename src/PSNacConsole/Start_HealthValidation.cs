/*
 * Start-HealthValidation loads and signature-validates the health settings, stores the -Enforce
 * switch as the HVOnAq flag and writes the settings back to the config reader. When enforcement is
 * on, it then presents the health agent for health attestation.
 */
using System;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;

namespace PSNacConsole
{
    [Cmdlet(VerbsLifecycle.Start, "HealthValidation", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    public class Start_HealthValidation : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = false)]
        public SwitchParameter Enforce { get; set; }
        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();
            HealthValidationManager hvm = new HealthValidationManager();
            HealthSettings healthSettings = hvm.NacDataUtils.GetHealthAgentSettings();

            GetNacConfigReader().SignatureValidate(healthSettings);

            // Without -Enforce the switch converts to false, so each run overwrites HVOnAq rather
            // than leaving its earlier value.
            healthSettings.HealthAgentSettings.HVOnAq = Enforce;
            GetNacConfigReader().HealthSettings = healthSettings;
            
            if (GetNacConfigReader().HealthSettings.HealthAgentSettings.Enforcement)
                hvm.PresentHealthAgent(HealthValidationType.HealthAttestation);
        }        
    }
}
