using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding;

/// <summary>
/// Hides zero-value ranges after each recalculation until disposed.
/// </summary>
public interface IAutoHideZeroRangesEventListener : IManagedDisposable
{
}
