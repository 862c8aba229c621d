/*
 * Describes template worksheets and their copies: a blueprint names a source sheet, a name
 * template and extra columns; an instance pairs the created sheet with its parameters.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IBlueprint : IWorksheetSelectionItem
    {
        string SourceWorksheetName { get; }
        string WorksheetNameTemplate { get; }
        IEnumerable<string> CustomColumnNames { get; }
    }

    public interface IBlueprintInstance
    {
        string WorksheetNameTemplate { get; }
        Worksheet InstantiatedWorksheet { get; }
        IReadOnlyDictionary<string, string> Parameters { get; }
    }
}
