// Stand-in for Excel-DNA's ComServer, written from the add-in's calls.
using System.Threading;

namespace ExcelDna.ComInterop
{
    /// <summary>
    /// There is no COM here: the calls are only recorded, and they return 0 (S_OK).
    /// </summary>
    public static class ComServer
    {
        private static int _registerCallCount;
        private static int _unregisterCallCount;
        private static int _isRegistered;

        public static int DllRegisterServer()
        {
            Interlocked.Increment(ref _registerCallCount);
            Volatile.Write(ref _isRegistered, 1);
            return 0;
        }

        public static int DllUnregisterServer()
        {
            Interlocked.Increment(ref _unregisterCallCount);
            Volatile.Write(ref _isRegistered, 0);
            return 0;
        }

        // The stand-in's own additions: what the host can check.

        /// <summary>True after <see cref="DllRegisterServer"/> until <see cref="DllUnregisterServer"/>.</summary>
        public static bool IsRegistered => Volatile.Read(ref _isRegistered) == 1;

        public static int RegisterCallCount => Volatile.Read(ref _registerCallCount);

        public static int UnregisterCallCount => Volatile.Read(ref _unregisterCallCount);
    }
}
