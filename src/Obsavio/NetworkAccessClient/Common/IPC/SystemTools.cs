/*
 * Service control on the host: systemctl on Linux, the service control manager on Windows.
 * The Windows calls cannot run on Linux and are written plainly.
 */
using System;
using System.Diagnostics;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    public static class SystemTools
    {
        /// <summary>Runs systemctl with the action on the service; throws when that fails.</summary>
        public static void LinuxServiceTool(string serviceName, string action) => Run("systemctl", action, serviceName);

        public static void PowerShellCmdNoReturn(string command) => Run("pwsh", "-NoProfile", "-Command", command);

        internal static bool Run(string program, params string[] args)
        {
            using Process p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false });
            p.WaitForExit();
            if (p.ExitCode != 0)
                throw new InvalidOperationException($"{program} {string.Join(' ', args)} failed with exit code {p.ExitCode}");
            return true;
        }
    }

    public static class WinServices2
    {
        public class ServiceHelperSetDacl
        {
            /// <summary>Grants interactive users the right to start and stop the service; false when sc.exe refuses.</summary>
            public bool ServiceAllowPowershellControl(string serviceName)
            {
                try { return SystemTools.Run("sc.exe", "sdset", serviceName, "D:(A;;CCLCSWRPWPDTLOCRRC;;;SY)(A;;CCDCLCSWRPWPDTLOCRSDRCWDWO;;;BA)(A;;CCLCSWRPWPDTLOCRRC;;;IU)"); }
                catch (InvalidOperationException) { return false; }
            }

            /// <summary>Sets the time the service control manager waits for a service back to its default, 30 seconds.</summary>
            public void ResetPowershellServiceControlTimeout() =>
                SystemTools.Run("reg.exe", "add", @"HKLM\SYSTEM\CurrentControlSet\Control", "/v", "ServicesPipeTimeout", "/t", "REG_DWORD", "/d", "30000", "/f");

            public static void StopService(string serviceName) => SystemTools.Run("sc.exe", "stop", serviceName);
        }
    }
}
