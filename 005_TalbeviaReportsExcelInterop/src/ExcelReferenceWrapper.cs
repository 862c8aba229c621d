/*
 * Adapts an Excel-DNA `ExcelReference` to `IExcelReference`: the bounds are read straight from the
 * wrapped reference, and writes are forwarded to it.
 */
using ExcelDna.Integration;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop
{
    public class ExcelReferenceWrapper : IExcelReference
    {
        private readonly ExcelReference _reference;

        public ExcelReferenceWrapper(ExcelReference reference)
        {
            _reference = reference;
        }

        public int RowFirst => _reference.RowFirst;
        public int RowLast => _reference.RowLast;
        public int ColumnFirst => _reference.ColumnFirst;
        public int ColumnLast => _reference.ColumnLast;
        public ExcelReference Value => _reference;

        public void SetValue(object value)
        {
            _reference.SetValue(value);
        }

        /// <summary>
        /// The row and column are absolute sheet coordinates, not offsets from
        /// RowFirst/ColumnFirst. For example, GetCell(0, 0) on a wrapper over C5:D9 gives A1 on the
        /// same sheet.
        /// </summary>
        public IExcelReference GetCell(int row, int column)
        {
            return new ExcelReferenceWrapper(new ExcelReference(row, row, column, column, _reference.SheetId));
        }
    }
}
