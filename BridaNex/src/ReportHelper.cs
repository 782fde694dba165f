namespace BridaNex
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    /// <summary>
    /// The report helper.
    /// </summary>
    public class ReportHelper
    {
        /// <summary>
        /// Represents the ColumnLettersByIndexes to avoid over recalculation.
        /// </summary>
        private static Dictionary<int, string> ColumnLettersByIndexes = new Dictionary<int, string>();

        /// <summary>
        /// Represents the ColumnIndexesByLetters to avoid over recalculation.
        /// </summary>
        private static Dictionary<string, int> ColumnIndexesByLetters = new Dictionary<string, int>();

        /// <summary>
        /// Gets the column letter for a given column index.
        /// </summary>
        /// <param name="index">The index of the column (first index zero).</param>
        public static string GetLetterFor(int index)
        {
            // Results are cached in a static dictionary that is not synchronised, so concurrent
            // calls from several threads are not guarded.
            if (ColumnLettersByIndexes.ContainsKey(index))
            {
                return ColumnLettersByIndexes[index];
            }
            else
            {
                var letter = GetLetterForColumnIndex(index);
                ColumnLettersByIndexes[index] = letter;
                return letter;
            }
        }

        /// <summary>
        /// Gets the index from a column letter.
        /// </summary>
        /// <param name="letter">The letter.</param>
        public static int GetIndexFor(string letter)
        {
            if (ColumnIndexesByLetters.ContainsKey(letter))
            {
                return ColumnIndexesByLetters[letter];
            }
            else
            {
                // Lookups are case-sensitive keys, so "a" and "A" are cached as separate entries.
                var index = GetIndexForColumnLetter(letter);
                ColumnIndexesByLetters[letter] = index;
                return index;
            }
        }

        /// <summary>
        /// Gets the column name for a given cell address.
        /// </summary>
        /// <param name="address">The address.</param>
        public static string GetColumnName(string address)
        {
            // Strips every digit, so "AB12" gives "AB".
            return Regex.Replace(address, @"[\d]", string.Empty);
        }

        /// <summary>
        /// Gets the row name for a given cell address.
        /// </summary>
        /// <param name="address">The address.</param>
        public static int GetRowIndex(string address)
        {
            return Helper.ExtractNumber(address);
        }

        /// <summary>
        /// Gets the column letter given the column index.
        /// </summary>
        /// <param name="index">The index.</param>
        private static string GetLetterForColumnIndex(int index)
        {
            var letter = string.Empty;
            // Bijective base-26: 0 gives A, 25 gives Z, 26 gives AA, 27 gives AB; a negative index
            // returns an empty string.
            while (index >= 0)
            {
                var remainder = index % 26;
                letter = Helper.alphabets[remainder] + letter;
                // The minus one is needed because there is no zero digit in column letters;
                // without it 26 would become BA.
                index = index / 26 - 1;
            }

            return letter;
        }

        /// <summary>
        /// Gets the column index given the column name.
        /// </summary>
        /// <param name="letter">The letter.</param>
        private static int GetIndexForColumnLetter(string letter)
        {
            letter = letter.ToUpper();
            var sum = 0;
            var mul = 1;
            for (var i = letter.Length - 1; i >= 0; i--)
            {
                // Each letter counts 1 to 26 by position in the alphabet, e.g. "AB" is 1*26 + 2 =
                // 28 before the final decrement.
                sum += mul * (Array.IndexOf(Helper.alphabets, letter[i].ToString()) + 1);
                mul *= 26;
            }

            // Turns the one-based column number into a zero-based index, so "A" gives 0 and "AB"
            // gives 27.
            sum--;
            return sum;
        }

        /// <summary>
        /// Precalculates the columns so that it doesn't have to be recalculated each time.
        /// For each column it retrieves its letter for given index or index for given column letter.
        /// </summary>
        /// <param name="maxColumnIndex">Maximum Index of the column.</param>
        public static void PopulateColumnNameDictionaries(int maxColumnIndex)
        {
            // Fills both caches together, so indexes 0 to maxColumnIndex inclusive map both ways.
            for (var i = 0; i <= maxColumnIndex; i++)
            {
                var letter = GetLetterForColumnIndex(i);
                ColumnLettersByIndexes[i] = letter;
                ColumnIndexesByLetters[letter] = i;
            }
        }
    }
}
