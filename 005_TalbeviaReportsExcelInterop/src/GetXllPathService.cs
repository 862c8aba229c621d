/*
 * Exposes the file path of the loaded Excel-DNA add-in.
 */
using ExcelDna.Integration;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetXllPathService : IGetXllPathService
    {
        public string XllPath => ExcelDnaUtil.XllPath;
    }
}
