/*
 * Returns the best-matching potential argument values for IntelliSense suggestions.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
public interface IArgumentIntelliSenseProvider
{
IEnumerable< IPotentialArgumentValue > FindBestMatches( );
}
}
