/*
 * Whether a range that is unchanged may be processed again: forbid or allow.
 */
namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public enum HideZeroRangesSameRangeRepeatedProcessingMode
{
Forbid,
Allow
}
}
