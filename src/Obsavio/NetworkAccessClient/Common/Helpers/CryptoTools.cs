/*
 * Converts text to and from SecureString, giving null for null both ways.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    public static class CryptoTools
    {
        public static string SecStringToString(SecureString value) => value.ToPlainText();

        /// <summary>The text held by the SecureString; null for null.</summary>
        public static string ToPlainText(this SecureString value)
        {
            if (value == null) return null;
            // The unmanaged copy is zeroed and freed in the finally block, even when reading it
            // throws.
            System.IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
            try { return Marshal.PtrToStringUni(ptr); }
            finally { Marshal.ZeroFreeGlobalAllocUnicode(ptr); }
        }

        public static SecureString ToSecureString(this string value)
        {
            if (value == null) return null;
            SecureString s = new SecureString();
            foreach (char c in value) s.AppendChar(c);
            // The result is read-only, so callers cannot append to it or clear it.
            s.MakeReadOnly();
            return s;
        }
    }
}
