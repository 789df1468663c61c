/*
 * Tests connecting and disconnecting VPN profiles and manual connections through the stub client
 * service, plus the health agent settings and the personal firewall, whose calls appear in the
 * service log. VpnServer is a loopback TCP listener that records the first line each client sends
 * and replies with a welcome line, so a test can see which user name was sent. Status waits
 * briefly, then returns the connection state and both byte counters as one string for a single
 * assertion.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Obsavio.NetworkAccessClient.Tests
{
    [Collection("nac")]
    public class VPNConnectionTests
    {
        /// <summary>A VPN server on loopback: it records each client's first line and sends a welcome.</summary>
        private sealed class VpnServer : IDisposable
        {
            /// <summary>
            /// Port 0 picks a free port, which Address reads back after Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly StringBuilder Received = new StringBuilder();
            /// <summary>Kept, so that no connection is closed when the collector finalizes its socket.</summary>
            private readonly System.Collections.Generic.List<TcpClient> _clients = new System.Collections.Generic.List<TcpClient>();
            public VpnServer()
            {
                _listener.Start();
                // Handles one client at a time: the next accept waits until the current client's
                // first line has been read and the welcome written.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        TcpClient client = await _listener.AcceptTcpClientAsync();
                        lock (_clients) _clients.Add(client);
                        // Received is also read by the test thread, so both sides lock it.
                        lock (Received) Received.Append(new StreamReader(client.GetStream()).ReadLine() + "\n");
                        await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes("welcome\n"));
                    }
                });
            }
            public string Address => $"127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}";
            public void Dispose() => _listener.Stop();
        }

        private static string Status(Nac nac)
        {
            // Gives the service 300 ms to update the connection before the status is read.
            System.Threading.Thread.Sleep(300);
            var s = nac.Run("Get-VPNConnectionStatus").Output.Single().Properties;
            // Yields e.g. "Connected 8 16".
            return $"{s["connection"].Value} {s["download_bytes"].Value} {s["upload_bytes"].Value}";
        }

        [Fact]
        public void ProfileConnectsShowsItsTrafficAndDisconnects()
        {
            using Nac nac = new Nac();
            using VpnServer vpn = new VpnServer();
            nac.StartService();
            // The profile added on the first line gets ID 1, and the service connects it to
            // VpnServer with user name bob.
            Nac.Result r = nac.Run($"$null = Add-VPNProfile office $C UserPassword {vpn.Address} -MasterPassword $pw\nConnect-VPN -ProfileID 1 -ProfileContext $C -UserName bob -UserPassword $pw");
            Assert.Empty(r.Errors);
            // 8 bytes down is the "welcome\n" reply; 16 bytes up is the recorded line, a
            // 15-character greeting with user name bob plus its newline.
            Assert.Equal("Connected 8 16", Status(nac));
            // A second connect while already connected fails with its own id.
            Assert.Equal(new[] { "10711" }, nac.Run("Connect-VPN -ProfileID 1 -ProfileContext $C").Ids);
            nac.Run("Disconnect-VPN");
            Assert.Equal("Disconnected 0 0", Status(nac));
            // the user name cached on the first connection fills the missing one
            Assert.Empty(nac.Run("Connect-VPN -ProfileID 1 -ProfileContext $C").Errors);
            // the server records the line on its own task, which may still be reading it
            System.Threading.SpinWait.SpinUntil(() => { lock (vpn.Received) return vpn.Received.ToString().Split('\n').Length > 2; }, 5000);
            // Both connections sent bob, including the second one, which was made without
            // -UserName.
            Assert.Equal("OBSAVIO-VPN bob\nOBSAVIO-VPN bob\n", vpn.Received.ToString());
        }

        [Fact]
        public void ManualConnectionUsesTheGivenServer()
        {
            using Nac nac = new Nac();
            using VpnServer vpn = new VpnServer();
            nac.StartService();
            // Two connects follow, one by named parameters and one by position with user name
            // carol; exactly one error, with id 0, is expected.
            string manual = $"Connect-VPN -ServerAddress {vpn.Address} -Description lab -TunnelMode Full -EncryptionAlgorithm AES256 -AuthenticationAlgorithm SHA256 -SignatureHash ab";
            Nac.Result r = nac.Run($"{manual}\nConnect-VPN {vpn.Address} lab UserPassword Full ECDH AES256 SHA256 carol -SignatureHash ab");
            Assert.Equal(new[] { "0" }, r.Ids);
            // 18 bytes up is two more than for bob, since carol is two characters longer.
            Assert.Equal("Connected 8 18", Status(nac));
        }

        [Fact]
        public void ConnectErrorsReachTheUserAsTheirCodes()
        {
            using Nac nac = new Nac();
            nac.StartService();
            // A free port with nothing bound to it, so connections there are refused.
            int closed = Nac.FreePort();
            Nac.Result r = nac.Run($"$null = Add-VPNProfile down $C UserPassword 127.0.0.1:{closed} -MasterPassword $pw\n" +
                $"$null = Add-VPNProfile cert $C Cert 127.0.0.1:{closed} -CertificateOrLicenseFilePath {nac.Dir}/none.pfx -MasterPassword $pw\n" +
                "Connect-VPN -ProfileID 9 -ProfileContext $C; Connect-VPN -ProfileID 1 -ProfileContext $C; Connect-VPN -ProfileID 2 -ProfileContext $C");
            // Ids for an unknown profile ID, a server that refuses the connection, and a Cert
            // profile whose .pfx file does not exist.
            Assert.Equal(new[] { "0", "10713", "10203" }, r.Ids);
            Assert.Contains("Failed to connect to the VPN server. Server is not running.", r.Messages);
            // Replaces the saved empty policy server list with one server at the refused port; the
            // match relies on the exact indentation the module writes. The next connect then fails
            // with a different id.
            string settings = nac.Settings.Replace("\"ps\": {\n    \"storage\": {\n      \"policyServers\": []", $"\"ps\": {{\"storage\": {{\"policyServers\": [{{\"id\":1,\"address\":\"127.0.0.1:{closed}\"}}]");
            File.WriteAllText(Path.Combine(nac.Dir, "settings.json"), settings);
            Assert.Equal(new[] { "10008" }, nac.Run("Connect-VPN -ProfileID 1 -ProfileContext $C").Ids);
        }

        [Fact]
        public void HealthAgentSettingsStoredAreReadBackAndHealthChecksReachTheService()
        {
            using Nac nac = new Nac();
            nac.StartService();
            Nac.Result r = nac.Run("$h = New-Object Obsavio.NetworkAccessClient.Common.Config.HealthAgentSettings; $h.health_agent_check_interval_sec = 42\n" +
                "$h | Set-HealthAgentSettings; Get-HealthAgentSettings; Start-HealthValidation -Enforce; Start-HealthValidation");
            // Only Get-HealthAgentSettings writes to Output, and it returns the stored interval of
            // 42.
            Assert.Equal(42, r.Output.Single().Properties["health_agent_check_interval_sec"].Value);
            // The returned object has exactly three properties.
            Assert.Equal(3, r.Output.Single().Properties.Count());
            // The service log must show the two health checks in order, with enforce true and then
            // false.
            Assert.Matches("Z health_check {\"enforce\":true}\n.*Z health_check {\"enforce\":false}\n", nac.ServiceLog);
        }

        [Fact]
        public void PersonalFirewallIsSwitchedThroughTheService()
        {
            using Nac nac = new Nac();
            nac.StartService();
            // The expected log holds exactly two firewall calls: the -WhatIf call must not reach
            // the service, and the other two must.
            nac.Run("Enable-PersonalFirewall -WhatIf; Enable-PersonalFirewall -Force; Disable-PersonalFirewall -MasterPassword $pw");
            // Drops the first space-separated field of each log line and compares the rest.
            Assert.Equal(new[] { "firewall {\"enabled\":true}", "firewall {\"enabled\":false}" }, nac.ServiceLog.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(' ', 2)[1]));
        }
    }
}
