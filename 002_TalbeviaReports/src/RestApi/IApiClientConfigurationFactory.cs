/*
 * Builds an API client configuration around a supplied cookie container.
 */
using System.Net;
using Talbevia.Reports.Api.Client;

namespace Talbevia.Reports.RestApi
{
    public interface IApiClientConfigurationFactory
    {
        Configuration Create(CookieContainer cookieContainer);
    }
}
