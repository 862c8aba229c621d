/*
 * Registers and unregisters arbitrary stakeholder objects that want background processing
 * disabled.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface INotifyBackgroundProcessingDisablingWanted
    {
        void Register(object stakeholder);
        void Unregister(object stakeholder);
    }
}
