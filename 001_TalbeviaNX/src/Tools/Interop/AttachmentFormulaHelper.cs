/*
 * Detects formulas that use the attachment functions. The three function names below go to
 * FormulaHelperCore, which does the matching.
 */
using Talbevia.Reports.ExcelInterop.Functions;

namespace Talbevia.NX.Tools.Interop
{
    internal class AttachmentFormulaHelper : IFormulaHelper
    {
        private readonly FormulaHelperCore _core = new(new[]
        {
            "SI.GETATTACHMENTS",
            "SI.GETATTACHMENTSBYID",
            "GETATTACHMENTS"
        });

        public bool ContainsTalbeviaFunction(string formula)
        {
            return _core.ContainsTalbeviaFunction(formula);
        }
    }
}
