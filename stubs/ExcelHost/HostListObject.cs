// Stand-in for Excel's tables (ListObjects): a named rectangle of a sheet whose first row holds the column captions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>The tables of a sheet: added over a range, found by 1-based index or by name.</summary>
    public class HostListObjects : HostObject
    {
        private readonly HostWorksheet _sheet;

        protected HostListObjects(HostWorksheet sheet)
        {
            _sheet = sheet;
        }

        internal static HostListObjects New(HostWorksheet sheet) => Create<HostListObjects>(new[] { typeof(ListObjects) }, sheet);

        public int Count => _sheet.Tables.Count;

        /// <summary>A table over the range; blank captions of its first row become "Column1", "Column2"... as in Excel.</summary>
        public ListObject Add(XlListObjectSourceType SourceType, object Source, object LinkSource, XlYesNoGuess XlListObjectHasHeaders, object Destination, object TableStyleName)
        {
            var rect = ((HostRange)Source).AreaList[0];
            var table = HostListObject.New(_sheet, rect, "Table" + (_sheet.Workbook.SheetList.Sum(s => s.Tables.Count) + 1));
            for (var column = rect.Left; column <= rect.Right; column++)
            {
                var caption = _sheet.get_Range(CellAddress.FormatCell(rect.Top, column, false, false));
                if (caption.Value2 == null)
                {
                    caption.Value2 = "Column" + (column - rect.Left + 1).ToString(CultureInfo.InvariantCulture);
                }
            }

            _sheet.Tables.Add(table);
            return table.As<ListObject>();
        }

        public ListObject get_Item(object Index) =>
            (Index is string name
                ? _sheet.Tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                : _sheet.Tables.ElementAtOrDefault(Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1))?.As<ListObject>()
            ?? throw HostErrors.NoItem(Index);

        public ListObject Item(object Index) => get_Item(Index);

        public IEnumerator GetEnumerator() => _sheet.Tables.Select(t => t.As<ListObject>()).ToList().GetEnumerator();
    }

    /// <summary>A table: its range, its header row of captions, its body below, and its columns.</summary>
    public class HostListObject : HostObject
    {
        protected HostListObject(HostWorksheet sheet, Rect rect, string name)
        {
            Sheet = sheet;
            Rect = rect;
            Name = name;
        }

        internal static HostListObject New(HostWorksheet sheet, Rect rect, string name) =>
            Create<HostListObject>(new[] { typeof(ListObject) }, sheet, rect, name);

        internal HostWorksheet Sheet { get; }

        internal Rect Rect { get; set; }

        public string Name { get; set; }

        public object TableStyle { get; set; }

        public object Parent => Sheet;

        public Range Range => HostRange.New(Sheet, new[] { Rect }).As<Range>();

        public Range HeaderRowRange => HostRange.New(Sheet, new[] { new Rect(Rect.Top, Rect.Left, Rect.Top, Rect.Right) }).As<Range>();

        public Range DataBodyRange => HostRange.New(Sheet, new[] { new Rect(Rect.Top + 1, Rect.Left, Rect.Bottom, Rect.Right) }).As<Range>();

        public ListColumns ListColumns => HostListColumns.New(this).As<ListColumns>();

        /// <summary>No filter is ever set on a table here, so there is none.</summary>
        public AutoFilter AutoFilter => null;
    }

    /// <summary>The columns of a table, by 1-based index or caption; Add widens the table by one column on the right.</summary>
    public class HostListColumns : HostObject
    {
        private readonly HostListObject _table;

        protected HostListColumns(HostListObject table)
        {
            _table = table;
        }

        internal static HostListColumns New(HostListObject table) => Create<HostListColumns>(new[] { typeof(ListColumns) }, table);

        public int Count => _table.Rect.Right - _table.Rect.Left + 1;

        public ListColumn get_Item(object Index)
        {
            var position = Index is string caption
                ? Enumerable.Range(1, Count).FirstOrDefault(i => string.Equals(HostListColumn.New(_table, i).Name, caption, StringComparison.OrdinalIgnoreCase))
                : Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            return position >= 1 && position <= Count ? HostListColumn.New(_table, position).As<ListColumn>() : throw HostErrors.NoItem(Index);
        }

        public ListColumn Item(object Index) => get_Item(Index);

        public ListColumn Add(object Position, object AlwaysInsert)
        {
            var rect = _table.Rect;
            _table.Rect = new Rect(rect.Top, rect.Left, rect.Bottom, rect.Right + 1);
            var column = HostListColumn.New(_table, Count);
            column.Name = "Column" + Count.ToString(CultureInfo.InvariantCulture);
            return column.As<ListColumn>();
        }

        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => HostListColumn.New(_table, i).As<ListColumn>()).ToList().GetEnumerator();
    }

    /// <summary>One column of a table: its caption (the header cell), its whole range and its body.</summary>
    public class HostListColumn : HostObject
    {
        private readonly HostListObject _table;

        protected HostListColumn(HostListObject table, int index)
        {
            _table = table;
            Index = index;
        }

        internal static HostListColumn New(HostListObject table, int index) => Create<HostListColumn>(new[] { typeof(ListColumn) }, table, index);

        public int Index { get; }

        private int SheetColumn => _table.Rect.Left + Index - 1;

        public string Name
        {
            get => Convert.ToString(HeaderCell.Value2, CultureInfo.InvariantCulture);
            set => HeaderCell.Value2 = value;
        }

        private Range HeaderCell => _table.Sheet.get_Range(CellAddress.FormatCell(_table.Rect.Top, SheetColumn, false, false));

        public object Parent => _table;

        public Range Range => HostRange.New(_table.Sheet, new[] { new Rect(_table.Rect.Top, SheetColumn, _table.Rect.Bottom, SheetColumn) }).As<Range>();

        public Range DataBodyRange => HostRange.New(_table.Sheet, new[] { new Rect(_table.Rect.Top + 1, SheetColumn, _table.Rect.Bottom, SheetColumn) }).As<Range>();
    }
}
