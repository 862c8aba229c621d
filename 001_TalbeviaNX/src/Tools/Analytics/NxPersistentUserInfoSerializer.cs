using Talbevia.Reports.Core.Analytics;

namespace Talbevia.NX.Tools.Analytics
{
    /// <summary>
    /// IPersistentUserInfoSerializer has no members yet, so there is nothing to implement.
    /// </summary>
    public class NxPersistentUserInfoSerializer : IPersistentUserInfoSerializer
    {
    }
}
