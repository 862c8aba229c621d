/*
 * Creates a RestSharp client whose requests resolve against the given base URI.
 */
using RestSharp;

namespace Talbevia.Reports.RestApi
{
    public class RestClientFactory : IRestClientFactory
    {
        public IRestClient Create(string baseUri)
        {
            return new RestClient(baseUri);
        }
    }
}
