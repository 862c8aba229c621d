namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Registered by the add-in's composition root; no caller uses a member yet.
    /// </summary>
    public interface IManagePersistentUserInfo
    {
    }
}
