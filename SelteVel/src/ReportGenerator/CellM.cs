using BridaNex;
using SelteVel.DataSets;
using System;
using System.Reflection;
using System.Xml.Serialization;

namespace SelteVel.ReportGenerator
{
    [Serializable]
    public class CellM
    {
        public int Name;
        public int Index;
        // used when generating even percent row heights.
        public bool Merged;

        public object Content;
        public CellFormatM Format;
        public ColumnInfo ColumnInfo;
        public bool IsSubtotal;

        /// <summary>
        /// A Cell Formula is a string that starts with a "="
        /// </summary>
        public bool HasFormula
        {
            get
            {
                // Only string content starting with "=" counts. Numbers and other objects never
                // count as formulas.
                return Content != null && Content is string && ((string)Content).StartsWith("=");
            }
        }

        public CellM()
        {
        }
        public CellM(object content, CellFormatM format)
        {
            Content = content;
            Format = format;
        }
        // creates a deep copy
        public CellM(CellM cell)
        {
            // Content itself is shared rather than cloned. Name, Index, ColumnInfo and IsSubtotal
            // are not copied and reset to defaults. Throws if Format is null.
            Content = cell.Content;
            Format = new CellFormatM(cell.Format);
            Merged = cell.Merged;
        }

        public virtual object GetContent(ReportDataFields obj)
        {
            return Content;
        }
    }

    // Either cells have numbers (or strings) as contents or they have TemplateCell Contents
    public class TemplateCell : CellM
    {
        /// <summary>
        /// Exactly one of field or property is set, and isField decides which one GetContent reads.
        /// </summary>
        private FieldInfo field;

        // either a field or property will be used. Not both. Hence using same variable in two functions.

        private bool isField, isDataBound;
        private bool hasFormula;

        /// <param name="content">This is also the Formula or FunctionName</param>
        public TemplateCell(object content, ColumnInfo col, int numberFormatId = -1, string hexTextColor = "", bool isSubtotal = false, HorizontalStyles horizontalAlign = HorizontalStyles.None,
            VerticalStyles verticalAlign = VerticalStyles.None, CellFormatM cellFormat = null)
        {
            Content = content;
            // The formula flag is captured once at construction, so changing Content later does
            // not update it.
            hasFormula = HasFormula;
            // The format is always a fresh copy, so per-cell overrides never alter the caller's
            // shared format.
            Format = cellFormat == null ? new CellFormatM(new bool[4]) : new CellFormatM(cellFormat);
            // The -1 value, an empty string, and the None values mean "keep the format's value".
            if (numberFormatId != -1)
            {
                Format.NumberFormatId = numberFormatId;
            }
            if (hexTextColor != "")
            {
                Format.TextColor = hexTextColor;
            }
            if (horizontalAlign != HorizontalStyles.None)
            {
                Format.HorizontalAlign = horizontalAlign;
            }
            if (verticalAlign != VerticalStyles.None)
            {
                Format.VerticalAlign = verticalAlign;
            }
            ColumnInfo = col;
            isDataBound = false;
            IsSubtotal = isSubtotal;
        }

        public TemplateCell(MemberInfo memberInfo, ColumnInfo col, int numberFormatId = -1, string hexTextColor = "", bool isSubtotal = false, string content = null,
          HorizontalStyles horizontalAlign = HorizontalStyles.None, VerticalStyles verticalAlign = VerticalStyles.None, CellFormatM cellFormat = null)
        {
            Content = content;
            hasFormula = HasFormula;
            Format = cellFormat == null ? new CellFormatM(new bool[4]) : new CellFormatM(cellFormat);
            if (numberFormatId != -1)
            {
                Format.NumberFormatId = numberFormatId;
            }
            if (hexTextColor != "")
            {
                Format.TextColor = hexTextColor;
            }
            if (horizontalAlign != HorizontalStyles.None)
            {
                Format.HorizontalAlign = horizontalAlign;
            }
            if (verticalAlign != VerticalStyles.None)
            {
                Format.VerticalAlign = verticalAlign;
            }

            ColumnInfo = col;

            // Any MemberInfo that is not a FieldInfo is cast to PropertyInfo, so passing a method
            // or another member kind throws here.
            isField = memberInfo is FieldInfo;
            if (isField)
            {
                field = (FieldInfo)memberInfo;
            }
            else
            {
                property = (PropertyInfo)memberInfo;
            }

            isDataBound = true;
            IsSubtotal = isSubtotal;
        }

        private PropertyInfo property;

        /// <summary>
        /// Note, if for some reason obj does not have the correct field name for the column, then it'll cause an error. No point trying to guess.
        /// </summary>
        public override object GetContent(ReportDataFields obj)
        {
            try
            {
                // Unbound cells return their constant content and ignore obj.
                if (!isDataBound)
                {
                    return Content;
                }
                if (obj != null)
                {
                    // in case (if) row does not have a formula!?
                    obj.CellFormula = hasFormula ? (string)Content : null;
                    return (isField ? field.GetValue(obj) : property.GetValue(obj));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // A bound cell with a null record yields null.
            return null;
        }
    }
}
