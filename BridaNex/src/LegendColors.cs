namespace BridaNex
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using ProtoBuf;
    using System.Drawing;

    /// <summary>
    /// The Legend colors.
    /// </summary>
    [Serializable, ProtoContract]
    public struct LegendColors
    {
        /// <summary>
        /// Represents the ExPrColor.
        /// </summary>
        [ProtoMember(1)]
        public int ExPrColor;

        /// <summary>
        /// Represents the ExPrValue.
        /// </summary>
        [ProtoMember(2)]
        public double ExPrValue;

        /// <summary>
        /// Represents the RatioColor.
        /// </summary>
        [ProtoMember(3)]
        public int? RatioColor;

        /// <summary>
        /// Represents the RatioValue.
        /// </summary>
        [ProtoMember(4)]
        public double? RatioValue;

        /// <summary>
        /// Represents the ResultPercent.
        /// </summary>
        [ProtoMember(5)]
        public double ResultPercent;

        /// <summary>
        /// Represents the Mode.
        /// </summary>
        [ProtoMember(6)]
        public int Mode; // should be used to display expr as % with %value range of 0-100 or fraction with the value range of 0-3

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendColors"/> struct.
        /// </summary>
        /// <param name="exprcol">
        /// The exprcol.
        /// </param>
        /// <param name="exprval">
        /// The exprval.
        /// </param>
        public LegendColors(int exprcol, double exprval)
        {
            // A struct constructor must assign every field; the ratio pair stays null, meaning the
            // entry has no ratio colour.
            this.ExPrColor = exprcol;
            this.ExPrValue = exprval;
            this.RatioColor = null;
            this.RatioValue = null;
            this.ResultPercent = 0;
            this.Mode = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendColors"/> struct.
        /// </summary>
        /// <param name="exprcol">
        /// The exprcol.
        /// </param>
        /// <param name="exprval">
        /// The exprval.
        /// </param>
        /// <param name="mode">
        /// The mode.
        /// </param>
        public LegendColors(int exprcol, double exprval, int mode)
        {
            this.ExPrColor = exprcol;
            this.ExPrValue = exprval;
            this.RatioColor = null;
            this.RatioValue = null;
            this.ResultPercent = 0;
            this.Mode = mode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendColors"/> struct.
        /// </summary>
        /// <param name="exprcol">
        /// The exprcol.
        /// </param>
        /// <param name="exprval">
        /// The exprval.
        /// </param>
        /// <param name="ratiocol">
        /// The ratiocol.
        /// </param>
        /// <param name="ratioval">
        /// The ratioval.
        /// </param>
        public LegendColors(int exprcol, double exprval, int? ratiocol, double? ratioval)
        {
            // ResultPercent starts at zero; SetResult is the way to attach a result later.
            this.ExPrColor = exprcol;
            this.ExPrValue = exprval;
            this.RatioColor = ratiocol;
            this.RatioValue = ratioval;
            this.Mode = 0;
            this.ResultPercent = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendColors"/> struct.
        /// </summary>
        /// <param name="exprcol">
        /// The exprcol.
        /// </param>
        /// <param name="exprval">
        /// The exprval.
        /// </param>
        /// <param name="ratiocol">
        /// The ratiocol.
        /// </param>
        /// <param name="ratioval">
        /// The ratioval.
        /// </param>
        /// <param name="mode">
        /// The mode.
        /// </param>
        public LegendColors(int exprcol, double exprval, int? ratiocol, double? ratioval, int mode)
        {
            this.ExPrColor = exprcol;
            this.ExPrValue = exprval;
            this.RatioColor = ratiocol;
            this.RatioValue = ratioval;
            this.Mode = mode;
            this.ResultPercent = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendColors"/> struct.
        /// </summary>
        /// <param name="exprcol">
        /// The exprcol.
        /// </param>
        /// <param name="exprval">
        /// The exprval.
        /// </param>
        /// <param name="ratiocol">
        /// The ratiocol.
        /// </param>
        /// <param name="ratioval">
        /// The ratioval.
        /// </param>
        /// <param name="mode">
        /// The mode.
        /// </param>
        /// <param name="resultPercent">
        /// The resultPercent.
        /// </param>
        public LegendColors(int exprcol, double exprval, int? ratiocol, double? ratioval, int mode, double resultPercent)
        {
            // The only constructor that takes every field; SetResult relies on it to carry the
            // rest over unchanged.
            this.ExPrColor = exprcol;
            this.ExPrValue = exprval;
            this.RatioColor = ratiocol;
            this.RatioValue = ratioval;
            this.ResultPercent = resultPercent;
            this.Mode = mode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendColors"/> struct.
        /// </summary>
        /// <param name="copy">The copy.</param>
        /// <param name="exprMultiplier">The exprMultiplier.</param>
        public LegendColors(LegendColors copy, double exprMultiplier)
        {
            this.ExPrColor = copy.ExPrColor;
            // Only the threshold value is scaled; colours, ratio, mode and result are copied as
            // they are, e.g. 0.27 with multiplier 100 gives 27.
            this.ExPrValue = copy.ExPrValue * exprMultiplier;
            this.RatioColor = copy.RatioColor;
            this.RatioValue = copy.RatioValue;
            this.ResultPercent = copy.ResultPercent;
            this.Mode = copy.Mode;
        }

        /// <summary>
        /// creates a new instance with the result
        /// </summary>
        /// <param name="resultPercent">The result percent.</param>
        public LegendColors SetResult(double resultPercent)
        {
            // LegendColors is a value type, so this returns a changed copy and leaves the instance
            // it was called on as it was.
            return new LegendColors(this.ExPrColor, this.ExPrValue, this.RatioColor, this.RatioValue, this.Mode, resultPercent);
        }
    }

    /// <summary>
    /// The Legend color.
    /// </summary>
    public class LegendColor
    {
        /// <summary>
        /// Represents the legend title value.
        /// </summary>
        public string LegendTitle;

        /// <summary>
        /// Represents the legend file path.
        /// </summary>
        public string LegendFilePath;

        /// <summary>
        /// Represents the CalculationType.
        /// </summary>
        public Helper.CalculationType CalculationType;

        /// <summary>
        /// Represents the legend entry values.
        /// </summary>
        public List<ColorInfo> Entries;

        /// <summary>
        /// Represents the legend Key VerticalAlign.
        /// </summary>
        public VerticalAlignStyle LegendKeyVerticalAlign;

        /// <summary>
        /// Represents the LegendKeyTextColour.
        /// </summary>
        public int LegendKeyTextColour = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendColor"/> class.
        /// </summary>
        public LegendColor(int legendKeyTextColour, VerticalAlignStyle legendKeyVerticalAlign)
        {
            // Entries starts empty so AddEntry can always append without a null check.
            this.Entries = new List<ColorInfo>();
            this.LegendKeyTextColour = legendKeyTextColour;
            this.LegendKeyVerticalAlign = legendKeyVerticalAlign;
        }

        /// <summary>
        /// adds an entry to the legend
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="argbColor">Color in argb as int.</param>
        public void AddEntry(string key, int argbColor)
        {
            // Entries keep insertion order and duplicate keys are allowed.
            this.Entries.Add(new ColorInfo(key, argbColor));
        }
    }

    /// <summary>
    /// The color info.
    /// </summary>
    [Serializable, ProtoContract]
    public class ColorInfo
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [ProtoMember(1)]
        public string Key;

        /// <summary>
        /// Gets or sets the argb color of the key.
        /// </summary>
        [ProtoMember(2)]
        public int ArgbColor;

        /// <summary>
        /// Gets the color.
        /// </summary>
        [XmlIgnore]
        public Color Color
        {
            get
            {
                // Color is derived from ArgbColor on every read; only ArgbColor is serialized, as
                // the property is skipped by XML and has no ProtoMember.
                return Color.FromArgb(this.ArgbColor);
            }

            set
            {
                this.ArgbColor = value.ToArgb();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorInfo"/> class.
        /// </summary>
        public ColorInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorInfo"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="argbColor">The color in argb as int.</param>
        public ColorInfo(string key, int argbColor)
        {
            this.Key = key;
            this.ArgbColor = argbColor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorInfo"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="color">The color.</param>
        public ColorInfo(string key, Color color)
        {
            this.Key = key;
            // Goes through the Color setter so ArgbColor holds the stored value.
            this.Color = color;
        }
    }

    /// <summary>
    /// The Legend Range.
    /// </summary>
    [Serializable(), ProtoContract]
    public class LegendRange
    {
        /// <summary>
        /// Represents the minimum value.
        /// </summary>
        [ProtoMember(1)]
        public double Min;

        /// <summary>
        /// Represents the maximum value.
        /// </summary>
        [ProtoMember(2)]
        public double Max;

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendRange"/> class.
        /// </summary>
        public LegendRange()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendRange"/> class.
        /// </summary>
        /// <param name="min">The min value.</param>
        /// <param name="max">The max value.</param>
        public LegendRange(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }

        /// <summary>
        /// Multiplies the current min and max with the given value.
        /// </summary>
        /// <param name="multiplier">The multiplier.</param>
        public void ScaleValues(double multiplier)
        {
            // Both ends are scaled in place; a negative multiplier leaves Min above Max.
            this.Min *= multiplier;
            this.Max *= multiplier;
        }
    }

    /// <summary>
    /// The legend result.
    /// </summary>
    [Serializable(), ProtoContract]
    public class LegendResult
    {
        /// <summary>
        /// Represents the legend key.
        /// </summary>
        [ProtoMember(1)]
        public string Key;

        /// <summary>
        /// Represents the target value.
        /// </summary>
        [ProtoMember(2)]
        public double Target;

        /// <summary>
        /// Represents the result percentage value.
        /// </summary>
        [ProtoMember(3)]
        public double ResultPercent;

        /// <summary>
        /// Gets or sets the color in argb as int.
        /// </summary>
        [ProtoMember(4)]
        public int ArgbColor;

        /// <summary>
        /// Gets the color.
        /// </summary>
        [ProtoMember(5)]
        public Color Color;

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendResult"/> class.
        /// </summary>
        public LegendResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendResult"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="target">The target value.</param>
        /// <param name="argbColor">The color value.</param>
        public LegendResult(string key, double target, int argbColor)
        {
            this.Key = key;
            this.Target = target;
            this.ResultPercent = 0;
            this.ArgbColor = argbColor;
            // Color is kept as a second serialized copy of ArgbColor; the two only match if both
            // are set through this constructor.
            this.Color = Color.FromArgb(this.ArgbColor);
        }
    }
}
