/*
 * Writes the main-thread context flag that the matching read-only interface exposes.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface ISetIsSafeMainThreadContext
    {
        void Set(bool isSafe);
    }
}
