/*
 * Tests the policy server and approved certificate authority cmdlets against the stub client
 * service and the stub policy servers that Nac starts. Checks that need no input use Run and
 * compare error ids. Cmdlets that ask for confirmation go through RunTty, with the answers typed
 * in order. Pem fetches a policy server's certificate over HTTP and writes it as a PEM file, which
 * is then added as an approved authority.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace Obsavio.NetworkAccessClient.Tests
{
    [Collection("nac")]
    public class PolicyServerAndCATests
    {
        [Fact]
        public void CmdletsThatNeedTheServiceReport10000WhenItIsDown()
        {
            using Nac nac = new Nac();
            // StartService is not called, so the endpoint's port has no listener, and each of the
            // six cmdlets must fail with the same id.
            Nac.Result r = nac.Run("Get-PolicyServer; Add-PolicyServer 127.0.0.1:1 -MasterPassword $pw; Remove-PolicyServer -All; Remove-AppCertificateAuthority -All; Get-HealthAgentSettings; Connect-VPN -ProfileID 1 -ProfileContext $C");
            Assert.Equal(Enumerable.Repeat("10000", 6), r.Ids);
        }

        [Fact]
        public void AddedPolicyServerIsRecordedWithItsFingerprintAndListed()
        {
            using Nac nac = new Nac();
            nac.StartService();
            string address = nac.StartPolicyServer();
            Nac.Result r = nac.Run($"Add-PolicyServer {address} -MasterPassword $pw; Get-PolicyServer");
            Assert.Empty(r.Errors);
            // Output[0] is the record returned by Add-PolicyServer, with a 64-hex-digit
            // fingerprint; Output[1] is the entry listed by Get-PolicyServer.
            Assert.Matches("^[0-9A-F]{64}$", (string)r.Output[0].Properties["public_key_fingerprint"].Value);
            // The listed entry must have exactly these four properties, in this order.
            Assert.Equal(new[] { "id", "description", "address", "public_key_fingerprint" }, r.Output[1].Properties.Select(p => p.Name));
            Assert.Equal(address, r.Output[1].Properties["address"].Value);
        }

        [Fact]
        public void AddPolicyServerErrors()
        {
            using Nac nac = new Nac();
            nac.StartService();
            // Three failures in order: a free port with no listener, a call without
            // -MasterPassword, and a wrong master password once one is set; the second call's
            // error id is 0, and its message is checked below.
            Nac.Result r = nac.Run($"Add-PolicyServer 127.0.0.1:{Nac.FreePort()} -MasterPassword $pw\nAdd-PolicyServer 127.0.0.1:1\n" +
                "Set-MasterPassword -MasterPassword $pw\nAdd-PolicyServer 127.0.0.1:1 -MasterPassword (ConvertTo-SecureString 'bad' -AsPlainText -Force)");
            Assert.Equal(new[] { "10502", "0", "10002" }, r.Ids);
            Assert.Contains("-MasterPassword parameter is required for adding a POLICY_SERVER.", r.Messages);
        }

        [Fact]
        public void RemovePolicyServerChecksItsSelectorsAndAsks()
        {
            using Nac nac = new Nac();
            nac.StartService();
            string address = nac.StartPolicyServer();
            // Missing selector, both -ID and -All, and an unknown ID each give their own id; $null
            // = keeps the added record out of Output.
            Nac.Result r = nac.Run($"$null = Add-PolicyServer {address} -MasterPassword $pw; Remove-PolicyServer; Remove-PolicyServer -ID 1 -All; Remove-PolicyServer -ID 7");
            Assert.Equal(new[] { "10511", "10512", "10513" }, r.Ids);
            // The typed answers go to the two confirmation prompts in order: n aborts and leaves
            // one server, y removes it and leaves none.
            string screen = nac.RunTty("Remove-PolicyServer -ID 1 -MasterPassword $pw; (Get-PolicyServer).Count; Remove-PolicyServer -ID 1 -MasterPassword $pw; (Get-PolicyServer).Count", "n\ry\r");
            Assert.Contains("PS_DELETE_ABORTED", screen);
            // For each prompt, matches the echoed answer followed by the count printed after it.
            Assert.Matches("\\[y/N\\] n\n(.|\n)*\n1\n(.|\n)*\\[y/N\\] y\n(.|\n)*\n0\n", screen);
        }

        [Fact]
        public void ClearPolicyServerDHCPAsksTheServiceToDropTheLearnedOnes()
        {
            using Nac nac = new Nac();
            // Seeds settings with one server learned by DHCP and one manual server before any
            // cmdlet runs.
            File.WriteAllText(Path.Combine(nac.Dir, "settings.json"),
                "{\"ps\":{\"storage\":{\"policyServers\":[{\"id\":1,\"address\":\"10.1.1.1\",\"dhcp\":true},{\"id\":2,\"address\":\"manual\"}]}}}");
            nac.StartService();
            // A bare Enter answers the prompt; the DHCP entry must be gone from the list and from
            // settings.json, leaving the manual address last.
            string screen = nac.RunTty("Clear-PolicyServerDHCP; (Get-PolicyServer).address", "\r");
            Assert.EndsWith("manual\n", screen);
            Assert.DoesNotContain("10.1.1.1", nac.Settings);
        }

        [Fact]
        public void AddedCertificateAuthorityIsListedAndOfferedAsDefault()
        {
            using Nac nac = new Nac();
            string pem = Path.Combine(nac.Dir, "ca.pem");
            // No service is started here, only a policy server whose certificate is fetched; the
            // add prompts to make the authority the default, and y accepts.
            File.WriteAllText(pem, Pem(nac.StartPolicyServer()));
            string screen = nac.RunTty($"Add-AppCertificateAuthority {pem} -MasterPassword $pw; Get-AppCertificateAuthority | Format-List subject", "y\r");
            Assert.Contains("Make CN=Policy Server", screen);
            Assert.Contains("subject : CN=Policy Server 127.0.0.1:", screen);
            // Accepting the prompt records the authority in settings as default_ca, a 40-hex-digit
            // value.
            Assert.Matches("\"default_ca\": \"[0-9A-F]{40}\"", nac.Settings);
        }

        [Fact]
        public void AddCertificateAuthorityRefusesAFileThatIsNoCertificateOrMissing()
        {
            using Nac nac = new Nac();
            File.WriteAllText(Path.Combine(nac.Dir, "notes.txt"), "text");
            // A file that is no certificate fails with an error record, while a missing file is
            // only reported on the console, so that case is checked in r.Console.
            Nac.Result r = nac.Run($"Add-AppCertificateAuthority {nac.Dir}/notes.txt -MasterPassword $pw; Add-AppCertificateAuthority {nac.Dir}/none.cer -MasterPassword $pw");
            Assert.Contains("The selected file is not a valid cert file.", r.Messages);
            Assert.Contains($"Could Not Validate Certificate {nac.Dir}/none.cer, file not found", r.Console);
        }

        [Fact]
        public void PolicyServerWhoseCertificateIsApprovedIsAddedOnlyWithConsent()
        {
            using Nac nac = new Nac();
            nac.StartService();
            string address = nac.StartPolicyServer(), pem = Path.Combine(nac.Dir, "ca.pem");
            File.WriteAllText(pem, Pem(address));
            string add = $"Add-PolicyServer {address} -MasterPassword $pw; (Get-PolicyServer).Count";
            // Answers in order: n to making the authority the default, n to the first add's
            // warning that the server's certificate is already approved, y to the second; the
            // count of 1 after the y shows the server was added only then.
            string screen = nac.RunTty($"Add-AppCertificateAuthority {pem} -MasterPassword $pw; {add}; {add}", "n\rn\ry\r");
            Assert.Contains("PS_ADD_ALREADY_CA_WARN_ABORTED", screen);
            Assert.Matches("Add the policy server anyway\\? \\[y/N\\] y\n(.|\n)*\n1\n", screen);
        }

        [Fact]
        public void RemoveCertificateAuthorityChecksItsSelectorsAndAsks()
        {
            using Nac nac = new Nac();
            nac.StartService();
            string pem = Path.Combine(nac.Dir, "ca.pem");
            File.WriteAllText(pem, Pem(nac.StartPolicyServer()));
            // Missing selector, both -ID and -All, and an ID that matches nothing each give their
            // own id, as for policy servers.
            Nac.Result r = nac.Run($"Remove-AppCertificateAuthority; Remove-AppCertificateAuthority -ID ab -All; Remove-AppCertificateAuthority -ID ab");
            Assert.Equal(new[] { "10111", "10112", "10113" }, r.Ids);
            // n to the default prompt, n to the first remove-all and y to the second, so the
            // counts read 1 then 0.
            string screen = nac.RunTty($"Add-AppCertificateAuthority {pem} -MasterPassword $pw; Remove-AppCertificateAuthority -All; (Get-AppCertificateAuthority).Count; Remove-AppCertificateAuthority -All; (Get-AppCertificateAuthority).Count", "n\rn\ry\r");
            Assert.Contains("APPROVED_CA_DELETE_ALL_ABORTED", screen);
            Assert.Matches("\n1\n(.|\n)*\n0\n", screen);
        }

        private static string Pem(string policyServer)
        {
            // Blocks on the download; the policy server started by Nac serves its certificate as
            // DER bytes at /certificate.
            byte[] der = new HttpClient().GetByteArrayAsync($"http://{policyServer}/certificate").Result;
            return System.Security.Cryptography.PemEncoding.WriteString("CERTIFICATE", der);
        }
    }
}
