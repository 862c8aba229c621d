namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Implemented by each add-in (NxPersistentUserInfoSerializer); no caller uses a member yet.
    /// </summary>
    public interface IPersistentUserInfoSerializer
    {
    }
}
