/*
 * Part of the context contract: a synchronization flag, plus Invoke and BeginInvoke entry points
 * for running actions.
 */
using System;

namespace Talbevia.Reports.Mvvm
{
    public partial interface IContext
    {
        bool IsSynchronized { get; }
        void Invoke(Action action);
        void BeginInvoke(Action action);
    }
}
