using Talbevia.NX.Tools.Communication;
using Talbevia.Reports.Core.Util.Hashing;

namespace Talbevia.NX.Tools.Analytics
{
    /// <summary>
    /// Hashes the name the way the sockets are keyed, without the Excel extension, so "Q1.xlsx"
    /// and "Q1" give one hash.
    /// </summary>
    public class GetNxCompatibleWorkbookNameHash : IGetNxCompatibleWorkbookNameHash
    {
        private readonly IGetLowCollisionHash _getLowCollisionHash;

        public GetNxCompatibleWorkbookNameHash(IGetLowCollisionHash getLowCollisionHash)
        {
            _getLowCollisionHash = getLowCollisionHash;
        }

        public string Get(string workbookName) =>
            _getLowCollisionHash.GetLowCollisionHash(new[] { Utils.NormalizeWorkbookName(workbookName) });
    }
}
