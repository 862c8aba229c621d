/*
 * Keyed cache that can be warmed up asynchronously and read by integer id or by key. It also
 * reports its between-comparison mode and whether keys are surrogate or segmented, and exposes its
 * keys and values as collections.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Service
{
    public interface ICache<TKey, TValue>
    {
        Task WarmupAsync();

        BetweenMode BetweenMode {get;}

        bool HasSurrogate {get;}

        bool HasSegmentedKey {get;}

        Task<TValue> GetAsync(int id);

        Task<TValue> GetAsync(TKey key);

        ICollection<TKey> Keys { get; }

        ICollection<TValue> Values { get; }
    }
}
