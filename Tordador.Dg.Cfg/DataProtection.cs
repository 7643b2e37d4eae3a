/*
 * Encrypts strings for the current Windows user with ProtectedData, using a fixed entropy value,
 * and stores the ciphertext as uppercase hex text. Protect and Unprotect only round-trip for the
 * same user with the same entropy, and either one returns an empty string on any failure.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Tordador.Dg.Cfg
{
    /// <summary>
    /// Protects strings for the current user with the Windows data protection API.
    /// </summary>
    public static class DataProtection
    {
        /// <summary>
        /// UTF-16 encoding, shared by both directions so the decrypted bytes decode back to the
        /// original text.
        /// </summary>
        private static System.Text.UnicodeEncoding enc = new System.Text.UnicodeEncoding();
        private static byte[] aditionalEntropy = Encoding.ASCII.GetBytes("ADDITIONAL_ENTROPY_PLACEHOLDER");

        /// <summary>
        /// Protect data.
        /// </summary>
        public static string Protect(string text)
        {
            try
            {
                return ByteArrayToString(ProtectedData.Protect(enc.GetBytes(text), aditionalEntropy, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unprotect data.
        /// </summary>
        public static string Unprotect(string text)
        {
            try
            {
                var data = ProtectedData.Unprotect(StringToByteArray(text), aditionalEntropy, DataProtectionScope.CurrentUser);
                return enc.GetString(data);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "0AFF"; an empty array
        /// gives an empty string.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            var hex = new StringBuilder(ba.Length * 2);
            for (var i = 0; i < ba.Length; i++)
                hex.Append(ba[i].ToString("X2"));
            return hex.ToString();
        }

        public static byte[] StringToByteArray(string hex)
        {
            // Parses each pair of characters that starts at an even offset as base 16, so "0AFF"
            // yields {0x0A, 0xFF}. With an odd length the last Substring throws, and Unprotect
            // turns that into an empty result.
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

    }
}
