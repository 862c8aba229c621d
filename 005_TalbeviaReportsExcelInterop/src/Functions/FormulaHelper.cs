using System.Linq;
using Talbevia.Reports.SegmentedKeys;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    /// <summary>
    /// Recognises formulas that call any of this add-in's worksheet functions, using the combined
    /// name lists of every function family.
    /// </summary>
    public class FormulaHelper: IFormulaHelper
    {
        /// <summary>
        /// Built once per instance from every family's All list. A name left out of its family's
        /// All list is never detected, even if its constant exists.
        /// </summary>
        private readonly FormulaHelperCore _core = new FormulaHelperCore(
            AuditFunctionNames.All
                .Concat(GiFunctionNames.All)
                .Concat(GlFunctionNames.All)
                .Concat(PmFunctionNames.All)
                .Concat(RangeExpansionFunctionNames.All)
                .Concat(HelperFunctionNames.All)
                .Concat(WritebackFunctionNames.All)
                .Concat(SegmentedKeyFunctionNames.All)
        );

        public bool ContainsTalbeviaFunction(string formula) {
            return _core.ContainsTalbeviaFunction(formula);
        }

        /// <summary>
        /// The range expansion functions: their results spill over many cells and resize, so a
        /// drilldown neither recalculates them nor follows their precedents.
        /// </summary>
        private static readonly FormulaHelperCore UnNavigatableCore = new FormulaHelperCore(RangeExpansionFunctionNames.All);

        public static bool ContainsUnNavigatableFunction(string formula) {
            return UnNavigatableCore.ContainsTalbeviaFunction(formula);
        }
    }
}
