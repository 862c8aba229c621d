/*
 * Read-only main-thread context flag, which is written through the matching setter interface.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IIsSafeMainThreadContext
    {
        bool Value { get; }
    }
}
