using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Obsavio.NetworkAccessClient.Common.Dialogs;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    public static class PermissionsUtils
    {
        /// <summary>True for root, or for an elevated Windows process.</summary>
        public static bool RunningAsAdmin() => Environment.IsPrivilegedProcess;
    }

    public static class CloneableTool
    {
        public static class ObjectTools
        {
            /// <summary>Identities are values, so the copy is the value itself.</summary>
            public static VPNIdentities CloneVPNIdentity(VPNIdentities identity) => identity;
        }
    }

    public class CurrentUser
    {
        public string UserName { get; } = Environment.UserName;
    }

    /// <summary>Where the client keeps its files, what it is called, and its approved certificate authorities.</summary>
    public class SecurityConfig
    {
        public string AbstractConfigStorageDir => NacConfiguration.StorageDir;
        /// <summary>The client app's process name, taken from the app's file name.</summary>
        public string ClientName => Path.GetFileNameWithoutExtension(CalvaToPaths.ObsavioClientLocation);
        public string SvcName => $"{ClientName}-service";

        /// <summary>Adds the certificate to the approved certificate authorities, or renews it there.</summary>
        public bool UpdateCACert(X509Certificate2 cert)
        {
            List<AppApprovedCertificateAuthority> cas = NacConfiguration.CurrentSettings.cas;
            cas.RemoveAll(ca => ca.id == cert.Thumbprint);
            cas.Add(new AppApprovedCertificateAuthority
            {
                id = cert.Thumbprint,
                subject = cert.Subject,
                not_after = cert.NotAfter,
                certificate = Convert.ToBase64String(cert.Export(X509ContentType.Cert))
            });
            return NacConfiguration.SaveSettings(cas) == 0;
        }

        public List<AppApprovedCertificateAuthority> GetCACert() => NacConfiguration.CurrentSettings.cas;
    }

    public class SecurityHelper
    {
        /// <summary>The settings that belong to one user; the rest are the machine's.</summary>
        private static readonly string[] UserSettings = { nameof(ConfigurationSettings.Username), nameof(ConfigurationSettings.Password), nameof(ConfigurationSettings.VPNCredentials) };

        public SecurityConfig SecurityConfig { get; } = new SecurityConfig();
        public CurrentUser CurrentUserEffective { get; } = new CurrentUser();
        public bool SecIsWindows => OperatingSystem.IsWindows();

        /// <summary>False when a master password is given and does not match the stored one.</summary>
        public bool Init(bool isAdmin, SecureString masterPassword) =>
            masterPassword == null || NacConfiguration.CheckMasterPassword(masterPassword);

        /// <summary>The machine's settings, or with machine false the current user's, as JSON.</summary>
        public string ToStringAppConfig(bool machine)
        {
            JsonObject all = SettingsAsJson();
            foreach (string key in all.Select(p => p.Key).ToList())
                if (UserSettings.Contains(key) == machine) all.Remove(key);
            return NacConfiguration.ToJson(all);
        }

        /// <summary>The inverse of ToStringAppConfig: each setting the JSON holds replaces the stored one.</summary>
        public void ApplyAppConfig(string json)
        {
            JsonObject current = SettingsAsJson();
            foreach (var setting in JsonNode.Parse(json).AsObject())
                current[setting.Key] = setting.Value?.DeepClone();
            NacConfiguration.Replace(NacConfiguration.FromJson<ConfigurationSettings>(current.ToJsonString()));
        }

        private static JsonObject SettingsAsJson() => System.Text.Json.JsonSerializer.SerializeToNode(NacConfiguration.CurrentSettings).AsObject();

        /// <summary>When no default certificate authority is set, offers the newest approved one.</summary>
        public void CheckForDefaultCAPrompt()
        {
            ConfigurationSettings settings = NacConfiguration.CurrentSettings;
            AppApprovedCertificateAuthority newest = settings.cas.LastOrDefault();
            if (newest == null || settings.cas.Any(ca => ca.id == settings.default_ca)) return;
            if (ConsoleDialog.Confirm($"No default certificate authority is set. Make {newest.subject} the default?"))
            {
                settings.default_ca = newest.id;
                NacConfiguration.SaveOrThrow();
            }
        }
    }
}
