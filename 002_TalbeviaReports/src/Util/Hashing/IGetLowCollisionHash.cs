/*
 * Combines a sequence of strings into a single hash string.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Core.Util.Hashing
{
    public interface IGetLowCollisionHash
    {
        string GetLowCollisionHash(IEnumerable<string> values);
    }
}
