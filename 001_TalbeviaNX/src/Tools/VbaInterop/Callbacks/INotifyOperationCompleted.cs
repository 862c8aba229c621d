namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

using System.Threading;
using System.Threading.Tasks;

public interface INotifyOperationCompleted
{
    /// <summary>
    /// Runs the callbacks registered for the operation.
    /// </summary>
    Task InvokeCallbacksAsync(VbaCommandName operationName, CancellationToken cancellationToken);
}
