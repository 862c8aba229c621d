/*
 * Immutable record holding a width and height plus maximized and minimized flags.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public record SizeInfo(int Width, int Height, bool IsMaximized, bool IsMinimized);
}
