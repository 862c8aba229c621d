/*
 * Contracts for single sign-on: checking whether it can be used, making sure a custom protocol is
 * registered, fetching an authorization code for a connection, and exposing the retrieval address
 * and client settings.
 */
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Connection.Sso
{
    public interface ICanUseSso
    {
        Task<bool> CanUseSsoAsync();
    }

    public interface IEnsureCustomProtocolRegistered
    {
        void EnsureProtocolRegistered();
    }

    public interface IGetAuthorizationCode
    {
        Task<string> GetCodeAsync(IAcumaticaConnection connection, CancellationToken cancellationToken);
    }

    public interface IGetAuthorizationCodeRetrievalUri
    {
        string Uri { get; }
    }

    public interface ISsoSettings
    {
        string ClientId { get; }
        string ClientSecret { get; }
        string RedirectUri { get; }
    }
}
