/*
 * Creates a RestSharp request for a resource path and an HTTP method.
 */
using RestSharp;

namespace Talbevia.Reports.RestApi
{
    public interface IRestRequestFactory
    {
        IRestRequest Create(string resourcePath, Method method);
    }
}
