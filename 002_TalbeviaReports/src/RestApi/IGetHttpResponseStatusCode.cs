/*
 * Asynchronously looks up an HTTP status code for a URI; the nullable result allows for no code at
 * all.
 */
using System.Net;
using System.Threading.Tasks;

namespace Talbevia.Reports.RestApi
{
    public interface IGetHttpResponseStatusCode
    {
        Task<HttpStatusCode?> FindAsync(string uri);
    }
}
