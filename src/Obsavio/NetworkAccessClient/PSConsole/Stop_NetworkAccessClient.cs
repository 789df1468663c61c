/*
 * Implements the Stop-NetworkAccessClient cmdlet, which requires admin rights and a master
 * password through its CmdletPermission attribute. ProcessRecord runs the shared BaseCmdlet checks
 * before ExecuteCmdlet. Those checks build _securityHelper, and both the kill step and the stop
 * step read the client and service names from its SecurityConfig. ExecuteCmdlet ends the app first
 * and then the service, taking a Linux or Windows route based on SecIsWindows. Exceptions are
 * written out through MainStyler rather than passed on to the pipeline.
 */
using System;
using System.Security;
using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsLifecycle.Stop, "NetworkAccessClient", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Stop_NetworkAccessClient : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = false)]
        public SecureString MasterPassword
        {
            get { return _masterPassword; }
            set { _masterPassword = value; }
        }

        /// <summary>
        /// Because this method is sealed, no subclass can change the order of base checks followed
        /// by ExecuteCmdlet. An exception from either step is reported as an error line, and the
        /// cmdlet then returns normally.
        /// </summary>
        protected sealed override void ProcessRecord()
        {
            try
            {
                base.ProcessRecord();
                ExecuteCmdlet();
            }
            catch (Exception ex)
            {
                MainStyler.Instance.Error($"Stop Network Access Client failed with exception; {ex.Message}");
            }
        }

        protected override void ExecuteCmdlet()
        {
            // Kill the NAC app
            MainStyler.Instance.Warning("Killing Network Access Client App");
            HelperTools.KillApp(_securityHelper.SecurityConfig);

            // Stop the NAC service
            MainStyler.Instance.Warning("Stopping Network Access Client Service");
            if (!_securityHelper.SecIsWindows)
            {
                // On Linux, a failure of the service tool call is reported as on Windows.
                try { SystemTools.LinuxServiceTool($"{_securityHelper.SecurityConfig.ClientName}", "stop"); } catch (Exception ex) { MainStyler.Instance.Error($"Failed with exception; {ex.Message}"); }
            }
            else
            {
                try
                {
                    WinServices2.ServiceHelperSetDacl serviceHelper = new WinServices2.ServiceHelperSetDacl();
                    if (serviceHelper.ServiceAllowPowershellControl(_securityHelper.SecurityConfig.SvcName))
                    {
                        serviceHelper.ResetPowershellServiceControlTimeout();
                        WinServices2.ServiceHelperSetDacl.StopService(_securityHelper.SecurityConfig.SvcName);
                    }
                    else
                    {
                       // Single quotes in the service name are doubled so the name stays one
                       // literal inside the single-quoted PowerShell string; for example, a name
                       // a'b is passed as 'a''b'.
                       SystemTools.PowerShellCmdNoReturn($"Stop-Service -Name '{_securityHelper.SecurityConfig.SvcName.Replace("'", "''")}' -Force");
                    }
                }
                catch (Exception ex1)
                {
                    MainStyler.Instance.Error($"Failed with exception; {ex1.Message}");
                }
            }
        }
    }
}
