/*
 * Protects secret strings for storage with Windows DPAPI under the current user's scope and a
 * fixed entropy value, and turns the protected bytes into Base64 text. EncryptString flattens a
 * SecureString to UTF-16 bytes before protecting them. DecryptString reverses each step and wraps
 * the result in a read-only SecureString, so text only round-trips for the same Windows user.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Zenvovex.Common
{
    public static class EncryptConfigs
    {
        /// <summary>
        /// Passed as the optional entropy to both Protect and Unprotect, and data protected with
        /// one value cannot be unprotected with another. Changing it makes earlier stored Base64
        /// unreadable, and DecryptString then yields an empty SecureString.
        /// </summary>
        private static byte[] entropy =
            Encoding.Unicode.GetBytes(@"ENTROPY_PLACEHOLDER");

        // Encrypt the SecureString and encode it into Base64
        public static string EncryptString(SecureString input)
        {
            return Convert.ToBase64String(
                ProtectedData.Protect(
                    Encoding.Unicode.GetBytes(ToInsecureString(input)),
                    entropy,
                    DataProtectionScope.CurrentUser));
        }
        // Decode string from Base64 and decrypt the result into a SecureString
        public static SecureString DecryptString(string encryptedData)
        {
            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    entropy,
                    DataProtectionScope.CurrentUser);
                return ToSecureString(Encoding.Unicode.GetString(decryptedData));
            }
            catch
            {
                // Bad Base64, data from another user and any other failure all give an empty
                // SecureString instead of an exception, so callers cannot tell a failure from an
                // empty secret.
                return new SecureString();
            }
        }
        // Converts a string into a SecureString
        public static SecureString ToSecureString(string input)
        {
            SecureString result = new SecureString();
            foreach (char c in input)
            {
                result.AppendChar(c);
            }
            result.MakeReadOnly();
            return result;
        }

        // Converts a SecureString to a normal string
        public static string ToInsecureString(SecureString input)
        {
            string returnValue = string.Empty;
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                returnValue = Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }
            return returnValue;
        }
    }
}
