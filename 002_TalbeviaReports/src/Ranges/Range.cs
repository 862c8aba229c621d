using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Ranges
{
    /// <summary>
    /// Resolves a range expression against the codes of a cache. The expression is a list of parts
    /// joined by the union character; a part is a code ("10100"), a pattern where "?" stands for
    /// any one character and "*" for any run of characters ("1????", "4*"), or two codes around a
    /// colon taking every code between them, both included ("40000:49999"). A part written with
    /// the subtraction character in front ("-40100") yields its items marked for subtraction.
    /// Codes compare ignoring case; in caches with segmented keys the dashes of a part are dropped,
    /// as the caches drop them on lookup. An empty expression yields every item of the cache.
    /// </summary>
    public class Range<TEntity> : IGetItemsInRange<TEntity>
    {
        private const char BetweenChar = ':';

        private readonly ICache<string, TEntity> _cache;

        public Range(ICache<string, TEntity> cache)
        {
            _cache = cache;
        }

        /// <summary>
        /// Items come in the order of the parts, each part's matches sorted by code; an item
        /// matched again by a later part with the same sign is not repeated.
        /// </summary>
        public async Task<IEnumerable<RangeItem<TEntity>>> GetItemsInRange(string range)
        {
            await _cache.WarmupAsync();

            var keys = _cache.Keys.OrderBy(key => key, StringComparer.OrdinalIgnoreCase).ToList();
            var items = new List<RangeItem<TEntity>>();
            var itemsTaken = new HashSet<RangeItem<TEntity>>();

            async Task AddAsync(IEnumerable<string> matchingKeys, bool shouldSubtract)
            {
                foreach (var key in matchingKeys)
                {
                    var value = await _cache.GetAsync(key);
                    if (value == null)
                        continue;

                    var item = new RangeItem<TEntity>(value, shouldSubtract);
                    if (itemsTaken.Add(item))
                        items.Add(item);
                }
            }

            if (string.IsNullOrWhiteSpace(range))
            {
                await AddAsync(keys, false);
                return items;
            }

            foreach (var rawPart in range.Split(RangeConstants.RangeUnionChar))
            {
                var part = rawPart.Trim();
                var shouldSubtract = part.Length > 0 && part[0] == RangeConstants.RangeSubstractionChar;
                if (shouldSubtract)
                    part = part.Substring(1).Trim();

                if (part.Length == 0)
                    continue;

                if (_cache.HasSegmentedKey)
                    part = part.Replace("-", "");

                await AddAsync(keys.Where(GetPartMatcher(part)), shouldSubtract);
            }

            return items;
        }

        private Func<string, bool> GetPartMatcher(string part)
        {
            var betweenIndex = part.IndexOf(BetweenChar);
            if (betweenIndex >= 0)
            {
                var from = part.Substring(0, betweenIndex).Trim();
                var to = part.Substring(betweenIndex + 1).Trim();
                return key => IsBetween(key.TrimEnd(), from, to);
            }

            if (part.IndexOfAny(new[] { '?', '*' }) >= 0)
            {
                var pattern = new Regex(
                    "^" + string.Concat(part.Select(c => c == '?' ? "." : c == '*' ? ".*" : Regex.Escape(c.ToString()))) + "$",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
                return key => pattern.IsMatch(key.TrimEnd());
            }

            return key => string.Equals(key.TrimEnd(), part, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whole strings compare as text ("40000:49999" holds "45"); char by char, the code must be
        /// as long as the bounds and each of its characters must lie between the bounds' characters
        /// at the same position ("10:25" holds "14" and "21", but not "16", which lies between
        /// them as a whole string).
        /// </summary>
        private bool IsBetween(string key, string from, string to)
        {
            switch (_cache.BetweenMode)
            {
                case BetweenMode.CharByChar:
                    if (key.Length != from.Length || key.Length != to.Length)
                        return false;

                    for (var i = 0; i < key.Length; i++)
                    {
                        var c = char.ToUpperInvariant(key[i]);
                        if (c < char.ToUpperInvariant(from[i]) || c > char.ToUpperInvariant(to[i]))
                            return false;
                    }

                    return true;
                default:
                    return string.Compare(key, from, StringComparison.OrdinalIgnoreCase) >= 0
                        && string.Compare(key, to, StringComparison.OrdinalIgnoreCase) <= 0;
            }
        }
    }
}
