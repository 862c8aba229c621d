/*
 * Returns the base computer's sorted descriptions as plain strings without any activity filtering,
 * since these entities have no Active flag to test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    public class ExpandEntityRangeWithoutActiveFlagToDescriptionSequence<TEntity> : IExpandEntityRangeWithoutActiveFlagToDescriptionSequence<TEntity>
    {
        public ExpandEntityRangeWithoutActiveFlagToDescriptionSequence(IExpandEntityRangeToDescriptionSequenceBase<TEntity> baseComputer)
        {
            _baseComputer = baseComputer;
        }

        public async Task<IEnumerable<string>> ExpandAsync(string range, System.Func<TEntity, string> valueSelector)
        {
            // Only the description text is kept, so the range item, with its ShouldSubtract flag,
            // is dropped here.
            return (await _baseComputer.ComputeAsync(range, valueSelector)).Select(pair => pair.Result);
        }

        private readonly IExpandEntityRangeToDescriptionSequenceBase<TEntity> _baseComputer;
    }
}
