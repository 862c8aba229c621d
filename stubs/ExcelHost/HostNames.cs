// Stand-in for Excel's Names collection: a workbook's defined names (all of them) or a sheet's (those scoped to it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostNames : HostObject
    {
        private readonly HostWorkbook _workbook;
        private readonly HostWorksheet _scope;

        protected HostNames(HostWorkbook workbook, HostWorksheet scope)
        {
            _workbook = workbook;
            _scope = scope;
        }

        /// <summary>The workbook's names (scope null: every name, sheet-scoped ones included) or one sheet's.</summary>
        internal static HostNames New(HostWorkbook workbook, HostWorksheet scope) =>
            Create<HostNames>(new[] { typeof(Names) }, workbook, scope);

        private IReadOnlyList<HostName> Items => _workbook.NameList.Where(n => _scope == null || n.Scope == _scope).ToList();

        public int Count => Items.Count;

        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null,
            object Category = null, object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null,
            object RefersToR1C1 = null, object RefersToR1C1Local = null)
        {
            var name = Convert.ToString(HostWorksheet.IsMissing(Name) ? NameLocal : Name, CultureInfo.InvariantCulture);
            var refersTo = HostWorksheet.IsMissing(RefersTo) ? RefersToLocal : RefersTo;
            if (HostWorksheet.IsMissing(refersTo))
            {
                if (!HostWorksheet.IsMissing(RefersToR1C1) || !HostWorksheet.IsMissing(RefersToR1C1Local))
                {
                    throw new NotSupportedException("The Excel stand-in does not implement Names.Add with an R1C1 RefersTo.");
                }

                throw HostErrors.Failed("Names.Add", "RefersTo is needed");
            }

            var visible = HostWorksheet.IsMissing(Visible) || Convert.ToBoolean(Visible, CultureInfo.InvariantCulture);
            return _workbook.AddName(name, refersTo, visible, _scope).As<Name>();
        }

        public Name _Default(object Index = null, object IndexLocal = null, object RefersTo = null) => Item(Index, IndexLocal, RefersTo);

        /// <summary>A name by 1-based position, by its name ("x", or "Sheet1!x" in a workbook's names), or by what it refers to.</summary>
        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            var key = HostWorksheet.IsMissing(Index) ? IndexLocal : Index;
            var items = Items;
            HostName found = null;
            if (!HostWorksheet.IsMissing(key))
            {
                if (key is string text)
                {
                    found = items.FirstOrDefault(n => string.Equals(n.Name, text, StringComparison.OrdinalIgnoreCase) && (n.Scope == null || _scope != null || text.Contains("!")))
                            ?? items.FirstOrDefault(n => string.Equals(n.LocalName, text, StringComparison.OrdinalIgnoreCase) && (n.Scope == _scope || _scope == null && n.Scope == _workbook.ActiveSheetModel));
                }
                else
                {
                    var position = Convert.ToInt32(key, CultureInfo.InvariantCulture);
                    found = position >= 1 && position <= items.Count ? items[position - 1] : null;
                }
            }
            else if (RefersTo is string refersTo)
            {
                found = items.FirstOrDefault(n => string.Equals((string)n.RefersTo, refersTo, StringComparison.OrdinalIgnoreCase));
            }

            return (found ?? throw new System.Runtime.InteropServices.COMException("No name " + (key ?? RefersTo) + ".", HostErrors.ExcelError)).As<Name>();
        }

        public IEnumerator GetEnumerator() => Items.Select(n => (object)n).ToList().GetEnumerator();
    }
}
