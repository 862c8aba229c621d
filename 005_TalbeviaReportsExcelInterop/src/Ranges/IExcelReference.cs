/*
 * Wraps an ExcelDna ExcelReference, exposing its row and column bounds, a way to write a value,
 * and a GetCell lookup by row and column.
 */
using ExcelDna.Integration;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IExcelReference
{
    int RowFirst { get; }

    int RowLast { get; }

    int ColumnFirst { get; }

    int ColumnLast { get; }

    ExcelReference Value { get; }

    void SetValue(object value);

    IExcelReference GetCell(int row, int column);
}
