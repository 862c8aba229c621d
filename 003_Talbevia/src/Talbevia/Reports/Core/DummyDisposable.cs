using System.Threading.Tasks;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Core
{
    /// <summary>
    /// Stands in where a scope is optional: disposing it, any number of times, releases nothing.
    /// </summary>
    public class DummyDisposable : IDummyDisposable
    {
        public void Dispose()
        {
        }

        public ValueTask DisposeAsync() => default;
    }
}
