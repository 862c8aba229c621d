/*
 * Asynchronously resolves a range string into range items that wrap values of the entity type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Ranges
{
    public interface IGetItemsInRange<TEntity>
    {
        Task<IEnumerable<RangeItem<TEntity>>> GetItemsInRange(string range);
    }
}
