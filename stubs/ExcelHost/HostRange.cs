// Stand-in for an Excel Range: one or more rectangles of cells on a sheet, read and written through Value, Value2, Formula and the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>How a range counts, indexes and enumerates: by cell, by row or by column.</summary>
    public enum RangeKind
    {
        Cells,
        Rows,
        Columns,
    }

    /// <summary>
    /// A range: areas on one sheet. Multi-cell reads give 1-based object[,] as COM does; errors read
    /// as their Int32 codes. A property that applies to one area reads the first, as Excel does.
    /// </summary>
    public class HostRange : HostObject
    {
        private const int MaxCellsRead = 5_000_000;

        protected HostRange(HostWorksheet sheet, List<Rect> areas, RangeKind kind)
        {
            Sheet = sheet;
            AreaList = areas;
            Kind = kind;
        }

        public static HostRange New(HostWorksheet sheet, IEnumerable<Rect> areas, RangeKind kind = RangeKind.Cells) =>
            Create<HostRange>(new[] { typeof(Range) }, sheet, areas.ToList(), kind);

        public HostWorksheet Sheet { get; }

        public IReadOnlyList<Rect> AreaList { get; }

        public RangeKind Kind { get; }

        private Rect First => AreaList[0];

        private Calculator Calc => Sheet.ApplicationModel.Calculator;

        // ---- Item: range[index], range[row, column] ----

        [Serves("get_Address")]
        public object get_Item(object RowIndex)
        {
            if (RowIndex is string address)
            {
                var relative = Sheet.Resolve(address);
                return New(Sheet, relative.AreaList.Select(a => new Rect(a.Top + First.Top - 1, a.Left + First.Left - 1, a.Bottom + First.Top - 1, a.Right + First.Left - 1)));
            }

            var index = ToIndex(RowIndex);
            switch (Kind)
            {
                case RangeKind.Rows:
                    return New(Sheet, new[] { new Rect(First.Top + index - 1, First.Left, First.Top + index - 1, First.Right) }, RangeKind.Rows);
                case RangeKind.Columns:
                    return New(Sheet, new[] { new Rect(First.Top, First.Left + index - 1, First.Bottom, First.Left + index - 1) }, RangeKind.Columns);
                default:
                    var width = First.ColumnCount;
                    return Cell(First.Top + (index - 1) / width, First.Left + (index - 1) % width);
            }
        }

        [Serves("get_Address")]
        public object get_Item(object RowIndex, object ColumnIndex)
        {
            var column = ColumnIndex is string letters ? CellAddress.ColumnNumber(letters) : ToIndex(ColumnIndex);
            return Cell(First.Top + ToIndex(RowIndex) - 1, First.Left + column - 1);
        }

        // ---- Address ----

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            var rowAbsolute = IsMissing(RowAbsolute) || Convert.ToBoolean(RowAbsolute, CultureInfo.InvariantCulture);
            var columnAbsolute = IsMissing(ColumnAbsolute) || Convert.ToBoolean(ColumnAbsolute, CultureInfo.InvariantCulture);
            var external = !IsMissing(External) && Convert.ToBoolean(External, CultureInfo.InvariantCulture);
            var origin = RelativeTo as HostRange;
            var text = CellAddress.Join(AreaList.Select(a => ReferenceStyle == XlReferenceStyle.xlR1C1
                ? CellAddress.FormatR1C1(a, rowAbsolute, columnAbsolute, origin?.First.Top ?? 1, origin?.First.Left ?? 1)
                : CellAddress.FormatA1(a, rowAbsolute, columnAbsolute)));
            if (!external)
            {
                return text;
            }

            var qualifier = "[" + Sheet.Workbook.Name + "]" + Sheet.Name;
            var plain = qualifier.Skip(1).All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' || ch == ']');
            return (plain ? qualifier : "'" + qualifier.Replace("'", "''") + "'") + "!" + text;
        }

        public string get_Address(object RowAbsolute, object ColumnAbsolute, object ReferenceStyle, object External, object RelativeTo) =>
            get_Address(RowAbsolute, ColumnAbsolute,
                IsMissing(ReferenceStyle) ? XlReferenceStyle.xlA1 : (XlReferenceStyle)Convert.ToInt32(ReferenceStyle, CultureInfo.InvariantCulture),
                External, RelativeTo);

        // ---- shape ----

        public Range Cells => New(Sheet, AreaList, RangeKind.Cells).As<Range>();

        public Range Rows => New(Sheet, AreaList, RangeKind.Rows).As<Range>();

        public Range Columns => New(Sheet, AreaList, RangeKind.Columns).As<Range>();

        public int Count
        {
            get
            {
                switch (Kind)
                {
                    case RangeKind.Rows:
                        return First.RowCount;
                    case RangeKind.Columns:
                        return First.ColumnCount;
                    default:
                        return checked((int)AreaList.Sum(a => (long)a.RowCount * a.ColumnCount));
                }
            }
        }

        /// <summary>Late-bound: the count that does not overflow.</summary>
        public object CountLarge => Kind == RangeKind.Cells ? AreaList.Sum(a => (long)a.RowCount * a.ColumnCount) : Count;

        public int Row => First.Top;

        public int Column => First.Left;

        public Range EntireRow => New(Sheet, AreaList.Select(a => new Rect(a.Top, 1, a.Bottom, CellAddress.MaxColumns)), RangeKind.Rows).As<Range>();

        public Range EntireColumn => New(Sheet, AreaList.Select(a => new Rect(1, a.Left, CellAddress.MaxRows, a.Right)), RangeKind.Columns).As<Range>();

        public Areas Areas => HostCollection.New(typeof(Areas), AreaList.Select(a => (object)New(Sheet, new[] { a }))).As<Areas>();

        public Range get_Resize(object RowSize = null, object ColumnSize = null)
        {
            var rows = IsMissing(RowSize) ? First.RowCount : ToIndex(RowSize);
            var columns = IsMissing(ColumnSize) ? First.ColumnCount : ToIndex(ColumnSize);
            return New(Sheet, new[] { new Rect(First.Top, First.Left, First.Top + rows - 1, First.Left + columns - 1) }).As<Range>();
        }

        public Range get_Offset(object RowOffset = null, object ColumnOffset = null)
        {
            var rows = IsMissing(RowOffset) ? 0 : Convert.ToInt32(RowOffset, CultureInfo.InvariantCulture);
            var columns = IsMissing(ColumnOffset) ? 0 : Convert.ToInt32(ColumnOffset, CultureInfo.InvariantCulture);
            var moved = AreaList.Select(a => new Rect(a.Top + rows, a.Left + columns, a.Bottom + rows, a.Right + columns)).ToList();
            if (moved.Any(a => a.Top < 1 || a.Left < 1 || a.Bottom > CellAddress.MaxRows || a.Right > CellAddress.MaxColumns))
            {
                throw HostErrors.Failed("Offset", "the range would leave the sheet");
            }

            return New(Sheet, moved, Kind).As<Range>();
        }

        public Worksheet Worksheet => Sheet.As<Worksheet>();

        public object Parent => Sheet;

        public ListObject ListObject => null;

        // ---- values ----

        public object Value2
        {
            get => Read(c => CellValues.ToCom(c?.Value));
            set => Write(value);
        }

        public object Value
        {
            get => Read(c => c?.Value is double d && CellValues.IsDateFormat(c.NumberFormat) ? DateTime.FromOADate(d) : CellValues.ToCom(c?.Value));
            set => Write(value);
        }

        public object Formula
        {
            get => Read(FormulaOf);
            set => Write(value);
        }

        public object Formula2
        {
            get => Read(FormulaOf);
            set => Write(value);
        }

        /// <summary>
        /// Written in R1C1 form, its references (absolute, or relative to the first cell) are read
        /// as A1 references; reading gives the A1 text.
        /// </summary>
        public object FormulaR1C1
        {
            get => Formula;
            set => Write(Regex.Replace(Convert.ToString(value, CultureInfo.InvariantCulture), @"(?<![\w.$])R(\d+|\[-?\d+\])?C(\d+|\[-?\d+\])?(?![\w\[])", m =>
            {
                string Part(string text, int origin, Func<int, string> write) =>
                    text.Length == 0 ? write(origin)
                    : text[0] == '[' ? write(origin + int.Parse(text.Trim('[', ']'), CultureInfo.InvariantCulture))
                    : "$" + write(int.Parse(text, CultureInfo.InvariantCulture));
                return Part(m.Groups[2].Value, First.Left, CellAddress.ColumnName) + Part(m.Groups[1].Value, First.Top, r => r.ToString(CultureInfo.InvariantCulture));
            }));
        }

        /// <summary>Late-bound accessor form of Value; the data type asked for is not kept.</summary>
        public void set_Value(object RangeValueDataType, object value) => Write(value);

        public Hyperlinks Hyperlinks => HostHyperlinks.New().As<Hyperlinks>();

        /// <summary>Late-bound: the range's columns holding cells get the width of their longest text shown (row heights are not kept).</summary>
        public object AutoFit()
        {
            foreach (var column in AreaList.SelectMany(a => Sheet.CellsIn(a)).GroupBy(c => c.Column))
            {
                New(Sheet, new[] { new Rect(1, column.Key, CellAddress.MaxRows, column.Key) }, RangeKind.Columns).ColumnWidth =
                    Math.Max(column.Max(c => CellValues.Display(c.Value, c.NumberFormat).Length), 1);
            }

            return true;
        }

        /// <summary>Late-bound: the formula in R1C1 form is not kept; reading gives the A1 text.</summary>
        public object FormulaLocal
        {
            get => Formula;
            set => Formula = value;
        }

        public object Text
        {
            get
            {
                var texts = Read(c => CellValues.Display(c?.Value, c?.NumberFormat));
                return texts is object[,] all ? (all.Cast<object>().Distinct().Count() == 1 ? all.Cast<object>().First() : null) : texts;
            }
        }

        public object NumberFormat
        {
            get
            {
                var formats = CellsOfFirstArea().Select(c => Sheet.GetCell(c.Row, c.Column)?.NumberFormat ?? "General").Distinct().ToList();
                return formats.Count == 1 ? formats[0] : null;
            }
            set
            {
                foreach (var area in AreaList)
                {
                    Sheet.SetNumberFormat(area, value == null || Convert.ToString(value, CultureInfo.InvariantCulture) == "General" ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }

        public object HasFormula
        {
            get
            {
                var flags = CellsOfFirstArea().Select(c => Sheet.GetCell(c.Row, c.Column)?.Formula != null).Distinct().ToList();
                return flags.Count == 1 ? (object)flags[0] : null;
            }
        }

        /// <summary>Part of a legacy (Ctrl+Shift+Enter) array formula.</summary>
        public object HasArray => ArrayAnchorOfFirstCell != null;

        public Range CurrentArray =>
            New(Sheet, new[] { ArrayAnchorOfFirstCell?.ArrayArea ?? throw HostErrors.Failed("CurrentArray", "the cell is not part of an array formula") }).As<Range>();

        /// <summary>Late-bound: enters a legacy array formula over the first area (reading gives the first cell's formula).</summary>
        public object FormulaArray
        {
            get => FormulaOf(Sheet.GetCell(First.Top, First.Left));
            set => Sheet.WriteArrayFormula(First, Convert.ToString(value, CultureInfo.InvariantCulture), As<Range>());
        }

        private Cell ArrayAnchorOfFirstCell
        {
            get
            {
                var cell = Sheet.GetCell(First.Top, First.Left);
                return cell?.ArrayAnchor ?? (cell?.ArrayArea != null ? cell : null);
            }
        }

        /// <summary>Late-bound: the cell belongs to a dynamic array's spill.</summary>
        public bool HasSpill
        {
            get
            {
                var cell = Sheet.GetCell(First.Top, First.Left);
                return cell != null && (cell.SpillAnchor != null || cell.SpillArea != null);
            }
        }

        /// <summary>Late-bound: the cell holding the formula of the spill the cell belongs to.</summary>
        public Range SpillParent
        {
            get
            {
                var cell = Sheet.GetCell(First.Top, First.Left);
                var anchor = cell?.SpillAnchor ?? (cell?.SpillArea != null ? cell : null)
                             ?? throw HostErrors.Failed("SpillParent", "the cell is not part of a spill");
                return Cell(anchor.Row, anchor.Column).As<Range>();
            }
        }

        /// <summary>Late-bound: the whole spill, read on its formula's cell; null elsewhere.</summary>
        public Range SpillingToRange =>
            Sheet.GetCell(First.Top, First.Left)?.SpillArea is Rect area ? New(Sheet, new[] { area }).As<Range>() : null;

        public object Hidden
        {
            get
            {
                var flags = HidesRows(First)
                    ? Enumerable.Range(First.Top, First.RowCount).Select(r => Sheet.HiddenRows.Contains(r)).Distinct().ToList()
                    : Enumerable.Range(First.Left, First.ColumnCount).Select(c => Sheet.HiddenColumns.Contains(c)).Distinct().ToList();
                return flags.Count == 1 ? (object)flags[0] : null;
            }
            set
            {
                var hide = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                foreach (var area in AreaList)
                {
                    var byRows = HidesRows(area);
                    var set = byRows ? Sheet.HiddenRows : Sheet.HiddenColumns;
                    var (from, to) = byRows ? (area.Top, area.Bottom) : (area.Left, area.Right);
                    for (var i = from; i <= to; i++)
                    {
                        if (hide) set.Add(i);
                        else set.Remove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Whether Hidden acts on the area's rows (else its columns): an EntireRow or EntireColumn
        /// range says which; otherwise whole rows or whole columns must be given.
        /// </summary>
        private bool HidesRows(Rect area)
        {
            if (Kind == RangeKind.Rows || Kind == RangeKind.Columns)
            {
                return Kind == RangeKind.Rows;
            }

            if (area.IsEntireRows || area.IsEntireColumns)
            {
                return area.IsEntireRows;
            }

            throw HostErrors.Failed("Hidden", "only whole rows or columns are hidden");
        }

        public object HorizontalAlignment
        {
            get => Format(typeof(Interior)).Get("HorizontalAlignment") ?? (int)XlHAlign.xlHAlignGeneral;
            set => Format(typeof(Interior)).Set("HorizontalAlignment", value);
        }

        public object WrapText
        {
            get => Format(typeof(Interior)).Get("WrapText") ?? false;
            set => Format(typeof(Interior)).Set("WrapText", value);
        }

        public object ColumnWidth
        {
            get => Format(typeof(Interior)).Get("ColumnWidth") ?? 8.43;
            set => Format(typeof(Interior)).Set("ColumnWidth", value);
        }

        public Font Font => FormatBag("font", typeof(Font)).As<Font>();

        public Interior Interior => FormatBag("interior", typeof(Interior)).As<Interior>();

        /// <summary>Borders[edge] is each edge's border, its LineStyle... kept as set.</summary>
        public Borders Borders => FormatBag("borders", typeof(Borders)).OnCall("get__Default", arguments => FormatBag("border" + arguments[0], typeof(Border)).As<Border>()).As<Borders>();

        public Validation Validation
        {
            get
            {
                var bag = FormatBag("validation", typeof(Validation));
                bag.OnCall("Add", arguments =>
                {
                    bag.Set("Type", arguments[0]).Set("AlertStyle", arguments[1]).Set("Operator", arguments[2])
                        .Set("Formula1", arguments[3]).Set("Formula2", arguments[4]);
                    return null;
                });
                return bag.As<Validation>();
            }
        }

        /// <summary>The defined name referring to exactly this range.</summary>
        public object Name
        {
            get
            {
                var name = Sheet.Workbook.NameList.FirstOrDefault(n =>
                    n.Formula.AsReference(n.OriginSheet, 1, 1) is IReadOnlyList<Formula.Area> areas
                    && areas.Count == AreaList.Count && areas.All(a => a.Sheet == Sheet) && areas.Select(a => a.Rect).SequenceEqual(AreaList));
                return name ?? throw HostErrors.Failed("Name", "no name refers to " + get_Address());
            }
            set => Sheet.Workbook.AddName(Convert.ToString(value, CultureInfo.InvariantCulture), this, true, null);
        }

        // ---- methods ----

        public object Select()
        {
            Sheet.Activate();
            Sheet.SetSelection(AreaList);
            return true;
        }

        /// <summary>Late-bound: Activate makes the cell the active cell.</summary>
        public object Activate() => Select();

        public object Clear()
        {
            Sheet.ClearCells(AreaList, As<Range>());
            foreach (var key in Sheet.Formats.Keys.Where(k => k.EndsWith("@" + get_Address(), StringComparison.Ordinal)).ToList())
            {
                Sheet.Formats.Remove(key);
            }

            return true;
        }

        /// <summary>Late-bound: clears values and formulas, keeping formats.</summary>
        public object ClearContents()
        {
            Write(null);
            return true;
        }

        /// <summary>Merging is kept as the range's format; the cells keep their contents.</summary>
        public object Merge(object Across = null)
        {
            FormatBag("merge", typeof(Interior)).Set("MergeCells", true).Set("Across", !IsMissing(Across) && Convert.ToBoolean(Across, CultureInfo.InvariantCulture));
            return null;
        }

        /// <summary>Late-bound: computes the range's formulas.</summary>
        public object Calculate()
        {
            Calc.Calculate(AreaList.SelectMany(a => Sheet.CellsIn(a)));
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            switch (Kind)
            {
                case RangeKind.Rows:
                    return AreaList.SelectMany(a => Enumerable.Range(a.Top, a.RowCount).Select(r => (object)New(Sheet, new[] { new Rect(r, a.Left, r, a.Right) }, RangeKind.Rows))).GetEnumerator();
                case RangeKind.Columns:
                    return AreaList.SelectMany(a => Enumerable.Range(a.Left, a.ColumnCount).Select(c => (object)New(Sheet, new[] { new Rect(a.Top, c, a.Bottom, c) }, RangeKind.Columns))).GetEnumerator();
                default:
                    return AreaList.SelectMany(a => EachCell(a)).Select(p => (object)Cell(p.Row, p.Column)).GetEnumerator();
            }
        }

        /// <summary>The cells of the kind asked for that match the values' kinds (XlSpecialCellsValue: 1 numbers, 2 text, 4 logical, 16 errors).</summary>
        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            var valueKinds = IsMissing(Value) ? 23 : Convert.ToInt32(Value, CultureInfo.InvariantCulture);
            bool Matches(object v) =>
                (v is double && (valueKinds & 1) != 0) || (v is string && (valueKinds & 2) != 0)
                || (v is bool && (valueKinds & 4) != 0) || (v is ExcelDna.Integration.ExcelError && (valueKinds & 16) != 0);

            var used = Sheet.UsedRect;
            IEnumerable<(int Row, int Column)> cells;
            switch (Type)
            {
                case XlCellType.xlCellTypeLastCell:
                    var last = used ?? Rect.Cell(1, 1);
                    return Cell(last.Bottom, last.Right).As<Range>();
                case XlCellType.xlCellTypeFormulas:
                    cells = AreaList.SelectMany(a => Sheet.CellsIn(a)).Where(c => c.Formula != null && Matches(c.Value)).Select(c => (c.Row, c.Column));
                    break;
                case XlCellType.xlCellTypeConstants:
                    cells = AreaList.SelectMany(a => Sheet.CellsIn(a)).Where(c => c.Formula == null && c.SpillAnchor == null && c.Value != null && Matches(c.Value)).Select(c => (c.Row, c.Column));
                    break;
                case XlCellType.xlCellTypeBlanks:
                    cells = used == null
                        ? Enumerable.Empty<(int, int)>()
                        : AreaList.Select(a => a.Intersect(used.Value)).Where(a => a != null)
                            .SelectMany(a => EachCell(a.Value)).Where(p => Sheet.GetCell(p.Row, p.Column)?.IsBlank ?? true);
                    break;
                case XlCellType.xlCellTypeVisible:
                    cells = AreaList.SelectMany(a => EachCell(used == null ? a : a.Intersect(used.Value.Union(Rect.Cell(a.Top, a.Left))) ?? a))
                        .Where(p => !Sheet.HiddenRows.Contains(p.Row) && !Sheet.HiddenColumns.Contains(p.Column));
                    break;
                default:
                    throw new NotSupportedException("The Excel stand-in does not implement Range.SpecialCells(" + Type + ").");
            }

            var found = cells.Distinct().OrderBy(p => p.Row).ThenBy(p => p.Column).ToList();
            if (found.Count == 0)
            {
                throw new COMException("No cells were found.", HostErrors.ExcelError);
            }

            return New(Sheet, ToAreas(found)).As<Range>();
        }

        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            var text = Convert.ToString(What, CultureInfo.InvariantCulture) ?? string.Empty;
            var whole = !IsMissing(LookAt) && Convert.ToInt32(LookAt, CultureInfo.InvariantCulture) == 1;
            var matchCase = !IsMissing(MatchCase) && Convert.ToBoolean(MatchCase, CultureInfo.InvariantCulture);
            var inFormulas = IsMissing(LookIn) || Convert.ToInt32(LookIn, CultureInfo.InvariantCulture) == -4123;
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var cells = AreaList.SelectMany(a => Sheet.CellsIn(a)).Where(c =>
            {
                var content = inFormulas && c.Formula != null ? c.FormulaText : CellValues.Display(c.Value, c.NumberFormat);
                return whole ? string.Equals(content, text, comparison) : content.IndexOf(text, comparison) >= 0;
            }).ToList();
            if (SearchDirection == XlSearchDirection.xlPrevious)
            {
                cells.Reverse();
            }

            var start = After as HostRange;
            var next = start == null
                ? cells.FirstOrDefault()
                : cells.FirstOrDefault(c => SearchDirection == XlSearchDirection.xlNext
                      ? (c.Row, c.Column).CompareTo((start.First.Top, start.First.Left)) > 0
                      : (c.Row, c.Column).CompareTo((start.First.Top, start.First.Left)) < 0) ?? cells.FirstOrDefault();
            return next == null ? null : Cell(next.Row, next.Column).As<Range>();
        }

        /// <summary>Draws the dependents' tracer arrows (kept for <see cref="NavigateArrow"/>), or removes them.</summary>
        public object ShowDependents(object Remove = null)
        {
            var remove = !IsMissing(Remove) && Convert.ToBoolean(Remove, CultureInfo.InvariantCulture);
            Sheet.Arrows[get_Address()] = remove ? new List<Cell>() : Calc.Dependents(Sheet, AreaList).ToList();
            return true;
        }

        /// <summary>
        /// Draws the precedents' tracer arrows of the first cell's formula (kept for
        /// <see cref="NavigateArrow"/>), or removes them: an arrow for each area it reads on its
        /// sheet, in the formula's order, then one arrow for the areas on other sheets, a link each.
        /// </summary>
        public object ShowPrecedents(object Remove = null)
        {
            var remove = !IsMissing(Remove) && Convert.ToBoolean(Remove, CultureInfo.InvariantCulture);
            var cell = Sheet.GetCell(First.Top, First.Left);
            var areas = remove || cell?.Formula == null
                ? new List<Formula.Area>()
                : cell.Formula.References(Sheet, cell.Row, cell.Column, Calc).GroupBy(a => (a.Sheet, a.Rect)).Select(g => g.First()).ToList();
            var arrows = areas.Where(a => a.Sheet == Sheet).Select(a => new List<Formula.Area> { a }).ToList();
            if (areas.Any(a => a.Sheet != Sheet))
            {
                arrows.Add(areas.Where(a => a.Sheet != Sheet).ToList());
            }

            Sheet.PrecedentArrows[get_Address()] = arrows;
            return true;
        }

        /// <summary>
        /// Follows a drawn arrow. Toward the precedents: selects the area the arrow's link points to
        /// (going to its sheet) and returns it; past the last arrow the range itself is selected; a
        /// link past the arrow's last fails. Toward the dependents: the dependent cell; past the last arrow the
        /// range itself; a link past the first fails. Failures are COMExceptions naming
        /// NavigateArrow, as Excel's are.
        /// </summary>
        public object NavigateArrow(object TowardPrecedent = null, object ArrowNumber = null, object LinkNumber = null)
        {
            var arrow = IsMissing(ArrowNumber) ? 1 : Convert.ToInt32(ArrowNumber, CultureInfo.InvariantCulture);
            var link = IsMissing(LinkNumber) ? 1 : Convert.ToInt32(LinkNumber, CultureInfo.InvariantCulture);
            if (!IsMissing(TowardPrecedent) && Convert.ToBoolean(TowardPrecedent, CultureInfo.InvariantCulture))
            {
                Sheet.PrecedentArrows.TryGetValue(get_Address(), out var arrows);
                arrows = arrows ?? new List<List<Formula.Area>>();
                if (arrow > arrows.Count)
                {
                    Select();
                    return As<Range>();
                }

                if (link > arrows[arrow - 1].Count)
                {
                    throw new COMException("NavigateArrow method of Range class failed", HostErrors.ExcelError);
                }

                var precedent = New(arrows[arrow - 1][link - 1].Sheet, new[] { arrows[arrow - 1][link - 1].Rect });
                precedent.Select();
                return precedent.As<Range>();
            }

            Sheet.Arrows.TryGetValue(get_Address(), out var dependents);
            dependents = dependents ?? new List<Cell>();
            if (arrow > dependents.Count)
            {
                return As<Range>();
            }

            if (link > 1)
            {
                throw new COMException("NavigateArrow method of Range class failed", HostErrors.ExcelError);
            }

            var dependent = dependents[arrow - 1];
            return New(dependent.Sheet, new[] { Rect.Cell(dependent.Row, dependent.Column) }).As<Range>();
        }

        // ---- the model ----

        internal static Range Intersect(Range first, Range second)
        {
            var a = (HostRange)(object)first;
            var b = (HostRange)(object)second;
            if (a.Sheet != b.Sheet)
            {
                throw HostErrors.Failed("Intersect", "the ranges are on different sheets");
            }

            var areas = a.AreaList.SelectMany(x => b.AreaList.Select(y => x.Intersect(y))).Where(r => r != null).Select(r => r.Value).ToList();
            return areas.Count == 0 ? null : New(a.Sheet, areas).As<Range>();
        }

        internal static Range Union(IReadOnlyList<Range> ranges)
        {
            var hosts = ranges.Select(r => (HostRange)(object)r).ToList();
            if (hosts.Count == 0 || hosts.Any(h => h.Sheet != hosts[0].Sheet))
            {
                throw HostErrors.Failed("Union", "the ranges must be on one sheet");
            }

            return New(hosts[0].Sheet, hosts.SelectMany(h => h.AreaList).Distinct()).As<Range>();
        }

        private HostRange Cell(int row, int column)
        {
            if (row < 1 || column < 1 || row > CellAddress.MaxRows || column > CellAddress.MaxColumns)
            {
                throw HostErrors.Failed("Item", "the cell is outside the sheet");
            }

            return New(Sheet, new[] { Rect.Cell(row, column) });
        }

        private static int ToIndex(object value) =>
            value is string s ? int.Parse(s, CultureInfo.InvariantCulture) : Convert.ToInt32(value, CultureInfo.InvariantCulture);

        private static bool IsMissing(object value) => HostWorksheet.IsMissing(value);

        private static IEnumerable<(int Row, int Column)> EachCell(Rect rect)
        {
            for (var r = rect.Top; r <= rect.Bottom; r++)
            {
                for (var c = rect.Left; c <= rect.Right; c++)
                {
                    yield return (r, c);
                }
            }
        }

        private IEnumerable<(int Row, int Column)> CellsOfFirstArea()
        {
            var area = First;
            if ((long)area.RowCount * area.ColumnCount > MaxCellsRead)
            {
                area = Sheet.UsedRect?.Intersect(area) ?? Rect.Cell(area.Top, area.Left);
            }

            return EachCell(area);
        }

        /// <summary>One cell: its value; several: a 1-based object[,] of the first area.</summary>
        private object Read(Func<Cell, object> read)
        {
            var area = First;
            if (area.IsSingleCell)
            {
                return read(Sheet.GetCell(area.Top, area.Left));
            }

            if ((long)area.RowCount * area.ColumnCount > MaxCellsRead)
            {
                throw new COMException($"The Excel stand-in does not read {area.RowCount}x{area.ColumnCount} cells at once.", HostErrors.ExcelError);
            }

            var cells = Sheet.CellsIn(area).ToDictionary(c => (c.Row, c.Column));
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { area.RowCount, area.ColumnCount }, new[] { 1, 1 });
            for (var r = 0; r < area.RowCount; r++)
            {
                for (var c = 0; c < area.ColumnCount; c++)
                {
                    cells.TryGetValue((area.Top + r, area.Left + c), out var cell);
                    values[r + 1, c + 1] = read(cell);
                }
            }

            return values;
        }

        private static object FormulaOf(Cell cell) =>
            cell == null ? string.Empty
            : cell.Formula != null ? cell.FormulaText
            : cell.ArrayAnchor != null ? cell.ArrayAnchor.FormulaText
            : cell.Value is double d ? d.ToString("R", CultureInfo.InvariantCulture)
            : CellValues.Display(cell.Value, null);

        /// <summary>A scalar goes into every cell; an array fills the area from its first element (cells past it get #N/A).</summary>
        private void Write(object value)
        {
            var items = new List<(int Row, int Column, object Input)>();
            foreach (var area in AreaList)
            {
                var input = value;
                if (value is string text && text.Length > 1 && text[0] == '=' && !area.IsSingleCell)
                {
                    // One formula for many cells is written in the first and shifts in the others, as Excel fills it.
                    try
                    {
                        input = ExcelHost.Formula.Parse(text, Sheet, area.Top, area.Left);
                    }
                    catch (FormatException ex)
                    {
                        throw new COMException(ex.Message, HostErrors.ExcelError);
                    }
                }

                if ((long)area.RowCount * area.ColumnCount > MaxCellsRead)
                {
                    if (value == null)
                    {
                        items.AddRange(Sheet.CellsIn(area).Select(c => (c.Row, c.Column, (object)null)));
                        continue;
                    }

                    throw new COMException($"The Excel stand-in does not write {area.RowCount}x{area.ColumnCount} cells at once.", HostErrors.ExcelError);
                }

                foreach (var (row, column) in EachCell(area))
                {
                    object cellInput;
                    if (value is Array array && array.Rank == 2)
                    {
                        var i = row - area.Top + array.GetLowerBound(0);
                        var j = column - area.Left + array.GetLowerBound(1);
                        cellInput = i <= array.GetUpperBound(0) && j <= array.GetUpperBound(1) ? array.GetValue(i, j) : (object)CellValues.NA;
                    }
                    else if (value is Array line && line.Rank == 1 && !(value is string))
                    {
                        var j = column - area.Left + line.GetLowerBound(0);
                        cellInput = j <= line.GetUpperBound(0) ? line.GetValue(j) : (object)CellValues.NA;
                    }
                    else
                    {
                        cellInput = input;
                    }

                    items.Add((row, column, cellInput));
                }
            }

            Sheet.WriteCells(items, As<Range>());
        }

        private HostBag Format(Type type) => FormatBag("format", type);

        private HostBag FormatBag(string kind, Type type) => Sheet.FormatBag(kind + "@" + get_Address(), new[] { type });

        /// <summary>Sorted cells grouped into areas: runs of neighbouring cells in a row.</summary>
        private static List<Rect> ToAreas(IReadOnlyList<(int Row, int Column)> cells)
        {
            var areas = new List<Rect>();
            foreach (var (row, column) in cells)
            {
                if (areas.Count > 0 && areas[areas.Count - 1].Top == row && areas[areas.Count - 1].Right == column - 1)
                {
                    var last = areas[areas.Count - 1];
                    areas[areas.Count - 1] = new Rect(last.Top, last.Left, last.Bottom, column);
                }
                else
                {
                    areas.Add(Rect.Cell(row, column));
                }
            }

            return areas;
        }

        public override string ToString() => Sheet.Name + "!" + get_Address(false, false);
    }
}
