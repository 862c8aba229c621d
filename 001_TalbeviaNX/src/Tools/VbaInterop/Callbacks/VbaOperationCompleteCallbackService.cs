/*
 * Keeps VBA macros to run when a named operation finishes, and runs them on request. Registration
 * methods keep a set of callbacks per operation. InvokeCallbacksAsync, called by the callback
 * listener, passes that set to the VBA invoker only when background processing is enabled, and
 * reports any failure to telemetry without rethrowing.
 */
namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Reports.Core.Analytics;
using Reports.ExcelInterop.Concurrency;
using Reports.ExcelInterop.VbaCallbacks;

public class VbaOperationCompleteCallbackService : IVbaOperationCompleteCallbackRegistry, INotifyOperationCompleted
{
    /// <summary>
    /// A HashSet per operation means a callback that compares equal to one already stored is not
    /// added twice.
    /// </summary>
    private readonly Dictionary<VbaCommandName, HashSet<VbaCallback>> _callbacksByOperationName = new();
    private readonly IIsBackgroundProcessingEnabled _isBackgroundProcessingEnabled;
    private readonly IErrorTelemetry _errorTelemetry;

    private readonly IInvokeVbaCallbacks _invokeVbaCallbacks;

    public VbaOperationCompleteCallbackService(
        IIsBackgroundProcessingEnabled isBackgroundProcessingEnabled,
        IErrorTelemetry errorTelemetry,
        IInvokeVbaCallbacks invokeVbaCallbacks)
    {
        _isBackgroundProcessingEnabled = isBackgroundProcessingEnabled;
        _errorTelemetry = errorTelemetry;
        _invokeVbaCallbacks = invokeVbaCallbacks;
    }

    /// <summary>
    /// The set for an operation is created on its first Add.
    /// </summary>
    public void Add(VbaCommandName operationName, VbaCallback callback)
    {
        if (!_callbacksByOperationName.TryGetValue(operationName, out var callbacks))
        {
            callbacks = new HashSet<VbaCallback>();
            _callbacksByOperationName[operationName] = callbacks;
        }

        callbacks.Add(callback);
    }

    /// <summary>
    /// An unknown operation or callback is ignored. An emptied set stays in the dictionary.
    /// </summary>
    public void Remove(VbaCommandName operationName, VbaCallback callback)
    {
        if (_callbacksByOperationName.TryGetValue(operationName, out var callbacks))
        {
            callbacks.Remove(callback);
        }
    }

    public async Task InvokeCallbacksAsync(VbaCommandName operationName, CancellationToken cancellationToken)
    {
        // While background processing is off, notices are dropped, not queued.
        if (!_isBackgroundProcessingEnabled.Value)
        {
            return;
        }

        if (!_callbacksByOperationName.TryGetValue(operationName, out var callbacks))
        {
            return;
        }

        try
        {
            // The stored set is passed as it is, so an operation whose callbacks were all removed
            // passes an empty set.
            await _invokeVbaCallbacks.InvokeAsync(callbacks, cancellationToken);
        }
        catch (Exception e)
        {
            // Failures are recorded and swallowed, so the caller's receive loop keeps running.
            _errorTelemetry.TrackErrorIfNeeded(e);
        }
    }
}
