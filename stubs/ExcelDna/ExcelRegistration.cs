// Stand-in for Excel-DNA's ExcelRegistration, written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExcelDna.Integration;

namespace ExcelDna.Registration
{
    /// <summary>
    /// Finds the add-in's worksheet functions and registers them. The registry is a static list
    /// kept by name (case-insensitive, as Excel); <see cref="ExcelDnaHost.CallFunction"/> calls
    /// from it.
    /// </summary>
    public static class ExcelRegistration
    {
        private static readonly object Gate = new object();
        private static readonly List<ExcelFunctionRegistration> Registered = new List<ExcelFunctionRegistration>();

        /// <summary>
        /// The public static methods marked [ExcelFunction] in the add-in assemblies: those loaded
        /// through <see cref="ExcelDnaHost.LoadAddIn"/>, or, when none was, the loaded assemblies
        /// that hold an <see cref="IExcelAddIn"/> class. The list is built once per call, so
        /// changes made while enumerating it stay on its registrations.
        /// </summary>
        public static IEnumerable<ExcelFunctionRegistration> GetExcelFunctions()
        {
            var assemblies = ExcelDnaHost.AddInAssemblies;
            if (assemblies.Count == 0)
            {
                assemblies = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a != typeof(ExcelRegistration).Assembly && ExcelDnaHost.FindAddInTypes(a).Any())
                    .ToList();
            }

            return assemblies
                .SelectMany(ExcelDnaHost.GetLoadableTypes)
                .Where(t => t.IsClass)
                .SelectMany(PublicStaticMethods)
                .Where(IsWorksheetFunction)
                .Select(m => new ExcelFunctionRegistration(m))
                .ToList();
        }

        /// <summary>
        /// None for a type whose methods the runtime can't load (under Mono, one that names WPF
        /// types in its signatures): it holds no worksheet function Excel could call either.
        /// </summary>
        private static MethodInfo[] PublicStaticMethods(Type type)
        {
            try
            {
                return type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
            }
            catch (TypeLoadException)
            {
                return Array.Empty<MethodInfo>();
            }
        }

        /// <summary>
        /// False too for a method the runtime can't load (under Mono, one whose signature names a
        /// WPF type: reading it throws FileNotFoundException for PresentationFramework).
        /// </summary>
        private static bool IsWorksheetFunction(MethodInfo method)
        {
            try
            {
                return method.IsDefined(typeof(ExcelFunctionAttribute), inherit: false) && !method.ContainsGenericParameters;
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the functions to the registry; a function whose name is already registered
        /// replaces the earlier one.
        /// </summary>
        public static void RegisterFunctions(this IEnumerable<ExcelFunctionRegistration> registrationEntries)
        {
            if (registrationEntries == null) throw new ArgumentNullException(nameof(registrationEntries));

            foreach (var entry in registrationEntries)
            {
                if (entry?.FunctionLambda == null)
                {
                    throw new ArgumentException("A registration has no FunctionLambda.", nameof(registrationEntries));
                }

                if (string.IsNullOrEmpty(entry.FunctionAttribute.Name))
                {
                    throw new ArgumentException("A registration has no function name.", nameof(registrationEntries));
                }

                lock (Gate)
                {
                    Registered.RemoveAll(r => IsNamed(r, entry.FunctionAttribute.Name));
                    Registered.Add(entry);
                }
            }
        }

        /// <summary>The stand-in's own addition: the registrations in the registry now.</summary>
        public static IReadOnlyList<ExcelFunctionRegistration> RegisteredFunctions
        {
            get
            {
                lock (Gate)
                {
                    return Registered.ToList();
                }
            }
        }

        internal static ExcelFunctionRegistration Find(string name)
        {
            lock (Gate)
            {
                return Registered.FirstOrDefault(r => IsNamed(r, name));
            }
        }

        private static bool IsNamed(ExcelFunctionRegistration registration, string name) =>
            string.Equals(registration.FunctionAttribute.Name, name, StringComparison.OrdinalIgnoreCase);
    }
}
