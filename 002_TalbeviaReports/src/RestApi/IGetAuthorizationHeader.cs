/*
 * Produces the authorization header value as a string and takes no arguments.
 */
namespace Talbevia.Reports.RestApi
{
    public interface IGetAuthorizationHeader
    {
        string GetAuthorizationHeader();
    }
}
