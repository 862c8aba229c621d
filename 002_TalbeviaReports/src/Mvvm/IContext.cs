using System;

namespace Talbevia.Reports.Mvvm
{
    /// <summary>
    /// Dispatches work to the UI thread. IsSynchronized is true when the caller is already on that
    /// thread.
    /// </summary>
    public partial interface IContext
    {
    }
}
