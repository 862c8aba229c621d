namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

using Reports.ExcelInterop.VbaCallbacks;

public interface IVbaOperationCompleteCallbackRegistry
{
    void Add(VbaCommandName operationName, VbaCallback callback);

    void Remove(VbaCommandName operationName, VbaCallback callback);
}
