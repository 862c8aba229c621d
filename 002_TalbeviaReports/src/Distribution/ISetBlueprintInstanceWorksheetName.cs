/*
 * Asynchronously sets the worksheet name for a given blueprint instance.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Distribution
{
public interface ISetBlueprintInstanceWorksheetName
{
Task SetNameAsync( IBlueprintInstance blueprintInstance );
}
}
