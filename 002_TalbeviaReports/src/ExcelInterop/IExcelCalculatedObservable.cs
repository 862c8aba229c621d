/*
 * Disposable source of Unit notifications named for Excel calculation events.
 */
using System;
using System.Reactive;

namespace Talbevia.Reports.ExcelInterop
{
public interface IExcelCalculatedObservable : IDisposable
{
IObservable< Unit > Calculated { get; }
}
}
