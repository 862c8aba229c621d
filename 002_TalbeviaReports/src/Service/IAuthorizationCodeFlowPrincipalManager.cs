/*
 * Extends principal refresh with a cancellable async call that sets the principal from an
 * authorization code.
 */
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.RestApi;

namespace Talbevia.Reports.Service
{
    public interface IAuthorizationCodeFlowPrincipalManager : IRefreshOAuthPrincipal
    {
        Task SetPrincipalAsync(string authorizationCode, CancellationToken cancellationToken);
    }
}
