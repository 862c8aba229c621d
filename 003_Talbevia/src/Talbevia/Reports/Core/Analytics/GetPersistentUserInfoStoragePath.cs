namespace Talbevia.Reports.Core.Analytics
{
    public class GetPersistentUserInfoStoragePath : IGetPersistentUserInfoStoragePath
    {
    }
}
