namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IClearConnectionCache
{
    /// <summary>
    /// Removes login tokens
    /// Invalidates all metadata
    /// </summary>
    /// <param name="connection">connection to be reset</param>
    void ResetConnectionCache(AcumaticaConnection connection);
}
