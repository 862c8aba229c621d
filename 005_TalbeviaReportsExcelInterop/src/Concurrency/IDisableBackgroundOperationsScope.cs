using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Background processing stays disabled until the scope is disposed.
/// </summary>
public interface IDisableBackgroundOperationsScope : IManagedDisposable
{
}
