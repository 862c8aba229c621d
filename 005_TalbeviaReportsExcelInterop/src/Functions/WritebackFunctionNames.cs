/*
 * Writeback function names, added through All to the names FormulaHelper detects in formulas.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public static class WritebackFunctionNames
    {
        /// <summary>
        /// WRITEBACK is a prefix of the other five names in this class.
        /// </summary>
        public const string GenericWriteback = "WRITEBACK";
        public const string GenericWritebackArguments = "WRITEBACKARGUMENTS";
        public const string GenericWritebackRefreshData = "WRITEBACKREFRESHDATA";
        public const string WritebackBudget = "WRITEBACKBUDGET";
        public const string WritebackProjectForecast = "WRITEBACKPROJECTFORECAST";
        public const string WritebackProjectUpdateBudget = "WRITEBACKPROJECTUPDATEBUDGET";

        /// <summary>
        /// Lists all six constants in declaration order. A writeback name missing from this array
        /// is not among the names FormulaHelper looks for.
        /// </summary>
        public static readonly IReadOnlyList<string> All = new[]
        {
            GenericWriteback,
            GenericWritebackArguments,
            GenericWritebackRefreshData,
            WritebackBudget,
            WritebackProjectForecast,
            WritebackProjectUpdateBudget
        };
    }
}
