using System;
using System.Reactive;
using System.Reactive.Subjects;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.Reports.ExcelInterop;

public class ExcelCalculatedObservable : ManagedDisposableBase, IExcelCalculatedObservable
{
    private readonly IMainThreadAssert _mainThreadAssert;
    private readonly IGetExcelApplication _getExcelApplication;
    private readonly Subject<Unit> _calculated = new Subject<Unit>();

    /// <summary>
    /// Listens to Excel's AfterCalculate from construction until disposal; must be created on the
    /// main thread.
    /// </summary>
    public ExcelCalculatedObservable(IMainThreadAssert mainThreadAssert, IGetExcelApplication getExcelApplication)
    {
        _mainThreadAssert = mainThreadAssert;
        _getExcelApplication = getExcelApplication;

        _mainThreadAssert.EnsureThreadIsMain();
        Application application = _getExcelApplication.Application;
        application.AfterCalculate += AfterCalculate;
    }

    /// <summary>
    /// Each completed calculation pushes one Unit to subscribers. Nothing is buffered for late
    /// subscribers.
    /// </summary>
    private void AfterCalculate()
    {
        _calculated.OnNext(Unit.Default);
    }
        
    public IObservable<Unit> Calculated => _calculated;

    /// <summary>
    /// Stops listening to Excel before the subject is disposed, so no late event reaches it.
    /// </summary>
    protected override void OnDispose()
    {
        Application application = _getExcelApplication.Application;
        application.AfterCalculate -= AfterCalculate;
        _calculated.Dispose();
    }
}
