/*
 * Contract for invoking refresh-complete callbacks asynchronously, honouring a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
   public interface INotifyVbaRefreshComplete
   {
      Task InvokeCallbacks(CancellationToken cancellationToken);
   }
}
