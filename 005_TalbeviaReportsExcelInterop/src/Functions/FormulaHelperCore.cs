/*
 * Checks whether a formula mentions any function from a fixed list by searching for each name
 * followed by an opening parenthesis.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public class FormulaHelperCore : IFormulaHelper
    {
        private readonly string[] _talbeviaFunctionList;

        public FormulaHelperCore(IEnumerable<string> functionNames)
        {
            // The parenthesis is appended once here so that each search only finds call sites; for
            // example, "ABC" becomes "ABC(".
            _talbeviaFunctionList = functionNames.Select(a => a + "(").ToArray();
        }

        public bool ContainsTalbeviaFunction(string formula)
        {
            foreach (var s in _talbeviaFunctionList)
            {
                // This search is culture-sensitive, case-sensitive and has no word-boundary check,
                // so "XABC(" also counts as "ABC(". The loop stops at the first hit, and an empty
                // list gives false.
                if (formula.IndexOf(s, StringComparison.InvariantCulture) >= 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
