using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.Licensing
{
    /// <summary>
    /// A licence for one ERP server URL (or, for a wildcard licence, every instance on its host),
    /// as cached in a file named by <see cref="GetLicenseFileNameFromUrl"/>.
    /// </summary>
    public class License
    {
        /// <summary>
        /// A cached licence older than this is downloaded again.
        /// </summary>
        private static readonly TimeSpan RefreshInterval = TimeSpan.FromDays(1);

        private const string FileExtension = ".lic";
        private const string WildcardSuffix = ".wildcard";

        public License(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
        public DateTime LastRefreshDate { get; set; }
        public string Licensee { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Hex-encoded RSA (PKCS#1 v1.5, SHA-256) signature over <see cref="GetSignedContent"/>.
        /// </summary>
        public string Signature { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        /// <summary>
        /// True only when the signature verifies against the licensing server's public key
        /// (the LicenseVerificationKey resource, an RSA key in XML form). A missing key, a
        /// missing or malformed signature, or any change to the signed fields makes the licence
        /// invalid.
        /// </summary>
        public bool IsValid()
        {
            var publicKeyXml = Resources.LicenseVerificationKey;
            if (string.IsNullOrWhiteSpace(publicKeyXml) || Licensee == null || Url == null)
                return false;

            var signature = TryParseHex(Signature);
            if (signature == null || signature.Length == 0)
                return false;

            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(publicKeyXml);
                    // A private key in the resource would mean the key has leaked; it is refused.
                    if (!rsa.PublicOnly)
                        return false;

                    var content = Encoding.UTF8.GetBytes(GetSignedContent());
                    return rsa.VerifyData(content, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the cached copy is older than a day, or dated in the future (a changed
        /// clock), so it is downloaded again.
        /// </summary>
        public bool NeedsRefresh()
        {
            var now = LastRefreshDate.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now;
            var age = now - LastRefreshDate;
            return age < TimeSpan.Zero || age >= RefreshInterval;
        }

        /// <summary>
        /// The cache (and download) file name for a server URL. The scheme is ignored and host and
        /// path are lower-cased, so "https://Erp.Example.com/2021R2/" and
        /// "http://erp.example.com/2021r2" share a file; a non-default port is kept. The wildcard
        /// name covers every instance path on the host.
        /// E.g. "https://erp.example.com/2021R2" gives "erp.example.com_2021r2.lic", and its
        /// wildcard name is "erp.example.com.wildcard.lic".
        /// </summary>
        public static string GetLicenseFileNameFromUrl(string url, bool isWildcardLicense)
        {
            if (url == null)
                throw new ArgumentNullException(nameof(url));

            if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.Host))
                throw new ArgumentException($"'{url}' is not an absolute server URL.", nameof(url));

            var name = new StringBuilder(Sanitize(uri.Host));
            if (!uri.IsDefaultPort)
                name.Append('_').Append(uri.Port.ToString(CultureInfo.InvariantCulture));

            if (isWildcardLicense)
            {
                name.Append(WildcardSuffix);
            }
            else
            {
                foreach (var segment in uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    name.Append('_').Append(Sanitize(Uri.UnescapeDataString(segment)));
                }
            }

            return name.Append(FileExtension).ToString();
        }

        /// <summary>
        /// The text the signature covers: licensee, URL, then every property as key=value in
        /// ordinal key order, each on its own line ("\n"), encoded as UTF-8.
        /// </summary>
        private string GetSignedContent()
        {
            var content = new StringBuilder();
            content.Append(Licensee).Append('\n');
            content.Append(Url).Append('\n');
            foreach (var property in Properties.OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                content.Append(property.Key).Append('=').Append(property.Value).Append('\n');
            }

            return content.ToString();
        }

        private static string Sanitize(string value)
        {
            var result = new StringBuilder(value.Length);
            foreach (var c in value.ToLowerInvariant())
            {
                result.Append((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '.' || c == '-' ? c : '_');
            }

            return result.ToString();
        }

        private static byte[] TryParseHex(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
                return null;

            hex = hex.Trim();
            if (hex.Length % 2 != 0)
                return null;

            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
                    return null;
            }

            return bytes;
        }
    }
}
