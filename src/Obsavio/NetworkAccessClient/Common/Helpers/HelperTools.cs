using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obsavio.NetworkAccessClient.Common.Config.Utils;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public enum OSType
    {
        Windows,
        Linux,
        Mac
    }

    public static class HelperTools
    {
        public static OSType GetOS() =>
            OperatingSystem.IsWindows() ? OSType.Windows : OperatingSystem.IsMacOS() ? OSType.Mac : OSType.Linux;

        /// <summary>Ends every running process of the client app, found by its name.</summary>
        public static void KillApp(SecurityConfig config)
        {
            foreach (Process p in Process.GetProcessesByName(config.ClientName))
            {
                p.Kill(true);
                p.WaitForExit(5000);
            }
        }
    }

    public static class FileTools
    {
        private static readonly string[] CertExtensions = { ".cer", ".crt", ".pem", ".der", ".pfx", ".p12" };

        /// <summary>True when the file name has a certificate file extension; the file need not exist.</summary>
        public static bool CheckFileIsCert(string path) =>
            CertExtensions.Contains(Path.GetExtension(path ?? "").ToLowerInvariant());
    }

    public static class Json
    {
        public static void CreateJsonFile(string path, string json, bool append)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            if (append) File.AppendAllText(path, json);
            else File.WriteAllText(path, json);
        }
    }

    public static class CalvaToPaths
    {
        /// <summary>The installed client app; OBSAVIO_NAC_CLIENT points it elsewhere.</summary>
        public static string ObsavioClientLocation =>
            Environment.GetEnvironmentVariable("OBSAVIO_NAC_CLIENT") ?? "/opt/obsavio/nac/obsavio-nac";

        /// <summary>The version that the installed client app reports for --version.</summary>
        public static string GetClientVersionInfo()
        {
            ProcessStartInfo psi = new ProcessStartInfo(ObsavioClientLocation, "--version") { RedirectStandardOutput = true };
            using Process p = Process.Start(psi);
            string version = p.StandardOutput.ReadLine();
            p.WaitForExit();
            return version?.Trim();
        }
    }
}
