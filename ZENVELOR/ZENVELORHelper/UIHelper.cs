using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ZENVELORHelper
{
    /// <summary>
    /// UI helper shared by the dialogs of both plug-ins: reading numbers typed into text boxes and
    /// command prompts, writing numbers back as text, entity-count wording, and (in the other
    /// parts of this class) Windows Forms and WPF window helpers.
    /// Numbers are read and written in the current culture, so text written by WrapNumberToText
    /// reads back through Parse.
    /// </summary>
    public static partial class UIHelper
    {
        /// <summary>
        /// The "all" entries the entity selectors show at the top of their lists; callers treat
        /// them as "no restriction".
        /// </summary>
        public static readonly List<string> EntriesForAll = new List<string>
        {
            "All Buildings", "All Floors", "All Rooms", "All Windows", "All Amenities"
        };

        /// <summary>The text shown in a field when the selected entities hold different values.</summary>
        public const string Varies = "*VARIES*";

        /// <summary>
        /// Reads a value of type T from text (surrounding spaces ignored). Text that is empty or
        /// is not a valid T, for example "2.5" read as an int, gives defaultValue.
        /// </summary>
        public static T Parse<T>(this string text, T defaultValue = default(T))
        {
            if (string.IsNullOrWhiteSpace(text))
                return defaultValue;
            try
            {
                var converter = TypeDescriptor.GetConverter(typeof(T));
                var value = converter.ConvertFromString(null, CultureInfo.CurrentCulture, text.Trim());
                return value is T t ? t : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Reads a number that must lie between min and max (both included). Text that is not a
        /// number or lies outside the range is reported to the user and gives -1, which callers
        /// take as the rejection.
        /// </summary>
        public static double ParseAndCheckParameter(string text, string parameterName, double min, double max)
        {
            if (!string.IsNullOrWhiteSpace(text)
                && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out double value)
                && value >= min && value <= max)
            {
                return value;
            }

            System.Windows.Forms.MessageBox.Show(string.Format("Please enter a number between {0} and {1} for {2}.", min, max, parameterName),
                "Invalid " + parameterName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            return -1;
        }

        /// <summary>
        /// Writes a number rounded to the given number of decimals, without trailing zeros:
        /// 8.000000001 with 3 decimals gives "8", 0.12345 gives "0.123".
        /// </summary>
        public static string WrapNumberToText(this double value, int decimals)
        {
            var format = decimals > 0 ? "0." + new string('#', decimals) : "0";
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Gives the value to store for an entity field from the text of its selector: an empty
        /// entry, "*VARIES*" or an "all" entry leaves the entity's own value.
        /// </summary>
        public static string ParseEntityNames(string selectedText, string currentValue)
        {
            if (string.IsNullOrWhiteSpace(selectedText) || selectedText.Trim() == Varies || EntriesForAll.Contains(selectedText.Trim()))
                return currentValue;
            return selectedText.Trim();
        }

        /// <summary>"1 Room", "3 Rooms", "2 Amenities".</summary>
        public static string EntityCountPrefix(this int count, string entityName)
        {
            if (count == 1 || string.IsNullOrEmpty(entityName))
                return count + " " + entityName;
            return count + " " + Plural(entityName);
        }

        /// <summary>The plural ending for a count: "" for one, "s" otherwise.</summary>
        public static string EntityCountSuffix(this int count)
        {
            return count == 1 ? "" : "s";
        }

        /// <summary>Upper-cases the first letter and leaves the rest as it is.</summary>
        public static string UppercaseFirst(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        static string Plural(string word)
        {
            // "Amenity" -> "Amenities", "Room" -> "Rooms".
            if (word.Length > 1 && word.EndsWith("y") && "aeiou".IndexOf(word[word.Length - 2]) < 0)
                return word.Substring(0, word.Length - 1) + "ies";
            return word + "s";
        }
    }
}
