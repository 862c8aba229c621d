/*
 * Parses one selection string into a sequence of worksheet selection items.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
public interface IParseWorksheetSelection
{
IEnumerable< IWorksheetSelectionItem > Parse( string worksheetSelectionString );
}
}
