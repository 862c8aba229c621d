/*
 * Makes one copy of a blueprint's source worksheet for each parameter tuple, repairs the copy's
 * pivot table source references, and streams each copy as an instance paired with its tuple.
 * Copies are made lazily as the caller enumerates, so a copy exists only once the consumer asks
 * for the next item.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.Distribution
{
    public class InstantiateBlueprintService : IInstantiateBlueprint
    {
        private readonly IFindWorksheet _findWorksheet;
        private readonly IDuplicateWorksheet _duplicateWorksheet;
        private readonly IFixPivotTableSourceRangeReferencesInCopiedWorksheet _fixPivotTableReferencesInCopiedWorksheet;
        private readonly ISwitchToMacroContext _switchToMacroContext;

        public InstantiateBlueprintService(
            IFindWorksheet findWorksheet,
            IDuplicateWorksheet duplicateWorksheet,
            IFixPivotTableSourceRangeReferencesInCopiedWorksheet fixPivotTableReferencesInCopiedWorksheet,
            ISwitchToMacroContext switchToMacroContext)
        {
            _findWorksheet = findWorksheet;
            _duplicateWorksheet = duplicateWorksheet;
            _fixPivotTableReferencesInCopiedWorksheet = fixPivotTableReferencesInCopiedWorksheet;
            _switchToMacroContext = switchToMacroContext;
        }

        /// <summary>
        /// Yields nothing and copies nothing when the tuple sequence is empty; with three tuples it
        /// makes three copies of the same source sheet.
        /// </summary>
        public async IAsyncEnumerable<IBlueprintInstance> InstantiateAsync(
            Workbook workbook, 
            IBlueprint blueprint, 
            IEnumerable<IReadOnlyDictionary<string, string>> allPossibleParameterTuples)
        {
            // Looked up once before the loop, so every clone is taken from this same source sheet
            // and never from an earlier clone.
            var worksheetToBeDuplicated = _findWorksheet.Get(workbook, blueprint.SourceWorksheetName);

            foreach (var parameterTuple in allPossibleParameterTuples)
            {
                await _switchToMacroContext.YieldAsync();

                // Directly after yielding to macro context, clone the worksheet
                var worksheetClone = _duplicateWorksheet.Duplicate(worksheetToBeDuplicated);

                // Fix pivot tables where the worksheet name needed to be updated in their source range reference
                await _fixPivotTableReferencesInCopiedWorksheet.FixAsync(worksheetToBeDuplicated, worksheetClone);

                // The template is passed on unresolved; the naming service sets the clone's final
                // name after the parameter values have been written.
                yield return new BlueprintInstance(
                    blueprint.WorksheetNameTemplate,
                    worksheetClone,
                    parameterTuple);
            }
        }
    }
}
