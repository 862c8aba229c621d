/*
 * Resolves a range string into entities through the injected getter and pairs each range item with
 * its trimmed description. Each trimmed description goes through PrependIf with the item's
 * ShouldSubtract flag and "-". The pairs are ordered by that text, so the two wrapper classes
 * below get sorted results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Ranges;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    public class ExpandEntityRangeToDescriptionSequenceBase<TEntity> : IExpandEntityRangeToDescriptionSequenceBase<TEntity>
    {
        public ExpandEntityRangeToDescriptionSequenceBase(IGetItemsInRange<TEntity> itemsGetter)
        {
            _itemsGetter = itemsGetter;
        }

        public async Task<IEnumerable<(RangeItem<TEntity> Item, string Result)>> ComputeAsync(string range, 
            Func<TEntity, string> getDescription)
        {
            var rangeItems = await _itemsGetter.GetItemsInRange(range);

            var sortableDescriptions = rangeItems.Select(item => (item, getDescription(item.Value).Trim().PrependIf(item.ShouldSubtract, "-")));
            // The default string comparer is used, so the leading "-" takes part in the ordering.
            return sortableDescriptions.OrderBy(pair => pair.Item2);
        }

        private readonly IGetItemsInRange<TEntity> _itemsGetter;
    }
}
