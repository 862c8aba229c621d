namespace Talbevia.Reports.Core.Shutdown
{
    public interface IShutdownIndicator
    {
        /// <summary>
        /// True once the host application has begun shutting down.
        /// </summary>
        bool IsShuttingDown { get; }
    }
}
