namespace Talbevia.Reports.Core.Analytics
{
    public class TrackImportantAction : ITrackImportantAction
    {
    }
}
