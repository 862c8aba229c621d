using System;

namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IAcumaticaConnection
{
    /// <summary>
    /// Returns a boolean that indicates that the application has everything it needs to establish a connection regardless of the value returned by <see cref="LoadCredentialsFromRegistry"/>
    /// One special case is when we have no internet, but we can still connect via offline mode
    /// </summary>
    bool CanConnect { get; }

    /// <summary>
    /// Gets or sets the unique identifier of the connection.
    /// </summary>
    /// <value>The unique identifier of the connection.</value>
    Guid ID { get; set; }


    /// <summary>
    /// Gets the unique identifier of the connection.
    /// </summary>
    /// <value>The unique identifier of the connection.</value>
    string Identifier { get; }

    /// <summary>
    /// Gets the metadata URI.
    /// </summary>
    /// <value>The metadata URI.</value>
    string ODataV3MetadataUri { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the site is multi tenant.
    /// </summary>
    /// <value><c>true</c> if the site is multi tenant; otherwise, <c>false</c>.</value>
    bool MultiTenantSite { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    string Name { get; set; }

    /// <summary>
    /// Gets the base URL for SOAP requests.
    /// </summary>
    /// <value>The base URL for SOAP requests.</value>
    string ODataBaseUrl { get; }

    /// <summary>
    /// Gets the base URL for reports.
    /// </summary>
    /// <value>The base URL for reports.</value>
    string ODataV4BaseUrl { get; }

    /// <summary>
    /// Gets the base URL for GI as api requests
    /// </summary>
    string ODataGiApiV4BaseUrl { get; }
    
    /// <summary>
    /// Metadata URL for GI as api requests
    /// </summary>
    string ODataGiApiV4MetadataUri { get; }

    /// <summary>
    /// Gets or sets the Acumatica ERP password
    /// </summary>
    /// <remarks>
    /// The password is not kept in memory after the login completes. It is kept in protected form for the
    /// entire process until a successful login via <see cref="SaveCredentialsToRegistry"/>.
    /// </remarks>
    string Password { get; set; }

    /// <summary>Gets a value indicating whether the password should be remembered.</summary>
    /// <value><c>true</c> if the password should be remembered; otherwise, <c>false</c>.</value>
    bool RememberMe { get; set; }

    /// <summary>Gets or sets the last known status of the connection.</summary>
    /// <value>The connection status.</value>
    ConnectionStatus Status { get; set; }

    /// <summary>Gets or sets the tenant.</summary>
    /// <value>The tenant.</value>
    string Tenant { get; set; }

    /// <summary>Gets the token.</summary>
    AcumaticaPrincipal Token { get; set; }

    /// <summary>
    /// Determines if OAuth feature is enabled (false - locally hosted environment)
    /// </summary>
    bool UseOAuth { get; set; }

    /// <summary>Gets the base URL for the Acumatica ERP environment.</summary>
    /// <value>The base URL.</value>
    string Url { get; set; }

    /// <summary>Gets or sets the name of the user.</summary>
    /// <value>The name of the user.</value>
    string Username { get; set; }

    /// <summary>
    /// Copies all the properties of this instance to another connection <paramref name="destination"/>.
    /// </summary>
    /// <param name="destination">The destination.</param>
    void CopyTo(AcumaticaConnection destination);

    /// <summary>
    /// Determines whether an offline password hash is available for login.
    /// </summary>
    bool IsOfflinePasswordHashAvailableForLogin();

    /// <summary>
    /// Determines whether the secret whether the secret matches the current existing secret, which can come either from loading it from registry or from user input or during the saving process
    /// </summary>
    /// <returns>
    ///   <c>true</c> if the hash is the same; otherwise, <c>false</c>.
    /// </returns>
    bool IsPasswordHashEqualToOfflinePasswordHash();

    /// <summary>
    /// Loads the credentials from registry.
    /// </summary>
    void LoadCredentialsFromRegistry();

    /// <summary>
    /// Saves the credentials into the registry.
    /// </summary>
    void SaveCredentialsToRegistry();

    /// <summary>
    /// Ensures that the connection is not disconnected (can be either online or offline). This method is used in formulas and raw data querying.
    /// </summary>
    void EnsureNotDisconnected();

    /// <summary>
    /// To prevent caching into the ribbon
    /// </summary>
    string ToString();
}
