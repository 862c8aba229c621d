/*
 * Runs an action or function under guarded execution, with an optional finally action, a form that
 * returns a result, and a silent variant.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
   public interface IHandleProcessCorruptedState
   {
      void Try(Action action, Action finallyAction = null);
      TResult Try<TResult>(Func<TResult> func);
      void RunSilent(Action action);
   }
}
