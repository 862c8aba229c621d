// Stand-in for an Excel Worksheet: its cells, name, visibility, position, protection, selection, and sheet-scoped names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostWorksheet : HostObject
    {
        private static readonly char[] ForbiddenNameCharacters = { '[', ']', ':', '*', '?', '/', '\\' };

        private readonly Dictionary<(int Row, int Column), Cell> _cells = new Dictionary<(int Row, int Column), Cell>();
        private readonly HostBag _protection = HostBag.New(typeof(Protection));
        private string _name;
        private XlSheetVisibility _visible = XlSheetVisibility.xlSheetVisible;
        private string _password;
        private List<Rect> _selection = new List<Rect> { Rect.Cell(1, 1) };
        private (int Row, int Column) _activeCell = (1, 1);

        protected HostWorksheet(HostWorkbook workbook, string name)
        {
            Workbook = workbook;
            _name = name;
            SheetId = workbook.ApplicationModel.NewSheetId();
        }

        internal static HostWorksheet New(HostWorkbook workbook, string name) =>
            Create<HostWorksheet>(new[] { typeof(Worksheet) }, workbook, name);

        public HostWorkbook Workbook { get; }

        /// <summary>The sheet's id in an ExcelReference (what Excel-DNA's SheetId holds).</summary>
        public IntPtr SheetId { get; }

        public bool IsDeleted { get; internal set; }

        public HashSet<int> HiddenRows { get; } = new HashSet<int>();

        public HashSet<int> HiddenColumns { get; } = new HashSet<int>();

        /// <summary>The dependents' tracer arrows drawn from a range (by address), until ClearArrows.</summary>
        internal Dictionary<string, List<Cell>> Arrows { get; } = new Dictionary<string, List<Cell>>();

        /// <summary>The precedents' tracer arrows drawn to a range (by address), each with its links, until ClearArrows.</summary>
        internal Dictionary<string, List<List<Formula.Area>>> PrecedentArrows { get; } = new Dictionary<string, List<List<Formula.Area>>>();

        /// <summary>Formatting kept by address (Font, Interior, Borders... of a range).</summary>
        internal Dictionary<string, HostBag> Formats { get; } = new Dictionary<string, HostBag>();

        internal HostApplication ApplicationModel => Workbook.ApplicationModel;

        // ---- _Worksheet ----

        public string Name
        {
            get => _name;
            set
            {
                var name = value ?? string.Empty;
                if (name.Length == 0 || name.Length > 31 || name.IndexOfAny(ForbiddenNameCharacters) >= 0 || name.StartsWith("'", StringComparison.Ordinal) || name.EndsWith("'", StringComparison.Ordinal))
                {
                    throw HostErrors.Failed("Name", "'" + name + "' is not a valid sheet name");
                }

                if (Workbook.SheetList.Any(s => s != this && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw HostErrors.Failed("Name", "that name is already taken");
                }

                _name = name;
                Workbook.Saved = false;
            }
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            var first = Resolve(Cell1);
            if (IsMissing(Cell2))
            {
                return first.As<Range>();
            }

            var second = Resolve(Cell2);
            if (first.Sheet != second.Sheet)
            {
                throw HostErrors.Failed("Range", "the two cells are on different sheets");
            }

            return HostRange.New(first.Sheet, new[] { first.AreaList[0].Union(second.AreaList[0]) }).As<Range>();
        }

        /// <summary>
        /// PDF only: the window's selected sheets when this one is among them (a group exports
        /// together), else this sheet; their shown rows and columns as plain text (<see cref="PdfFile"/>).
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null, object FixedFormatExtClassPtr = null)
        {
            if (Type != XlFixedFormatType.xlTypePDF)
            {
                throw HostErrors.Failed("ExportAsFixedFormat", "the Excel stand-in writes PDF only");
            }

            var selected = Workbook.Window.SelectedSheets.Cast<HostWorksheet>().ToList();
            PdfFile.Write(Convert.ToString(Filename), (selected.Contains(this) ? selected : new List<HostWorksheet> { this }).Select(s => s.ShownLines()).ToList());
        }

        private IReadOnlyList<string> ShownLines()
        {
            var used = UsedRect ?? Rect.Cell(1, 1);
            var columns = Enumerable.Range(used.Left, used.Right - used.Left + 1).Where(c => !HiddenColumns.Contains(c)).ToList();
            return Enumerable.Range(used.Top, used.Bottom - used.Top + 1).Where(r => !HiddenRows.Contains(r))
                .Select(r => string.Join("  ", columns.Select(c => GetCell(r, c) is Cell cell ? CellValues.Display(cell.Value, cell.NumberFormat) : string.Empty)).TrimEnd())
                .ToList();
        }

        public Range UsedRange => HostRange.New(this, new[] { UsedRect ?? Rect.Cell(1, 1) }).As<Range>();

        public Application Application => ApplicationModel.As<Application>();

        public object Parent => Workbook;

        public int Index => Workbook.SheetList.IndexOf(this) + 1;

        public XlSheetVisibility Visible
        {
            get => _visible;
            set
            {
                if (value != XlSheetVisibility.xlSheetVisible && _visible == XlSheetVisibility.xlSheetVisible
                    && !Workbook.SheetList.Any(s => s != this && s.Visible == XlSheetVisibility.xlSheetVisible))
                {
                    throw HostErrors.Failed("Visible", "a workbook must keep at least one visible sheet");
                }

                _visible = value;
                if (value != XlSheetVisibility.xlSheetVisible && Workbook.ActiveSheetModel == this)
                {
                    Workbook.SetActiveSheet(Workbook.SheetList.FirstOrDefault(s => s.Visible == XlSheetVisibility.xlSheetVisible));
                }

                Workbook.Saved = false;
            }
        }

        public Range Cells => HostRange.New(this, new[] { WholeSheet }, RangeKind.Cells).As<Range>();

        public Range Rows => HostRange.New(this, new[] { WholeSheet }, RangeKind.Rows).As<Range>();

        public Range Columns => HostRange.New(this, new[] { WholeSheet }, RangeKind.Columns).As<Range>();

        public Names Names => HostNames.New(Workbook, this).As<Names>();

        public ListObjects ListObjects => HostListObjects.New(this).As<ListObjects>();

        /// <summary>The sheet's tables, in the order they were added.</summary>
        internal List<HostListObject> Tables { get; } = new List<HostListObject>();

        /// <summary>No filter is ever set on a sheet here, so there is none.</summary>
        public AutoFilter AutoFilter => null;

        public bool AutoFilterMode { get; set; }

        public Protection Protection => _protection.As<Protection>();

        public bool ProtectContents { get; private set; }

        /// <summary>The sheet's pivot tables: a sheet here holds none.</summary>
        public object PivotTables(object Index = null)
        {
            if (!IsMissing(Index))
            {
                throw HostErrors.NoItem(Index);
            }

            return HostCollection.New(typeof(System.Collections.IEnumerable), Enumerable.Empty<object>());
        }

        public void Copy(object Before = null, object After = null) => Workbook.CopySheets(new[] { this }, Before, After);

        public void Delete() => Workbook.DeleteSheet(this);

        /// <summary>Removes the tracer arrows ShowDependents and ShowPrecedents drew.</summary>
        public void ClearArrows()
        {
            Arrows.Clear();
            PrecedentArrows.Clear();
        }

        /// <summary>
        /// The sheet's sort: SortFields.Add takes a key column (ascending unless Order is
        /// xlDescending), SetRange the rows, Header xlYes keeps the first row in place, Apply sorts
        /// the rows top to bottom (<see cref="SortRows"/>).
        /// </summary>
        public Sort Sort
        {
            get
            {
                var sort = FormatBag("sort", new[] { typeof(Sort) });
                var fields = FormatBag("sortfields", new[] { typeof(SortFields) });
                var keys = (List<(int Column, bool Descending)>)(fields.Get("Keys") ?? fields.Set("Keys", new List<(int, bool)>()).Get("Keys"));
                fields.OnCall("Clear", keys.Clear).OnCall("Add", arguments =>
                {
                    keys.Add((((HostRange)arguments[0]).Column, !IsMissing(arguments[2]) && Convert.ToInt32(arguments[2]) == (int)XlSortOrder.xlDescending));
                    return null;
                });
                return sort.Set("SortFields", fields.As<SortFields>())
                    .OnCall("SetRange", arguments => sort.Set("Range", arguments[0]))
                    .OnCall("Apply", () =>
                    {
                        var range = (HostRange)(sort.Get("Range") ?? throw HostErrors.Failed("Apply", "no range was set to sort"));
                        if (range.Sheet != this || range.AreaList.Count != 1 || !(sort.Get("Orientation") is null || Convert.ToInt32(sort.Get("Orientation")) == (int)XlSortOrientation.xlSortColumns))
                        {
                            throw new NotSupportedException("The Excel stand-in sorts the rows of one area of the sheet, top to bottom.");
                        }

                        SortRows(range.AreaList[0], sort.Get("Header") is object header && Convert.ToInt32(header) == (int)XlYesNoGuess.xlYes, keys);
                    }).As<Sort>();
            }
        }

        public void Activate()
        {
            Workbook.ApplicationModel.Activate(Workbook);
            Workbook.SetActiveSheet(this);
        }

        public void Select(object Replace = null)
        {
            var replace = IsMissing(Replace) || Convert.ToBoolean(Replace);
            Activate();
            Workbook.Window.SelectSheet(this, replace);
        }

        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null,
            object UserInterfaceOnly = null, object AllowFormattingCells = null, object AllowFormattingColumns = null,
            object AllowFormattingRows = null, object AllowInsertingColumns = null, object AllowInsertingRows = null,
            object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null)
        {
            _password = IsMissing(Password) ? null : Convert.ToString(Password);
            ProtectContents = IsMissing(Contents) || Convert.ToBoolean(Contents);
            void Allow(string name, object value) => _protection.Set(name, !IsMissing(value) && Convert.ToBoolean(value));
            Allow("AllowFormattingCells", AllowFormattingCells);
            Allow("AllowFormattingColumns", AllowFormattingColumns);
            Allow("AllowFormattingRows", AllowFormattingRows);
            Allow("AllowInsertingColumns", AllowInsertingColumns);
            Allow("AllowInsertingRows", AllowInsertingRows);
            Allow("AllowInsertingHyperlinks", AllowInsertingHyperlinks);
            Allow("AllowDeletingColumns", AllowDeletingColumns);
            Allow("AllowDeletingRows", AllowDeletingRows);
            Allow("AllowSorting", AllowSorting);
            Allow("AllowFiltering", AllowFiltering);
            Allow("AllowUsingPivotTables", AllowUsingPivotTables);
        }

        public void Unprotect(object Password = null)
        {
            if (!string.IsNullOrEmpty(_password) && !string.Equals(_password, IsMissing(Password) ? null : Convert.ToString(Password), StringComparison.Ordinal))
            {
                throw HostErrors.Failed("Unprotect", "the password is wrong");
            }

            _password = null;
            ProtectContents = false;
        }

        /// <summary>Late-bound: computes the sheet's formulas.</summary>
        public void Calculate() => ApplicationModel.Calculator.Calculate(FormulaCells);

        // ---- the model ----

        public static Rect WholeSheet => new Rect(1, 1, CellAddress.MaxRows, CellAddress.MaxColumns);

        public Cell GetCell(int row, int column) => _cells.TryGetValue((row, column), out var cell) ? cell : null;

        internal Cell EnsureCell(int row, int column)
        {
            if (!_cells.TryGetValue((row, column), out var cell))
            {
                cell = new Cell(this, row, column);
                _cells.Add((row, column), cell);
            }

            return cell;
        }

        private void RemoveIfEmpty(Cell cell)
        {
            if (cell.IsEmpty)
            {
                _cells.Remove((cell.Row, cell.Column));
            }
        }

        /// <summary>
        /// Reorders the rows of the area (all but the first with a header) by the keys' columns,
        /// as Excel sorts: numbers before text (case ignored) before logical values before errors,
        /// blanks last whatever the order; rows of equal keys keep their order. The cells move with
        /// their values, formulas and number formats, and so do the single cells' formats.
        /// </summary>
        internal void SortRows(Rect area, bool header, IReadOnlyList<(int Column, bool Descending)> keys)
        {
            var top = header ? area.Top + 1 : area.Top;
            var rows = CellsIn(new Rect(top, area.Left, area.Bottom, area.Right)).Select(c => c.Row).Distinct().ToList();
            if (rows.Count == 0)
            {
                return;
            }

            (int Rank, object Value) Key(int row, int column)
            {
                var value = GetCell(row, column)?.Value;
                return value is double || value is string || value is bool ? (value is double ? 0 : value is string ? 1 : 2, value) : value == null ? (4, null) : (3, value.ToString());
            }

            int CompareRows(int a, int b)
            {
                foreach (var (column, descending) in keys)
                {
                    var (x, y) = (Key(a, column), Key(b, column));
                    var order = x.Rank != y.Rank ? x.Rank.CompareTo(y.Rank)
                        : x.Value is string text ? string.Compare(text, (string)y.Value, StringComparison.CurrentCultureIgnoreCase)
                        : Comparer<object>.Default.Compare(x.Value, y.Value);
                    if (order != 0)
                    {
                        return descending && x.Rank != 4 && y.Rank != 4 ? -order : order;
                    }
                }

                return 0;
            }

            var sorted = Enumerable.Range(top, rows.Max() - top + 1).OrderBy(r => r, Comparer<int>.Create(CompareRows)).ToList();
            var moved = new List<Cell>();
            foreach (var cell in CellsIn(new Rect(top, area.Left, top + sorted.Count - 1, area.Right)).ToList())
            {
                if (cell.SpillArea != null || cell.SpillAnchor != null || cell.ArrayArea != null || cell.ArrayAnchor != null)
                {
                    throw new NotSupportedException("The Excel stand-in does not sort rows holding array formulas.");
                }

                moved.Add(cell);
                _cells.Remove((cell.Row, cell.Column));
            }

            // Formats are kept by kind and address ("font@$B$3"): a single cell's move with it.
            var formats = Formats.Select(f => (f.Key, f.Value, At: f.Key.IndexOf('@')))
                .Select(f => (f.Key, Bag: f.Value, Kind: f.Key.Substring(0, f.At + 1),
                    IsCell: CellAddress.TryParseCell(f.Key.Substring(f.At + 1), out var row, out var column, out _, out _), Row: row, Column: column))
                .Where(f => f.IsCell && f.Row >= top && f.Row < top + sorted.Count && area.Contains(f.Row, f.Column)).ToList();
            formats.ForEach(f => Formats.Remove(f.Key));
            for (var i = 0; i < sorted.Count; i++)
            {
                foreach (var old in moved.Where(c => c.Row == sorted[i]))
                {
                    var cell = EnsureCell(top + i, old.Column);
                    cell.Value = old.Value;
                    cell.Formula = old.Formula;
                    cell.NumberFormat = old.NumberFormat;
                }

                foreach (var format in formats.Where(f => f.Row == sorted[i]))
                {
                    Formats[format.Kind + CellAddress.FormatCell(top + i, format.Column, true, true)] = format.Bag;
                }
            }
        }

        public IReadOnlyList<Cell> AllCells => _cells.Values.OrderBy(c => c.Row).ThenBy(c => c.Column).ToList();

        public IReadOnlyList<Cell> FormulaCells => _cells.Values.Where(c => c.Formula != null).ToList();

        /// <summary>The cells that exist (hold something) in the rectangle, row by row.</summary>
        public IEnumerable<Cell> CellsIn(Rect rect)
        {
            if ((long)rect.RowCount * rect.ColumnCount > _cells.Count)
            {
                return _cells.Values.Where(c => rect.Contains(c.Row, c.Column)).OrderBy(c => c.Row).ThenBy(c => c.Column).ToList();
            }

            var cells = new List<Cell>();
            for (var r = rect.Top; r <= rect.Bottom; r++)
            {
                for (var c = rect.Left; c <= rect.Right; c++)
                {
                    if (_cells.TryGetValue((r, c), out var cell))
                    {
                        cells.Add(cell);
                    }
                }
            }

            return cells;
        }

        public Rect? UsedRect
        {
            get
            {
                var used = _cells.Values.Where(c => !c.IsEmpty).ToList();
                return used.Count == 0
                    ? (Rect?)null
                    : new Rect(used.Min(c => c.Row), used.Min(c => c.Column), used.Max(c => c.Row), used.Max(c => c.Column));
            }
        }

        /// <summary>The values (0-based; null for empty) as they are now.</summary>
        public object[,] ReadValues(Rect rect)
        {
            if ((long)rect.RowCount * rect.ColumnCount > 10_000_000)
            {
                throw new OutOfMemoryException($"The Excel stand-in does not read {rect.RowCount}x{rect.ColumnCount} cells at once.");
            }

            var values = new object[rect.RowCount, rect.ColumnCount];
            foreach (var cell in CellsIn(rect))
            {
                values[cell.Row - rect.Top, cell.Column - rect.Left] = cell.Value;
            }

            return values;
        }

        /// <summary>
        /// Writes cells as Range.Value/Formula do: text starting with '=' is a formula, other text
        /// is read as typed (kept as text in a cell formatted as text), other values are kept as values. Then the
        /// formulas reading them are computed (automatic calculation) and SheetChange is raised.
        /// </summary>
        internal void WriteCells(IReadOnlyList<(int Row, int Column, object Input)> items, Range target)
        {
            var changed = new List<Rect>();
            var formulaCells = new List<Cell>();
            // A legacy array formula's cells change all together, or not at all.
            var written = new HashSet<(int Row, int Column)>(items.Select(i => (i.Row, i.Column)));
            var arrays = items.Select(i => GetCell(i.Row, i.Column)).Select(c => c?.ArrayAnchor ?? (c?.ArrayArea != null ? c : null)).Where(a => a != null).Distinct();
            if (arrays.Any(a => written.Count(w => a.ArrayArea.Value.Contains(w.Row, w.Column)) < a.ArrayArea.Value.RowCount * a.ArrayArea.Value.ColumnCount))
            {
                throw HostErrors.Failed("Value", "you can't change part of an array");
            }

            foreach (var (row, column, input) in items)
            {
                // A Formula comes parsed already (one formula written into many cells).
                var formula = input as Formula;
                object constant = null;
                // A cell formatted as text ("@") keeps what is written as text, as Excel does.
                if (input is string asText && GetCell(row, column)?.NumberFormat == "@")
                {
                    constant = asText.Length == 0 ? null : asText;
                }
                else if (formula == null && input is string text && text.Length > 1 && text[0] == '=')
                {
                    try
                    {
                        formula = Formula.Parse(text, this, row, column);
                    }
                    catch (FormatException ex)
                    {
                        throw new COMException(ex.Message, HostErrors.ExcelError);
                    }
                }
                else if (formula == null)
                {
                    // A cell formatted as text (@) keeps text as typed ("000000" stays text), as Excel's does.
                    constant = input is string typed && typed.Length > 0 && GetCell(row, column)?.NumberFormat == "@" ? typed : CellValues.FromCom(input);
                }

                var dateFormat = input is DateTime ? "m/d/yyyy" : null;

                var cell = GetCell(row, column);
                if (cell == null && formula == null && constant == null)
                {
                    continue;
                }

                cell = cell ?? EnsureCell(row, column);
                if (cell.ArrayArea is Rect array)
                {
                    ClearArray(cell);
                    changed.Add(array);
                }

                if (cell.SpillAnchor != null)
                {
                    // Written over a spilled array: its formula shows #SPILL! when computed.
                    formulaCells.Add(cell.SpillAnchor);
                    cell.SpillAnchor = null;
                }

                if (cell.SpillArea is Rect spill)
                {
                    ClearSpill(cell);
                    changed.Add(spill);
                }

                cell.Formula = formula;
                cell.Value = constant;
                cell.NumberFormat = cell.NumberFormat ?? dateFormat;
                cell.BlockedSpillArea = null;
                if (formula != null)
                {
                    formulaCells.Add(cell);
                }

                formulaCells.AddRange(FormulaCells.Where(f => f.BlockedSpillArea?.Contains(row, column) ?? false));
                changed.Add(Rect.Cell(row, column));
                RemoveIfEmpty(cell);
            }

            Workbook.Saved = false;
            ApplicationModel.Calculator.Changed(this, changed, formulaCells.Distinct().ToList());
            ApplicationModel.RaiseEvent("SheetChange", this, target);
        }

        /// <summary>Clears the cells (values, formulas and formats).</summary>
        internal void ClearCells(IEnumerable<Rect> areas, Range target)
        {
            var items = areas.SelectMany(a => CellsIn(a)).Select(c => (c.Row, c.Column, (object)null)).ToList();
            foreach (var cell in areas.SelectMany(a => CellsIn(a)).ToList())
            {
                cell.NumberFormat = null;
            }

            WriteCells(items, target);
        }

        internal void SetNumberFormat(Rect rect, string format)
        {
            if ((long)rect.RowCount * rect.ColumnCount > 100_000)
            {
                foreach (var cell in CellsIn(rect))
                {
                    cell.NumberFormat = format;
                }

                return;
            }

            for (var r = rect.Top; r <= rect.Bottom; r++)
            {
                for (var c = rect.Left; c <= rect.Right; c++)
                {
                    var cell = EnsureCell(r, c);
                    cell.NumberFormat = format;
                    RemoveIfEmpty(cell);
                }
            }
        }

        /// <summary>Keeps a formula's new result in its cell, spilling an array; returns the areas whose values changed.</summary>
        internal List<Rect> SetFormulaResult(Cell anchor, object result)
        {
            if (anchor.ArrayArea is Rect arrayArea)
            {
                return SetArrayResult(arrayArea, result);
            }

            var oldArea = anchor.SpillArea ?? Rect.Cell(anchor.Row, anchor.Column);
            var before = CellsIn(oldArea).ToDictionary(c => (c.Row, c.Column), c => c.Value);
            ClearSpill(anchor);
            anchor.BlockedSpillArea = null;

            if (result is object[,] array && array.Length > 1 && ExcelDnaUtil.SupportsDynamicArrays)
            {
                var rows = array.GetLength(0);
                var columns = array.GetLength(1);
                var area = new Rect(anchor.Row, anchor.Column, anchor.Row + rows - 1, anchor.Column + columns - 1);
                if (area.Bottom > CellAddress.MaxRows || area.Right > CellAddress.MaxColumns
                    || CellsIn(area).Any(c => c != anchor && !c.IsBlank))
                {
                    anchor.Value = CellValues.Spill;
                    anchor.BlockedSpillArea = area;
                }
                else
                {
                    for (var r = 0; r < rows; r++)
                    {
                        for (var c = 0; c < columns; c++)
                        {
                            var cell = r == 0 && c == 0 ? anchor : EnsureCell(area.Top + r, area.Left + c);
                            cell.Value = array[r, c];
                            if (cell != anchor)
                            {
                                cell.SpillAnchor = anchor;
                            }
                        }
                    }

                    anchor.SpillArea = area;
                }
            }
            else
            {
                anchor.Value = result is object[,] single ? (single.Length > 0 ? single[0, 0] : CellValues.Value) : result;
            }

            var newArea = anchor.SpillArea ?? Rect.Cell(anchor.Row, anchor.Column);
            var union = oldArea.Union(newArea);
            var differs = CellsIn(union).Any(c => !before.TryGetValue((c.Row, c.Column), out var old) || !Equals(old, c.Value))
                          || before.Keys.Any(k => !(GetCell(k.Row, k.Column) is Cell c) || !Equals(before[k], c.Value));
            return differs ? new List<Rect> { oldArea, newArea } : new List<Rect>();
        }

        /// <summary>
        /// Enters a legacy array formula (Range.FormulaArray) over the area: its first cell holds
        /// it, its result fills the area (cells past the result's end show #N/A).
        /// </summary>
        internal void WriteArrayFormula(Rect area, string text, Range target)
        {
            Formula formula;
            try
            {
                formula = Formula.Parse(text, this, area.Top, area.Left);
            }
            catch (FormatException ex)
            {
                throw new COMException(ex.Message, HostErrors.ExcelError);
            }

            WriteCells(CellsIn(area).Select(c => (c.Row, c.Column, (object)null)).ToList(), target);
            var anchor = EnsureCell(area.Top, area.Left);
            for (var r = area.Top; r <= area.Bottom; r++)
            {
                for (var c = area.Left; c <= area.Right; c++)
                {
                    if (r != area.Top || c != area.Left)
                    {
                        EnsureCell(r, c).ArrayAnchor = anchor;
                    }
                }
            }

            anchor.Formula = formula;
            anchor.ArrayArea = area;
            ApplicationModel.Calculator.Changed(this, new[] { area }, new[] { anchor });
        }

        private List<Rect> SetArrayResult(Rect area, object result)
        {
            var differs = false;
            for (var r = 0; r < area.RowCount; r++)
            {
                for (var c = 0; c < area.ColumnCount; c++)
                {
                    var value = !(result is object[,] array) ? result
                        : r < array.GetLength(0) && c < array.GetLength(1) ? array[r, c] : CellValues.NA;
                    var cell = EnsureCell(area.Top + r, area.Left + c);
                    differs |= !Equals(cell.Value, value);
                    cell.Value = value;
                }
            }

            return differs ? new List<Rect> { area } : new List<Rect>();
        }

        private void ClearArray(Cell anchor)
        {
            foreach (var cell in CellsIn(anchor.ArrayArea.Value).Where(c => c.ArrayAnchor == anchor).ToList())
            {
                cell.Value = null;
                cell.ArrayAnchor = null;
                RemoveIfEmpty(cell);
            }

            anchor.ArrayArea = null;
        }

        private void ClearSpill(Cell anchor)
        {
            if (anchor.SpillArea is Rect area)
            {
                foreach (var cell in CellsIn(area).Where(c => c.SpillAnchor == anchor).ToList())
                {
                    cell.Value = null;
                    cell.SpillAnchor = null;
                    RemoveIfEmpty(cell);
                }
            }

            anchor.SpillArea = null;
        }

        /// <summary>What a Range argument or address means on this sheet: an address, a defined name, or a Range.</summary>
        internal HostRange Resolve(object cell)
        {
            switch (cell)
            {
                case HostRange range:
                    return range;
                case string text:
                    if (CellAddress.TryParse(text, out var book, out var sheetName, out var areas))
                    {
                        var sheet = this;
                        if (sheetName != null)
                        {
                            var workbook = book == null ? Workbook : ApplicationModel.FindWorkbook(book);
                            sheet = workbook?.FindSheet(sheetName) ?? throw HostErrors.Failed("Range", "no sheet named '" + sheetName + "'");
                        }

                        return HostRange.New(sheet, areas);
                    }

                    var bang = text.LastIndexOf('!');
                    var scope = bang > 0 ? Workbook.FindSheet(text.Substring(0, bang).Trim('\'')) : this;
                    var localName = bang > 0 ? text.Substring(bang + 1) : text;
                    var name = Workbook.FindName(localName, scope) ?? (bang > 0 ? null : Workbook.FindName(localName, null));
                    var referred = name?.Formula.AsReference(name.OriginSheet, 1, 1);
                    if (referred == null || referred.Count == 0 || referred.Any(a => a.Sheet != referred[0].Sheet))
                    {
                        throw HostErrors.Failed("Range", "'" + text + "' is neither an address nor a range name");
                    }

                    return HostRange.New(referred[0].Sheet, referred.Select(a => a.Rect).ToList());
                default:
                    throw HostErrors.Failed("Range", "a cell must be given as an address or a Range");
            }
        }

        internal Range ActiveCellRange => HostRange.New(this, new[] { Rect.Cell(_activeCell.Row, _activeCell.Column) }).As<Range>();

        internal Range SelectionRange => HostRange.New(this, _selection).As<Range>();

        internal void SetSelection(IReadOnlyList<Rect> areas)
        {
            _selection = areas.ToList();
            _activeCell = (areas[0].Top, areas[0].Left);
        }

        internal static bool IsMissing(object value) => value == null || value is System.Reflection.Missing;

        /// <summary>A copy of the sheet's contents, formats and sheet-scoped settings into another sheet.</summary>
        internal void CopyContentsTo(HostWorksheet target, IReadOnlyDictionary<HostWorksheet, HostWorksheet> copies)
        {
            foreach (var cell in _cells.Values)
            {
                var copy = target.EnsureCell(cell.Row, cell.Column);
                copy.Value = cell.Value;
                copy.NumberFormat = cell.NumberFormat;
                copy.Formula = cell.Formula == null ? null : copies.Aggregate(cell.Formula, (f, pair) => f.Retarget(pair.Key, pair.Value));
            }

            foreach (var cell in _cells.Values.Where(c => c.SpillAnchor != null || c.SpillArea != null || c.BlockedSpillArea != null || c.ArrayAnchor != null || c.ArrayArea != null))
            {
                var copy = target.GetCell(cell.Row, cell.Column);
                copy.SpillAnchor = cell.SpillAnchor == null ? null : target.GetCell(cell.SpillAnchor.Row, cell.SpillAnchor.Column);
                copy.SpillArea = cell.SpillArea;
                copy.BlockedSpillArea = cell.BlockedSpillArea;
                copy.ArrayAnchor = cell.ArrayAnchor == null ? null : target.GetCell(cell.ArrayAnchor.Row, cell.ArrayAnchor.Column);
                copy.ArrayArea = cell.ArrayArea;
            }

            target.HiddenRows.UnionWith(HiddenRows);
            target.HiddenColumns.UnionWith(HiddenColumns);
            foreach (var format in Formats)
            {
                var bag = target.FormatBag(format.Key, format.Value.ModelInterfaces);
                foreach (var value in format.Value.Values)
                {
                    bag.Set(value.Key, value.Value);
                }
            }

            target._visible = _visible;
            target.ProtectContents = ProtectContents;
            target._password = _password;
            target.AutoFilterMode = AutoFilterMode;
        }

        internal HostBag FormatBag(string key, Type[] interfaces)
        {
            if (!Formats.TryGetValue(key, out var bag))
            {
                bag = HostBag.New(interfaces);
                Formats.Add(key, bag);
            }

            return bag;
        }

        public override string ToString() => Name;
    }
}
