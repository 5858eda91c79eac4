/*
 * Adds a Remove extension for ConcurrentDictionary that calls TryRemove, discards the removed
 * value and reports success.
 */
using System.Collections.Concurrent;

namespace ValvoTec.Core.Utils
{
    public static class DictionaryUtils
    {
        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> self, TKey key)
        {
            TValue removedValue;
            return self.TryRemove(key, out removedValue);
        }
    }
}
