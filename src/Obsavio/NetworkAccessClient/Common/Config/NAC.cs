/*
 * NAC sits above the module's namespace, so that cmdlet files without a Common using reach it.
 * NAC.Config is the second name over the settings file that NacConfiguration reads and writes.
 */
using System.Security;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace Obsavio.NetworkAccessClient
{
    public static class NAC
    {
        /// <summary>Asks the client service to run the device health check.</summary>
        public static void ExecuteHealthCheck(bool enforce) => ServiceConnection.Call("health_check", new { enforce });

        public static class Config
        {
            private static ConfigurationSettings Settings => NacConfiguration.CurrentSettings;

            public static VPNProfiles VPNProfiles => new VPNProfiles();

            /// <summary>The encrypted master password; null means no master password.</summary>
            public static SecureString MasterPassword
            {
                get => Settings.MasterPassword.ToSecureString();
                set { Settings.MasterPassword = value.ToPlainText(); NacConfiguration.SaveOrThrow(); }
            }

            public static VPNSettings VPNSettings
            {
                get => Settings.VPN;
                set { Settings.VPN = value; NacConfiguration.SaveOrThrow(); }
            }

            public static HealthAgentSettings HealthAgentSettings
            {
                set { Settings.Agent = value; NacConfiguration.SaveOrThrow(); }
            }

            public static SecureString VPNServerPassword
            {
                set { Settings.VPNServerPassword = value.ToPlainText(); NacConfiguration.SaveOrThrow(); }
            }

            public static string Username
            {
                set { Settings.Username = value; NacConfiguration.SaveOrThrow(); }
            }

            public static SecureString Password
            {
                set { Settings.Password = value.ToPlainText(); NacConfiguration.SaveOrThrow(); }
            }
        }
    }
}
