/*
 * Returns an awaiter, so that callers can await a yield into macro context.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface ISwitchToMacroContext
    {
        IAwaiter YieldAsync();
    }
}
