/*
 * Exposes the calling thread's identifier as a read-only integer.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IGetCurrentThreadId
    {
        int CurrentThreadId { get; }
    }
}
