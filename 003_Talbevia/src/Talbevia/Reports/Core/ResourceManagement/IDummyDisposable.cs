namespace Talbevia.Reports.Core.ResourceManagement
{
    /// <summary>
    /// A disposable that releases nothing, for code paths that need no scope but keep the same
    /// using statement.
    /// </summary>
    public interface IDummyDisposable : IManagedDisposable
    {
    }
}
