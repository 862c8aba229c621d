using System;

namespace Talbevia.Reports.Mvvm
{
    /// <summary>
    /// Dispatches work to the UI thread. IsSynchronized is true when the caller is already on that
    /// thread.
    /// </summary>
    public interface IContext
    {
        void Invoke(Action action);

        void BeginInvoke(Action action);

        bool IsSynchronized { get; }
    }
}
