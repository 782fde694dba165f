/*
 * Models how a report cell looks: font, text and fill colours, alignment, wrapping, rotation, a
 * number format id and two border descriptions. The two border descriptions are a four-flag
 * Borders array with one shared BorderStyle and an optional per-side CellBorderM. Constructors
 * start from defaults, set only number format, fill and size, set every visual field, or deep-copy
 * another format. SetFonts replaces the font fields in one call. CompareTo works as an equality
 * test: it yields 0 only when every format field except Id matches.
 */
using BridaNex;
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// M stands for Model.
    /// </summary>
    [Serializable]
    public class CellFormatM : IComparable
    {
        /// <summary>
        /// The Font field initializer reads this at construction time, so changing it affects only
        /// formats created afterwards. It is also the fallback for a blank font name in the full
        /// constructor.
        /// </summary>
        public static string DefaultFontName = "Calibri";
        public bool Bold; //For use with font
        /// <summary>
        /// The copy constructor and CompareTo read indexes 0 to 3 directly, so any array stored
        /// here needs at least four elements.
        /// </summary>
        public bool[] Borders;
        public CellBorderM CellBorder;

        public BorderStyles BorderStyle = BorderStyles.Thin;

        /// <summary>
        /// Starts at -1; the copy constructor carries it over, but CompareTo ignores it.
        /// </summary>
        public int Id = -1;

        public string Font = DefaultFontName;
        public double FontSize = 11;
        public string TextColor = "FF000000";

        public int NumberFormatId = 2;

        /// <summary>
        /// Stays null unless a constructor sets it; only the full constructor has a non-null
        /// default for it.
        /// </summary>
        public string ForeColor;
        public bool Italic;
        public bool WrapText;
        public double RotationAngle;
        //Enum Vertical Styles
        public VerticalStyles VerticalAlign = VerticalStyles.Center;

        //Enum Horizontal Styles
        public HorizontalStyles HorizontalAlign = HorizontalStyles.Center;
        // need to have parameterless constructor for xml serialization.
        public CellFormatM()
        {
            Borders = new bool[4];
        }

        /// <summary>
        /// A fontSize of -1 keeps the default 11; any other value, including 0, replaces it.
        /// </summary>
        public CellFormatM(int numberformat, string hexForeColor, int fontSize = -1)
        {
            Borders = new bool[4];
            NumberFormatId = numberformat;
            ForeColor = hexForeColor;
            if (fontSize != -1)
            {
                FontSize = fontSize;
            }
        }

        /// <summary>
        /// The given borders array is stored by reference, so later edits to it show in this
        /// format. A null, empty or whitespace font falls back to DefaultFontName, and CellBorder
        /// stays null.
        /// </summary>
        public CellFormatM(bool[] borders, BorderStyles borderStyle = BorderStyles.Thin, string font = "", int size = 11, bool bold = false, bool italic = false, string hexTextColor = "FF000000",
            string hexForeColor = "FFFFFFFF",
            VerticalStyles verticalAlign = VerticalStyles.Center, HorizontalStyles horizontalAlign = HorizontalStyles.Center, bool wraptext = false, double rotationAngle = 0, int numberformat = 2)
        {
            Font = string.IsNullOrWhiteSpace(font) ? DefaultFontName : font;
            FontSize = size;
            Bold = bold;
            Italic = italic;
            ForeColor = hexForeColor;
            TextColor = hexTextColor;
            VerticalAlign = verticalAlign;
            HorizontalAlign = horizontalAlign;
            WrapText = wraptext;
            RotationAngle = rotationAngle;
            Borders = borders;
            BorderStyle = borderStyle;
            NumberFormatId = numberformat;
        }

        /// <summary>
        /// Makes a deep copy with a new Borders array and a new CellBorderM, so editing the copy's
        /// borders never changes the source. copyformat must be non-null and hold at least four
        /// border flags.
        /// </summary>
        public CellFormatM(CellFormatM copyformat)
        {
            Bold = copyformat.Bold;
            Borders = new bool[] { copyformat.Borders[0], copyformat.Borders[1], copyformat.Borders[2], copyformat.Borders[3] };
            BorderStyle = copyformat.BorderStyle;
            CellBorder = copyformat.CellBorder == null ? null : new CellBorderM(copyformat.CellBorder);
            TextColor = copyformat.TextColor;
            Font = copyformat.Font;
            FontSize = copyformat.FontSize;
            ForeColor = copyformat.ForeColor;
            HorizontalAlign = copyformat.HorizontalAlign;
            Id = copyformat.Id;
            Italic = copyformat.Italic;
            RotationAngle = copyformat.RotationAngle;
            VerticalAlign = copyformat.VerticalAlign;
            WrapText = copyformat.WrapText;
            NumberFormatId = copyformat.NumberFormatId;
        }
        /// <summary>
        /// Unlike the full constructor, the name is stored as given, with no fallback to
        /// DefaultFontName for a blank value.
        /// </summary>
        public void SetFonts(string name, double size, bool bold, bool italic = false, string hexcolor = "FF000000")
        {
            TextColor = hexcolor;
            Bold = bold;
            Italic = italic;
            Font = name;
            FontSize = size;
        }


        /// <summary>
        /// Returns 1 for null, throws for any other type, 0 when all compared fields match and -1
        /// on any difference. The sign never orders two formats; only zero carries meaning.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var formatM = obj as CellFormatM;
            if (formatM != null)
            {
                if (Borders[0] != formatM.Borders[0] || Borders[1] != formatM.Borders[1] || Borders[2] != formatM.Borders[2] || Borders[3] != formatM.Borders[3])
                {
                    return -1;
                }

                // The per-side borders are compared only when this instance has one, and then the
                // other must also have one with all nine fields equal. If this CellBorder is null,
                // the block is skipped whatever the other holds.
                if (CellBorder != null)
                {
                    if (!(formatM.CellBorder != null && CellBorder.Left == formatM.CellBorder.Left && CellBorder.Top == formatM.CellBorder.Top && CellBorder.Right == formatM.CellBorder.Right &&
                       CellBorder.Bottom == formatM.CellBorder.Bottom && CellBorder.LeftStyle == formatM.CellBorder.LeftStyle && CellBorder.TopStyle == formatM.CellBorder.TopStyle
                       && CellBorder.RightStyle == formatM.CellBorder.RightStyle && CellBorder.BottomStyle == formatM.CellBorder.BottomStyle && CellBorder.BorderColor == formatM.CellBorder.BorderColor))
                    {
                        return -1;
                    }
                }

                // Id is left out, so formats that differ only in Id return 0. FontSize and
                // RotationAngle must match exactly as doubles.
                if (BorderStyle != formatM.BorderStyle || Font != formatM.Font || FontSize != formatM.FontSize || Bold != formatM.Bold || Italic != formatM.Italic
                    || ForeColor != formatM.ForeColor || TextColor != formatM.TextColor || VerticalAlign != formatM.VerticalAlign || HorizontalAlign != formatM.HorizontalAlign
                    || WrapText != formatM.WrapText || RotationAngle != formatM.RotationAngle || NumberFormatId != formatM.NumberFormatId)
                {
                    return -1;
                }
            }
            else
            {
                throw new ArgumentException("Object is not a CellFormatM");
            }
            return 0;
        }
    }
}
