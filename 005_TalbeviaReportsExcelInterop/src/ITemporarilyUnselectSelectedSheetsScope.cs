using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop;

public interface ITemporarilyUnselectSelectedSheetsScope : IManagedDisposable
{
}
