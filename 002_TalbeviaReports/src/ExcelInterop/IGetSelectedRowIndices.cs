/*
 * Exposes the indices of the selected rows as an integer sequence.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetSelectedRowIndices
{
IEnumerable< int > SelectedRowIndices{ get; }
}
}
