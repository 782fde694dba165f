/*
 * Describes a cell's borders as four on/off side flags, a line style for each side and one colour
 * string shared by all sides. Every field is public, and a parameterless constructor is kept
 * alongside the others. A new instance starts with no sides drawn, every style Thin and the
 * default colour string. Further constructors build a field-by-field copy, apply one flag and
 * style to all four sides, or set each side separately.
 */
using System.Xml.Serialization;

namespace SelteVel.ReportGenerator
{
    [System.Serializable]
    public class CellBorderM
    {
        public bool Left;
        public bool Top;
        public bool Right;
        public bool Bottom;

        public BorderStyles LeftStyle = BorderStyles.Thin;
        public BorderStyles TopStyle = BorderStyles.Thin;
        public BorderStyles RightStyle = BorderStyles.Thin;
        public BorderStyles BottomStyle = BorderStyles.Thin;
        public string BorderColor = "FF000000";

        public CellBorderM()
        {
        }

        public CellBorderM(CellBorderM copyCellBorderM)
        {
            // A null source leaves every default in place: no sides on, every style Thin and the
            // default colour.
            if (copyCellBorderM == null) return;
            Left = copyCellBorderM.Left;
            Top = copyCellBorderM.Top;
            Right = copyCellBorderM.Right;
            Bottom = copyCellBorderM.Bottom;
            LeftStyle = copyCellBorderM.LeftStyle;
            TopStyle = copyCellBorderM.TopStyle;
            RightStyle = copyCellBorderM.RightStyle;
            BottomStyle = copyCellBorderM.BottomStyle;
            BorderColor = copyCellBorderM.BorderColor;
        }
        public CellBorderM(bool border, BorderStyles borderStyle, string borderColor = "FF000000")
        {
            // One flag and one style are applied to all four sides, so (true, Thin) turns every
            // side on with Thin lines.
            Left = Top = Right = Bottom = border;
            LeftStyle = TopStyle = RightStyle = BottomStyle = borderStyle;
            BorderColor = borderColor;
        }

        /// <summary>
        /// Each side's flag and style is set on its own, and only the colour falls back to the
        /// default string.
        /// </summary>
        public CellBorderM(bool left, bool top, bool right, bool bottom, BorderStyles leftStyle, BorderStyles topStyle, BorderStyles rightStyle, BorderStyles bottomStyle, string borderColor = "FF000000")
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            LeftStyle = leftStyle;
            TopStyle = topStyle;
            RightStyle = rightStyle;
            BottomStyle = bottomStyle;
            BorderColor = borderColor;
        }
    }
}
