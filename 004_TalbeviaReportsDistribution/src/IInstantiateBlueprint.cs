/*
 * Streams blueprint instances asynchronously from a workbook, one blueprint and a sequence of
 * parameter tuples of the same type IGetBlueprintSubstitutionValues yields.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IInstantiateBlueprint
    {
        IAsyncEnumerable<IBlueprintInstance> InstantiateAsync(Workbook workbook, IBlueprint blueprint, IEnumerable<IReadOnlyDictionary<string, string>> allPossibleParameterTuples);
    }
}
