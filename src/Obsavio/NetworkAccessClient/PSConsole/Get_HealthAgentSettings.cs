/*
 * Shows the health agent's reporting settings: after confirming the client is running, it reads
 * NacConfiguration.CurrentSettings and writes three fields of its Agent section.
 */
using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Get, "HealthAgentSettings", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.No, requiresMasterPassword: CmdletRequiresMasterPassword.No)]
    public class Get_HealthAgentSettings : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            if (!CheckNacIsRunning())
            {
                StandardErrorHandler(10000); // NAC_NOT_RUNNING
                return;
            }

            // Only the check interval in seconds and the two bandwidth report intervals in minutes
            // are written, and all other Agent fields are left out.
            WriteOutput(NacConfiguration.CurrentSettings.Agent, "health_agent_check_interval_sec", "online_session_bandwidth_report_interval_min", "offline_session_bandwidth_report_interval_min");
        }
    }
}
