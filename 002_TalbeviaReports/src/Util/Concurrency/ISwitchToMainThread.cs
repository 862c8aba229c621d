/*
 * Returns an awaiter, so that callers can await a yield back to the main thread.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface ISwitchToMainThread
    {
        IAwaiter YieldAsync();
    }
}
