/*
 * Treats a formula as using an add-in function when it contains "SI." anywhere; otherwise the
 * shared FormulaHelper check decides.
 */
using System;
using Talbevia.Reports.ExcelInterop.Functions;

namespace Talbevia.NX.Tools
{
    internal class NxFormulaHelper : IFormulaHelper
    {
        private readonly FormulaHelper _formulaHelper = new FormulaHelper();

        public bool ContainsTalbeviaFunction(string formula)
        {
            return formula.IndexOf("SI.", StringComparison.InvariantCulture) >= 0 || _formulaHelper.ContainsTalbeviaFunction(formula);
        }
    }
}
