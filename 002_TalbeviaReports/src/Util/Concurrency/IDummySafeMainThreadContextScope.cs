namespace Talbevia.Reports.Util.Concurrency
{
    /// <summary>
    /// A safe main-thread context scope that leaves the flag as it is, for callers that need a
    /// scope without changing the context.
    /// </summary>
    public interface IDummySafeMainThreadContextScope : ISafeMainThreadContextScope
    {
    }
}
