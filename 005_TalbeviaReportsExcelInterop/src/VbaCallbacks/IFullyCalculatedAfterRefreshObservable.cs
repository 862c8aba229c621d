/*
 * Exposes a stream that signals, with no payload, full calculation after a refresh.
 */
using System;
using System.Reactive;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
   public interface IFullyCalculatedAfterRefreshObservable
   {
      IObservable<Unit> FullyCalculatedAfterRefresh { get; }
   }
}
