/*
 * Builds a version string for the running Excel, such as "Unknown (32 bit)" when no file version
 * can be read, and caches it after the first call.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

namespace Talbevia.Reports.ExcelInterop.Versioning
{
    [ExcludeFromCodeCoverage]
    public class GetExcelVersionService : IGetExcelVersion
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private string _version;

        public GetExcelVersionService(IGetExcelApplication getExcelApplication)
        {
            _getExcelApplication = getExcelApplication;
        }

        public string GetVersion()
        {
            // Once a value is stored, later calls return it without looking up the process again.
            if (_version != null) { return _version; }

            var fileVersion = "Unknown";
            var process = Process.GetProcessesByName("EXCEL").FirstOrDefault();
            if (process?.MainModule != null)
            {
                fileVersion = process.MainModule.FileVersionInfo.FileVersion;
            }

            // A handle pointer of 8 bytes means 64-bit Excel; any other size is reported as 32
            // bit.
            var bitVersion = Marshal.SizeOf(_getExcelApplication.Application.HinstancePtr) == 8 ? 64 : 32;

            _version = $"{fileVersion} ({bitVersion} bit)";
            return _version;
        }
    }
}
