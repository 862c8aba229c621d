/*
 * Builds a RestSharp request for a resource path, resolved against the client's base URI, with the
 * given HTTP method.
 */
using RestSharp;

namespace Talbevia.Reports.RestApi
{
    public class RestRequestFactory : IRestRequestFactory
    {
        public IRestRequest Create(string resourcePath, Method method)
        {
            return new RestRequest(resourcePath, method);
        }
    }
}
