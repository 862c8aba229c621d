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
    private readonly Subject<Unit> _calculated;

    /// <summary>
    /// Each completed calculation pushes one Unit to subscribers. Nothing is buffered for late
    /// subscribers.
    /// </summary>
    private void AfterCalculate()
    {
        _calculated.OnNext(Unit.Default);
    }
        
    public IObservable<Unit> Calculated => _calculated;
}
