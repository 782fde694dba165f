/*
 * Checks UIHelper's text handling under the invariant culture: parsing with a fallback default,
 * parsing against an inclusive range, rounding numbers to text, and choosing between a typed
 * entity name and the entity's own.
 */
using System.Globalization;
using Xunit;
using ZENVELORHelper;

namespace ZENVELORHelper.Tests
{
    // The number and name rules the settings, register and modify dialogs rest on.
    public class UIHelperTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test parses "0.25" with a dot separator
        /// whatever the machine's culture.
        /// </summary>
        public UIHelperTests() { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }

        [Fact]
        public void Parse_gives_the_default_for_text_that_is_not_a_T()
        {
            Assert.Equal(0.25, UIHelper.Parse(" 0.25 ", 1d));
            // "2.5" is no int, so the default 10 comes back rather than a truncated 2.
            Assert.Equal(10, UIHelper.Parse<int>("2.5", 10));
            Assert.Equal(0.3, UIHelper.Parse("", 0.3));
            Assert.Equal(-1, UIHelper.Parse("abc", -1));
        }

        [Fact]
        public void ParseAndCheckParameter_keeps_both_bounds()
        {
            // Both ends of 0..1 are accepted, so the bounds are inclusive.
            Assert.Equal(0, UIHelper.ParseAndCheckParameter("0", "Area to Comply", 0, 1));
            Assert.Equal(1, UIHelper.ParseAndCheckParameter("1", "Area to Comply", 0, 1));
        }

        [Fact]
        public void WrapNumberToText_rounds_without_trailing_zeros_and_reads_back()
        {
            // In double arithmetic 0.08 * 100 is 8.000000000000002; rounding to 3 places and
            // dropping zeros leaves "8".
            Assert.Equal("8", UIHelper.WrapNumberToText(0.08 * 100d, 3));
            Assert.Equal(0.123, UIHelper.Parse(UIHelper.WrapNumberToText(0.12345, 3), 0d));
        }

        [Fact]
        public void ParseEntityNames_keeps_the_entity_value_for_varies_all_and_blank()
        {
            Assert.Equal("R1", UIHelper.ParseEntityNames("*VARIES*", "R1"));
            Assert.Equal("R1", UIHelper.ParseEntityNames("All Rooms", "R1"));
            Assert.Equal("R1", UIHelper.ParseEntityNames(" ", "R1"));
            // The trailing space is trimmed, and a real name replaces the entity's.
            Assert.Equal("R2", UIHelper.ParseEntityNames("R2 ", "R1"));
            Assert.Equal("2 Amenities", UIHelper.EntityCountPrefix(2, "Amenity"));
        }
    }
}
