namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IClearCachesForNonOfflineConnections
{
    /// <summary>
    /// Removes login tokens from all the connections that are online or disconnected (do not have an offline token)
    /// Invalidates outlook emails
    /// Invalidates all metadata
    /// </summary>
    /// <param name="workbookName">the workbook</param>
    void ClearCachesForNonOfflineConnections(string workbookName);
}
