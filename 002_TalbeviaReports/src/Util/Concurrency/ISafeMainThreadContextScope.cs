using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Util.Concurrency
{
    /// <summary>
    /// The main-thread context counts as safe from the creation of the scope until it is disposed.
    /// </summary>
    public interface ISafeMainThreadContextScope : IManagedDisposable
    {
    }
}
