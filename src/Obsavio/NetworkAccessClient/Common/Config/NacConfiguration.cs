using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Http;
using System.Security;
using System.Text.Json;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public static class NacConfiguration
    {
        public const string MasterPasswordProtector = "master_password_protector";
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };
        private static readonly Dictionary<string, object> _cache = new Dictionary<string, object>();
        private static ConfigurationSettings _current;
        private static DateTime _loadedStamp;
        private static string _loadedFile;

        /// <summary>Every stored setting lives under this folder; OBSAVIO_NAC_CONFIG_DIR points it elsewhere.</summary>
        public static string StorageDir =>
            Environment.GetEnvironmentVariable("OBSAVIO_NAC_CONFIG_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obsavio", "NetworkAccessClient");

        public static string SettingsFile => Path.Combine(StorageDir, "settings.json");

        /// <summary>The settings file, read again whenever another process has written it.</summary>
        public static ConfigurationSettings CurrentSettings
        {
            get
            {
                string file = SettingsFile;
                DateTime stamp = File.GetLastWriteTimeUtc(file);
                if (_current == null || stamp != _loadedStamp || file != _loadedFile)
                {
                    _current = File.Exists(file) ? FromJson<ConfigurationSettings>(File.ReadAllText(file)) : new ConfigurationSettings();
                    _loadedStamp = stamp;
                    _loadedFile = file;
                }
                return _current;
            }
        }

        public static VPNSettings VPN => CurrentSettings.VPN;

        public static VPNProfileContext VPNProfileContext => VPN.VPNProfileContext ?? VPNProfileContext.None;

        public static eConnectionStatus ConnectionStatus => NacClient.VpnGetStatus() switch
        {
            EVPNConnectState.Connected => eConnectionStatus.VPN,
            EVPNConnectState.Connecting => eConnectionStatus.Connecting,
            _ => eConnectionStatus.None
        };

        /// <summary>Writes the settings, of which the changed object is a part; 0 on success.</summary>
        public static int SaveSettings(object changed)
        {
            try
            {
                Directory.CreateDirectory(StorageDir);
                File.WriteAllText(SettingsFile, ToJson(CurrentSettings));
                _loadedStamp = File.GetLastWriteTimeUtc(SettingsFile);
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return 1;
            }
        }

        /// <summary>Stores the settings in place of the current ones.</summary>
        internal static void Replace(ConfigurationSettings settings)
        {
            _current = settings;
            SaveOrThrow();
        }

        /// <summary>SaveSettings for callers that cannot return a code: failure throws.</summary>
        internal static void SaveOrThrow()
        {
            if (SaveSettings(CurrentSettings) != 0)
                throw new IOException($"Cannot save the settings to {SettingsFile}");
        }

        /// <summary>
        /// Keeps a settings object for this session. The master password protector is kept only
        /// when it matches the stored master password; a mismatch returns nonzero.
        /// </summary>
        public static int CacheSettingsObject(string key, bool persist, object value)
        {
            if (key == MasterPasswordProtector && !CheckMasterPassword(value as SecureString ?? new SecureString()))
                return 1;
            _cache[key] = value;
            return persist ? SaveSettings(value) : 0;
        }

        /// <summary>True when no master password is stored, or when the given one matches it.</summary>
        public static bool CheckMasterPassword(SecureString given) => MatchesStored(CurrentSettings.MasterPassword, given);

        /// <summary>True when nothing is stored, or when the given secret matches the stored (encrypted) one.</summary>
        public static bool MatchesStored(string stored, SecureString given) =>
            stored == null || gCore.Encryption.DecryptSecureString(stored.ToSecureString()) == (given.ToPlainText() ?? "");

        /// <summary>
        /// 0 when a policy server answers the test page (AdminLogin, the only test: its admin
        /// login page), or when none is configured.
        /// </summary>
        public static int OnlineTest(NacHttpTestType test)
        {
            var servers = CurrentSettings.ps.storage.policyServers;
            if (servers.Count == 0) return 0;
            using HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            foreach (var server in servers)
            {
                try
                {
                    if (http.GetAsync($"http://{server.address}/admin/login").Result.IsSuccessStatusCode) return 0;
                }
                catch (AggregateException) { }
            }
            return 1;
        }

        public static string ToJson<T>(T value) => JsonSerializer.Serialize(value, JsonOptions);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, JsonOptions);
    }
}
