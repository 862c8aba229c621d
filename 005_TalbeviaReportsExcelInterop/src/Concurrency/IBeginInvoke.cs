/*
 * Has a single method that takes an Action and returns void, so callers get no Task to await.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IBeginInvoke
    {
        void BeginInvoke(Action action);
    }
}
