/*
 * Case-insensitive ordinal string comparisons that tolerate a null receiver: IsSameAs gives false,
 * IsNotSameAs true, and ContainsString false, since a null IndexOf result never compares as >= 0.
 */
using System;

namespace BridaNex
{
    public static class StringExtensions
    {
        public static bool IsSameAs(this string first, string second)
        {
            return first != null && first.Equals(second, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNotSameAs(this string first, string second)
        {
            return first == null || !first.Equals(second, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ContainsString(this string source, string toCheck)
        {
            return source?.IndexOf(toCheck, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
