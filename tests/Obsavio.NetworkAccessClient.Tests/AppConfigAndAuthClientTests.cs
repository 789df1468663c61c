/*
 * End-to-end tests that drive the PowerShell cmdlets through a Nac fixture and then check the
 * resulting files, console text, output objects and service log. Each test builds its own Nac and
 * disposes it at the end. Sharing an xUnit collection keeps these tests from running in parallel
 * with the other tests in that collection.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Obsavio.NetworkAccessClient.Tests
{
    [Collection("nac")]
    public class AppConfigAndAuthClientTests
    {
        [Fact]
        public void ExportedConfigurationIsImportedBack()
        {
            using Nac nac = new Nac();
            string file = Path.Combine(nac.Dir, "export.json"), user = System.Environment.UserName;
            nac.Run($"Set-WindowsCredentials bob $pw; $null = Add-VPNProfile office $C Cert h -MasterPassword $pw\nExport-NACAppConfiguration -OutputFile {file} -MasterPassword $pw");
            // The Windows credentials land in the per-user file under user_<name>, and the profile
            // lands in the shared file.
            Assert.Contains("\"Username\": \"bob\"", File.ReadAllText(Path.Combine(nac.Dir, $"user_{user}", "obsavio-nac.cfg")));
            Assert.Contains("office", File.ReadAllText(Path.Combine(nac.Dir, "obsavio-nac.cfg")));
            // The export must leave out the VPN profile name, even though the shared file holds
            // it.
            Assert.DoesNotContain("office", File.ReadAllText(file));
            // Changing the user name to carol first means that bob can reappear in the settings
            // only through the import.
            nac.Run("Set-WindowsCredentials carol $pw");
            // The second import names a file that does not exist, which produces the failure
            // message checked below.
            Nac.Result r = nac.Run($"Import-NACAppConfiguration -InputFile {file} -MasterPassword $pw; Import-NACAppConfiguration -InputFile {nac.Dir}/none.json -MasterPassword $pw");
            Assert.Contains("\"Username\": \"bob\"", nac.Settings);
            Assert.Contains("office", nac.Settings);
            Assert.Contains("Importing NAC App Configuration Failed with exception; Could not find file", r.Console);
        }

        [Fact]
        public void AuthClientIsOpenedVersionedAndStopped()
        {
            using Nac nac = new Nac();
            // Output[0] is the version and Output[1] is the process count; the half-second sleep
            // gives the launched app time to show up as a process.
            Nac.Result r = nac.Run("Get-NACVersionInfo; Open-AuthClient; Start-Sleep -Milliseconds 500; (Get-Process obsavio-nac).Count");
            Assert.Equal("1.0.0", r.Output[0].BaseObject.ToString());
            Assert.Equal(1, r.Output[1].BaseObject);
            r = nac.Run("Stop-NetworkAccessClient -MasterPassword $pw");
            // Both the warning and the empty process list below show that the app was ended by its
            // process name.
            Assert.Contains("WARNING: Killing Network Access Client App", r.Console);
            Assert.Empty(Process.GetProcessesByName("obsavio-nac"));
        }

        [Fact]
        public void AuthClientSettingsAreWrittenEncryptedAndReadBack()
        {
            using Nac nac = new Nac();
            nac.StartService();
            Nac.Result r = nac.Run("$s = New-Object Obsavio.NetworkAccessClient.Common.Config.AuthClientSettings; $s.CompanyName = 'Acme'\n$s | Set-AuthClientSettings; Get-AuthClientSettings");
            Assert.Equal("Acme", r.Output.Single().Properties["CompanyName"].Value);
            // The stored settings file must not hold the company name in clear text.
            Assert.DoesNotContain("Acme", File.ReadAllText(Path.Combine(nac.Dir, "NACSettings.dat")));
            // Saving sends the service a Reload Configuration message, which the service writes to
            // its log.
            Assert.Contains("message {\"text\":\"Reload Configuration\"}", nac.ServiceLog);
            // written with another master password, the file cannot be read
            r = nac.Run("$s = New-Object Obsavio.NetworkAccessClient.Common.Config.AuthClientSettings\nSet-AuthClientSettings $s -MasterPassword $pw; Get-AuthClientSettings");
            Assert.Equal(new[] { "FailedToReadSettingsFile" }, r.Ids);
            // written under the stored master password, it is read back under it
            r = nac.Run("Set-MasterPassword -MasterPassword $pw\n$s = New-Object Obsavio.NetworkAccessClient.Common.Config.AuthClientSettings; $s.CompanyName = 'Acme 2'\nSet-AuthClientSettings $s -MasterPassword $pw; Get-AuthClientSettings");
            Assert.Equal("Acme 2", r.Output.Single().Properties["CompanyName"].Value);
        }

        [Theory]
        [InlineData("CompanyName", 65, "The company name")]
        [InlineData("NACUserName", 65, "The NAC user name")]
        [InlineData("ConnectionProfileAuthUserName", 65, "The connection profile user name")]
        [InlineData("CredentialApiToken", 257, "The credential API token")]
        public void AuthClientSettingsLongerThanTheirLimitAreRefused(string field, int length, string message)
        {
            using Nac nac = new Nac();
            // 'x' * n is PowerShell string repetition, so the field gets n characters; for
            // CompanyName, that is 65 x's.
            Nac.Result r = nac.Run($"$s = New-Object Obsavio.NetworkAccessClient.Common.Config.AuthClientSettings; $s.CredentialApiUrl = 'https://api'; $s.{field} = 'x' * {length}\n$s | Set-AuthClientSettings");
            Assert.Contains($"ERROR: {message} is longer than the maximum length", r.Console);
            // A refused save must leave no settings file behind.
            Assert.False(File.Exists(Path.Combine(nac.Dir, "NACSettings.dat")));
        }
    }
}
