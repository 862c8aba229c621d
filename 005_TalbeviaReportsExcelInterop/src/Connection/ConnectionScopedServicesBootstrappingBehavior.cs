/*
 * Two-value switch telling callers whether connection-scoped services are bootstrapped: Boostrap
 * or DoNotBootstrap.
 */
namespace Talbevia.Reports.ExcelInterop.Connection;

public enum ConnectionScopedServicesBootstrappingBehavior
{
    Boostrap,
    DoNotBootstrap
}
