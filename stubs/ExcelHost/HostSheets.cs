// Stand-in for Excel's Sheets / Worksheets collection: all sheets of a workbook (hidden ones included), or a chosen few (Sheets[names], SelectedSheets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostSheets : HostObject
    {
        private readonly HostWorkbook _workbook;
        private readonly List<HostWorksheet> _chosen;

        protected HostSheets(HostWorkbook workbook, List<HostWorksheet> chosen)
        {
            _workbook = workbook;
            _chosen = chosen;
        }

        /// <summary>The workbook's sheets as they are when read (chosen null), or a fixed few.</summary>
        internal static HostSheets New(HostWorkbook workbook, List<HostWorksheet> chosen) =>
            Create<HostSheets>(new[] { typeof(Sheets) }, workbook, chosen);

        private IReadOnlyList<HostWorksheet> Items => (_chosen ?? _workbook.SheetList).Where(s => !s.IsDeleted).ToList();

        public int Count => Items.Count;

        /// <summary>A sheet by 1-based position or name; an array of them gives those sheets.</summary>
        public object get_Item(object Index)
        {
            if (Index is Array many && !(Index is string))
            {
                return New(_workbook, many.Cast<object>().Select(One).ToList());
            }

            return One(Index);
        }

        /// <summary>Late-bound Item.</summary>
        public object Item(object Index) => get_Item(Index);

        private HostWorksheet One(object index)
        {
            var items = Items;
            if (index is string name)
            {
                return items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw HostErrors.NoItem(index);
            }

            var position = Convert.ToInt32(index, CultureInfo.InvariantCulture);
            return position >= 1 && position <= items.Count ? items[position - 1] : throw HostErrors.NoItem(index);
        }

        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            if (_chosen != null)
            {
                throw HostErrors.Failed("Add", "sheets are added to a workbook's Sheets or Worksheets");
            }

            if (_workbook.ProtectStructure)
            {
                throw HostErrors.Failed("Add", "the workbook's structure is protected");
            }

            var count = HostWorksheet.IsMissing(Count) ? 1 : Convert.ToInt32(Count, CultureInfo.InvariantCulture);
            return _workbook.AddSheets(Before, After, count);
        }

        public void Select(object Replace = null)
        {
            var items = Items;
            if (items.Count == 0)
            {
                throw HostErrors.Failed("Select", "no sheets");
            }

            var replace = HostWorksheet.IsMissing(Replace) || Convert.ToBoolean(Replace, CultureInfo.InvariantCulture);
            items[0].Activate();
            _workbook.Window.SelectSheets(items, replace);
        }

        public void Copy(object Before = null, object After = null) => _workbook.CopySheets(Items, Before, After);

        /// <summary>Late-bound: deletes these sheets.</summary>
        public void Delete()
        {
            foreach (var sheet in Items)
            {
                _workbook.DeleteSheet(sheet);
            }
        }

        public IEnumerator GetEnumerator() => Items.Select(s => (object)s).ToList().GetEnumerator();
    }
}
