/*
 * Tests adding, listing, changing, removing, exporting and importing VPN profiles, each test with
 * a fresh Nac. AddTwo adds office with the Current context and lab with context None, so they get
 * IDs 1 and 2. Interactive imports go through RunTty. The last test runs as another user to check
 * that a context loaded by name is refused to that user.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Obsavio.NetworkAccessClient.Tests
{
    [Collection("nac")]
    public class VPNProfileTests
    {
        /// <summary>
        /// $null = keeps the added profiles out of Output, so each test sees only the objects from
        /// its own commands.
        /// </summary>
        private const string AddTwo =
            "$null = Add-VPNProfile -Description office -Context $C -AuthType UserPassword -ServerAddress 127.0.0.1:4430 -MasterPassword $pw\n" +
            "$null = Add-VPNProfile -Description lab -Context ([Obsavio.NetworkAccessClient.Common.Config.VPNProfileContext]::None) -AuthType Cert -ServerAddress 127.0.0.1:4431 -MasterPassword $pw\n";

        private static string[] Descriptions(Nac.Result r) => r.Output.Select(o => (string)o.Properties["Description"].Value).ToArray();

        [Fact]
        public void AddedProfilesAreFoundByIdAllAndContext()
        {
            using Nac nac = new Nac();
            Nac.Result added = nac.Run("Add-VPNProfile office $C UserPassword 127.0.0.1:4430 -MasterPassword $pw");
            // Add-VPNProfile returns the new profile, and the first profile gets ID 1.
            Assert.Equal(1, added.Output.Single().Properties["ID"].Value);
            nac.Run("$null = Add-VPNProfile -Description lab -Context ([Obsavio.NetworkAccessClient.Common.Config.VPNProfileContext]::None) -AuthType Cert -ServerAddress 127.0.0.1:4431 -MasterPassword $pw");
            Assert.Equal(new[] { "lab" }, Descriptions(nac.Run("Get-VPNProfile -ID 2")));
            Assert.Equal(new[] { "office", "lab" }, Descriptions(nac.Run("Get-VPNProfile -All")));
            // a Context of None stands for Current
            Assert.Equal(new[] { "office" }, Descriptions(nac.Run("Get-VPNProfile -Context ([Obsavio.NetworkAccessClient.Common.Config.VPNProfileContext]::None)")));
        }

        [Fact]
        public void ChangedProfilePipedToSetIsSaved()
        {
            using Nac nac = new Nac();
            // The change made on the object from Get-VPNProfile is saved only by piping it to
            // Set-VPNProfile.
            Nac.Result r = nac.Run(AddTwo + "$p = Get-VPNProfile -ID 1; $p.Description = 'head office'; $p | Set-VPNProfile; Get-VPNProfile -ID 1");
            Assert.Equal(new[] { "head office" }, Descriptions(r));
        }

        [Fact]
        public void AddSetAndRemoveRefuseAWrongMasterPassword()
        {
            using Nac nac = new Nac();
            Nac.Result r = nac.Run(AddTwo + "Set-MasterPassword -MasterPassword $pw\n$bad = ConvertTo-SecureString 'bad' -AsPlainText -Force\n" +
                "Add-VPNProfile -Description x -Context $C -AuthType Cert -ServerAddress h -MasterPassword $bad\n" +
                "Get-VPNProfile -ID 1 | Set-VPNProfile -MasterPassword $bad\nRemove-VPNProfile -ID 1 -MasterPassword $bad\n" +
                "(Get-VPNProfile -All).Count");
            // Two of the three calls report a master password mismatch and one fails with the
            // gate's message; the count of 2 shows nothing was added or removed.
            Assert.Equal(2, r.Errors.Count(e => e.Exception.Message.Contains("master password does not match")));
            Assert.Contains("Security Helper Init Returned Fail", r.Messages);
            Assert.Equal(2, r.Output.Single().BaseObject);
        }

        [Fact]
        public void RemoveTakesTheProfileByIdOrAllOfAContextWithItsCredentials()
        {
            using Nac nac = new Nac();
            // Seeds stored credentials for office's server address before any profile exists.
            File.WriteAllText(Path.Combine(nac.Dir, "settings.json"), "{\"VPNCredentials\":{\"127.0.0.1:4430\":{\"UserName\":\"bob\"}}}");
            Nac.Result r = nac.Run(AddTwo + "Remove-VPNProfile\nRemove-VPNProfile -ID 9\n(Get-VPNProfile -All).Count\n" +
                "Remove-VPNProfile -All -Context $C\nGet-VPNProfile -All");
            // A call with no selector and a call with an unknown ID each give one error, in this
            // order.
            Assert.Equal(new[] { "-ID or -All required!", "no VPN profile with given ID" }, r.Errors.Select(e => e.Exception.Message));
            Assert.Equal(2, r.Output[0].BaseObject);
            // After the context's profiles are removed, only lab is listed.
            Assert.Equal(new[] { "lab" }, r.Output.Skip(1).Select(o => (string)o.Properties["Description"].Value));
            // Removing profiles without -DeleteCredentials keeps the stored user name.
            Assert.Contains("bob", nac.Settings);
            // Adding the two again gives office ID 3, so removing it with -DeleteCredentials also
            // drops the credentials for its server.
            nac.Run(AddTwo + "Remove-VPNProfile -ID 3 -DeleteCredentials");
            Assert.DoesNotContain("bob", nac.Settings);
        }

        [Fact]
        public void ExportWritesTheLoadedContextForItsIdOnly()
        {
            using Nac nac = new Nac();
            string file = Path.Combine(nac.Dir, "export.json");
            // ID 0 writes the loaded context's profiles to the file; ID 1 and ID 3 give the two
            // errors checked below, in that order.
            Nac.Result r = nac.Run(AddTwo + $"Export-VPNProfile -ID 0 -OutputFile {file}\nExport-VPNProfile -ID 1 -OutputFile {file}.1\nExport-VPNProfile -ID 3 -OutputFile {file}.3");
            Assert.Contains("\"office\"", File.ReadAllText(file));
            // The export must hold office and not lab.
            Assert.DoesNotContain("\"lab\"", File.ReadAllText(file));
            Assert.Equal(new[] { "Requested VPN Profile Context and Current Context differ. This is a bug.", "ID Provided for parameter -ID is not valid" }, r.Errors.Select(e => e.Exception.Message));
        }

        [Fact]
        public void ImportSavesTheExportedProfilesAfterThePrompt()
        {
            using Nac nac = new Nac();
            string file = Path.Combine(nac.Dir, "export.json");
            nac.Run(AddTwo + $"Export-VPNProfile -OutputFile {file}\nRemove-VPNProfile -All");
            // A bare Enter answers the import prompt, and the last description printed must be
            // office.
            string screen = nac.RunTty($"Import-VPNProfile -InputFile {file} -Context $C\n(Get-VPNProfile -All).Description", "\r");
            Assert.EndsWith("office\n", screen);
        }

        [Fact]
        public void AddAndImportOfAnAdminOnlyContextAreRefusedToAnotherUser()
        {
            using Nac nac = new Nac();
            string file = Path.Combine(nac.Dir, "export.json");
            // A context loaded by name, which the test expects to be refused to the nobody user.
            string admin = "([Obsavio.NetworkAccessClient.Common.Config.VPNProfileContext]::Load('LocalVPNWithCustomServiceFromSystemDir'))";
            // As the test's own user: exports the profiles, serializes the named context to a
            // second file, and removes all profiles.
            nac.Run(AddTwo + $"Export-VPNProfile -OutputFile {file}\nRemove-VPNProfile -All\n$null = Add-VPNProfile machine {admin} Cert h -MasterPassword $pw\n{admin}.Serialize('{file}.admin'); Remove-VPNProfile -All");
            string screen = nac.RunTty($"Import-VPNProfile -InputFile {file} -Context {admin}\nImport-VPNProfile -InputFile {file}.admin -Context $C\n" +
                $"Add-VPNProfile machine {admin} Cert h -MasterPassword $pw", "\r\r", asNobody: true);
            // Each of the three commands must be refused with the same message, counted by
            // splitting the screen text on it.
            Assert.Equal(3, screen.Split("Cmdlet Execution Permission(s) Denied").Length - 1);
            // None of the refused calls left a saved profile.
            Assert.Empty(nac.Run("Get-VPNProfile -All").Output);
        }
    }
}
