/*
 * The settings file of the auth client (NACSettings): JSON, encrypted with AES-GCM under a key
 * derived from the master password it was written with, or from the stored one when none is given.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public class AuthClientSettings
    {
        public const int MaximumCompanyNameLength = 64;
        public const int MaximumNACUserNameLength = 64;
        public const int MaximumConnectionProfileAuthUserNameLength = 64;
        public const int MaximumCredentialApiTokenLength = 256;

        public string CompanyName { get; set; } = "";
        public string NACUserName { get; set; } = "";
        public string ConnectionProfileAuthUserName { get; set; } = "";
        public string CredentialApiUrl { get; set; } = "";
        public string CredentialApiToken { get; set; } = "";

        /// <summary>Writes the settings encrypted with the new master password when one is given, else with the current one.</summary>
        public void WriteToFile(string path, SecureString masterPassword, SecureString newMasterPassword)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16), nonce = RandomNumberGenerator.GetBytes(12), tag = new byte[16];
            byte[] plain = Encoding.UTF8.GetBytes(NacConfiguration.ToJson(this));
            byte[] cipher = new byte[plain.Length];
            using (AesGcm aes = new AesGcm(AuthClient.AuthClientSettings.Key(newMasterPassword ?? masterPassword, salt), 16))
                aes.Encrypt(nonce, plain, cipher, tag);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, [.. salt, .. nonce, .. tag, .. cipher]);
        }
    }

    public static class AuthClient
    {
        public static string GetSettingsFile() => SettingsFileUtils.GetSettingsFile("NACSettings");

        public static class AuthClientSettings
        {
            /// <summary>Reads the file; throws when it is missing or the password does not open it.</summary>
            public static Config.AuthClientSettings GetFromFile(string path, SecureString masterPassword)
            {
                byte[] all = File.ReadAllBytes(path);
                byte[] plain = new byte[all.Length - 44];
                using (AesGcm aes = new AesGcm(Key(masterPassword, all[..16]), 16))
                    aes.Decrypt(all[16..28], all[44..], all[28..44], plain);
                return NacConfiguration.FromJson<Config.AuthClientSettings>(Encoding.UTF8.GetString(plain));
            }

            /// <summary>The key from the given password; with none given, from the stored master password (the empty one while none is stored).</summary>
            internal static byte[] Key(SecureString password, byte[] salt) =>
                Rfc2898DeriveBytes.Pbkdf2(password.ToPlainText() ?? (NacConfiguration.CurrentSettings.MasterPassword is string stored
                    ? gCore.Encryption.DecryptSecureString(stored.ToSecureString()) : ""), salt, 100_000, HashAlgorithmName.SHA256, 32);
        }
    }

    public static class SettingsFileUtils
    {
        public static string GetSettingsFile(string name) => Path.Combine(NacConfiguration.StorageDir, $"{name}.dat");
    }

    public static class FailureMessages
    {
        public const string FailedToReadSettingsFile = "FailedToReadSettingsFile";
        public const string SettingsCompanyNameMaximumLengthExceeded = "The company name is longer than the maximum length";
        public const string SettingsNACUserNameMaximumLengthExceeded = "The NAC user name is longer than the maximum length";
        public const string SettingsConnectionProfileAuthUserNameMaximumLengthExceeded = "The connection profile user name is longer than the maximum length";
        public const string SettingsCredApiTokenMaximumLengthExceeded = "The credential API token is longer than the maximum length";
        public const string SettingsFileWriteFailure = "The client settings file could not be written";
    }
}
