/*
 * Represents one saved connection to an Acumatica site and tenant. It builds OData endpoint URLs
 * and keeps credentials under the current user's registry key. Identifier strings come from the
 * URL, tenant, auth method and user name; they are cached and cleared whenever one of those inputs
 * changes. They also name the registry values, so Url, Tenant and UseOAuth must be set before
 * SaveCredentialsToRegistry, LoadCredentialsFromRegistry or the offline-hash checks run.
 * Credentials are stored in protected form, and a salted SHA-256 hash of the basic-auth password
 * is kept separately for offline login checks.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using Flurl;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Validation;

namespace Talbevia.Reports.ExcelInterop.Connection
{
    public class AcumaticaConnection : IAcumaticaConnection
    {
        /// <summary>
        /// Combined with the registry value name to form the extra key passed to Protect and
        /// Unprotect. Save and load must build it identically, or GetCredentialFromRegistry cannot
        /// read the data and returns null.
        /// </summary>
        private const string _randomKey = "<ENTROPY_KEY_PLACEHOLDER>";
        private const string _savedConnectionsRegistryKeyPath = @"Software\Talbevia\Talbevia Reports\Connections";
        /// <summary>
        /// Offline password hashes live in a subkey of the saved-connections key, under the same
        /// value names as the protected credentials.
        /// </summary>
        private const string _offlineCredentialsCacheRegistryKeyPath =  _savedConnectionsRegistryKeyPath + @"\OfflineCredentialsCache";

        /// <summary>
        /// Joins the token JSON and user name, or the user name and password, into one stored
        /// string. LoadCredentialsFromRegistry splits on the same char, so a part containing it
        /// would produce extra pieces.
        /// </summary>
        private const char _serializedDataPartsSeparator = '\u0000';

        /// <summary>
        /// Affects only ODataBaseUrl and ODataV4BaseUrl; the GI API URL and the identifiers ignore
        /// it.
        /// </summary>
        public bool MultiTenantSite { get; set; } = true;

        public AcumaticaConnection()
        {
        }

        public AcumaticaConnection(string name, string url, string tenant, string username, string password, ConnectionStatus status)
        {
            Name = name;
            Url = url;
            Tenant = tenant;
            Username = username;
            Password = password;
            Status = status;
        }

        public string Name { get; set; }

        private string _url;
        /// <summary>
        /// The setters of Url, Tenant, UseOAuth and Username clear both cached identifiers;
        /// Password and MultiTenantSite do not, because neither is part of an identifier.
        /// </summary>
        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                InvalidateIdentifier();
            }
        }

        private string _tenant;
        public string Tenant
        {
            get => _tenant;
            set
            {
                _tenant = value;
                InvalidateIdentifier();
            }
        }

        private bool _useOAuth;
        public bool UseOAuth
        {
            get => _useOAuth;
            set
            {
                _useOAuth = value;
                InvalidateIdentifier();
            }
        }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                InvalidateIdentifier();
            }
        }

        public string Password { get; set; }

        public Guid ID { get; set; }

        private string _identifierWithoutUserName;
        /// <summary>
        /// Lazily computed and cached. It is empty when Url or Tenant is empty or Url is not an
        /// absolute URI. Otherwise it joins the host and absolute path of the lowercased URL, with
        /// RemoveTrailingSlash applied, then "@" and the lowercased tenant, and passes the result
        /// through MakeValidFileName.
        /// </summary>
        public string IdentifierWithoutUsername
        {
            get
            {
                if (_identifierWithoutUserName != null)
                    return _identifierWithoutUserName;

                if (string.IsNullOrEmpty(Url) ||
                    string.IsNullOrEmpty(Tenant) ||
                    !Uri.IsWellFormedUriString(Url, UriKind.Absolute))
                {
                    _identifierWithoutUserName = string.Empty;
                }
                else
                {
                    var parsedUri = new Uri(Url.ToLowerInvariant());

                    _identifierWithoutUserName = SanitizeFilenameService.MakeValidFileName(parsedUri.Host +
                                                                                   parsedUri.AbsolutePath
                                                                                       .RemoveTrailingSlash() + "@" +
                                                                                   Tenant.ToLowerInvariant());
                }

                return _identifierWithoutUserName;
            }
        }

        private string _identifier;
        public string Identifier
        {
            get
            {
                if (_identifier != null)
                    return _identifier;

                var identifierWithoutUsername = IdentifierWithoutUsername;

                // Needs a non-empty base plus either OAuth or a user name. With OAuth and a null
                // Username the suffix is "@SSO", so SSO logins without a user name still get a
                // stable identifier.
                _identifier = !String.IsNullOrEmpty(identifierWithoutUsername) && (UseOAuth || !String.IsNullOrEmpty(Username)) ?
                       SanitizeFilenameService.MakeValidFileName(identifierWithoutUsername + @"@" + (Username ?? "SSO")) : 
                       string.Empty;

                return _identifier;
            }
        }

        private void InvalidateIdentifier()
        {
            _identifierWithoutUserName = null;
            _identifier = null;
        }

        public string ODataBaseUrl => CreateODataUrl();

        public string ODataV4BaseUrl => CreateODataUrl("V4");

        /// <summary>
        /// EnsureTrailingSlash is applied to Url, then "OData", the postfix and "/" are appended,
        /// and the tenant plus "/" only when MultiTenantSite is set. With postfix "V4" and tenant
        /// "T" the tail is "ODataV4/T/".
        /// </summary>
        private string CreateODataUrl(string oDataPostfix="")
        {
            return (Url.EnsureTrailingSlash() + "OData" + oDataPostfix + "/")
                        .AppendIf(MultiTenantSite, Tenant + "/");
        }

        public string ODataV3MetadataUri => Flurl.Url.Combine(ODataBaseUrl, "$metadata");

        /// <summary>
        /// Always includes the tenant in a "t/{tenant}" segment, whatever MultiTenantSite says.
        /// </summary>
        public string ODataGiApiV4BaseUrl => Url.EnsureTrailingSlash() + "t/" + Tenant + "/api/odata/gi/";

        public string ODataGiApiV4MetadataUri => Flurl.Url.Combine(ODataGiApiV4BaseUrl, "$metadata");

        /// <summary>
        /// Bear in mind, that if this is set to true, the credentials will be stored and can be loaded through <see cref="LoadCredentialsFromRegistry"/>
        /// </summary>
        public bool RememberMe { get; set; }

        public ConnectionStatus Status { get; set; }

        public AcumaticaPrincipal Token { get; set; }

        public bool CanConnect
        {
            get
            {
                // With OAuth only a token matters. Otherwise "&&" binds tighter than "||": either
                // a remembered non-empty password, or both user name and password non-blank.
                if (UseOAuth)
                    return Token != null;

                return RememberMe && !string.IsNullOrEmpty(Password) || (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password));
            }
        }

        /// <summary>
        /// Each site and tenant gets one value per auth method, not per user, so saving for another
        /// user overwrites the previous user's entry.
        /// </summary>
        private string SsoSavedCredentialsRegistryValue => IdentifierWithoutUsername + "SSO";
        private string BasicSavedCredentialsRegistryValue => IdentifierWithoutUsername;
        private string SavedCredentialsRegistryValue => UseOAuth ? SsoSavedCredentialsRegistryValue : BasicSavedCredentialsRegistryValue;

        public void SaveCredentialsToRegistry()
        {
            string data;

            if (UseOAuth)
            {
                // OAuth stores the serialized token, followed by the separator and user name when
                // one is set. Without RememberMe an empty string is still protected and written,
                // replacing any earlier token.
                data = RememberMe
                    ? (Username == null
                        ? JsonConvert.SerializeObject(Token)
                        : $"{JsonConvert.SerializeObject(Token)}{_serializedDataPartsSeparator}{Username}")
                    : String.Empty;
            }
            else
            {
                // Basic auth always stores the user name. The password is stored only with
                // RememberMe; otherwise the part after the separator is empty.
                data = $"{Username}{_serializedDataPartsSeparator}{(RememberMe ? Password : string.Empty)}";

                using (var offlineCredentialsKey = Registry.CurrentUser.OpenSubKey(_offlineCredentialsCacheRegistryKeyPath, writable: true)
                                                   ?? Registry.CurrentUser.CreateSubKey(_offlineCredentialsCacheRegistryKeyPath))
                {
                    Validate.IsNotNull(offlineCredentialsKey, nameof(offlineCredentialsKey));

                    // The offline hash is written on every basic-auth save, whether or not
                    // RememberMe is set.
                    offlineCredentialsKey.SetValue(SavedCredentialsRegistryValue,
                        GetSaltedHashBase64(Password, SavedCredentialsRegistryValue));
                }
            }

            EncryptAndStoreCredentials(data);
            // Runs after storing, and only when RememberMe is set. It removes the other auth
            // method's value for the same site and tenant.
            DeleteAlternativeAuthenticationMethodStoredCredentialsIfNeeded();
        }

        private void DeleteAlternativeAuthenticationMethodStoredCredentialsIfNeeded()
        {
            if (!RememberMe)
                return;

            using var savedConnectionsKey = Registry.CurrentUser.OpenSubKey(_savedConnectionsRegistryKeyPath, writable: true);

            if (savedConnectionsKey is null)
                return;

            savedConnectionsKey.DeleteValue(UseOAuth ? BasicSavedCredentialsRegistryValue : SsoSavedCredentialsRegistryValue, throwOnMissingValue: false);
        }

        private void EncryptAndStoreCredentials(string data)
        {
            using (var savedConnectionsKey = Registry.CurrentUser.CreateSubKey(_savedConnectionsRegistryKeyPath))
            {
                Validate.IsNotNull(savedConnectionsKey, nameof(savedConnectionsKey));

                // The entropy and the value name are both derived from
                // SavedCredentialsRegistryValue, so changing Url, Tenant or UseOAuth between save
                // and load makes the data unfindable.
                savedConnectionsKey.SetValue(SavedCredentialsRegistryValue,
                    data.Protect(_randomKey + SavedCredentialsRegistryValue, DataProtectionScope.CurrentUser));
            }
        }

        /// <summary>
        /// True only when a non-empty hash exists under the current method's value name. It does
        /// not check whether the hash matches.
        /// </summary>
        public bool IsOfflinePasswordHashAvailableForLogin()
        {
            using var offlineCredentialsKey = Registry.CurrentUser.OpenSubKey(_offlineCredentialsCacheRegistryKeyPath, writable: true);

            if (offlineCredentialsKey == null)
            {
                return false;
            }

            var hashedPassword = (string)offlineCredentialsKey.GetValue(SavedCredentialsRegistryValue);

            return !String.IsNullOrEmpty(hashedPassword);
        }

        public bool IsPasswordHashEqualToOfflinePasswordHash()
        {
            var offlineCredentialsKey = Registry.CurrentUser.OpenSubKey(_offlineCredentialsCacheRegistryKeyPath, writable: true);

            if (offlineCredentialsKey == null)
            {
                return false;
            }

            var offlinePasswordHash = (string)offlineCredentialsKey.GetValue(SavedCredentialsRegistryValue);

            if (String.IsNullOrEmpty(offlinePasswordHash))
            {
                return false;
            }

            // Rehashes the current Password with the value name as salt. The result matches only
            // if both the password and the site, tenant and method are unchanged since the save.
            var passwordHash = GetSaltedHashBase64(Password, SavedCredentialsRegistryValue);

            return offlinePasswordHash == passwordHash;
        }


        /// <summary>
        /// Appends the salt's UTF-8 bytes after the text's bytes, hashes them with SHA-256 and
        /// Base64-encodes the result. For text "ab" and salt "x" the hashed buffer is the three
        /// bytes of "abx". The output is always 44 characters, the Base64 form of 32 bytes.
        /// </summary>
        private static string GetSaltedHashBase64(string text, string salt)
        {
            var sha256 = new SHA256CryptoServiceProvider();
            var textBytes = Encoding.UTF8.GetBytes(text);
            var saltBytes = Encoding.UTF8.GetBytes(salt);
            var retval = new byte[textBytes.Length + saltBytes.Length];
            for (int i = 0; i < textBytes.Length; ++i)
                retval[i] = textBytes[i];

            for (int i = 0; i < saltBytes.Length; ++i)
                retval[textBytes.Length + i] = saltBytes[i];

            return Convert.ToBase64String(sha256.ComputeHash(retval));
        }

        public void LoadCredentialsFromRegistry()
        {
            var data = GetCredentialFromRegistry(SavedCredentialsRegistryValue);

            // Nothing stored or unreadable leaves every property unchanged.
            if (data is null)
                return;

            if (UseOAuth)
            {
                string username = null;
                AcumaticaPrincipal storedPrincipal;

                // Malformed JSON is swallowed and returns early before any property is touched, so
                // a partial load never happens.
                try
                {
                    var splitData = data.Split(_serializedDataPartsSeparator);

                    storedPrincipal = JsonConvert.DeserializeObject<AcumaticaPrincipal>(splitData[0]);

                    if (splitData.Length > 1)
                        username = splitData[1];
                }
                catch
                {
                    return;
                }

                Username = username;
                Token = storedPrincipal;
                // RememberMe follows whether a principal came back, so a stored value that
                // deserializes to null switches it off.
                RememberMe = storedPrincipal != null;
            }
            else
            {
                var splittedValues = data.Split(_serializedDataPartsSeparator);
                // Anything other than exactly two parts is ignored and leaves the current values
                // in place.
                if (splittedValues.Length != 2)
                    return;

                Username = splittedValues[0];
                Password = splittedValues[1];

                // An empty stored password means the earlier save was made without RememberMe.
                RememberMe = !(string.IsNullOrEmpty(Password));
            }
        }

        /// <summary>
        /// Goes through the destination's setters, so its cached identifiers are cleared. ID is not
        /// copied.
        /// </summary>
        public void CopyTo(AcumaticaConnection destination)
        {
            destination.Name = Name;
            destination.Url = Url;
            destination.MultiTenantSite = MultiTenantSite;
            destination.Tenant = Tenant;
            destination.Username = Username;
            destination.Password = Password;
            destination.UseOAuth = UseOAuth;
            destination.RememberMe = RememberMe;
            destination.Token = Token;
            destination.Status = Status;
        }

        // Allows control of the value that is returned in the Selected Property of a listbox control
        public override string ToString()
        {
            return Name;
        }

        public void EnsureNotDisconnected()
        {
            // Only Disconnected throws; Offline and every other status pass.
            if (Status is ConnectionStatus.Disconnected)
                throw new ConnectionDisconnectedException(this);
        }

        /// <summary>
        /// Returns null when the key or the value is missing or blank, or when Unprotect throws
        /// CryptographicException. Callers therefore treat data that cannot be read the same as
        /// absent data.
        /// </summary>
        internal static string GetCredentialFromRegistry(string value)
        {
            using (var savedConnectionsKey = Registry.CurrentUser.OpenSubKey(_savedConnectionsRegistryKeyPath, writable: false))
            {
                if (savedConnectionsKey == null)
                    return null;

                var protectedData = (string)savedConnectionsKey.GetValue(value);

                if (string.IsNullOrWhiteSpace(protectedData))
                    return null;

                try
                {
                    return protectedData.Unprotect(_randomKey + value, DataProtectionScope.CurrentUser);
                }
                catch (CryptographicException)
                {
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Holds the token data that is serialized into the registry for OAuth connections; the
    /// parameterless constructor lets JsonConvert rebuild it on load.
    /// </summary>
    public class AcumaticaPrincipal
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ExpiresAt { get; set; }

        public AcumaticaPrincipal()
        { }

        public AcumaticaPrincipal(BearerToken bearerToken)
        {
            AccessToken = bearerToken.AccessToken;
            RefreshToken = bearerToken.RefreshToken;
            // ExpiresIn counts seconds from the moment of construction, so 3600 gives an ExpiresAt
            // one hour after now in UTC.
            ExpiresAt = DateTime.UtcNow.AddSeconds(bearerToken.ExpiresIn);
        }
    }

    /// <summary>
    /// The JsonProperty names bind the snake_case fields of an OAuth token response to these
    /// properties.
    /// </summary>
    public class BearerToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
