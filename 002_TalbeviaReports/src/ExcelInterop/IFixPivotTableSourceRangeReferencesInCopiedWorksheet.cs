/*
 * Asynchronously repairs pivot table source references in a copied worksheet, given both the
 * source worksheet and its copy.
 */
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IFixPivotTableSourceRangeReferencesInCopiedWorksheet
{
Task FixAsync( Worksheet sourceWorksheet , Worksheet copiedWorksheet );
}
}
