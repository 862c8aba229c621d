using System;
using System.Security.Cryptography;
using System.Text;

namespace Talbevia.Reports.ExcelInterop.Connection
{
    /// <summary>
    /// Windows data protection for text kept in the registry: the text is encrypted as UTF-8 and
    /// stored as Base64.
    /// </summary>
    public static class DataProtectionExtensions
    {
        public static string Protect(this string data, string entropy, DataProtectionScope scope)
        {
            var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), Encoding.UTF8.GetBytes(entropy), scope);
            return Convert.ToBase64String(protectedBytes);
        }

        /// <exception cref="CryptographicException">The text was not protected with this entropy
        /// and scope, or is not protected data at all.</exception>
        public static string Unprotect(this string protectedData, string entropy, DataProtectionScope scope)
        {
            byte[] protectedBytes;
            try
            {
                protectedBytes = Convert.FromBase64String(protectedData);
            }
            catch (FormatException exception)
            {
                throw new CryptographicException("The text is not protected data.", exception);
            }

            return Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedBytes, Encoding.UTF8.GetBytes(entropy), scope));
        }
    }
}
