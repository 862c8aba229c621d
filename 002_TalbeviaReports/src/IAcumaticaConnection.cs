/*
 * Contract for a server connection: address and endpoint URIs, credentials, tenant, status and
 * token, plus saving and loading credentials in the registry and offline password-hash checks.
 */
using System;

namespace Talbevia.Reports
{
    public interface IAcumaticaConnection
    {
        bool CanConnect { get; }
        Guid ID { get; set; }
        string Identifier { get; }
        string ODataV3MetadataUri { get; }
        string ODataV4MetadataUri { get; }
        bool MultiTenantSite { get; set; }
        string Name { get; set; }
        string ODataBaseUrl { get; }
        string ODataV4BaseUri { get; }
        string Password { get; set; }
        bool RememberMe { get; set; }
        ConnectionStatus Status { get; set; }
        string Tenant { get; set; }
        AcumaticaPrincipal Token { get; set; }
        string Url { get; set; }
        bool UseOAuth { get; set; }
        string Username { get; set; }

        /// <summary>
        /// Takes the concrete AcumaticaConnection as its target, so it cannot copy into another
        /// implementation of this interface.
        /// </summary>
        void CopyTo(AcumaticaConnection destination);
        bool IsOfflinePasswordHashAvailableForLogin();
        bool IsPasswordHashEqualToOfflinePasswordHash();
        void LoadCredentialsFromRegistry();
        void SaveCredentialsToRegistry();
        void EnsureNotDisconnected();
        string ToString();
    }
}
