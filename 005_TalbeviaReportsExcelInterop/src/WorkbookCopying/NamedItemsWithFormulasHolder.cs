/*
 * Collects the workbook's defined names whose values contain a Talbevia function, either directly
 * or by mentioning another collected name, and can delete them all from the workbook. The
 * constructor first checks each name with the formula helper. It then rescans for names whose
 * values mention an already collected name, and stops when a pass adds nothing or the depth limit
 * is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Util.EnumerableExtensions;
using Talbevia.Reports.ExcelInterop.Functions;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    public class NamedItemsWithFormulasHolder
    {
        private readonly Workbook _workbook;
        private readonly IFormulaHelper _formulaHelper;
        /// <summary>
        /// With depth starting at 1, at most five indirect passes run, so names more than five
        /// links away from a direct match are not collected.
        /// </summary>
        const int _maximumSearchDepth = 5;

        private readonly Dictionary<string, Name> _namedItemsReferencingTalbeviaFunctions = new Dictionary<string, Name>();
        

        public NamedItemsWithFormulasHolder(Workbook workbook, IFormulaHelper formulaHelper)
        {
            _workbook = workbook;
            _formulaHelper = formulaHelper;

            Initialize();
        }


        void Initialize()
        {

            foreach (Name name in _workbook.Names)
            {
                // ContainsKey skips names already present, since Add would throw on a duplicate
                // key.
                if (!_namedItemsReferencingTalbeviaFunctions.ContainsKey(name.Name) && _formulaHelper.ContainsTalbeviaFunction(name.Value))
                {
                    _namedItemsReferencingTalbeviaFunctions.Add(name.Name, name);
                }
            }

            FindItemsWithIndirectReferences(depth: 1);
        }

        void FindItemsWithIndirectReferences(int depth)
        {
            while (true)
            {
                var hasMatch = false;
                foreach (Name name in _workbook.Names)
                {
                    // This call uses the class's own check against names collected so far, so each
                    // pass reaches names one level further removed.
                    if (!_namedItemsReferencingTalbeviaFunctions.ContainsKey(name.Name) && ContainsTalbeviaFunction(name.Value))
                    {
                        hasMatch = true;
                        _namedItemsReferencingTalbeviaFunctions.Add(name.Name, name);
                    }
                }
                // If a pass added nothing, a further pass would find nothing new either.
                if (!hasMatch || depth >= _maximumSearchDepth)
                    break;

                depth++;
            }
        }


        public bool ContainsTalbeviaFunction( string formulaToInspect)
        {
            // The match is a case-sensitive substring test, so a collected name Rate also matches
            // a formula that mentions TaxRate.
            return _namedItemsReferencingTalbeviaFunctions.Keys.Any((x) => { return ContainsSpecificFunction(formulaToInspect, x);});
        }

        public void RemoveNamedItemsWithFormulasFromWorkbook()
        {
            // Deletes each collected Name from the workbook, while the dictionary keeps its
            // entries.
            _namedItemsReferencingTalbeviaFunctions.Values.ForEach(x =>
            {
                x.Delete();
            });
        }

        private bool ContainsSpecificFunction(string formulaToInspect, string specificFunction)
        {
            return (formulaToInspect.IndexOf(specificFunction, StringComparison.InvariantCulture) >= 0);
        }
    }
}
