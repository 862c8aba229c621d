/*
 * Returns an awaiter, so that callers can await a switch to a background thread.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface ISwitchToBackgroundThread
    {
        IAwaiter SwitchAsync();
    }
}
