/*
 * Starts a device health check through NAC.ExecuteHealthCheck and passes the Enforce switch, which
 * is false unless -Enforce is given.
 */
using System.Management.Automation;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsLifecycle.Start, "HealthValidation", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Start_HealthValidation : BaseCmdlet
    {
        private SwitchParameter _enforce;

        [Parameter(Position = 0, Mandatory = false)]
        public SwitchParameter Enforce { get; set; }


        protected override void ExecuteCmdlet()
        {
            NAC.ExecuteHealthCheck(Enforce);
        }
    }
}
