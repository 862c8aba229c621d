/*
 * Placeholder that always reports zero active functions and an observable that completes without
 * emitting.
 */
using System;
using System.Reactive.Linq;
using Talbevia.Reports.ExcelInterop.Functions;

namespace Talbevia.NX.Stubs;

internal sealed class StubActiveFunctionsCountObservable : IActiveFunctionsCountObservable
{
    public void Dispose() { }

    public int CurrentActiveFunctionsCount => 0;

    public IObservable<int> ActiveFunctionsCount => Observable.Empty<int>();
}
