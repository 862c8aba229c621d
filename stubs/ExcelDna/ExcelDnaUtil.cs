// Stand-in for Excel-DNA's ExcelDnaUtil, written from the add-in's calls.
using System;
using System.Threading;

namespace ExcelDna.Integration
{
    /// <summary>
    /// What the add-in reads about its host. The values are set by the host through
    /// <see cref="ExcelDnaHost"/>; nothing here talks to a real Excel.
    /// </summary>
    public static class ExcelDnaUtil
    {
        private static object _application;
        private static string _xllPath;
        private static int _mainManagedThreadId;
        private static int _doesNotSupportDynamicArrays;

        /// <summary>
        /// The Excel application object the host set (<see cref="ExcelDnaHost.SetApplication"/>),
        /// or null when the host has set none.
        /// </summary>
        public static object Application
        {
            get => Volatile.Read(ref _application);
            internal set => Volatile.Write(ref _application, value);
        }

        /// <summary>
        /// The add-in file's full path: the one the host set (<see cref="ExcelDnaHost.SetXllPath"/>),
        /// otherwise the location of the first add-in assembly the host loaded; null before either.
        /// </summary>
        public static string XllPath
        {
            get => Volatile.Read(ref _xllPath) ?? ExcelDnaHost.FirstAddInLocation;
            internal set => Volatile.Write(ref _xllPath, value);
        }

        /// <summary>
        /// Whether the host supports dynamic (spilling) arrays: true unless the host set otherwise
        /// (<see cref="ExcelDnaHost.SetSupportsDynamicArrays"/>).
        /// </summary>
        public static bool SupportsDynamicArrays
        {
            get => Volatile.Read(ref _doesNotSupportDynamicArrays) == 0;
            internal set => Volatile.Write(ref _doesNotSupportDynamicArrays, value ? 0 : 1);
        }

        /// <summary>
        /// The managed id of the thread the add-in was loaded on (Excel's main thread), recorded
        /// by <see cref="ExcelDnaHost.LoadAddIn"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">No add-in has been loaded yet.</exception>
        public static int MainManagedThreadId
        {
            get
            {
                var id = Volatile.Read(ref _mainManagedThreadId);
                if (id == 0)
                {
                    throw new InvalidOperationException(
                        "ExcelDnaUtil.MainManagedThreadId: no add-in has been loaded through ExcelDnaHost.LoadAddIn yet.");
                }

                return id;
            }
        }

        /// <summary>
        /// Records the main thread: the first load's, or, once every add-in was unloaded, the
        /// thread of the host that loads one again.
        /// </summary>
        internal static void RecordMainManagedThread(int managedThreadId, bool isFirstLoad)
        {
            if (isFirstLoad)
            {
                Volatile.Write(ref _mainManagedThreadId, managedThreadId);
            }
            else
            {
                Interlocked.CompareExchange(ref _mainManagedThreadId, managedThreadId, 0);
            }
        }
    }
}
