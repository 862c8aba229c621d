/*
 * Makes one worksheet copy per parameter tuple. The blueprint's source sheet is looked up once;
 * then, for each tuple, the code switches to the macro context, duplicates the source sheet and
 * tags the copy with a name pointing at the source sheet. The copy is yielded wrapped with the
 * tuple and the name template.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.Reports.Distribution {
    public partial class InstantiateBlueprintService : IInstantiateBlueprint {
        public InstantiateBlueprintService(IFindWorksheet findWorksheet, IDuplicateWorksheet duplicateWorksheet, ISwitchToMacroContext switchToMacroContext) {
            _findWorksheet = findWorksheet;
            _duplicateWorksheet = duplicateWorksheet;
            _switchToMacroContext = switchToMacroContext;
        }
        
        /// <summary>
        /// Being an async iterator, it does no lookup or copying until enumeration, and each tuple
        /// is handled only when the caller asks for the next instance.
        /// </summary>
        public async IAsyncEnumerable<IBlueprintInstance> InstantiateAsync(Workbook workbook, IBlueprint blueprint, IEnumerable<IReadOnlyDictionary<string, string>> allPossibleParameterTuples)
        {
            var blueprintSourceWorksheet = _findWorksheet.Get(workbook, blueprint.SourceWorksheetName!);

            foreach (var instanceParameters in allPossibleParameterTuples) {
                IBlueprintInstance? blueprintInstance;

                await _switchToMacroContext.YieldAsync(); // macros must be executed without async/await
                
                {
                    var duplicateWorksheet = _duplicateWorksheet.DuplicateBefore(blueprintSourceWorksheet);
                        
                    
                    // The name is "TalbeviaBlueprintSourceWorksheet"; Type.Missing leaves every
                    // other optional argument of Names.Add at its default.
                    duplicateWorksheet.Names.Add($"{nameof(Talbevia)}{nameof(Blueprint)}SourceWorksheet", blueprint.SourceWorksheetName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    blueprintInstance = new BlueprintInstance(blueprint.WorksheetNameTemplate, duplicateWorksheet, instanceParameters);
                }
                
                yield return blueprintInstance;
            }
        }

        private readonly ISwitchToMacroContext _switchToMacroContext;
    }
}
