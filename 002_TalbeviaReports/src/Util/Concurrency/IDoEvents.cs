/*
 * Single parameterless call that processes pending events.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IDoEvents
    {
        void DoEvents();
    }
}
