/*
 * VPN profiles. Every profile is stored once in the settings file, tagged with the identity of
 * its context; a VPNProfileContext is the set stored for one identity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// Context is the identity the profile belongs to; null marks a profile with no context, which
    /// GetList and Save treat as its own group.
    /// </summary>
    public class VPNProfile
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public VPNIdentities? Context { get; set; }
        public VPNAuthType AuthType { get; set; }
        public string ServerAddress { get; set; }
        public string CertificateOrLicenseFilePath { get; set; }
        public StoreLocation CertificateStoreLocation { get; set; }
        public StoreName CertificateStoreName { get; set; }
        public string CertificateThumbprint { get; set; }
        public bool PromptForUserAndPassword { get; set; }
    }

    public class VPNProfileContext
    {
        /// <summary>No context: Get-VPNProfile takes Current in its place.</summary>
        public static readonly VPNProfileContext None = new VPNProfileContext();
        /// <summary>The context the console runs in.</summary>
        public static readonly VPNProfileContext Current = new VPNProfileContext { VPNId = VPNIdentities.RemoteVPNWithDefaultServiceFromWorkDir };

        /// <summary>
        /// Null here, as in None, selects or saves the profiles whose Context is null.
        /// </summary>
        public VPNIdentities? VPNId { get; set; }
        public List<VPNProfile> Profiles { get; set; } = new List<VPNProfile>();

        /// <summary>The profiles stored for the identity; empty when nothing is stored.</summary>
        public static VPNProfileContext Load(VPNIdentities identity) => new VPNProfileContext
        {
            VPNId = identity,
            Profiles = NacConfiguration.CurrentSettings.VPNProfiles.Where(p => p.Context == identity).ToList()
        };

        /// <summary>A VPN whose service runs from the system folder is the machine's, for admins only.</summary>
        public bool ThisVPNIsAdminOnly() => VPNId == VPNIdentities.LocalVPNWithCustomServiceFromSystemDir;

        /// <summary>
        /// The file holds VPNId and the profiles; Deserialize reads it back as a detached object
        /// that reaches the settings only through Save.
        /// </summary>
        public void Serialize(string file) => File.WriteAllText(file, NacConfiguration.ToJson(this));

        public static VPNProfileContext Deserialize(string file) => NacConfiguration.FromJson<VPNProfileContext>(File.ReadAllText(file));

        /// <summary>Replaces the profiles stored for this identity with this context's profiles.</summary>
        public void Save()
        {
            // Profiles loaded from the settings are the same objects as those stored, so removing
            // first keeps AddRange from listing them twice: a stored group of 3 that gained 1 ends
            // as 4, not 7.
            List<VPNProfile> stored = NacConfiguration.CurrentSettings.VPNProfiles;
            stored.RemoveAll(p => p.Context == VPNId);
            // Tagging each profile with this context moves a profile taken from another group into
            // this one.
            foreach (VPNProfile p in Profiles) p.Context = VPNId;
            stored.AddRange(Profiles);
            NacConfiguration.SaveOrThrow();
        }

        /// <summary>
        /// "None" when there is no identity, as for VPNProfileContext.None.
        /// </summary>
        public override string ToString() => VPNId?.ToString() ?? "None";
    }

    public class VPNProfiles
    {
        /// <summary>
        /// Each access goes through CurrentSettings, which reloads the file when its write time has
        /// changed, so callers get the live stored list, and changes to it last only after the next
        /// save.
        /// </summary>
        private static List<VPNProfile> Stored => NacConfiguration.CurrentSettings.VPNProfiles;

        public List<VPNProfile> BaseList => Stored;

        public VPNProfile GetProfile(int id) => Stored.FirstOrDefault(p => p.ID == id);

        /// <summary>
        /// A null context, or one without an identity, returns the profiles with a null Context.
        /// </summary>
        public List<VPNProfile> GetList(VPNProfileContext context) => Stored.Where(p => p.Context == context?.VPNId).ToList();

        public VPNProfile AddProfile(string description, VPNProfileContext context, VPNAuthType authType, string serverAddress,
            string certificateOrLicenseFilePath, StoreLocation storeLocation, StoreName storeName, string thumbprint,
            bool promptForUserAndPassword, SecureString masterPassword)
        {
            // The check comes before any change, so a wrong password throws and leaves the
            // settings as they were.
            CheckMasterPassword(masterPassword);
            // The ID is one above the highest over all contexts, so IDs are unique across them:
            // IDs 1 and 4 give 5, an empty list gives 1.
            VPNProfile profile = new VPNProfile
            {
                ID = Stored.Select(p => p.ID).DefaultIfEmpty(0).Max() + 1,
                Description = description,
                Context = context?.VPNId,
                AuthType = authType,
                ServerAddress = serverAddress,
                CertificateOrLicenseFilePath = certificateOrLicenseFilePath,
                CertificateStoreLocation = storeLocation,
                CertificateStoreName = storeName,
                CertificateThumbprint = thumbprint,
                PromptForUserAndPassword = promptForUserAndPassword
            };
            Stored.Add(profile);
            NacConfiguration.SaveOrThrow();
            return profile;
        }

        /// <summary>Stores the changed profile in place of the one with its ID.</summary>
        public void SetProfile(VPNProfile profile, SecureString masterPassword)
        {
            CheckMasterPassword(masterPassword);
            // The master password is checked before the lookup, so a wrong password is reported
            // even for an unknown ID.
            int index = Stored.FindIndex(p => p.ID == profile.ID);
            if (index < 0) throw new ArgumentException("no VPN profile with given ID");
            Stored[index] = profile;
            NacConfiguration.SaveOrThrow();
        }

        /// <summary>Removes the profiles, and with deleteCredentials the credentials cached for their servers.</summary>
        public void RemoveProfiles(IEnumerable<VPNProfile> profiles, bool deleteCredentials, SecureString masterPassword)
        {
            CheckMasterPassword(masterPassword);
            // ToList takes a copy first, so BaseList or a GetList result can be passed in while
            // entries are removed from the stored list.
            foreach (VPNProfile profile in profiles.ToList())
            {
                Stored.RemoveAll(p => p.ID == profile.ID);
                // A null address is skipped, since Dictionary.Remove throws on a null key; an
                // address with no cached credentials is simply not found.
                if (deleteCredentials && profile.ServerAddress != null)
                    NacConfiguration.CurrentSettings.VPNCredentials.Remove(profile.ServerAddress);
            }
            NacConfiguration.SaveOrThrow();
        }

        /// <summary>
        /// CacheSettingsObject compares the password with the stored one and, with persist false,
        /// keeps it for the session without writing the file; when no master password is stored it
        /// passes for any value.
        /// </summary>
        private static void CheckMasterPassword(SecureString masterPassword)
        {
            if (NacConfiguration.CacheSettingsObject(NacConfiguration.MasterPasswordProtector, false, masterPassword) != 0)
                throw new UnauthorizedAccessException("The master password does not match the stored one");
        }
    }
}
