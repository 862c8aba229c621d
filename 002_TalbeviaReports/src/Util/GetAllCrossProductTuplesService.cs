/*
 * Builds every combination taking one value per dimension, in order: [a,b] and [1,2] give a1, a2,
 * b1, b2.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.Core.Util
{
    public class GetAllCrossProductTuplesService : IGetAllCrossProductTuples
    {
        public IEnumerable<IEnumerable<TElement>> GetAllCrossProductTuples<TElement>(IEnumerable<IEnumerable<TElement>> valuesPerDimension)
        {
            // Seeding with one empty tuple makes zero dimensions yield a single empty tuple, while
            // any empty dimension yields none.
            IEnumerable<IEnumerable<TElement>> cumulated = new[] { Enumerable.Empty<TElement>() };
            using (var dimensions = valuesPerDimension.GetEnumerator())
            {
                while (dimensions.MoveNext())
                {
                    var valueSequence = dimensions.Current;
                    cumulated = cumulated.SelectMany(head => valueSequence.Select(tail => head.Append(tail)));
                }
            }

            return cumulated;
        }
    }
}
