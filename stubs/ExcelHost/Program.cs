// Stand-in for Excel's user: the short example program that does the host's part, from commands typed one per line on standard input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using ExcelDna.IntelliSense;
using ExcelDna.Registration;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>
    /// Commands: load &lt;add-in.dll&gt; | new | open &lt;file&gt; | set &lt;Sheet!A1&gt; &lt;value or =formula&gt; |
    /// print &lt;Sheet!A1 or range&gt; | recalc | ribbon &lt;controlId&gt; | vba &lt;Method&gt; [args] |
    /// edit &lt;Sheet!A1&gt; &lt;partial formula&gt; | save &lt;file&gt; | close | quit. The command loop is
    /// Excel's main thread: the add-in's queued macros run on it between commands. Errors print as one line starting with "error:".
    /// </summary>
    public sealed class Program
    {
        private readonly HostApplication _application;
        private readonly TextWriter _output;
        private readonly List<Assembly> _addIns = new List<Assembly>();
        private ExcelRibbon _ribbon;
        private string _ribbonXml;
        private object _vba;
        private bool _editing;
        private bool _argumentEdited;

        public Program(HostApplication application, TextWriter output)
        {
            _application = application;
            _output = output;
            application.ErrorReporter = message => Print("error: " + message);
            application.MacroRunner = (macro, arguments) =>
            {
                Print("run " + macro + "(" + string.Join(", ", arguments.Select(Show)) + ")");
                return null;
            };
            ExcelDnaHost.SetApplication(application);
            ExcelDnaHost.SetMacroQueue(application.MainThread.Post);
            ExcelDnaHost.ResolveReference = reference => application.FindSheet(reference.SheetId);
        }

        public bool HasQuit { get; private set; }

        public static int Main()
        {
            var program = new Program(HostApplication.New(), Console.Out);

            // An exception escaping the add-in's own threads (an async void handler) ends Excel too; it is told first.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                program.Print("error: unhandled " + (e.ExceptionObject as Exception)?.GetType().Name + ": " + (e.ExceptionObject as Exception)?.Message);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    lines.Add(line);
                }

                lines.Add(null);
            }) { IsBackground = true }.Start();

            while (!program.HasQuit)
            {
                program.RunIdle();
                if (lines.TryTake(out var line, 50))
                {
                    program.Execute(line ?? "quit");
                }
            }

            return 0;
        }

        /// <summary>
        /// What the main thread does between commands: Windows Forms' posted work (Excel's message loop runs it, once a control
        /// made Windows Forms' context this thread's), queued macros, then asynchronous results that came in.
        /// </summary>
        public void RunIdle()
        {
            if (SynchronizationContext.Current is System.Windows.Forms.WindowsFormsSynchronizationContext)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            _application.MainThread.RunPending();
            _application.Calculator.ProcessIdle();
        }

        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
            {
                return;
            }

            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            try
            {
                if (verb != "edit")
                {
                    EndEdit();
                }

                Run(verb, rest);
                RunIdle();
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex;
                Print("error: " + inner.Message.Replace(Environment.NewLine, " "));
            }
        }

        private void Run(string verb, string rest)
        {
            var workbooks = _application.As<Application>().Workbooks;
            switch (verb)
            {
                case "load":
                    var assembly = Assembly.LoadFrom(Path.GetFullPath(rest));
                    _addIns.Add(assembly);
                    ExcelDnaHost.LoadAddIn(assembly);
                    Print("loaded " + assembly.GetName().Name);
                    break;
                case "new":
                    Print(workbooks.Add().Name);
                    break;
                case "open":
                    Print(workbooks.Open(rest).Name);
                    break;
                case "set":
                    // A quoted sheet name may hold spaces: the address ends at the first space after it.
                    var split = rest.IndexOf(' ', rest.StartsWith("'", StringComparison.Ordinal) ? Math.Max(0, rest.IndexOf("'!", StringComparison.Ordinal)) : 0);
                    var target = Range(split < 0 ? rest : rest.Substring(0, split));
                    var value = split < 0 ? string.Empty : rest.Substring(split + 1).Trim();
                    target.Value2 = value.Length > 1 && value.StartsWith("\"", StringComparison.Ordinal) && value.EndsWith("\"", StringComparison.Ordinal)
                        ? "'" + value.Substring(1, value.Length - 2)
                        : value;
                    _application.Calculator.WaitForAsync();
                    break;
                case "print":
                    PrintRange((HostRange)(object)Range(rest));
                    break;
                case "recalc":
                    _application.Calculator.CalculateFull();
                    _application.Calculator.WaitForAsync();
                    break;
                case "ribbon":
                    ClickRibbon(rest);
                    break;
                case "vba":
                    CallVba(Tokens(rest));
                    break;
                case "edit":
                    var at = rest.IndexOf(' ');
                    Edit(at < 0 ? rest : rest.Substring(0, at), at < 0 ? string.Empty : rest.Substring(at + 1).TrimStart());
                    break;
                case "save":
                    ActiveWorkbook().SaveAs(Path.GetFullPath(rest));
                    break;
                case "close":
                    ActiveWorkbook().Close(false);
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    throw new ArgumentException($"unknown command '{verb}' (load, new, open, set, print, recalc, ribbon, vba, edit, save, close, quit)");
            }
        }

        private void Quit()
        {
            EndEdit();
            HasQuit = true;
            _application.Quit();
            for (var i = _addIns.Count - 1; i >= 0; i--)
            {
                ExcelDnaHost.UnloadAddIn(_addIns[i]);
            }
        }

        /// <summary>
        /// Types the text into the cell's formula bar one character at a time, raising
        /// IntelliSense's events as Excel-DNA does on each change, then prints the lines the
        /// add-in added to the argument's tooltip. Until the next other command the cell stays in
        /// edit mode: each Invalidate builds the tooltip again and prints it on the main thread.
        /// </summary>
        private void Edit(string cell, string text)
        {
            Range(cell).Select();
            if (!_editing)
            {
                IntelliSenseEvents.Instance.Invalidated += OnIntelliSenseInvalidated;
                _editing = true;
            }

            for (var length = 1; length <= text.Length; length++)
            {
                var typed = text.Substring(0, length);
                var (function, argument) = EditedCall(typed);
                IntelliSenseEvents.Instance.SetEditState(typed, function, argument);
                _argumentEdited = argument != null;
            }

            PrintTooltip();
        }

        private void EndEdit()
        {
            if (!_editing)
            {
                return;
            }

            _editing = false;
            IntelliSenseEvents.Instance.Invalidated -= OnIntelliSenseInvalidated;
            IntelliSenseEvents.Instance.ClearEditState();
        }

        private void OnIntelliSenseInvalidated(object sender, EventArgs e) =>
            _application.MainThread.Post(() =>
            {
                if (_editing)
                {
                    PrintTooltip();
                }
            });

        /// <summary>As Excel-DNA, only while an argument of a registered function is typed.</summary>
        private void PrintTooltip()
        {
            if (!_argumentEdited)
            {
                return;
            }

            foreach (var line in IntelliSenseEvents.Instance.CollectAdditionalArgumentDescription())
            {
                Print(line.ToString());
            }
        }

        /// <summary>
        /// The innermost call still open at the end of a formula being typed, when it calls a
        /// registered function: its name and the argument being typed (its registered name and
        /// position); nulls otherwise. Separators inside quoted text or array constants don't count.
        /// </summary>
        private static (string Function, (string Name, int Index)? Argument) EditedCall(string formula)
        {
            if (!formula.StartsWith("=", StringComparison.Ordinal))
            {
                return (null, null);
            }

            var separator = GetExcelListSeparatorService.Instance.ListSeparator;
            var calls = new Stack<(string Name, int Index)>();
            var quoted = false;
            var braces = 0;
            for (var i = 0; i < formula.Length; i++)
            {
                var c = formula[i];
                if (c == '"') quoted = !quoted;
                else if (quoted) continue;
                else if (c == '{') braces++;
                else if (c == '}') braces--;
                else if (c == '(')
                {
                    var start = i;
                    while (start > 0 && (char.IsLetterOrDigit(formula[start - 1]) || formula[start - 1] == '.' || formula[start - 1] == '_')) start--;
                    calls.Push((formula.Substring(start, i - start), 0));
                }
                else if (c == ')' && calls.Count > 0) calls.Pop();
                else if (c == separator && braces == 0 && calls.Count > 0)
                {
                    var call = calls.Pop();
                    calls.Push((call.Name, call.Index + 1));
                }
            }

            var edited = calls.Count > 0 ? calls.Peek() : default;
            var registration = edited.Name == null ? null : ExcelRegistration.RegisteredFunctions
                .FirstOrDefault(r => string.Equals(r.FunctionAttribute.Name, edited.Name, StringComparison.OrdinalIgnoreCase));
            if (registration == null)
            {
                return (null, null);
            }

            var parameters = registration.ParameterRegistrations;
            return (registration.FunctionAttribute.Name,
                edited.Index < parameters.Count ? (parameters[edited.Index].ArgumentAttribute.Name, edited.Index) : ((string, int)?)null);
        }

        private Workbook ActiveWorkbook() =>
            _application.As<Application>().ActiveWorkbook ?? throw new InvalidOperationException("no workbook is open");

        private Range Range(string address) => _application.get_Range(address);

        private void PrintRange(HostRange range)
        {
            var area = range.AreaList[0];
            var values = range.Sheet.ReadValues(area);
            for (var r = 0; r < area.RowCount; r++)
            {
                Print(string.Join("\t", Enumerable.Range(0, area.ColumnCount).Select(c =>
                    CellValues.Display(values[r, c], range.Sheet.GetCell(area.Top + r, area.Left + c)?.NumberFormat))));
            }
        }

        /// <summary>Creates the add-in's ribbon (once, calling its onLoad), then calls the onAction its GetCustomUI XML gives the control.</summary>
        private void ClickRibbon(string controlId)
        {
            if (_ribbon == null)
            {
                var type = _addIns.SelectMany(LoadableTypes)
                               .FirstOrDefault(t => typeof(ExcelRibbon).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                           ?? throw new InvalidOperationException("no loaded add-in has an ExcelRibbon class");
                var getCustomUi = type.GetMethod("GetCustomUI", new[] { typeof(string) })
                                  ?? throw new InvalidOperationException(type.Name + " has no GetCustomUI(string) to read its controls from");
                var ribbon = (ExcelRibbon)Activator.CreateInstance(type);
                _ribbonXml = (string)getCustomUi.Invoke(ribbon, new object[] { "Microsoft.Excel.Workbook" });
                _ribbon = ribbon;
                var onLoad = (string)XDocument.Parse(_ribbonXml).Root?.Attribute("onLoad");
                if (onLoad != null)
                {
                    Callback(onLoad).Invoke(_ribbon, new object[] { new RibbonUi() });
                }
            }

            var control = XDocument.Parse(_ribbonXml).Descendants().FirstOrDefault(e => (string)e.Attribute("id") == controlId)
                          ?? throw new ArgumentException("the ribbon has no control '" + controlId + "'");
            var onAction = (string)control.Attribute("onAction") ?? throw new ArgumentException("control '" + controlId + "' has no onAction");
            var method = Callback(onAction);
            var arguments = new List<object> { new RibbonControl(controlId, (string)control.Attribute("tag")) };
            if (method.GetParameters().Length == 2)
            {
                arguments.Add(true);
            }

            Unwrap(() => method.Invoke(_ribbon, arguments.ToArray()));
        }

        private MethodInfo Callback(string name) =>
            _ribbon.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance)
            ?? throw new MissingMethodException(_ribbon.GetType().Name, name);

        /// <summary>Calls a method of the add-in's Vba object (its ComVisible class named Vba), arguments converted from the typed words.</summary>
        private void CallVba(IReadOnlyList<string> words)
        {
            if (words.Count == 0)
            {
                throw new ArgumentException("vba needs a method name");
            }

            if (_vba == null)
            {
                var type = _addIns.SelectMany(LoadableTypes)
                               .FirstOrDefault(t => t.Name == "Vba" && t.GetCustomAttribute<ComVisibleAttribute>()?.Value == true)
                           ?? throw new InvalidOperationException("no loaded add-in has a ComVisible class named Vba");
                _vba = Activator.CreateInstance(type);
            }

            var arguments = words.Skip(1).ToList();
            var property = _vba.GetType().GetProperty(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                if (arguments.Count == 0)
                {
                    Print(Show(Unwrap(() => property.GetValue(_vba))));
                }
                else
                {
                    Unwrap(() =>
                    {
                        property.SetValue(_vba, Argument(arguments[0], property.PropertyType));
                        return null;
                    });
                }

                return;
            }

            var method = _vba.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                             .Where(m => string.Equals(m.Name, words[0], StringComparison.OrdinalIgnoreCase))
                             .FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= arguments.Count
                                                  && (m.GetParameters().Length >= arguments.Count || LastIsArray(m)))
                         ?? throw new MissingMethodException("Vba", words[0]);
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
                if (i == parameters.Length - 1 && type == typeof(object[]))
                {
                    values[i] = arguments.Skip(i).Select(a => CellValues.ParseInput(a)).ToArray();
                }
                else if (i < arguments.Count)
                {
                    values[i] = Argument(arguments[i], type);
                }
                else
                {
                    values[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : Type.Missing;
                }
            }

            var result = Unwrap(() => method.Invoke(_vba, values));
            if (method.ReturnType != typeof(void))
            {
                Print(Show(result));
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        private static bool LastIsArray(MethodInfo method)
        {
            var parameters = method.GetParameters();
            var last = parameters.LastOrDefault()?.ParameterType;
            return last != null && (last == typeof(object[]) || last == typeof(object[]).MakeByRefType());
        }

        private object Argument(string word, Type type)
        {
            if (type == typeof(Range)) return Range(word);
            if (type == typeof(Worksheet)) return ((HostRange)(object)Range(word.Contains("!") ? word : "'" + word + "'!A1")).Sheet.As<Worksheet>();
            if (type == typeof(Workbook)) return (_application.FindWorkbook(word) ?? throw new ArgumentException("no workbook " + word)).As<Workbook>();
            if (type == typeof(string)) return word;
            if (type.IsEnum) return Enum.Parse(type, word, true);
            if (type == typeof(object)) return CellValues.ParseInput(word);
            return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        private static object Unwrap(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>The words of a command; "quoted words" keep their spaces.</summary>
        private static List<string> Tokens(string text)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            var quoted = false;
            foreach (var c in text + " ")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (word.Length > 0)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                    }
                }
                else
                {
                    word.Append(c);
                }
            }

            return words;
        }

        private static string Show(object value)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case string s:
                    return s;
                case IEnumerable items:
                    return string.Join("\t", items.Cast<object>().Select(Show));
                default:
                    return CellValues.Display(CellValues.FromCom(value), null);
            }
        }

        private void Print(string text)
        {
            lock (_output)
            {
                _output.WriteLine(text);
                _output.Flush();
            }
        }

        private sealed class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, string tag)
            {
                Id = id;
                Tag = tag;
            }

            public string Id { get; }

            public string Tag { get; }
        }

        private sealed class RibbonUi : IRibbonUI
        {
            public int InvalidateCount { get; private set; }

            public void Invalidate() => InvalidateCount++;
        }
    }
}
