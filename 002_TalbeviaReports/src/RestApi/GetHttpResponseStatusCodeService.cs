/*
 * Sends a plain GET to a URI and reports the status code of the first response without following
 * redirects, so a 3xx is returned as it is rather than the redirect target's status.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading.Tasks;

namespace Talbevia.Reports.RestApi
{
    [ExcludeFromCodeCoverage]
    public class GetHttpResponseStatusCodeService : IGetHttpResponseStatusCode
    {
        public async Task<HttpStatusCode?> FindAsync(string uri)
        {
            var request = (HttpWebRequest) WebRequest.Create(uri);
            request.Method = "GET";
            request.AllowAutoRedirect = false;
            try
            {
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException ex)
            {
                // Statuses that make the request throw still come back through the exception's
                // Response. Failures with no response at all, such as an unreachable host, return
                // null.
                var errorResponse = ex.Response as HttpWebResponse;
                if (errorResponse != null)
                {
                    using (errorResponse)
                    {
                        return errorResponse.StatusCode;
                    }
                }
                return null;
            }
        }
    }
}
