/*
 * Takes blueprint syntax text and synchronously returns an IBlueprint built from it.
 */
namespace Talbevia.Reports.Distribution
{
    public interface ITryParseAsBlueprint
    {
        IBlueprint TryParse(string blueprintSyntaxText);
    }
}
