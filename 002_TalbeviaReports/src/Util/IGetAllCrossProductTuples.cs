/*
 * Cross product of element collections; for example, inputs {a,b} and {1,2} give four two-element
 * tuples.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Core.Util
{
    public interface IGetAllCrossProductTuples
    {
        IEnumerable<IEnumerable<TElement>> GetAllCrossProductTuples<TElement>(IEnumerable<IEnumerable<TElement>> elementCollections);
    }
}
