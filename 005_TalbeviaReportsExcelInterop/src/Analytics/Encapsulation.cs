/*
 * Two immutable records describe an outgoing HTTP request and an ERP OData request; init-only
 * properties are set once, in an object initializer.
 */
#nullable enable

namespace Talbevia.Reports.ExcelInterop.Analytics;

public record HttpRequestInitInfo
{
    /// <summary>
    /// Here default! only silences the nullable warning, so FullUri, like Method, stays null unless
    /// an initializer sets it.
    /// </summary>
    public string FullUri { get; init; } = default!;

    public string Method { get; init; } = default!;

    public bool HasAuthorizationHeader { get; init; }
}

public record ErpRequestInfo
{
    public string? ConnectionTenant { get; init; }

    public string? ConnectionUri { get; init; }

    public string? OdataFilter { get; init; }

    public string? OdataEndpoint { get; init; }

    public string? TalbeviaModule { get; init; }

    public string? UsernameHash { get; init; }

    public bool IsSso { get; init; }
}
