/*
 * Encryption of the stored secrets (master password, VPN server password, cached VPN
 * credentials). CurrentUser encryption is AES with a random key kept in a file in the user's
 * own profile, the same code on every OS.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public enum TypeOfEncyption
    {
        CurrentUser
    }

    public static class gCore
    {
        public static class Encryption
        {
            /// <summary>Encrypts the text and returns the cipher text (base64) as a SecureString.</summary>
            public static SecureString EncryptStringToSecureString(string plainText, TypeOfEncyption type)
            {
                using Aes aes = Aes.Create();
                aes.Key = UserKey();
                byte[] cipher = aes.EncryptCbc(System.Text.Encoding.UTF8.GetBytes(plainText ?? ""), aes.IV);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all).ToSecureString();
            }

            /// <summary>The inverse of EncryptStringToSecureString; throws when the text was not encrypted with this user's key.</summary>
            public static string DecryptSecureString(SecureString cipherText)
            {
                byte[] all = Convert.FromBase64String(cipherText.ToPlainText());
                using Aes aes = Aes.Create();
                aes.Key = UserKey();
                return System.Text.Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
            }

            private static byte[] UserKey()
            {
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Obsavio", "nac.key");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
                    if (!OperatingSystem.IsWindows())
                        File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                }
                return File.ReadAllBytes(file);
            }
        }
    }
}
