/*
 * Two asynchronous ways to read a URI's response as text: a find variant and a get variant.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.RestApi
{
    public interface IGetHttpResponseString
    {
        Task<string> FindAsync(string uri);
        Task<string> GetAsync(string uri);
    }
}
