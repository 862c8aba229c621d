/*
 * Contract for running a collection of VBA callbacks asynchronously, with support for
 * cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
   public interface IInvokeVbaCallbacks
   {
      Task InvokeAsync(ICollection<VbaCallback> callbacks, CancellationToken cancellationToken);
   }
}
