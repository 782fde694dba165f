/*
 * Holds the colours tab's values as plain settable strings, mostly in pairs of a hex value and a
 * colour name per item, plus image and text settings.
 */
namespace ZENVELOR.WPFControls.Model.ApplicationSettings
{
    /// <summary>
    /// Values of the application settings colours tab; ColourViewModel reads and writes them.
    /// </summary>
    public class ColorModel
    {
        /// <summary>
        /// Each Hex and its ColourName are set separately, so nothing here keeps a pair matching,
        /// and either may be null.
        /// </summary>
        public string ROLExistingHex { get; set; }
        public string ROLExistingColourName { get; set; }
        public string ROLProposedHex { get; set; }
        public string ROLProposedColourName { get; set; }
        public string ROLHatchedHex { get; set; }
        public string ROLHatchedColourName { get; set; }
        public string LabelWindowHex { get; set; }
        public string LabelWindowColourName { get; set; }
        public string LabelRoomHex { get; set; }
        public string LabelRoomColourName { get; set; }
        public string LabelAmenityHex { get; set; }
        public string LabelAmenityColourName { get; set; }
        public string DDExistingHex { get; set; }
        public string DDExistingColourName { get; set; }
        public string DDProposedHex { get; set; }
        public string DDProposedColourName { get; set; }
        public string DDHatchedHex { get; set; }
        public string DDHatchedColourName { get; set; }
        public string RCHex { get; set; }
        public string RCColourName { get; set; }
        /// <summary>
        /// Kept as text; nothing here parses it.
        /// </summary>
        public string ImageResolution { get; set; }
        /// <summary>
        /// No range check; any int is stored.
        /// </summary>
        public int ImageTransparency { get; set; }
        public string TextColour { get; set; }
        public string Font { get; set; }
    }
}
