/*
 * Gives each test its own client session: a fresh temp config dir, plus process environment
 * variables that point the module at that dir, a service endpoint and a client program. Run
 * executes a script in this process through the PowerShell SDK and collects output, errors and
 * console text. RunTty starts pwsh under the script utility, so prompts and typed keys behave as
 * on a terminal, and can do so as the nobody user. StartService and StartPolicyServer launch the
 * stub program and wait until its port accepts connections; Dispose kills those processes and
 * deletes the dir. The environment is process-wide, so only one Nac can be in use at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Obsavio.NetworkAccessClient.Tests
{
    /// <summary>The tests share the process environment, so they run one at a time.</summary>
    [CollectionDefinition("nac", DisableParallelization = true)]
    public class NacCollection { }

    /// <summary>
    /// A user's session: a config dir of its own, the module imported as Import-Module does, and
    /// the stand-ins started on free loopback ports when a test asks for them.
    /// </summary>
    public sealed class Nac : IDisposable
    {
        /// <summary>
        /// Walks up from the test binary's folder to the first folder that holds
        /// .config/dotnet-tools.json; the module and stub paths are built from that root.
        /// </summary>
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);
        /// <summary>
        /// Release when the test binary's path contains a Release folder, otherwise Debug; the
        /// module and stub paths use the same choice.
        /// </summary>
        private static readonly string Build = AppContext.BaseDirectory.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";
        public static readonly string Module = Path.Combine(Root, $"src/Obsavio/NetworkAccessClient/PSConsole/bin/{Build}/net10.0/Obsavio.NetworkAccessClient.PSConsole.dll");
        private static readonly string Stub = Path.Combine(Root, $"stubs/NacService/bin/{Build}/net10.0/NacService.dll");
        /// <summary>
        /// Put after Import-Module in every script: $pw is the SecureString for 'pw' that the tests
        /// use as the master password, and $C is the Current profile context.
        /// </summary>
        private const string Prelude = "$pw = ConvertTo-SecureString 'pw' -AsPlainText -Force\n$C = [Obsavio.NetworkAccessClient.Common.Config.VPNProfileContext]::Current\n";

        /// <summary>
        /// Created once for each Nac; Dispose deletes it recursively.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("nac-test").FullName;
        /// <summary>
        /// Every process launched by Start, killed together with its child tree in Dispose.
        /// </summary>
        private readonly List<Process> _started = new List<Process>();

        public Nac()
        {
            // These go into the process environment, so the in-process runspace sees them and
            // every child process started later inherits them.
            Environment.SetEnvironmentVariable("OBSAVIO_NAC_CONFIG_DIR", Dir);
            // The service endpoint gets a free port now, but nothing listens on it until
            // StartService, which lets tests check the cmdlets' behaviour when the service is
            // down.
            Environment.SetEnvironmentVariable("OBSAVIO_NAC_SERVICE", $"127.0.0.1:{FreePort()}");
            Environment.SetEnvironmentVariable("OBSAVIO_NAC_CLIENT", Path.Combine(Root, "stubs/obsavio-nac"));
        }

        /// <summary>
        /// Reads the file again on each access, so a test can compare values taken before and after
        /// a run.
        /// </summary>
        public string Settings => File.ReadAllText(Path.Combine(Dir, "settings.json"));
        public string ServiceLog => File.ReadAllText(Path.Combine(Dir, "service", "service.log"));

        public class Result
        {
            public List<PSObject> Output = new List<PSObject>();
            public List<ErrorRecord> Errors = new List<ErrorRecord>();
            public string Console;
            /// <summary>The error ids, without the command name that PowerShell appends.</summary>
            public List<string> Ids => Errors.Select(e => e.FullyQualifiedErrorId.Split(',')[0]).ToList();
            /// <summary>
            /// Joins the exception messages of all errors, one per line, so that Contains finds a
            /// message from any of them.
            /// </summary>
            public string Messages => string.Join("\n", Errors.Select(e => e.Exception.Message));
        }

        /// <summary>Runs the script in this process, with the module imported.</summary>
        public Result Run(string script)
        {
            Result result = new Result();
            StringWriter console = new StringWriter();
            TextWriter stdout = System.Console.Out, stderr = System.Console.Error;
            // Sends the process-wide Console to a buffer, so text the module writes straight to
            // the console ends up in Result.Console; the finally block restores the old writers
            // even when the script throws.
            System.Console.SetOut(console);
            System.Console.SetError(console);
            using PowerShell ps = PowerShell.Create();
            try
            {
                // Import-Module is part of the same script, so each run loads the module into a
                // new runspace, and settings carry over only through the files in Dir.
                result.Output = ps.AddScript($"Import-Module '{Module}'\n{Prelude}{script}").Invoke().ToList();
            }
            catch (RuntimeException e)
            {
                // A terminating error ends the script; its record comes first, followed by the
                // errors already written to the error stream.
                result.Errors.Add(e.ErrorRecord);
            }
            finally
            {
                System.Console.SetOut(stdout);
                System.Console.SetError(stderr);
            }
            result.Errors.AddRange(ps.Streams.Error);
            result.Console = console.ToString();
            return result;
        }

        /// <summary>Runs the script in pwsh on a terminal, typing the keys; returns the screen's text.</summary>
        public string RunTty(string script, string typed, bool asNobody = false)
        {
            // The script goes to a fixed file in Dir, so each RunTty overwrites the one before.
            string file = Path.Combine(Dir, "script.ps1");
            File.WriteAllText(file, $"Import-Module '{Module}'\n{Prelude}{script}");
            string pwsh = "dotnet pwsh";
            if (asNobody)
            {
                // Widens Dir's mode so that the nobody user can reach the script and the config
                // files in it.
                File.SetUnixFileMode(Dir, (UnixFileMode)0x1FF);
                // HOME points into Dir for that user; setpriv switches to nobody and nogroup with
                // no supplementary groups, and pwsh comes from a copy that every user can read.
                pwsh = $"env HOME={Dir} setpriv --reuid=nobody --regid=nogroup --clear-groups dotnet {PwshForEveryone()}";
            }
            // script -q -e -c runs the command on a pseudo-terminal, throws its typescript away to
            // /dev/null and returns the command's exit code; stdout carries what the terminal
            // shows.
            ProcessStartInfo psi = new ProcessStartInfo("script", new[] { "-qec", $"{pwsh} -NoProfile -File {file}", "/dev/null" })
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Root
            };
            using Process p = Process.Start(psi);
            // All keys are written at once and stdin is closed; \r is what the Enter key sends, so
            // "n\ry\r" answers two prompts in order.
            p.StandardInput.Write(typed);
            p.StandardInput.Close();
            // Reads until the terminal closes, then allows at most 60 seconds for the process to
            // exit.
            string screen = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(60000));
            // Strips ANSI CSI sequences, the ESC= and ESC> keypad switches and carriage returns,
            // so an echoed answer such as "y\r\n" becomes "y\n" and tests can match whole lines.
            return Regex.Replace(screen, @"\x1b\[[0-9;?]*[a-zA-Z]|\x1b[=>]|\r", "");
        }

        /// <summary>pwsh from the tool package, copied where another user can read it.</summary>
        private static string PwshForEveryone()
        {
            // The copy is made once and then reused by later tests and runs as long as pwsh.dll
            // exists in it.
            string copy = Path.Combine(Path.GetTempPath(), "obsavio-tests-pwsh-7.6.10");
            if (!File.Exists(Path.Combine(copy, "pwsh.dll")))
            {
                // NUGET_PACKAGES when set, otherwise .nuget/packages under the user's profile,
                // which is where NuGet keeps packages by default.
                string packages = Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
                Process.Start("cp", new[] { "-a", Path.Combine(packages, "powershell/7.6.10/tools/net10.0/any/unix"), copy }).WaitForExit();
                // a+rX gives everyone read access, and execute access only to directories and
                // files that are already executable.
                Process.Start("chmod", new[] { "-R", "a+rX", copy }).WaitForExit();
            }
            return Path.Combine(copy, "pwsh.dll");
        }

        /// <summary>Starts the client service stand-in at OBSAVIO_NAC_SERVICE.</summary>
        public void StartService()
        {
            string endpoint = Environment.GetEnvironmentVariable("OBSAVIO_NAC_SERVICE");
            Start(int.Parse(endpoint.Split(':')[1]), "service", endpoint);
        }

        /// <summary>Starts a policy server stand-in; returns its address.</summary>
        public string StartPolicyServer()
        {
            int port = FreePort();
            // Unlike the service, this stub receives only the port number.
            Start(port, "policy-server", port.ToString());
            return $"127.0.0.1:{port}";
        }

        private void Start(int port, params string[] args)
        {
            _started.Add(Process.Start(new ProcessStartInfo("dotnet", new[] { Stub }.Concat(args)) { RedirectStandardOutput = true }));
            // Tries a TCP connect up to 200 times with 100 ms pauses, about 20 seconds in all; the
            // probe connection is closed at once on success.
            for (int i = 0; i < 200; i++)
            {
                try { using TcpClient probe = new TcpClient("127.0.0.1", port); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException($"stand-in {string.Join(' ', args)} did not start");
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose a free loopback port, which is released again before it is
            // returned.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            foreach (Process p in _started)
            {
                // Kills each stub with its whole process tree and waits for it, so the processes
                // are gone before the directory is deleted.
                p.Kill(true);
                p.WaitForExit();
            }
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Checks dir first, then each parent in turn.
        /// </summary>
        private static string FindRoot(string dir) =>
            File.Exists(Path.Combine(dir, ".config", "dotnet-tools.json")) ? dir : FindRoot(Path.GetDirectoryName(dir));
    }
}
