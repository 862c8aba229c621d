/*
 * Tries to parse a worksheet name into a blueprint.
 */
namespace Talbevia.Reports.Distribution
{
public interface ITryParseAsBlueprint
{
IBlueprint TryParse( string worksheetName );
}
}
