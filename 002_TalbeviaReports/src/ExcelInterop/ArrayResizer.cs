using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Where Excel has no dynamic arrays, an array result shows only in the cells its formula was
    /// entered in. A queued job enters the caller's formula again as an array formula over as many
    /// cells as the result has, on the main thread once Excel allows it. A result that already
    /// fits needs no job, nor does any where Excel spills arrays itself.
    /// </summary>
    public class ArrayResizer : ManagedDisposableBase, IArrayResizer
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IAreDynamicArraysSupported _areDynamicArraysSupported;
        private readonly Subject<ResizeJob> _resizeJobs = new Subject<ResizeJob>();
        private readonly IDisposable _subscription;

        public ArrayResizer(IGetExcelApplication getExcelApplication, IMainThreadDispatcherScheduler mainThreadDispatcherScheduler,
            IAreDynamicArraysSupported areDynamicArraysSupported)
        {
            _getExcelApplication = getExcelApplication;
            _areDynamicArraysSupported = areDynamicArraysSupported;
            _subscription = _resizeJobs
                .ObserveOn(mainThreadDispatcherScheduler)
                .Subscribe(Resize);
        }

        public void QueueResizeJob(object[,] array, ExcelReference caller, string callerFunctionName, string cellAddressR1C1)
        {
            var rows = array.GetLength(0);
            var columns = array.GetLength(1);
            if (_areDynamicArraysSupported.AreDynamicArraysSupported
                || rows == caller.RowLast - caller.RowFirst + 1 && columns == caller.ColumnLast - caller.ColumnFirst + 1)
            {
                return;
            }

            _resizeJobs.OnNext(new ResizeJob(cellAddressR1C1, callerFunctionName, rows, columns));
        }

        /// <summary>
        /// A failing job is dropped, so the jobs queued after it still run.
        /// </summary>
        private void Resize(ResizeJob job)
        {
            try
            {
                var application = _getExcelApplication.Application;
                string address = application.ConvertFormula(job.CellAddressR1C1, XlReferenceStyle.xlR1C1, XlReferenceStyle.xlA1);
                // An array formula's caller is all of its cells: the formula is read from the first.
                var firstCell = application.Range[address, Type.Missing].get_Resize(1, 1);

                // The cell may have been edited since it was calculated: only a formula that still
                // calls the function is entered again.
                string formula = firstCell.Formula;
                if (formula == null || formula.IndexOf(job.CallerFunctionName, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return;
                }

                Range currentCells = (bool)firstCell.HasArray ? firstCell.CurrentArray : firstCell;
                if (currentCells.Rows.Count == job.Rows && currentCells.Columns.Count == job.Columns)
                {
                    return;
                }

                ((dynamic)currentCells).ClearContents();
                ((dynamic)firstCell.get_Resize(job.Rows, job.Columns)).FormulaArray = formula;
            }
            catch (Exception)
            {
                // The cell keeps the part of the result it shows.
            }
        }

        protected override void OnDispose()
        {
            _subscription.Dispose();
            _resizeJobs.Dispose();
        }

        private sealed class ResizeJob
        {
            public ResizeJob(string cellAddressR1C1, string callerFunctionName, int rows, int columns)
            {
                CellAddressR1C1 = cellAddressR1C1;
                CallerFunctionName = callerFunctionName;
                Rows = rows;
                Columns = columns;
            }

            public string CellAddressR1C1 { get; }
            public string CallerFunctionName { get; }
            public int Rows { get; }
            public int Columns { get; }
        }
    }
}
