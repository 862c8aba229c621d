/*
 * A single parameterless call that invalidates the Excel ribbon so that its controls are queried
 * again.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface IInvalidateRibbon
    {
        void InvalidateRibbon();
    }
}
