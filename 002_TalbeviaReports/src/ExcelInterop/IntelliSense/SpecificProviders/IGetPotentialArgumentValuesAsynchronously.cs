/*
 * Potential-values source that adds DropCache to discard its cached values.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
public interface IGetPotentialArgumentValuesAsynchronously : IGetPotentialArgumentValues
{
void DropCache( );
}
}
