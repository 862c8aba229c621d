/*
 * Disposable count of running functions, available as a current value and as an observable stream.
 */
using System;

namespace Talbevia.Reports.Functions.Tracking
{
public interface IActiveFunctionsCountObservable : IDisposable
{
int CurrentActiveFunctionsCount{ get; }
IObservable< int > ActiveFunctionsCount { get; }
}
}
