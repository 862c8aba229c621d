/*
 * Filters the sorted pairs from the shared base computer and returns only their description
 * strings, keeping the base order. Entities are dropped only when the handling is Exclude and
 * their Active flag is false; every other handling value keeps all items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.Ranges;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    public class ExpandEntityRangeWithActiveFlagToDescriptionSequence<TEntity> : IExpandEntityRangeWithActiveFlagToDescriptionSequence<TEntity> where TEntity : IEntityWithActiveFlag
    {
        public ExpandEntityRangeWithActiveFlagToDescriptionSequence(IExpandEntityRangeToDescriptionSequenceBase<TEntity> baseComputer)
        {
            _baseComputer = baseComputer;
        }

        public async Task<IEnumerable<string>> ExpandAsync(string range, 
            InactiveEntityHandling inactiveValueHandling, 
            System.Func<TEntity, string> valueSelector)
        {
            return (await _baseComputer.ComputeAsync(range, valueSelector))
                .Where(item => inactiveValueHandling != InactiveEntityHandling.Exclude || item.Item1.Value.Active)
                .Select(item => item.Result);
        }

        private readonly IExpandEntityRangeToDescriptionSequenceBase<TEntity> _baseComputer;
    }
}
