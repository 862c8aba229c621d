// Stand-in for the errors Excel's object model raises through COM (HRESULTs the add-ins look at).
using System.Runtime.InteropServices;

namespace ExcelHost
{
    internal static class HostErrors
    {
        /// <summary>0x800A03EC: Excel's general failure (also "no such name").</summary>
        public const int ExcelError = unchecked((int)0x800A03EC);

        /// <summary>0x8002000B, DISP_E_BADINDEX: no item with that index or name.</summary>
        public const int BadIndex = unchecked((int)0x8002000B);

        public static COMException Failed(string member, string why) =>
            new COMException($"{member} failed: {why}.", ExcelError);

        public static COMException NoItem(object index) =>
            new COMException($"No item at index '{index}'.", BadIndex);
    }
}
