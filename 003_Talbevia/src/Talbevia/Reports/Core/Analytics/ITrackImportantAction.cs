namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Tracking of important user actions (ribbon clicks). No caller uses a member yet.
    /// </summary>
    public interface ITrackImportantAction
    {
    }
}
