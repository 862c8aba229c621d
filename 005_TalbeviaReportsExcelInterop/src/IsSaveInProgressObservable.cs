using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// An observable service which indicates whether a save is currently in
    /// progress.
    /// </summary>
    public sealed partial class IsSaveInProgressObservable : IIsSaveInProgressObservable, IDisposable
    {
        private readonly IGetExcelApplication _getExcelApplication;

        /// <summary>
        /// A subject which pushes updates into <see cref="IsSaveInProgress"/>.
        /// </summary>
        private readonly BehaviorSubject<bool> _isSaveInProgress = new BehaviorSubject<bool>(false);

        public IsSaveInProgressObservable(IGetExcelApplication getExcelApplication)
        {
            _getExcelApplication = getExcelApplication;
            _getExcelApplication.Application.WorkbookBeforeSave += BeforeSave;
            _getExcelApplication.Application.WorkbookAfterSave += AfterSave;
        }

        #region _getExcelApplication.Application event subscriptions/unsubscriptions

        /// <summary>
        /// Each BeforeSave pushes true even if a save is already in progress. Repeated values are
        /// collapsed by DistinctUntilChanged on the public observable.
        /// </summary>
        private void BeforeSave(Microsoft.Office.Interop.Excel.Workbook wb, bool saveAsUi, ref bool cancel)
            => _isSaveInProgress.OnNext(true);

        /// <summary>
        /// The success flag is ignored, so a failed save also ends the in-progress state.
        /// </summary>
        private void AfterSave(Microsoft.Office.Interop.Excel.Workbook wb, bool success)
            => _isSaveInProgress.OnNext(false);

        /// <summary>
        /// Stops listening to Excel before the subject is disposed, so no late event reaches it.
        /// </summary>
        public void Dispose()
        {
            _getExcelApplication.Application.WorkbookBeforeSave -= BeforeSave;
            _getExcelApplication.Application.WorkbookAfterSave -= AfterSave;
            _isSaveInProgress.Dispose();
        }

        #endregion _getExcelApplication.Application event subscriptions/unsubscriptions

        /// <inheritdoc />
        public IObservable<bool> IsSaveInProgress => _isSaveInProgress.DistinctUntilChanged();

        /// <inheritdoc />
        public bool CurrentIsSaveInProgress => !_isSaveInProgress.IsDisposed && _isSaveInProgress.Value;
    }
}
