/*
 * Choice passed to EnsureAsync on whether RTD data is refreshed; Refresh is listed first, so it is
 * value zero.
 */
namespace Talbevia.Reports.ExcelInterop;

public enum RtdRefreshBehavior
{
    Refresh,
    DoNotRefresh
}
