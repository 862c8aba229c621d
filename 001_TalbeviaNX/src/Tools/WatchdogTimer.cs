namespace Talbevia.NX.Tools
{
    /// <summary>
    /// IWatchdogTimer has no members yet, so there is nothing to implement.
    /// </summary>
    public class WatchdogTimer : IWatchdogTimer
    {
    }
}
