using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Mvvm.Services
{
    /// <summary>
    /// Warnings are not shown from the creation of the scope until it is disposed.
    /// </summary>
    public interface IDisableWarningsScope : IManagedDisposable
    {
    }
}
