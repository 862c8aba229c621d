/*
 * Sets the worksheet name of one blueprint instance asynchronously, with no return value.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Distribution
{
    public interface ISetBlueprintInstanceWorksheetName
    {
        Task SetNameAsync(IBlueprintInstance blueprintInstance);
    }
}
