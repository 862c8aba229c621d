/*
 * Dictionary lookups that give null for a missing key with nullable-struct values, or that insert
 * a factory-built value on a miss.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Core.Util
{
    public static class DictionaryExtensions
    {
        public static TValue? GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue?> dictionary, TKey key)
            where TValue: struct
        {
            if (!dictionary.TryGetValue(key, out TValue? value))
            {
                return null;
            }

            return value;
        }

        public static TValue ThreadUnsafeGetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, System.Func<TValue> valueFactory)
        {
            // No lock is taken, and the factory runs only on a miss; its result is stored and
            // returned, so later calls with the same key get the stored value.
            if (!dictionary.TryGetValue(key, out var value))
            {
                dictionary[key] = value = valueFactory.Invoke();
            }

            return value;
        }
    }
}
