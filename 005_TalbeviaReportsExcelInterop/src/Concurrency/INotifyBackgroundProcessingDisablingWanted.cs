namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface INotifyBackgroundProcessingDisablingWanted
{
    /// <summary>
    /// Each stakeholder registered here must later be unregistered.
    /// </summary>
    void Register(object stakeholder);

    /// <summary>
    /// need to be called in finally
    /// </summary>
    void Unregister(object stakeholder);
}
