/*
 * Chooses between hiding only and hiding with unhiding.
 */
namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public enum HideZeroRangesHidingMode
{
HideOnly,
HideAndUnhide
}
}
