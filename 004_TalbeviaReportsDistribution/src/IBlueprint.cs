/*
 * Extends a worksheet selection item with a source worksheet name, a worksheet name template and a
 * sequence of custom column names.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
    public interface IBlueprint : IWorksheetSelectionItem
    {
        string SourceWorksheetName { get; }

        string WorksheetNameTemplate { get; }

        IEnumerable<string> CustomColumnNames { get; }
    }
}
