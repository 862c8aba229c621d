using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting;

public interface IGentleProgressStatusBarRenderer : IManagedDisposable
{
}
