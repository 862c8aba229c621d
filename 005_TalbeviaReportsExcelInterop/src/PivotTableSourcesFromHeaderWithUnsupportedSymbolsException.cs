/*
 * Reports that a pivot table's sources come from a header containing unsupported symbols. The
 * message is built from a resource format string filled with the pivot table's name and the
 * symbols joined by ", ".
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop {
    [Serializable]
    public class PivotTableSourcesFromHeaderWithUnsupportedSymbolsException : TalbeviaException {
        public PivotTableSourcesFromHeaderWithUnsupportedSymbolsException(
            PivotTable pivotTable,
            string[] unsupportedSymbols)
            : base(
                Resources.PivotTableP0SourcesFromHeaderWithUnsupportedSymbolsP1.Format(
                    pivotTable.Name,
                    unsupportedSymbols.JoinBy(", "))) {
        }

        /// <summary>
        /// The serialization constructor lets a serialized instance be rebuilt by passing the
        /// stored state to the base class.
        /// </summary>
        protected PivotTableSourcesFromHeaderWithUnsupportedSymbolsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
