/*
 * Pairs an Excel interop Worksheet with the name template it carries and a read-only map of string
 * parameters keyed by string.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IBlueprintInstance
    {
        string WorksheetNameTemplate { get; }

        Worksheet InstantiatedWorksheet { get; }

        IReadOnlyDictionary<string, string> Parameters { get; }
    }
}
