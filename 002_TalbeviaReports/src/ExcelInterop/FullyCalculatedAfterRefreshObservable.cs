using System;
using System.Reactive;
using System.Reactive.Subjects;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.VbaCallbacks;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Emits each time the add-in's refresh of a workbook has finished calculating; subscribers
    /// see only the refreshes after they subscribe.
    /// </summary>
    public class FullyCalculatedAfterRefreshObservable : ManagedDisposableBase, IFullyCalculatedAfterRefreshObservable, INotifyRefreshCompleted
    {
        private readonly Subject<Unit> _refreshCompleted = new Subject<Unit>();

        public IObservable<Unit> FullyCalculatedAfterRefresh => _refreshCompleted;

        public void NotifyRefreshCompleted() => _refreshCompleted.OnNext(Unit.Default);

        protected override void OnDispose()
        {
            _refreshCompleted.Dispose();
        }
    }
}
