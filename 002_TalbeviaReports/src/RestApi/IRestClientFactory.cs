/*
 * Creates a RestSharp client for the given base URI.
 */
using RestSharp;

namespace Talbevia.Reports.RestApi
{
    public interface IRestClientFactory
    {
        IRestClient Create(string baseUri);
    }
}
