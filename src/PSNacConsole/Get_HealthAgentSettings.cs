/*
 * Get-HealthAgentSettings runs on console installs without admin rights. It loads the health
 * settings through a HealthValidationManager, passes them to the config reader's
 * SignatureValidate, and writes only the nested HealthAgentSettings object to the pipeline.
 */
using System;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Get, "HealthAgentSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    public class Get_HealthAgentSettings : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();

            HealthValidationManager hvm = new HealthValidationManager();
            HealthSettings healthSettings = hvm.NacDataUtils.GetHealthAgentSettings();

            GetNacConfigReader().SignatureValidate(healthSettings);

            // The enclosing HealthSettings wrapper is not output, and this inner object type is
            // what Set-HealthAgentSettings takes as input.
            WriteObject(healthSettings.HealthAgentSettings);
        }
    }
}
