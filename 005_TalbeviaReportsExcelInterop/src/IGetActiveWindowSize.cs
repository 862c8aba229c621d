/*
 * TryGet returns a SizeInfo for the active window rather than a bool.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetActiveWindowSize
    {
        SizeInfo TryGet();
    }
}
