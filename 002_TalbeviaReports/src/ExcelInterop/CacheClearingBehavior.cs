/*
 * Two-valued choice between keeping and clearing a cache on refresh.
 */
namespace Talbevia.Reports.ExcelInterop
{
public enum CacheClearingBehavior
{
KeepCache,
ClearCache
}
}
