using System.Collections.Generic;

namespace BridaNex
{
    public static class ListExtensions
    {
        public static bool HasElement<T>(this IList<T> list)
        {
            return list != null && list.Count > 0;
        }

        public static bool HasNoElement<T>(this IList<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// It swaps the items in a list.
        /// </summary>
        /// <param name="list">The list to swap elements in.</param>
        /// <param name="indexA">The index of the first element to swap.</param>
        /// <param name="indexB">The index of the value to swap with the first element.</param>
        /// <returns>
        /// The list passed in is returned.
        /// </returns>
        public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
            return list;
        }
    }
}
