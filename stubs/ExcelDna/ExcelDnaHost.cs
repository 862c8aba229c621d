// Stand-in for the loading Excel-DNA does for its host (the .xll loader); ExcelDnaHost is the stand-in's own addition, not an Excel-DNA type.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using ExcelDna.Registration;

namespace ExcelDna.Integration
{
    /// <summary>
    /// What a host program calls in place of Excel loading the .xll: set the Excel application
    /// object, load an add-in assembly (its <see cref="IExcelAddIn"/> classes are created and
    /// opened), call registered worksheet functions by name, and unload.
    /// </summary>
    public static class ExcelDnaHost
    {
        private static readonly object Gate = new object();
        private static readonly List<Assembly> LoadedAssemblies = new List<Assembly>();
        private static readonly Dictionary<Assembly, List<IExcelAddIn>> OpenAddIns = new Dictionary<Assembly, List<IExcelAddIn>>();
        // Keyed by the lambda object itself (expressions compare by reference).
        private static readonly ConcurrentDictionary<LambdaExpression, Delegate> CompiledFunctions = new ConcurrentDictionary<LambdaExpression, Delegate>();
        // Keyed by sheet and cell rectangle, so a new reference to the same cells finds the value.
        private static readonly ConcurrentDictionary<(IntPtr, int, int, int, int), object> WrittenValues = new ConcurrentDictionary<(IntPtr, int, int, int, int), object>();
        private static readonly ConcurrentDictionary<IntPtr, string> SheetNames = new ConcurrentDictionary<IntPtr, string>();
        // The stand-in host's seams: the calling cell, the main-thread queue and the asynchronous work counts.
        [ThreadStatic]
        private static ExcelReference _caller;
        private static Action<Action> _macroQueue;
        private static int _pendingAsyncCount;
        private static long _asyncWorkStartedCount;

        /// <summary>Sets what <see cref="ExcelDnaUtil.Application"/> returns.</summary>
        public static void SetApplication(object application) => ExcelDnaUtil.Application = application;

        /// <summary>Sets what <see cref="ExcelDnaUtil.XllPath"/> returns.</summary>
        public static void SetXllPath(string xllPath) => ExcelDnaUtil.XllPath = xllPath;

        /// <summary>Sets what <see cref="ExcelDnaUtil.SupportsDynamicArrays"/> returns.</summary>
        public static void SetSupportsDynamicArrays(bool supportsDynamicArrays) => ExcelDnaUtil.SupportsDynamicArrays = supportsDynamicArrays;

        /// <summary>
        /// The cell whose formula is being computed on this thread (what xlfCaller returns), set
        /// by the host around each worksheet function call; null outside a call.
        /// </summary>
        public static ExcelReference Caller => _caller;

        /// <summary>
        /// Set by the host: the host's worksheet object (an Excel Worksheet) for a reference's
        /// SheetId, or null when the host knows no such sheet.
        /// </summary>
        public static Func<ExcelReference, object> ResolveReference { get; set; }

        /// <summary>
        /// Where <see cref="ExcelAsyncUtil.QueueAsMacro"/> puts its work: the host's main-thread
        /// queue (run between commands and while waiting for asynchronous results). Null (the
        /// default) runs the work at once on the calling thread. A host's main thread starts or ends
        /// an Excel session: the asynchronous calls of an earlier one, results nobody collected
        /// included, and its add-ins' IntelliSense subscribers are forgotten.
        /// </summary>
        public static void SetMacroQueue(Action<Action> enqueue)
        {
            Volatile.Write(ref _macroQueue, enqueue);
            ExcelAsyncUtil.ForgetRunningWork();
            IntelliSense.IntelliSenseEvents.Instance.ForgetSession();
        }

        internal static Action<Action> MacroQueue => Volatile.Read(ref _macroQueue);

        /// <summary>Asynchronous function work started (<see cref="AsyncWorkStarted"/>) and not yet finished.</summary>
        public static int PendingAsyncCount => Volatile.Read(ref _pendingAsyncCount);

        /// <summary>How many pieces of asynchronous function work were ever started: a host compares it around a call.</summary>
        public static long AsyncWorkStartedCount => Interlocked.Read(ref _asyncWorkStartedCount);

        /// <summary>
        /// Called when a worksheet function starts asynchronous work whose result a later call of
        /// the same function returns (ExcelAsyncUtil.RunTask returning #N/A first); the host then
        /// computes the caller again once <see cref="PendingAsyncCount"/> is back to zero.
        /// </summary>
        public static void AsyncWorkStarted()
        {
            Interlocked.Increment(ref _asyncWorkStartedCount);
            Interlocked.Increment(ref _pendingAsyncCount);
        }

        /// <summary>Called when asynchronous work started with <see cref="AsyncWorkStarted"/> has its result (or failed).</summary>
        public static void AsyncWorkFinished() => Interlocked.Decrement(ref _pendingAsyncCount);

        /// <summary>
        /// The value last written with <see cref="ExcelReference.SetValue"/> to a reference with the
        /// same sheet and cells, or false when none was written.
        /// </summary>
        public static bool TryGetValue(ExcelReference reference, out object value)
        {
            if (reference == null) throw new ArgumentNullException(nameof(reference));

            return WrittenValues.TryGetValue(KeyOf(reference), out value);
        }

        internal static void RecordValue(ExcelReference reference, object value) => WrittenValues[KeyOf(reference)] = value;

        private static (IntPtr, int, int, int, int) KeyOf(ExcelReference reference) =>
            (reference.SheetId, reference.RowFirst, reference.RowLast, reference.ColumnFirst, reference.ColumnLast);

        /// <summary>
        /// Names the sheet with this id, for <see cref="XlCall.xlSheetNm"/> and
        /// <see cref="XlCall.xlfReftext"/>: they answer "[workbookName]sheetName".
        /// </summary>
        public static void SetSheetName(IntPtr sheetId, string workbookName, string sheetName) =>
            SheetNames[sheetId] = $"[{workbookName}]{sheetName}";

        internal static bool TryGetSheetName(IntPtr sheetId, out string name) => SheetNames.TryGetValue(sheetId, out name);

        /// <summary>
        /// Computes a cell's formula (the evaluation calling its functions): an asynchronous
        /// result the cell started earlier, finished and not asked for this time, is forgotten,
        /// as Excel disconnects the topics a formula no longer calls.
        /// </summary>
        public static T CalculateCell<T>(ExcelReference caller, Func<T> evaluate)
        {
            ExcelAsyncUtil.BeginCell();
            try
            {
                return evaluate();
            }
            finally
            {
                ExcelAsyncUtil.EndCell(caller);
            }
        }

        /// Calls the function as <see cref="CallFunction"/> does, as the formula of the caller
        /// cell: <see cref="XlCall.xlfCaller"/> gives that cell while the function runs on this
        /// thread.
        /// </summary>
        public static object CallFunctionFromCell(ExcelReference caller, string name, params object[] arguments)
        {
            if (caller == null) throw new ArgumentNullException(nameof(caller));

            var outer = _caller;
            _caller = caller;
            try
            {
                return CallFunction(name, arguments);
            }
            finally
            {
                _caller = outer;
            }
        }

        /// <summary>The assemblies loaded through <see cref="LoadAddIn"/> and not unloaded, in load order.</summary>
        public static IReadOnlyList<Assembly> AddInAssemblies
        {
            get
            {
                lock (Gate)
                {
                    return LoadedAssemblies.ToList();
                }
            }
        }

        /// <summary>
        /// Loads an add-in assembly as Excel-DNA does: records the calling thread as the main
        /// thread (<see cref="ExcelDnaUtil.MainManagedThreadId"/>, when no other add-in is loaded), then creates
        /// each public, concrete <see cref="IExcelAddIn"/> class of the assembly (public
        /// parameterless constructor) and calls its AutoOpen. An exception from AutoOpen reaches
        /// the caller. Returns the add-in objects created.
        /// </summary>
        /// <exception cref="InvalidOperationException">The assembly is already loaded.</exception>
        public static IReadOnlyList<IExcelAddIn> LoadAddIn(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));

            var addIns = new List<IExcelAddIn>();
            lock (Gate)
            {
                if (OpenAddIns.ContainsKey(assembly))
                {
                    throw new InvalidOperationException($"The add-in assembly {assembly.GetName().Name} is already loaded.");
                }

                ExcelDnaUtil.RecordMainManagedThread(Thread.CurrentThread.ManagedThreadId, isFirstLoad: LoadedAssemblies.Count == 0);
                // Recorded before AutoOpen, which registers the assembly's functions.
                LoadedAssemblies.Add(assembly);
                OpenAddIns.Add(assembly, addIns);
            }

            foreach (var type in FindAddInTypes(assembly))
            {
                var addIn = (IExcelAddIn)Activator.CreateInstance(type);
                lock (Gate)
                {
                    addIns.Add(addIn);
                }

                addIn.AutoOpen();
            }

            return addIns.ToList();
        }

        /// <summary>
        /// Calls AutoClose on the add-in objects <see cref="LoadAddIn"/> created for the assembly,
        /// in reverse order, and forgets the assembly. An exception from AutoClose reaches the
        /// caller after the assembly is forgotten.
        /// </summary>
        /// <exception cref="InvalidOperationException">The assembly is not loaded.</exception>
        public static void UnloadAddIn(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));

            List<IExcelAddIn> addIns;
            lock (Gate)
            {
                if (!OpenAddIns.TryGetValue(assembly, out addIns))
                {
                    throw new InvalidOperationException($"The add-in assembly {assembly.GetName().Name} is not loaded.");
                }

                OpenAddIns.Remove(assembly);
                LoadedAssemblies.Remove(assembly);
                addIns = addIns.ToList();
            }

            for (var i = addIns.Count - 1; i >= 0; i--)
            {
                addIns[i].AutoClose();
            }
        }

        /// <summary>
        /// Calls the registered worksheet function with this name (case-insensitive) and returns
        /// its result. Omitted trailing arguments are <see cref="ExcelMissing.Value"/> for object
        /// parameters and an empty array for a params parameter; extra arguments go into a params
        /// parameter. An exception thrown by the function reaches the caller unwrapped.
        /// </summary>
        /// <exception cref="KeyNotFoundException">No function of that name is registered.</exception>
        public static object CallFunction(string name, params object[] arguments)
        {
            var registration = ExcelRegistration.Find(name)
                               ?? throw new KeyNotFoundException($"No worksheet function named '{name}' is registered.");
            var lambda = registration.FunctionLambda;
            var function = CompiledFunctions.GetOrAdd(lambda, l => l.Compile());

            try
            {
                return function.DynamicInvoke(BindArguments(name, lambda.Parameters.Select(p => p.Type).ToArray(),
                    IsParamsLast(registration, lambda), arguments ?? new object[] { null }));
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        internal static string FirstAddInLocation
        {
            get
            {
                lock (Gate)
                {
                    var first = LoadedAssemblies.FirstOrDefault();
                    return string.IsNullOrEmpty(first?.Location) ? null : first.Location;
                }
            }
        }

        internal static IEnumerable<Type> FindAddInTypes(Assembly assembly) =>
            GetLoadableTypes(assembly).Where(t =>
                t.IsClass && !t.IsAbstract && t.IsVisible && !t.ContainsGenericParameters
                && typeof(IExcelAddIn).IsAssignableFrom(t)
                && t.GetConstructor(Type.EmptyTypes) != null);

        internal static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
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

        private static bool IsParamsLast(ExcelFunctionRegistration registration, LambdaExpression lambda)
        {
            // A params parameter is only known from the method itself, when the lambda still calls
            // it directly with its own parameters.
            if (lambda.Body is MethodCallExpression call
                && call.Arguments.SequenceEqual(lambda.Parameters))
            {
                var parameters = call.Method.GetParameters();
                return parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
            }

            return false;
        }

        private static object[] BindArguments(string name, Type[] types, bool paramsLast, object[] arguments)
        {
            var bound = new object[types.Length];
            var fixedCount = paramsLast ? types.Length - 1 : types.Length;

            if (!paramsLast && arguments.Length > types.Length)
            {
                throw new TargetParameterCountException(
                    $"'{name}' takes {types.Length} argument(s), {arguments.Length} were given.");
            }

            for (var i = 0; i < fixedCount; i++)
            {
                if (i < arguments.Length)
                {
                    bound[i] = arguments[i];
                }
                else if (types[i] == typeof(object))
                {
                    bound[i] = ExcelMissing.Value;
                }
                else
                {
                    throw new TargetParameterCountException(
                        $"'{name}' needs argument {i + 1} ({types[i].Name}); {arguments.Length} were given.");
                }
            }

            if (paramsLast)
            {
                var arrayType = types[types.Length - 1];
                var rest = arguments.Skip(fixedCount).ToArray();
                if (rest.Length == 1 && (rest[0] == null || arrayType.IsInstanceOfType(rest[0])))
                {
                    // Already the array itself.
                    bound[fixedCount] = rest[0];
                }
                else
                {
                    var array = Array.CreateInstance(arrayType.GetElementType(), rest.Length);
                    for (var i = 0; i < rest.Length; i++)
                    {
                        array.SetValue(rest[i], i);
                    }

                    bound[fixedCount] = array;
                }
            }

            return bound;
        }
    }
}
