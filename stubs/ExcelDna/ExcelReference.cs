// Stand-in for Excel-DNA's ExcelReference, written from the add-in's calls.
using System;

namespace ExcelDna.Integration
{
    /// <summary>
    /// A rectangle of cells on one sheet (zero-based rows and columns), as plain data. The add-in
    /// passes it along (a function's caller) and writes values to it; the host builds it with the constructor.
    /// </summary>
    public sealed class ExcelReference
    {
        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast, IntPtr sheetId)
        {
            RowFirst = rowFirst;
            RowLast = rowLast;
            ColumnFirst = columnFirst;
            ColumnLast = columnLast;
            SheetId = sheetId;
        }

        public int RowFirst { get; }

        public int RowLast { get; }

        public int ColumnFirst { get; }

        public int ColumnLast { get; }

        public IntPtr SheetId { get; }

        /// <summary>
        /// Writes the value to these cells: the host reads it back with
        /// <see cref="ExcelDnaHost.TryGetValue"/>. Returns true.
        /// </summary>
        public bool SetValue(object value)
        {
            ExcelDnaHost.RecordValue(this, value);
            return true;
        }

        public override string ToString() =>
            $"ExcelReference(R{RowFirst + 1}C{ColumnFirst + 1}:R{RowLast + 1}C{ColumnLast + 1}, sheet {SheetId})";
    }
}
