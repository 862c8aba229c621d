namespace Talbevia.NX.Tools
{
    /// <summary>
    /// Registered by CompositionRoot; no caller resolves it or uses a member yet.
    /// </summary>
    public interface IWatchdogTimer
    {
    }
}
