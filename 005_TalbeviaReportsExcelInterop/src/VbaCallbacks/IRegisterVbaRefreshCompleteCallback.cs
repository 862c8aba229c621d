/*
 * Exposes a mutable HashSet where refresh-complete VBA callbacks are registered, so equal
 * callbacks are stored once.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
   public interface IRegisterVbaRefreshCompleteCallback
   {
      HashSet<VbaCallback> OnRefreshCompleteCallbacks { get; }
   }
}
