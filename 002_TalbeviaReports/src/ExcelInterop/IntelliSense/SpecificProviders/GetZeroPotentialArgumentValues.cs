/*
 * Yields an empty sequence of suggestions on every call, so callers get nothing to show.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    public class GetZeroPotentialArgumentValues : IGetZeroPotentialArgumentValues
    {
        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
            => Enumerable.Empty<IPotentialArgumentValue>();
    }
}
