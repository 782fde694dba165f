namespace BridaNex
{
    using System.Collections.Generic;

    /// <summary>
    /// The natural comparer.
    /// </summary>
    public class NaturalComparer : Comparer<string>
    {
        /// <summary>
        /// Compares to strings.
        /// </summary>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <returns>The comparison result.</returns>
        public override int Compare(string first, string second)
        {
            // Integers sort before every non-integer string and are compared by value, so "2"
            // precedes "10"; two non-integers fall back to culture-sensitive string order.
            var firstParsed = int.TryParse(first, out var firstNumber);
            var secondParsed = int.TryParse(second, out var secondNumber);
            if (firstParsed && secondParsed)
            {
                return firstNumber.CompareTo(secondNumber);
            }

            if (firstParsed)
            {
                return -1;
            }

            // Only the second value parsed, so the integer side still sorts first by returning 1.
            return secondParsed ? 1 : first.CompareTo(second);
        }
    }

    /// <summary>
    /// The alphanumeric comparer.
    /// </summary>
    public class AlphaNumericComparer : Comparer<string>
    {
        /// <summary>
        /// Compares to strings.
        /// </summary>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <returns>The comparison result.</returns>
        public override int Compare(string first, string second)
        {
            // Both values are padded before comparing, so numeric runs inside mixed text order by
            // length-equalised digits rather than char by char.
            var paddedFirst = Helper.PadNumbers(first);
            var paddedSecond = Helper.PadNumbers(second);
            return paddedFirst.CompareTo(paddedSecond);
        }
    }
}
