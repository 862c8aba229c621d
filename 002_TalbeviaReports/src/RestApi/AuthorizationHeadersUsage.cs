/*
 * Two-way choice of whether a request carries authorization headers, either excluded or included.
 */
namespace Talbevia.Reports.RestApi
{
    public enum AuthorizationHeadersUsage
    {
        Exclude,
        Include
    }
}
