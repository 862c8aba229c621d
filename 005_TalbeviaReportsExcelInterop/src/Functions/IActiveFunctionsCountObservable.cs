/*
 * Disposable source that offers the active-function count both as a current int and as an
 * IObservable stream.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Functions;

public interface IActiveFunctionsCountObservable : IDisposable
{
    int CurrentActiveFunctionsCount { get; }

    IObservable<int> ActiveFunctionsCount { get; }
}
