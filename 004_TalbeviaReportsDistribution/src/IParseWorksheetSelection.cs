/*
 * Turns one worksheet selection string into a sequence of selection items.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
    public interface IParseWorksheetSelection
    {
        IEnumerable<IWorksheetSelectionItem> Parse(string worksheetSelectionString);
    }
}
