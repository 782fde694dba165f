/*
 * Null-tolerant emptiness checks for a HashSet: a null set counts as empty, so HasNoElement is
 * always the negation of HasElement.
 */
using System.Collections.Generic;

namespace BridaNex
{
    public static class HashSetExtensions
    {
        public static bool HasElement<T>(this HashSet<T> hashSet)
        {
            return hashSet != null && hashSet.Count > 0;
        }


        public static bool HasNoElement<T>(this HashSet<T> hashSet)
        {
            return hashSet == null || hashSet.Count == 0;
        }
    }
}
