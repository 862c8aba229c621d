/*
 * Exposes the main thread's identifier as a read-only integer.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IGetMainThreadId
    {
        int MainThreadId { get; }
    }
}
