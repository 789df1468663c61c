/*
 * Checks how the module stores the master password, the VPN server password and Windows
 * credentials in settings.json, and how the master-password gate handles a wrong password, a
 * console prompt and a different user. Each test makes its own Nac, so every test starts from an
 * empty config dir. The collection attribute keeps the tests from running in parallel, because Nac
 * sets process-wide environment variables.
 */
using System.Linq;
using Xunit;

namespace Obsavio.NetworkAccessClient.Tests
{
    [Collection("nac")]
    public class GateAndStoreTests
    {
        [Fact]
        public void MasterPasswordIsSetEncryptedReportedAndCleared()
        {
            using Nac nac = new Nac();
            // $pw comes from the prelude that Nac puts before every script; the first status call
            // runs before any password is set, so the output reads false then true.
            Nac.Result r = nac.Run("Get-MasterPasswordStatus; Set-MasterPassword -MasterPassword $pw; Get-MasterPasswordStatus");
            Assert.Equal(new object[] { false, true }, r.Output.Select(o => o.BaseObject));
            // The plain password must not appear as a quoted JSON string anywhere in
            // settings.json.
            Assert.DoesNotContain("\"pw\"", nac.Settings);
            // A fresh Run still sees the password set above, because state carries over only
            // through the files in the config dir.
            Assert.Equal(false, nac.Run("Clear-MasterPassword; Get-MasterPasswordStatus").Output.Single().BaseObject);
        }

        [Fact]
        public void VPNServerPasswordIsStoredEncryptedAndWindowsCredentialsAsGiven()
        {
            using Nac nac = new Nac();
            nac.Run("Set-VPNServerPassword -OldPassword $pw -NewPassword (ConvertTo-SecureString 'server-secret' -AsPlainText -Force)");
            nac.Run("Set-WindowsCredentials -Username bob -Password (ConvertTo-SecureString 'win-secret' -AsPlainText -Force)");
            // The stored value must be at least 20 characters of base64 letters or JSON
            // backslash-u escapes, rather than the plain text.
            Assert.Matches("\"VPNServerPassword\": \"[A-Za-z0-9+/\\\\u]{20,}", nac.Settings);
            Assert.DoesNotContain("server-secret", nac.Settings);
            string stored = nac.Settings;
            // The stored password is 'server-secret', so giving 'pw' as the old one must fail, and
            // the failed call must leave the file exactly as it was.
            Nac.Result r = nac.Run("Set-VPNServerPassword -OldPassword $pw -NewPassword $pw");
            Assert.Contains("The old password does not match the stored VPN server password", r.Messages);
            Assert.Equal(stored, nac.Settings);
            // With the right old password the change succeeds, so the stored text differs from the
            // snapshot.
            Assert.Empty(nac.Run("Set-VPNServerPassword -OldPassword (ConvertTo-SecureString 'server-secret' -AsPlainText -Force) -NewPassword $pw").Errors);
            Assert.NotEqual(stored, nac.Settings);
            Assert.Contains("\"Username\": \"bob\"", nac.Settings);
            // Windows credentials, unlike the VPN server password, are kept as the plain text they
            // were given.
            Assert.Contains("\"Password\": \"win-secret\"", nac.Settings);
        }

        [Fact]
        public void VPNSettingsChangedAndPipedBackAreReadBack()
        {
            using Nac nac = new Nac();
            Nac.Result r = nac.Run("$s = Get-VPNSettings; $s.Username = 'alice'; $s | Set-VPNSettings; (Get-VPNSettings).Username");
            Assert.Equal("alice", r.Output.Single().BaseObject);
        }

        [Fact]
        public void GateStopsAWrongMasterPasswordAndLetsTheRightOneRun()
        {
            using Nac nac = new Nac();
            string output = nac.Dir + "/out.json";
            nac.Run("Set-MasterPassword -MasterPassword $pw");
            // With a wrong master password the export must stop at the gate and write no file.
            Nac.Result wrong = nac.Run($"Export-NACAppConfiguration -OutputFile {output} -MasterPassword (ConvertTo-SecureString 'nope' -AsPlainText -Force)");
            Assert.Contains("Security Helper Init Returned Fail", wrong.Messages);
            Assert.False(System.IO.File.Exists(output));
            Nac.Result right = nac.Run($"Export-NACAppConfiguration -OutputFile {output} -MasterPassword $pw");
            Assert.Empty(right.Errors);
            Assert.True(System.IO.File.Exists(output));
        }

        [Fact]
        public void GatePromptsForTheMasterPasswordOnTheConsole()
        {
            using Nac nac = new Nac();
            nac.Run("Set-MasterPassword -MasterPassword $pw");
            // Without -MasterPassword the cmdlet prompts on the terminal, and the typed text shows
            // as asterisks; the missing input path lets the gate's failure be told apart from the
            // import's own exception.
            string screen = nac.RunTty("Import-NACAppConfiguration -InputFile /no/such/file", "nope\r");
            Assert.Contains("****", screen);
            Assert.Contains("Security Helper Init Returned Fail", screen);
            screen = nac.RunTty("Import-NACAppConfiguration -InputFile /no/such/file", "pw\r");
            // With the right password the gate passes and the import itself fails on the missing
            // file.
            Assert.Matches("Importing NAC App Configuration Failed with exception; .*'/no/such/file'", screen);
        }

        [Fact]
        public void GateRefusesAnAdminCmdletToAnotherUser()
        {
            using Nac nac = new Nac();
            // asNobody runs pwsh as another user with no keys typed; the gate must refuse that
            // user and no file is written.
            string screen = nac.RunTty($"Export-NACAppConfiguration -OutputFile {nac.Dir}/out.json -MasterPassword $pw", "", asNobody: true);
            Assert.Contains("An attempt to access the modules [CmdletBinding()] has failed", screen);
            Assert.False(System.IO.File.Exists(nac.Dir + "/out.json"));
        }
    }
}
