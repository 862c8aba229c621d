using System.Collections.Concurrent;

namespace Talbevia.Reports.Util.Concurrency
{
    /// <summary>
    /// A set that many threads may add to and read at once; an item added twice is held once.
    /// </summary>
    public class ConcurrentHashSet<T>
    {
        private readonly ConcurrentDictionary<T, byte> _items = new ConcurrentDictionary<T, byte>();

        /// <summary>
        /// Returns false when the item was already in the set.
        /// </summary>
        public bool Add(T item) => _items.TryAdd(item, 0);

        public bool Contains(T item) => _items.ContainsKey(item);
    }
}
