/*
 * Republishes refresh-complete notices as an observable stream: each NotifyRefreshCompleted call
 * pushes one Unit to the current subscribers, and disposing the object disposes the subject.
 */
namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

using System;
using System.Reactive;
using System.Reactive.Subjects;
using Reports.Core.ResourceManagement;
using Reports.ExcelInterop.VbaCallbacks;

public class FullyCalculatedAfterRefreshObservable : ManagedDisposableBase, IFullyCalculatedAfterRefreshObservable, INotifyRefreshCompleted
{
    /// <summary>
    /// A plain Subject keeps no history, so subscribers see only notices raised after they
    /// subscribe.
    /// </summary>
    private readonly Subject<Unit> _refreshCompleted = new();

    public IObservable<Unit> FullyCalculatedAfterRefresh => _refreshCompleted;

    public void NotifyRefreshCompleted() => _refreshCompleted.OnNext(Unit.Default);
    
    protected override void OnDispose()
    {
        _refreshCompleted.Dispose();
    }
}
