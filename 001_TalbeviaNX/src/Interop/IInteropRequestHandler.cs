/*
 * Handler contract started with an Excel workbook and stopped without arguments.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.NX.Interop
{
    public interface IInteropRequestHandler
    {
        void Start(Workbook workbook);
        void Stop();
    }
}
