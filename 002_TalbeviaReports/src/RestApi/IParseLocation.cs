/*
 * Removes the base-path parts from a location string and returns the rest.
 */
namespace Talbevia.Reports.RestApi
{
    public interface IParseLocation
    {
        string RemoveBasePathParts(string location);
    }
}
