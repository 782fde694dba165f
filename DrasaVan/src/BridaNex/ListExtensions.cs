using System.Collections.Generic;

namespace BridaNex
{
    public static class ListExtensions
    {
        //Extension function restricted to collections only
        public static bool HasNoElement<T>(this IList<T> coll)
        {
            // Null gives false here, because the comparison on a null count is false.
            return coll?.Count == 0;
        }
    }
}
