using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Util.Concurrency
{
    /// <summary>
    /// Neither creating nor disposing it changes the safe main-thread flag.
    /// </summary>
    public class DummySafeMainThreadContextScope : ManagedDisposableBase, IDummySafeMainThreadContextScope
    {
    }
}
