// Stand-in for Excel's calculation engine: dirty cells and their dependents computed, worksheet functions called through Excel-DNA, arrays spilled, asynchronous results awaited.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using ExcelDna.Integration;
using ExcelDna.Registration;

namespace ExcelHost
{
    /// <summary>
    /// Keeps the formula cells that need computing ("dirty") and computes them: a cell read by a
    /// formula is computed first, a changed value makes the formulas reading it dirty in turn. A
    /// call of a registered worksheet function goes through <see cref="ExcelDnaHost.CallFunction"/>
    /// with <see cref="ExcelDnaHost.Caller"/> set to the cell. A cell whose function started
    /// asynchronous work (<see cref="ExcelDnaHost.AsyncWorkStarted"/>) and returned #N/A is
    /// computed again once that work is done.
    /// </summary>
    public sealed class Calculator
    {
        private const int MaxEvaluationsPerPass = 16;

        private readonly HostApplication _application;
        private readonly HashSet<Cell> _dirty = new HashSet<Cell>();
        private readonly HashSet<Cell> _inProgress = new HashSet<Cell>();
        private readonly HashSet<Cell> _awaitingAsync = new HashSet<Cell>();
        private readonly Dictionary<Cell, int> _evaluations = new Dictionary<Cell, int>();
        private readonly List<HostWorksheet> _calculatedSheets = new List<HostWorksheet>();

        internal Calculator(HostApplication application)
        {
            _application = application;
        }

        public bool IsCalculating { get; private set; }

        public bool HasDirtyCells => _dirty.Count > 0;

        /// <summary>The cells showing #N/A while their asynchronous work runs.</summary>
        public IReadOnlyCollection<Cell> AwaitingAsync => _awaitingAsync.ToList();

        /// <summary>How long <see cref="WaitForAsync"/> waits at most when the host doesn't say.</summary>
        public TimeSpan AsyncTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// After cells were written: the formulas reading the areas become dirty, and so do the
        /// formula cells given; then, in automatic mode, everything dirty is computed, in manual
        /// mode only the formula cells given (as Excel computes a formula when it is entered).
        /// </summary>
        internal void Changed(HostWorksheet sheet, IEnumerable<Rect> areas, IReadOnlyCollection<Cell> formulaCells)
        {
            foreach (var cell in formulaCells.Where(c => c.Formula != null))
            {
                _dirty.Add(cell);
            }

            MarkDependents(areas.Select(r => new Formula.Area(sheet, r)).ToList());
            if (_application.Calculation != Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual)
            {
                CalculateDirty(requested: false);
            }
            else if (formulaCells.Count > 0)
            {
                Run(() =>
                {
                    foreach (var cell in formulaCells)
                    {
                        Ensure(cell);
                    }
                });
            }
        }

        /// <summary>Computes the dirty cells (Application.Calculate).</summary>
        public void Calculate() => CalculateDirty(requested: true);

        private void CalculateDirty(bool requested) => Run(() =>
        {
            while (_dirty.Count > 0)
            {
                Ensure(_dirty.First());
            }
        }, requested);

        /// <summary>Computes every formula of every open workbook (Application.CalculateFull).</summary>
        public void CalculateFull()
        {
            foreach (var cell in AllFormulaCells())
            {
                _dirty.Add(cell);
            }

            Calculate();
        }

        /// <summary>Computes the formulas among these cells and what reads them (Range.Calculate, Worksheet.Calculate).</summary>
        public void Calculate(IEnumerable<Cell> cells)
        {
            var formulas = cells.Where(c => c.Formula != null).ToList();
            foreach (var cell in formulas)
            {
                _dirty.Add(cell);
            }

            Calculate();
        }

        /// <summary>A name was defined, changed or deleted: the formulas using names are computed again.</summary>
        internal void NamesChanged()
        {
            foreach (var cell in AllFormulaCells().Where(c => c.Formula.UsesNames))
            {
                _dirty.Add(cell);
            }

            CalculateIfAutomatic();
        }

        /// <summary>Before a sheet goes: the formulas reading it become dirty (they show #REF! after).</summary>
        internal void SheetRemoving(HostWorksheet sheet) =>
            MarkDependents(new List<Formula.Area> { new Formula.Area(sheet, HostWorksheet.WholeSheet) });

        internal void SheetRemoved()
        {
            Forget(c => c.Sheet.IsDeleted);
            CalculateIfAutomatic();
        }

        private void CalculateIfAutomatic()
        {
            if (_application.Calculation != Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual)
            {
                CalculateDirty(requested: false);
            }
        }

        /// <summary>Forgets the cells of a closed workbook or deleted sheet.</summary>
        internal void Forget(Func<Cell, bool> belongs)
        {
            _dirty.RemoveWhere(c => belongs(c));
            _awaitingAsync.RemoveWhere(c => belongs(c));
        }

        /// <summary>
        /// Waits, running queued macros, until the cells awaiting asynchronous results have them
        /// (each is computed again once no asynchronous work is pending), at most the timeout.
        /// Returns false when some still await.
        /// </summary>
        public bool WaitForAsync(TimeSpan? timeout = null)
        {
            var clock = Stopwatch.StartNew();
            var limit = timeout ?? AsyncTimeout;
            while (_awaitingAsync.Count > 0)
            {
                if (ExcelDnaHost.PendingAsyncCount == 0)
                {
                    RecomputeAwaiting();
                }
                else
                {
                    _application.MainThread.RunOne(TimeSpan.FromMilliseconds(20));
                }

                if (clock.Elapsed > limit)
                {
                    return _awaitingAsync.Count == 0;
                }
            }

            _application.MainThread.RunPending();
            return true;
        }

        /// <summary>What the host does when idle: cells whose asynchronous work is all done are computed again.</summary>
        public void ProcessIdle()
        {
            if (_awaitingAsync.Count > 0 && ExcelDnaHost.PendingAsyncCount == 0 && !IsCalculating)
            {
                RecomputeAwaiting();
            }
        }

        private void RecomputeAwaiting()
        {
            var cells = _awaitingAsync.Where(c => c.Formula != null && !c.Sheet.IsDeleted).ToList();
            _awaitingAsync.Clear();
            Calculate(cells);
        }

        /// <summary>Runs a calculation; the calculation events follow when cells were computed or the calculation was asked for.</summary>
        private void Run(Action calculate, bool requested = false)
        {
            if (IsCalculating)
            {
                // A write during calculation: the running pass picks up what became dirty.
                return;
            }

            IsCalculating = true;
            _calculatedSheets.Clear();
            _evaluations.Clear();
            try
            {
                calculate();
            }
            finally
            {
                IsCalculating = false;
            }

            var sheets = _calculatedSheets.Distinct().ToList();
            foreach (var sheet in sheets)
            {
                _application.RaiseEvent("SheetCalculate", sheet);
            }

            if (requested || sheets.Count > 0)
            {
                _application.RaiseAfterCalculate();
            }
        }

        private void Ensure(Cell cell)
        {
            if (!_dirty.Remove(cell) || _inProgress.Contains(cell))
            {
                return;
            }

            _evaluations.TryGetValue(cell, out var count);
            if (count >= MaxEvaluationsPerPass || cell.Formula == null || cell.Sheet.IsDeleted)
            {
                return;
            }

            _evaluations[cell] = count + 1;
            _inProgress.Add(cell);
            try
            {
                var started = ExcelDnaHost.AsyncWorkStartedCount;
                object result;
                try
                {
                    var area = cell.ArrayArea ?? Rect.Cell(cell.Row, cell.Column);
                    result = ExcelDnaHost.CalculateCell(new ExcelReference(area.Top - 1, area.Bottom - 1, area.Left - 1, area.Right - 1, cell.Sheet.SheetId),
                        () => ToCellResult(cell.Formula.Evaluate(new Formula.Evaluation(this, cell.Sheet, cell.Row, cell.Column))));
                }
                catch (Exception ex)
                {
                    _application.ReportError($"computing {cell}: {ex.Message}");
                    result = CellValues.Value;
                }

                if (ExcelDnaHost.AsyncWorkStartedCount != started && ContainsNA(result))
                {
                    _awaitingAsync.Add(cell);
                }
                else
                {
                    _awaitingAsync.Remove(cell);
                }

                var changed = cell.Sheet.SetFormulaResult(cell, result);
                _calculatedSheets.Add(cell.Sheet);
                if (changed.Count > 0)
                {
                    MarkDependents(changed.Select(r => new Formula.Area(cell.Sheet, r)).ToList(), cell);
                }
            }
            finally
            {
                _inProgress.Remove(cell);
            }
        }

        private static bool ContainsNA(object result) =>
            result is ExcelError e ? e == ExcelError.ExcelErrorNA : result is object[,] array && array.Cast<object>().Any(v => v is ExcelError x && x == ExcelError.ExcelErrorNA);

        private IEnumerable<Cell> AllFormulaCells() =>
            _application.OpenWorkbooks.SelectMany(w => w.SheetList).SelectMany(s => s.FormulaCells).ToList();

        private void MarkDependents(List<Formula.Area> changed, Cell except = null)
        {
            if (changed.Count == 0)
            {
                return;
            }

            var formulas = AllFormulaCells().Select(c => (Cell: c, References: c.Formula.References(c.Sheet, c.Row, c.Column, this).ToList())).ToList();
            var queue = new Queue<Formula.Area>(changed);
            while (queue.Count > 0)
            {
                var area = queue.Dequeue();
                foreach (var (cell, references) in formulas)
                {
                    if (cell == except || _dirty.Contains(cell) || !references.Any(r => r.Sheet == area.Sheet && r.Rect.Intersects(area.Rect)))
                    {
                        continue;
                    }

                    _dirty.Add(cell);
                    queue.Enqueue(new Formula.Area(cell.Sheet, cell.SpillArea ?? cell.ArrayArea ?? Rect.Cell(cell.Row, cell.Column)));
                }
            }
        }

        /// <summary>The formula cells reading any of the areas directly (what tracer arrows point to), by sheet, row and column.</summary>
        public IEnumerable<Cell> Dependents(HostWorksheet sheet, IEnumerable<Rect> areas)
        {
            var rects = areas.ToList();
            return AllFormulaCells()
                .Where(c => c.Formula.References(c.Sheet, c.Row, c.Column, this).Any(r => r.Sheet == sheet && rects.Any(a => a.Intersects(r.Rect))))
                .OrderBy(c => c.Sheet.Workbook.SheetList.IndexOf(c.Sheet)).ThenBy(c => c.Row).ThenBy(c => c.Column)
                .ToList();
        }

        /// <summary>Makes sure the dirty formulas writing into the area are computed before it is read.</summary>
        private void EnsureArea(Formula.Area area)
        {
            foreach (var cell in _dirty.Where(c => c.Sheet == area.Sheet
                                                   && (area.Rect.Contains(c.Row, c.Column) || ((c.SpillArea ?? c.ArrayArea)?.Intersects(area.Rect) ?? false))).ToList())
            {
                Ensure(cell);
            }
        }

        /// <summary>The cells' values (0-based; null for empty), computed first where dirty.</summary>
        internal object[,] Read(Formula.Area area)
        {
            EnsureArea(area);
            return area.Sheet.ReadValues(area.Rect);
        }

        /// <summary>What A1# refers to: the array spilled from the cell, computed first; #REF! when it spills none.</summary>
        internal object SpillOf(Formula.Area anchor)
        {
            EnsureArea(anchor);
            var cell = anchor.Sheet.GetCell(anchor.Rect.Top, anchor.Rect.Left);
            return cell?.SpillArea is Rect area ? new Formula.Area(anchor.Sheet, area) : (object)CellValues.Ref;
        }

        /// <summary>A value used by an operator: a one-cell reference is its value, a larger one #VALUE!.</summary>
        internal object Scalar(object value)
        {
            switch (value)
            {
                case Formula.Area area:
                    return area.Rect.IsSingleCell ? Read(area)[0, 0] : CellValues.Value;
                case object[,] array:
                    return array.Length > 0 ? array[array.GetLowerBound(0), array.GetLowerBound(1)] : CellValues.Value;
                default:
                    return value;
            }
        }

        internal HostName FindName(HostWorksheet sheet, HostWorksheet qualifier, string name) =>
            qualifier != null
                ? qualifier.Workbook.FindName(name, qualifier)
                : sheet.Workbook.FindName(name, sheet) ?? sheet.Workbook.FindName(name, null);

        internal object EvaluateName(Formula.Evaluation evaluation, HostWorksheet qualifier, string name)
        {
            var defined = FindName(evaluation.Sheet, qualifier, name);
            return defined == null
                ? CellValues.Name
                : defined.Formula.Evaluate(new Formula.Evaluation(this, defined.OriginSheet, 1, 1));
        }

        /// <summary>
        /// Calls the registered worksheet function with the evaluated arguments, converted to its
        /// parameters' types as Excel-DNA converts them. An unknown name gives #NAME?, an exception
        /// #VALUE! (reported), as Excel-DNA's default handler does.
        /// </summary>
        internal object CallFunction(Formula.Evaluation evaluation, string name, object[] arguments)
        {
            // Excel's own IF and AND, which the add-ins' templates write into cells: IF(test, then, else), AND(tests...).
            if (string.Equals(name, "IF", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "AND", StringComparison.OrdinalIgnoreCase))
            {
                var values = arguments.Select(a => a is ExcelMissing ? null : Scalar(a)).ToList();
                var tests = values.Take(name.Length == 2 ? 1 : values.Count).ToList();
                var failed = tests.FirstOrDefault(v => v is ExcelError) ?? (tests.Any(v => v is string) ? (object)CellValues.Value : null);
                if (failed != null)
                {
                    return failed;
                }

                var truth = tests.All(v => v is bool b ? b : v is double d && d != 0);
                return name.Length == 2 ? (truth ? values.ElementAtOrDefault(1) ?? 0d : values.ElementAtOrDefault(2) ?? (object)false) : truth;
            }

            // SUM of the numbers of its arguments (text and empty cells left out), the first error if any.
            if (string.Equals(name, "SUM", StringComparison.OrdinalIgnoreCase))
            {
                var items = arguments.Select(ArgumentValue).SelectMany(v => v is object[,] cells ? cells.Cast<object>() : new[] { v }).ToList();
                return items.FirstOrDefault(v => v is ExcelError) ?? items.OfType<double>().Sum();
            }

            // COUNTA: how many of its values aren't empty (errors and "" counted, as Excel counts them).
            if (string.Equals(name, "COUNTA", StringComparison.OrdinalIgnoreCase))
            {
                return (double)arguments.Select(ArgumentValue).SelectMany(v => v is object[,] cells ? cells.Cast<object>() : new[] { v })
                    .Count(v => !(v is ExcelEmpty) && !(v is ExcelMissing));
            }

            var registration = ExcelRegistration.RegisteredFunctions
                .FirstOrDefault(r => string.Equals(r.FunctionAttribute.Name, name, StringComparison.OrdinalIgnoreCase));
            if (registration == null)
            {
                return string.Equals(name, "SUM", StringComparison.OrdinalIgnoreCase) ? Sum(arguments) : CellValues.Name;
            }

            var types = registration.FunctionLambda.Parameters.Select(p => p.Type).ToArray();
            var passed = new List<object>();
            for (var i = 0; i < arguments.Length; i++)
            {
                var value = ArgumentValue(arguments[i]);
                var isRest = i >= types.Length - 1 && types.Length > 0 && types[types.Length - 1] == typeof(object[]) && arguments.Length != types.Length;
                var type = isRest || i >= types.Length ? typeof(object) : types[i];
                var converted = ToParameter(value, type);
                if (type != typeof(object) && type != typeof(ExcelError) && converted is ExcelError)
                {
                    return converted;
                }

                passed.Add(converted);
            }

            // Omitted trailing parameters of a value type get its default, as Excel-DNA passes them.
            for (var i = arguments.Length; i < types.Length; i++)
            {
                if (i == types.Length - 1 && types[i] == typeof(object[]))
                {
                    break;
                }

                passed.Add(types[i] == typeof(object) ? ExcelMissing.Value : ToParameter(ExcelMissing.Value, types[i]));
            }

            // A legacy array formula's caller is all of its cells, as Excel-DNA gives it.
            var callerArea = evaluation.Sheet.GetCell(evaluation.Row, evaluation.Column)?.ArrayArea ?? Rect.Cell(evaluation.Row, evaluation.Column);
            var caller = new ExcelReference(callerArea.Top - 1, callerArea.Bottom - 1, callerArea.Left - 1, callerArea.Right - 1, evaluation.Sheet.SheetId);
            ExcelDnaHost.SetSheetName(caller.SheetId, evaluation.Sheet.Workbook.Name, evaluation.Sheet.Name);
            try
            {
                return FromFunction(ExcelDnaHost.CallFunctionFromCell(caller, registration.FunctionAttribute.Name, passed.ToArray()));
            }
            catch (Exception ex)
            {
                _application.ReportError($"{registration.FunctionAttribute.Name} in {evaluation.Sheet.Name}!{CellAddress.FormatCell(evaluation.Row, evaluation.Column, false, false)}: {ex.GetType().Name}: {ex.Message}");
                return CellValues.Value;
            }
        }

        /// <summary>An argument as Excel-DNA hands it to an object parameter: a one-cell reference is its value, a larger one an object[,]; empty cells are ExcelEmpty.</summary>
        /// <summary>
        /// Excel's SUM, the one worksheet function of Excel's own here: the numbers of the cells
        /// read (their text, logical values and blanks left out), and the values given (logical
        /// values and numbers typed as text counted); the first error is the result.
        /// </summary>
        private object Sum(object[] arguments)
        {
            var sum = 0d;
            foreach (var argument in arguments)
            {
                var values = argument is Formula.Area area ? Read(area).Cast<object>() : argument is object[,] array ? array.Cast<object>() : null;
                foreach (var value in values ?? new[] { argument })
                {
                    switch (value)
                    {
                        case ExcelError error:
                            return error;
                        case double number:
                            sum += number;
                            break;
                        case bool flag when values == null:
                            sum += flag ? 1 : 0;
                            break;
                        case string text when values == null:
                            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed))
                            {
                                return CellValues.Value;
                            }

                            sum += parsed;
                            break;
                    }
                }
            }

            return sum;
        }

        private object ArgumentValue(object argument)
        {
            if (argument is Formula.Area area)
            {
                var values = Read(area);
                var array = new object[values.GetLength(0), values.GetLength(1)];
                for (var r = 0; r < array.GetLength(0); r++)
                {
                    for (var c = 0; c < array.GetLength(1); c++)
                    {
                        array[r, c] = values[r, c] ?? ExcelEmpty.Value;
                    }
                }

                return array.Length == 1 ? array[0, 0] : array;
            }

            return argument;
        }

        private static object ToParameter(object value, Type type)
        {
            if (type == typeof(object) || type.IsInstanceOfType(value) && !(value is object[,] && type != typeof(object[,])))
            {
                return value;
            }

            if (value is ExcelMissing || value is ExcelEmpty || value == null)
            {
                return type == typeof(string) ? string.Empty : type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            if (type == typeof(object[,]))
            {
                return value is object[,] ? value : new object[,] { { value } };
            }

            if (type == typeof(object[]))
            {
                return value is object[,] array ? array.Cast<object>().ToArray() : new[] { value };
            }

            if (type.IsArray)
            {
                var element = type.GetElementType();
                var source = value is object[,] a ? a : new object[,] { { value } };
                var result = type.GetArrayRank() == 2
                    ? Array.CreateInstance(element, source.GetLength(0), source.GetLength(1))
                    : Array.CreateInstance(element, source.Length);
                var index = 0;
                for (var r = 0; r < source.GetLength(0); r++)
                {
                    for (var c = 0; c < source.GetLength(1); c++)
                    {
                        var converted = ToParameter(source[r, c], element);
                        if (converted is ExcelError && element != typeof(object))
                        {
                            return converted;
                        }

                        if (type.GetArrayRank() == 2) result.SetValue(converted, r, c);
                        else result.SetValue(converted, index++);
                    }
                }

                return result;
            }

            if (value is object[,] matrix)
            {
                value = matrix.Length > 0 ? matrix[0, 0] : null;
                return ToParameter(value, type);
            }

            if (value is ExcelError)
            {
                return value;
            }

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (underlying == typeof(string))
                {
                    return value is double d ? d.ToString("G15", CultureInfo.InvariantCulture) : value is bool b ? (b ? "TRUE" : "FALSE") : Convert.ToString(value, CultureInfo.InvariantCulture);
                }

                if (underlying == typeof(bool))
                {
                    if (value is string s)
                    {
                        return bool.TryParse(s, out var parsed) ? (object)parsed : CellValues.Value;
                    }

                    return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                }

                var number = value is string text
                    ? double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : double.NaN
                    : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(number))
                {
                    return CellValues.Value;
                }

                if (underlying == typeof(DateTime))
                {
                    return DateTime.FromOADate(number);
                }

                return underlying.IsEnum ? Enum.ToObject(underlying, (long)number) : Convert.ChangeType(number, underlying, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return CellValues.Value;
            }
        }

        /// <summary>A function's result as the cell takes it: a scalar, or an object[,] (0-based) to spill.</summary>
        internal object FromFunction(object result)
        {
            switch (result)
            {
                case null:
                case ExcelEmpty _:
                case ExcelMissing _:
                    return 0d;
                case ExcelReference reference:
                    var sheet = _application.FindSheet(reference.SheetId);
                    return sheet == null
                        ? CellValues.Ref
                        : ToCellResult(new Formula.Area(sheet, new Rect(reference.RowFirst + 1, reference.ColumnFirst + 1, reference.RowLast + 1, reference.ColumnLast + 1)));
                case Array array when array.Rank == 2:
                    var rows = array.GetLength(0);
                    var columns = array.GetLength(1);
                    var matrix = new object[rows, columns];
                    for (var r = 0; r < rows; r++)
                    {
                        for (var c = 0; c < columns; c++)
                        {
                            var element = FromFunction(array.GetValue(r + array.GetLowerBound(0), c + array.GetLowerBound(1)));
                            matrix[r, c] = element is object[,] ? CellValues.Value : element;
                        }
                    }

                    return matrix;
                case Array row when row.Rank == 1 && !(result is string):
                    var line = new object[1, row.Length];
                    for (var c = 0; c < row.Length; c++)
                    {
                        var element = FromFunction(row.GetValue(c + row.GetLowerBound(0)));
                        line[0, c] = element is object[,] ? CellValues.Value : element;
                    }

                    return line;
                case string _:
                case bool _:
                case ExcelError _:
                    return result;
                case DateTime date:
                    return date.ToOADate();
                default:
                    return CellValues.IsNumeric(result) ? Convert.ToDouble(result, CultureInfo.InvariantCulture) : (object)CellValues.Value;
            }
        }

        /// <summary>A formula's result for its cell: a reference becomes the values it refers to (empty as 0).</summary>
        private object ToCellResult(object result)
        {
            if (result is Formula.Area area)
            {
                var values = Read(area);
                for (var r = 0; r < values.GetLength(0); r++)
                {
                    for (var c = 0; c < values.GetLength(1); c++)
                    {
                        values[r, c] = values[r, c] ?? 0d;
                    }
                }

                return values.Length == 1 ? values[0, 0] : values;
            }

            return result is object[,] ? FromFunction(result) : result ?? 0d;
        }
    }
}
