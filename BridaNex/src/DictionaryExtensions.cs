/*
 * Null-tolerant emptiness checks and a defaulting lookup for any IDictionary. HasElement and
 * HasNoElement treat a null dictionary as empty, so each is the exact negation of the other.
 */
using System.Collections.Generic;

namespace BridaNex
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Falls back to defaultValue only when the key is absent; calling it on a null dictionary
        /// throws.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            if (dictionary.TryGetValue(key, out var lValue))
            {
                return lValue;
            }

            return defaultValue;
        }


        public static bool HasElement<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return dictionary != null && dictionary.Count > 0;
        }

        public static bool HasNoElement<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return dictionary == null || dictionary.Count == 0;
        }
    }
}
