namespace Talbevia.Reports.Core.Analytics
{
    public class ManagePersistentUserInfo : IManagePersistentUserInfo
    {
    }
}
