/*
 * Single check that asserts the calling thread is the main thread.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IMainThreadAssert
    {
        void EnsureThreadIsMain();
    }
}
