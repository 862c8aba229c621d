// Stand-in for Excel's Application object: workbooks, the active window's sheet and selection, settings, calculation, and the application events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using ExcelDna.Integration;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>
    /// The application: served as Excel's Application interface and as the connection point
    /// container the add-ins advise their AppEvents sink to. Events go to the advised sinks and to
    /// the AppEvents_Event subscribers, unless EnableEvents is false.
    /// </summary>
    public class HostApplication : HostObject, IConnectionPointContainer
    {
        private static readonly Guid AppEventsId = typeof(AppEvents).GUID;
        private static long _nextSheetId = 0x1000;

        private readonly List<HostWorkbook> _workbooks = new List<HostWorkbook>();
        private readonly EventConnectionPoint _connectionPoint;
        private readonly HostWorkbooks _workbooksCollection;
        private readonly HostBag _rtd = HostBag.New(typeof(RTD));
        private readonly HostLanguageSettings _languageSettings;
        private object _statusBar = false;
        private XlCalculation _calculation = XlCalculation.xlCalculationAutomatic;
        private int _bookNumber;

        protected HostApplication()
        {
            Calculator = new Calculator(this);
            MainThread = new MainThreadQueue(this);
            _connectionPoint = new EventConnectionPoint(this);
            _workbooksCollection = HostWorkbooks.New(this);
            _languageSettings = HostLanguageSettings.New();
            _rtd.Set("ThrottleInterval", 2000);
            _rtd.OnCall("RefreshData", () => Calculator.ProcessIdle());
        }

        /// <summary>A new, empty Excel application (no workbook open).</summary>
        public static HostApplication New() => Create<HostApplication>(new[] { typeof(Application) });

        public Calculator Calculator { get; }

        /// <summary>Excel's main thread: the macros the add-in queues, run by the host's command loop.</summary>
        public MainThreadQueue MainThread { get; }

        /// <summary>Where the host tells what went wrong outside a command (an event handler, a worksheet function, a macro).</summary>
        public Action<string> ErrorReporter { get; set; } = message => Console.Error.WriteLine("error: " + message);

        /// <summary>What Application.Run does with a macro name; null: Excel's "cannot run the macro".</summary>
        public Func<string, object[], object> MacroRunner { get; set; }

        /// <summary>True once Quit was called.</summary>
        public bool HasQuit { get; private set; }

        public IReadOnlyList<HostWorkbook> OpenWorkbooks => _workbooks.ToList();

        public HostWorkbook ActiveWorkbookModel { get; private set; }

        internal void ReportError(string message) => ErrorReporter?.Invoke(message);

        // ---- _Application ----

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            if (Cell1 is string text && CellAddress.TryParse(text, out var book, out var sheetName, out _) && sheetName != null)
            {
                var workbook = book == null ? ActiveWorkbookModel : FindWorkbook(book);
                var sheet = workbook?.FindSheet(sheetName) ?? throw HostErrors.Failed("Range", "no sheet named '" + sheetName + "'");
                return sheet.get_Range(Cell1, Cell2);
            }

            var active = ActiveWorkbookModel?.ActiveSheetModel ?? throw HostErrors.Failed("Range", "no active sheet");
            return active.get_Range(Cell1, Cell2);
        }

        public Workbooks Workbooks => _workbooksCollection.As<Workbooks>();

        public Workbook ActiveWorkbook => ActiveWorkbookModel?.As<Workbook>();

        public object ActiveSheet => ActiveWorkbookModel?.ActiveSheetModel;

        public Range ActiveCell => ActiveWorkbookModel?.ActiveSheetModel?.ActiveCellRange;

        public Window ActiveWindow => ActiveWorkbookModel?.Window.As<Window>();

        public ProtectedViewWindow ActiveProtectedViewWindow => null;

        public object Selection => ActiveWorkbookModel?.ActiveSheetModel?.SelectionRange;

        public RTD RTD => _rtd.As<RTD>();

        public object HinstancePtr => new IntPtr(0x400000);

        public XlCalculation Calculation
        {
            get => _calculation;
            set
            {
                var wasManual = _calculation == XlCalculation.xlCalculationManual;
                _calculation = value;
                if (wasManual && value != XlCalculation.xlCalculationManual)
                {
                    Calculator.Calculate();
                }
            }
        }

        public XlCalculationState CalculationState =>
            Calculator.IsCalculating ? XlCalculationState.xlCalculating
            : Calculator.HasDirtyCells || Calculator.AwaitingAsync.Count > 0 ? XlCalculationState.xlPending
            : XlCalculationState.xlDone;

        public XlMousePointer Cursor { get; set; } = XlMousePointer.xlDefault;

        public bool DisplayAlerts { get; set; } = true;

        public bool EnableEvents { get; set; } = true;

        public bool Interactive { get; set; } = true;

        public bool ScreenUpdating { get; set; } = true;

        /// <summary>False when Excel shows its own status text; setting false gives it back.</summary>
        public object StatusBar
        {
            get => _statusBar;
            set => _statusBar = value is bool b && !b ? (object)false : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void CalculateFull() => Calculator.CalculateFull();

        /// <summary>Late-bound only (the declarations name CalculateFull): computes what is dirty.</summary>
        public void Calculate() => Calculator.Calculate();

        public Range Intersect(Range Arg1, Range Arg2) => HostRange.Intersect(Arg1, Arg2);

        public WorksheetFunction WorksheetFunction => HostWorksheetFunction.New().As<WorksheetFunction>();

        /// <summary>Selects the range (or the address given), going to its sheet; the window is not scrolled here.</summary>
        public void Goto(object Reference = null, object Scroll = null)
        {
            var range = Reference as HostRange ?? (Reference is string address ? (HostRange)(object)get_Range(address) : null)
                        ?? throw new NotSupportedException("The Excel stand-in goes to a range or an address only.");
            range.Select();
        }

        /// <summary>Converts the absolute R1C1 cell references (R2C3) of a formula or address to A1 ($C$2); other conversions are not made here.</summary>
        public object ConvertFormula(object Formula, XlReferenceStyle FromReferenceStyle, object ToReferenceStyle = null, object ToAbsolute = null, object RelativeTo = null)
        {
            if (FromReferenceStyle != XlReferenceStyle.xlR1C1 || !(ToReferenceStyle is XlReferenceStyle.xlA1) || !HostWorksheet.IsMissing(ToAbsolute))
            {
                throw new NotSupportedException("The Excel stand-in converts only from R1C1 to A1, keeping references absolute.");
            }

            return Regex.Replace(Convert.ToString(Formula, CultureInfo.InvariantCulture), @"(?<![\w.])R(\d+|\[-?\d+\])?C(\d+|\[-?\d+\])?(?![\w\[])", m =>
                m.Groups[1].Value.StartsWith("[", StringComparison.Ordinal) || m.Groups[2].Value.StartsWith("[", StringComparison.Ordinal) || m.Groups[1].Length == 0 || m.Groups[2].Length == 0
                    ? throw new NotSupportedException("The Excel stand-in converts only absolute R1C1 cell references to A1, not " + m.Value + ".")
                    : "$" + CellAddress.ColumnName(int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)) + "$" + m.Groups[1].Value);
        }

        /// <summary>The Save As dialog, answered as a user who accepts the proposed name: the initial file name, or False (cancelled) when none is proposed.</summary>
        public object GetSaveAsFilename(object InitialFilename = null, object FileFilter = null, object FilterIndex = null, object Title = null, object ButtonText = null) =>
            InitialFilename is string fileName && fileName.Length > 0 ? (object)fileName : false;

        public Range Union(params object[] Args) => HostRange.Union(Args.Where(a => a is Range).Cast<Range>().ToList());

        /// <summary>Runs a macro by name through <see cref="MacroRunner"/>, the arguments given up to the first omitted one.</summary>
        public object Run(params object[] Args)
        {
            var macro = Args.Length > 0 ? Args[0] as string : null;
            var arguments = Args.Skip(1).TakeWhile(a => !(a is Missing) && a != null).ToArray();
            if (macro == null || MacroRunner == null)
            {
                throw new COMException($"Cannot run the macro '{macro}'. The macro may not be available in this workbook or all macros may be disabled.", HostErrors.ExcelError);
            }

            return MacroRunner(macro, arguments);
        }

        public LanguageSettings LanguageSettings => _languageSettings.As<LanguageSettings>();

        public int Hwnd => 0x10010;

        public XlWindowState WindowState { get; set; } = XlWindowState.xlMaximized;

        public bool UserControl { get; set; } = true;

        public void Quit()
        {
            foreach (var workbook in _workbooks.ToList())
            {
                workbook.CloseWorkbook(false, raiseEvents: true);
            }

            HasQuit = true;
        }

        /// <summary>Late-bound: Application.Name.</summary>
        public string Name => "Microsoft Excel";

        /// <summary>Late-bound: Application.Version (Excel 2016 and later say 16.0).</summary>
        public string Version => "16.0";

        // ---- AppEvents_Event ----

        public event AppEvents_AfterCalculateEventHandler AfterCalculate;

        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;

        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;

        public event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;

        // ---- IConnectionPointContainer ----

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) =>
            throw new NotSupportedException("The Excel stand-in does not implement IConnectionPointContainer.EnumConnectionPoints.");

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != AppEventsId)
            {
                // CONNECT_E_NOCONNECTION
                throw new COMException("No connection point for " + riid + ".", unchecked((int)0x80040200));
            }

            ppCP = _connectionPoint;
        }

        // ---- the model ----

        /// <summary>The sinks advised to the AppEvents connection point.</summary>
        public IReadOnlyList<object> EventSinks => _connectionPoint.Sinks;

        internal IntPtr NewSheetId() => new IntPtr(System.Threading.Interlocked.Increment(ref _nextSheetId));

        internal string NextBookName() => "Book" + (++_bookNumber).ToString(CultureInfo.InvariantCulture);

        public HostWorkbook FindWorkbook(string name) =>
            _workbooks.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
            ?? _workbooks.FirstOrDefault(w => string.Equals(w.FullName, name, StringComparison.OrdinalIgnoreCase));

        public HostWorksheet FindSheet(IntPtr sheetId) =>
            _workbooks.SelectMany(w => w.SheetList).FirstOrDefault(s => s.SheetId == sheetId);

        internal void Added(HostWorkbook workbook) => _workbooks.Add(workbook);

        internal void Removed(HostWorkbook workbook)
        {
            _workbooks.Remove(workbook);
            Calculator.Forget(c => c.Sheet.Workbook == workbook);
            if (ActiveWorkbookModel == workbook)
            {
                ActiveWorkbookModel = null;
                var next = _workbooks.LastOrDefault();
                if (next != null)
                {
                    Activate(next);
                }
            }
        }

        /// <summary>Makes the workbook the active one: WorkbookDeactivate and WindowDeactivate for the old one, WorkbookActivate and WindowActivate for it.</summary>
        internal void Activate(HostWorkbook workbook)
        {
            if (ActiveWorkbookModel == workbook)
            {
                return;
            }

            var previous = ActiveWorkbookModel;
            ActiveWorkbookModel = workbook;
            if (previous != null && !previous.IsClosed)
            {
                RaiseEvent("WindowDeactivate", previous, previous.Window);
                RaiseEvent("WorkbookDeactivate", previous);
            }

            RaiseEvent("WorkbookActivate", workbook);
            if (EnableEvents)
            {
                Safely("WorkbookActivate", () => WorkbookActivate?.Invoke(workbook.As<Workbook>()));
            }

            RaiseEvent("WindowActivate", workbook, workbook.Window);
        }

        /// <summary>Calls the event's AppEvents method on every advised sink; model objects are handed over through their interfaces. Returns the arguments (a ref Cancel comes back in them).</summary>
        internal object[] RaiseEvent(string name, params object[] arguments)
        {
            if (!EnableEvents)
            {
                return arguments;
            }

            var method = typeof(AppEvents).GetMethod(name) ?? throw new ArgumentException("No AppEvents event " + name, nameof(name));
            var values = arguments.ToArray();
            foreach (var sink in _connectionPoint.Sinks)
            {
                Safely(name, () =>
                {
                    if (sink is AppEvents)
                    {
                        method.Invoke(sink, values);
                    }
                    else
                    {
                        sink.GetType().GetMethod(name)?.Invoke(sink, values);
                    }
                });
            }

            return values;
        }

        internal void RaiseAfterCalculate()
        {
            RaiseEvent("AfterCalculate");
            if (EnableEvents)
            {
                Safely("AfterCalculate", () => AfterCalculate?.Invoke());
            }
        }

        /// <summary>WorkbookBeforeSave to the sinks and subscribers; true when one cancelled.</summary>
        internal bool RaiseBeforeSave(HostWorkbook workbook, bool saveAsUi)
        {
            var values = RaiseEvent("WorkbookBeforeSave", workbook, saveAsUi, false);
            var cancel = (bool)values[2];
            if (EnableEvents && WorkbookBeforeSave != null)
            {
                Safely("WorkbookBeforeSave", () => WorkbookBeforeSave(workbook.As<Workbook>(), saveAsUi, ref cancel));
            }

            return cancel;
        }

        internal void RaiseAfterSave(HostWorkbook workbook, bool success)
        {
            RaiseEvent("WorkbookAfterSave", workbook, success);
            if (EnableEvents)
            {
                Safely("WorkbookAfterSave", () => WorkbookAfterSave?.Invoke(workbook.As<Workbook>(), success));
            }
        }

        private void Safely(string eventName, Action call)
        {
            try
            {
                call();
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex;
                ReportError($"the {eventName} event handler failed: {inner.GetType().Name}: {inner.Message}");
            }
        }
    }
}
