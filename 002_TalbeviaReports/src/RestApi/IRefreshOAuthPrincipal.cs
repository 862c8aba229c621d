/*
 * Single synchronous call that refreshes the OAuth principal when a refresh is needed.
 */
namespace Talbevia.Reports.RestApi
{
    public interface IRefreshOAuthPrincipal
    {
        void RefreshPrincipalIfNeeded();
    }
}
