using System;
using System.Runtime.InteropServices;

namespace Talbevia.Reports.Mvvm
{
    /// <summary>
    /// WinINet interop for the process's cookie handling.
    /// </summary>
    public static class NativeMethods
    {
        private const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;

        /// <summary> Options manifests for "Suppress Login UI" functionality using INTERNET_SUPPRESS_COOKIE_PERSIST as a parameter </summary>
        private const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetOption(
            IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// Supresses Cookie Persitance, i.e. new cookies will always be temporary and
        /// will not be written to the persistent cookie cache (folder)
        /// </summary>
        public static void SuppressCookiePersistence()
        {
            // The option value must be passed as a pointer to an unmanaged int. It is allocated
            // here and freed after the call.
            IntPtr optionPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
            Marshal.StructureToPtr(INTERNET_SUPPRESS_COOKIE_PERSIST, optionPtr, true /* deleteOld */);
            // A null handle applies the option to WinINet for the whole process, not to a single
            // connection.
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SUPPRESS_BEHAVIOR, optionPtr, sizeof(int));
            Marshal.FreeCoTaskMem(optionPtr);
        }
    }
}
