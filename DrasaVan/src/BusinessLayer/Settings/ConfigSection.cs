/*
 * Holds a settings tree marked for protobuf-net ([ProtoContract]/[ProtoMember]) and for .NET
 * serialization ([Serializable]), with XmlIgnore marking members that XML serialization skips.
 * ConfigSection groups the sections and creates any that are still null when it is built.
 * MessageSection and RegisterSection each keep a lookup dictionary next to a list of TagKeyValue
 * pairs, copying data between the two forms. ColorSection stores colours as packed ARGB integers
 * and turns them into palettes and interpolated colours. Its Colors array is shared state: the
 * Init* and Get*List methods fill it, and InterpolateRangeColors only reads it, so one of those
 * must run first.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DrasaVan.BusinessLayer.Settings
{
    [ProtoContract]
    [Serializable]
    public sealed class ConfigSection
    {
        #region Properties

        /// <summary>
        /// Protobuf tags on this class are 1, 2, 3 and 5; tags identify members in stored data, so
        /// changing a number stops older data from loading into that member.
        /// </summary>
        [ProtoMember(1)]
        public ColorSection Color;
        [ProtoMember(2)]
        public CalculationSection Calculation;
        /// <summary>
        /// Register, Shared and Cloud carry no ProtoMember attribute, so protobuf-net does not
        /// write them; only the other serializers can store them.
        /// </summary>
        public RegisterSection Register;
        public SharedSection Shared;
        [ProtoMember(3)]
        public RaytracingSection Raytracing;

        [ProtoMember(5)]
        public FacadeSection Facade;

        public CloudSection Cloud;
        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create a ConfigSection;
        /// it fills the section fields straight away through Initialize.
        /// </summary>
        internal ConfigSection()
        {
            this.Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only fields that are still null are replaced, so calling this again keeps existing
        /// sections and their values. Calculation comes from CalculationSection.GetInstance instead
        /// of a constructor, unlike the other sections set here.
        /// </summary>
        private void Initialize()
        {
            if (this.Color == null)
            {
                this.Color = new ColorSection();
            }
            if (this.Calculation == null)
            {
                this.Calculation = CalculationSection.GetInstance();
            }
            if (this.Register == null)
            {
                this.Register = new RegisterSection();
            }
            if (this.Shared == null)
            {
                this.Shared = new SharedSection();
            }
            if (this.Raytracing == null)
            {
                this.Raytracing = new RaytracingSection();
            }
            if (this.Facade == null)
            {
                this.Facade = new FacadeSection();
            }
        }

        #endregion
    }

    [ProtoContract]
    [Serializable]
    public sealed class MessageSection
    {
        #region Properties

        /// <summary>
        /// This list is the form protobuf-net stores (tag 1); DisplayMessages holds the same data
        /// as a dictionary and is rebuilt from it by SetSerializedField.
        /// </summary>
        [ProtoMember(1)]
        public List<TagKeyValue<Functions, Boolean>> DisplayMessages_Serializable { get; set; } = new List<TagKeyValue<Functions, Boolean>>();

        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<Functions, Boolean> DisplayMessages { get; set; } = new Dictionary<Functions, Boolean>();

        /// <summary>
        /// Members get implicit values counting from 0 in declaration order, so inserting a member
        /// before the end changes the numbers of all later members.
        /// </summary>
        public enum Functions
        {
            Register_Win_ConvertModel,
            Report_WinWithNoRoomAttached,
            Report_MissingNamesFromList,
            Register_Win_OffsetFromModel,
            Material_OverrideByFace,

            General_ShowAlways,
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds a new list with one pair per dictionary entry. It returns the list and does not
        /// assign it to DisplayMessages_Serializable, so the caller must store it there before
        /// serializing.
        /// </summary>
        public List<TagKeyValue<Functions, Boolean>> ToList()
        {
            List<TagKeyValue<Functions, Boolean>> returnList = new List<TagKeyValue<Functions, bool>>();
            foreach (KeyValuePair<Functions, Boolean> kvpMessage in this.DisplayMessages)
            {
                returnList.Add(new TagKeyValue<Functions, bool>(kvpMessage.Key, kvpMessage.Value));
            }
            return returnList;
        }

        /// <summary>
        /// Copies stored pairs into the dictionary, skipping any key already present. Existing
        /// dictionary values therefore win, and when the list holds the same key twice only the
        /// first pair is used; for example, pairs (A, true) then (A, false) leave A as true.
        /// </summary>
        public void SetSerializedField()
        {
            foreach (TagKeyValue<Functions, Boolean> tPair in this.DisplayMessages_Serializable)
            {
                if (!this.DisplayMessages.ContainsKey(tPair.Key))
                {
                    this.DisplayMessages.Add(tPair.Key, tPair.Value);
                }
            }
        }
        #endregion
    }

    [ProtoContract]
    [Serializable]
    public sealed class ColorSection
    {
        #region Properties

        #region ProtoMember

        // ProtoContract properties use sequential 1-based indexing in the order they are defined in the class

        [ProtoMember(1)]
        public int RolExisting;
        [ProtoMember(2)]
        public int RolProposed;
        [ProtoMember(3)]
        public int RolHatch;
        [ProtoMember(4)]
        public int DDExisting;
        [ProtoMember(5)]
        public int DDProposed;
        [ProtoMember(6)]
        public int DDHatch;

        // colors type
        [ProtoMember(7)]
        public int ColorBanding2Min = Color.Blue.ToArgb();

        [ProtoMember(8)]
        public int ColorBanding2Max = Color.Yellow.ToArgb();

        [ProtoMember(9)]
        public int ColorBanding3Min = Color.Blue.ToArgb();

        [ProtoMember(10)]
        public int ColorBanding3Mid = Color.Red.ToArgb();

        [ProtoMember(11)]
        public int ColorBanding3Max = Color.Yellow.ToArgb();

        /// <summary>
        /// Range defaults are packed ARGB integers, the form returned by Color.ToArgb and read back
        /// by Color.FromArgb(int).
        /// </summary>
        [ProtoMember(12)]
        public int ColorRange1 = -16764058;

        [ProtoMember(13)]
        public int ColorRange2 = -12042869;

        [ProtoMember(14)]
        public int ColorRange3 = -6737204;

        [ProtoMember(15)]
        public int ColorRange4 = -8388480;

        [ProtoMember(16)]
        public int ColorRange5 = -65536;

        [ProtoMember(17)]
        public int ColorRange6 = -47872;

        [ProtoMember(18)]
        public int ColorRange7 = -29696;

        [ProtoMember(19)]
        public int ColorRange8 = -23296;

        [ProtoMember(20)]
        public int ColorRange9 = -2448096;

        [ProtoMember(21)]
        public int ColorRange10 = -10496;

        [ProtoMember(22)]
        public int ColorRange11 = -256;

        [ProtoMember(23)]
        public int ColorRange12 = -256;

        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it equals the type default;
        /// without it a stored 0 would be omitted and come back on load as the initializer value 2.
        /// </summary>
        [ProtoMember(24, IsRequired = true)]
        public int ColorBandingMode = 2;

        /// <summary>
        /// The same IsRequired rule matters for these true defaults: a stored false is written out
        /// explicitly, so loading it does not reset the flag to true.
        /// </summary>
        [ProtoMember(25, IsRequired = true)]
        public Boolean sellario_cols = true;

        [ProtoMember(26, IsRequired = true)]
        public Boolean gradient = true;

        [ProtoMember(27)]
        public Boolean rainbow_cols;

        [ProtoMember(28)]
        public int RetainedContours;

        [ProtoMember(29)]
        public int LabelWin = 7;

        [ProtoMember(30)]
        public int LabelRoom = 7;

        [ProtoMember(31)]
        public int LabelAmnt = 7;

        [ProtoMember(32, IsRequired = true)]
        public int ImageTransparency = 255;

        [ProtoMember(33)]
        public DataAccessLayer.Framework.TextFormats TextFormat;

        #region Taldetec

        [ProtoMember(34, IsRequired = true)]
        public Boolean TaldetecNonGradient = true;

        [ProtoMember(35)]
        public int TaldetecNGColorPass = Color.Green.ToArgb();

        [ProtoMember(36)]
        public int TaldetecNGColorNearPass = Color.Orange.ToArgb();

        [ProtoMember(37)]
        public int TaldetecNGColorFail = Color.Red.ToArgb();

        [ProtoMember(38, IsRequired = true)]
        public int ResultImageTransparency;

        [ProtoMember(39, IsRequired = true)]
        public Boolean ApplyResultImageTransparency;

        #endregion

        // colors type
        [ProtoMember(40)]
        public int LegendKeyTextColour = Color.Black.ToArgb();

        /// <summary>
        /// Holds the palette most recently built by the Init* or Get*List methods;
        /// InterpolateRangeColors reads only this array.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Color[] Colors { get; set; }

        #endregion
        #endregion
        #region Methods
        /// <summary>
        /// Picks the interpolation by ColorBandingMode: Three and Range have their own methods, and
        /// any other value, not only Two, falls through to the two-colour blend. Any exception, for
        /// example a null Colors array in Range mode, is logged and turned into black.
        /// </summary>
        public Color GetColorGradient(double value, double Min, double Max)
        {
            try
            {
                if (ColorBandingMode == (int)GeneralEnums.ColorBandingMode.Three)
                {
                    return InterpolateThreeColors(value, Min, Max);
                }
                else if (ColorBandingMode == (int)GeneralEnums.ColorBandingMode.Range)
                {
                    return InterpolateRangeColors(value, Min, Max);
                }
                else
                {
                    return InterpolateTwoColors(value, Min, Max);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
                return Color.Black;
            }

        }

        /// <summary>
        /// Reads indices 0 to 10 of Helper.facadeGradientColors, so that array needs at least 11
        /// entries. The legend form has 21 entries: even index 2k holds source colour k, and each
        /// odd index holds the halfway blend of its two neighbours.
        /// </summary>
        public Color[] InitSELLARIOColors(Boolean legend = false)
        {
            Color[] SELLARIOColors = Helper.facadeGradientColors;

            if (legend)
            {
                // The legend branch returns before the write-back below, so it leaves the
                // ColorRange fields unchanged.
                Colors = new Color[21];
                Colors[20] = SELLARIOColors[10];
                Colors[19] = GetMidColor(SELLARIOColors[9], SELLARIOColors[10], 0.5);
                Colors[18] = SELLARIOColors[9];
                Colors[17] = GetMidColor(SELLARIOColors[8], SELLARIOColors[9], 0.5);
                Colors[16] = SELLARIOColors[8];
                Colors[15] = GetMidColor(SELLARIOColors[7], SELLARIOColors[8], 0.5);
                Colors[14] = SELLARIOColors[7];
                Colors[13] = GetMidColor(SELLARIOColors[6], SELLARIOColors[7], 0.5);
                Colors[12] = SELLARIOColors[6];
                Colors[11] = GetMidColor(SELLARIOColors[5], SELLARIOColors[6], 0.5);
                Colors[10] = SELLARIOColors[5];
                Colors[9] = GetMidColor(SELLARIOColors[4], SELLARIOColors[5], 0.5);
                Colors[8] = SELLARIOColors[4];
                Colors[7] = GetMidColor(SELLARIOColors[3], SELLARIOColors[4], 0.5);
                Colors[6] = SELLARIOColors[3];
                Colors[5] = GetMidColor(SELLARIOColors[2], SELLARIOColors[3], 0.5);
                Colors[4] = SELLARIOColors[2];
                Colors[3] = GetMidColor(SELLARIOColors[1], SELLARIOColors[2], 0.5);
                Colors[2] = SELLARIOColors[1];
                Colors[1] = GetMidColor(SELLARIOColors[0], SELLARIOColors[1], 0.5);
                Colors[0] = SELLARIOColors[0];
                return Colors;
            }

            // Without a legend the 11 source colours are copied one to one, index i to index i.
            Colors = new Color[11];
            Colors[10] = SELLARIOColors[10];
            Colors[9] = SELLARIOColors[9];
            Colors[8] = SELLARIOColors[8];
            Colors[7] = SELLARIOColors[7];
            Colors[6] = SELLARIOColors[6];
            Colors[5] = SELLARIOColors[5];
            Colors[4] = SELLARIOColors[4];
            Colors[3] = SELLARIOColors[3];
            Colors[2] = SELLARIOColors[2];
            Colors[1] = SELLARIOColors[1];
            Colors[0] = SELLARIOColors[0];

            // Writing these fields back means that later calls to InitColors reproduce this
            // palette even after sellario_cols is turned off.
            ColorRange1 = Colors[0].ToArgb();
            ColorRange2 = Colors[1].ToArgb();
            ColorRange3 = Colors[2].ToArgb();
            ColorRange4 = Colors[3].ToArgb();
            ColorRange5 = Colors[4].ToArgb();
            ColorRange6 = Colors[5].ToArgb();
            ColorRange7 = Colors[6].ToArgb();
            ColorRange8 = Colors[7].ToArgb();
            ColorRange9 = Colors[8].ToArgb();
            ColorRange10 = Colors[9].ToArgb();
            ColorRange11 = Colors[10].ToArgb();

            return Colors;
        }
        /// <summary>
        /// Builds the palette from ColorRange1 to ColorRange11, with ColorRange1 at index 0. The
        /// legend form places ColorRangeK at index 2(K-1) and the halfway blend between neighbours
        /// at the odd indices, for example ColorRange1 at 0, their blend at 1 and ColorRange2 at 2.
        /// </summary>
        public Color[] InitColors(Boolean legend = false)
        {
            if (legend)
            {
                Colors = new Color[21];
                Colors[20] = Color.FromArgb(ColorRange11);
                Colors[19] = GetMidColor(Color.FromArgb(ColorRange10), Color.FromArgb(ColorRange11), 0.5);
                Colors[18] = Color.FromArgb(ColorRange10);
                Colors[17] = GetMidColor(Color.FromArgb(ColorRange9), Color.FromArgb(ColorRange10), 0.5);
                Colors[16] = Color.FromArgb(ColorRange9);
                Colors[15] = GetMidColor(Color.FromArgb(ColorRange8), Color.FromArgb(ColorRange9), 0.5);
                Colors[14] = Color.FromArgb(ColorRange8);
                Colors[13] = GetMidColor(Color.FromArgb(ColorRange7), Color.FromArgb(ColorRange8), 0.5);
                Colors[12] = Color.FromArgb(ColorRange7);
                Colors[11] = GetMidColor(Color.FromArgb(ColorRange6), Color.FromArgb(ColorRange7), 0.5);
                Colors[10] = Color.FromArgb(ColorRange6);
                Colors[9] = GetMidColor(Color.FromArgb(ColorRange5), Color.FromArgb(ColorRange6), 0.5);
                Colors[8] = Color.FromArgb(ColorRange5);
                Colors[7] = GetMidColor(Color.FromArgb(ColorRange4), Color.FromArgb(ColorRange5), 0.5);
                Colors[6] = Color.FromArgb(ColorRange4);
                Colors[5] = GetMidColor(Color.FromArgb(ColorRange3), Color.FromArgb(ColorRange4), 0.5);
                Colors[4] = Color.FromArgb(ColorRange3);
                Colors[3] = GetMidColor(Color.FromArgb(ColorRange2), Color.FromArgb(ColorRange3), 0.5);
                Colors[2] = Color.FromArgb(ColorRange2);
                Colors[1] = GetMidColor(Color.FromArgb(ColorRange1), Color.FromArgb(ColorRange2), 0.5);
                Colors[0] = Color.FromArgb(ColorRange1);
                return Colors;
            }

            Colors = new Color[11];
            Colors[10] = Color.FromArgb(ColorRange11);
            Colors[9] = Color.FromArgb(ColorRange10);
            Colors[8] = Color.FromArgb(ColorRange9);
            Colors[7] = Color.FromArgb(ColorRange8);
            Colors[6] = Color.FromArgb(ColorRange7);
            Colors[5] = Color.FromArgb(ColorRange6);
            Colors[4] = Color.FromArgb(ColorRange5);
            Colors[3] = Color.FromArgb(ColorRange4);
            Colors[2] = Color.FromArgb(ColorRange3);
            Colors[1] = Color.FromArgb(ColorRange2);
            Colors[0] = Color.FromArgb(ColorRange1);

            return Colors;
        }
        /// <summary>
        /// Reads indices 0 to 6 of Helper.facadeRainbowColors. The legend form has 25 entries, four
        /// steps per gap between the 7 source colours: index 4k is source colour k, and indices
        /// 4k+1, 4k+2 and 4k+3 are blends at 0.25, 0.5 and 0.75 toward colour k+1.
        /// </summary>
        public Color[] InitRainbowColors(Boolean legend = false)
        {
            Color[] SELLARIOColors = Helper.facadeRainbowColors;

            if (legend)
            {
                Colors = new Color[25];
                Colors[24] = SELLARIOColors[6];
                Colors[23] = GetMidColor(SELLARIOColors[5], SELLARIOColors[6], 0.75);
                Colors[22] = GetMidColor(SELLARIOColors[5], SELLARIOColors[6], 0.5);
                Colors[21] = GetMidColor(SELLARIOColors[5], SELLARIOColors[6], 0.25);
                Colors[20] = SELLARIOColors[5];
                Colors[19] = GetMidColor(SELLARIOColors[4], SELLARIOColors[5], 0.75);
                Colors[18] = GetMidColor(SELLARIOColors[4], SELLARIOColors[5], 0.5);
                Colors[17] = GetMidColor(SELLARIOColors[4], SELLARIOColors[5], 0.25);
                Colors[16] = SELLARIOColors[4];
                Colors[15] = GetMidColor(SELLARIOColors[3], SELLARIOColors[4], 0.75);
                Colors[14] = GetMidColor(SELLARIOColors[3], SELLARIOColors[4], 0.5);
                Colors[13] = GetMidColor(SELLARIOColors[3], SELLARIOColors[4], 0.25);
                Colors[12] = SELLARIOColors[3];
                Colors[11] = GetMidColor(SELLARIOColors[2], SELLARIOColors[3], 0.75);
                Colors[10] = GetMidColor(SELLARIOColors[2], SELLARIOColors[3], 0.5);
                Colors[9] = GetMidColor(SELLARIOColors[2], SELLARIOColors[3], 0.25);
                Colors[8] = SELLARIOColors[2];
                Colors[7] = GetMidColor(SELLARIOColors[1], SELLARIOColors[2], 0.75);
                Colors[6] = GetMidColor(SELLARIOColors[1], SELLARIOColors[2], 0.5);
                Colors[5] = GetMidColor(SELLARIOColors[1], SELLARIOColors[2], 0.25);
                Colors[4] = SELLARIOColors[1];
                Colors[3] = GetMidColor(SELLARIOColors[0], SELLARIOColors[1], 0.75);
                Colors[2] = GetMidColor(SELLARIOColors[0], SELLARIOColors[1], 0.5);
                Colors[1] = GetMidColor(SELLARIOColors[0], SELLARIOColors[1], 0.25);
                Colors[0] = SELLARIOColors[0];
                return Colors;
            }

            // Without a legend the seven source colours are copied one to one.
            Colors = new Color[7];
            Colors[6] = SELLARIOColors[6];
            Colors[5] = SELLARIOColors[5];
            Colors[4] = SELLARIOColors[4];
            Colors[3] = SELLARIOColors[3];
            Colors[2] = SELLARIOColors[2];
            Colors[1] = SELLARIOColors[1];
            Colors[0] = SELLARIOColors[0];

            return Colors;
        }

        /// <summary>
        /// Returns n+1 colours stepping from ColorBanding2Min to ColorBanding2Max and stores them
        /// in Colors. With n = 0 the loop is skipped and the single entry is the max colour.
        /// </summary>
        public Color[] GetTwoColorsList(int n)
        {
            Colors = new Color[n + 1];
            Color minColor = Color.FromArgb(ColorBanding2Min);
            Color maxColor = Color.FromArgb(ColorBanding2Max);
            int endR = maxColor.R;
            int endG = maxColor.G;
            int endB = maxColor.B;
            int startR = minColor.R;
            int startG = minColor.G;
            int startB = minColor.B;
            for (int i = 0; i < n; i++)
            {
                // Integer arithmetic multiplies before dividing and truncates toward zero. With n
                // = 20, blue (0,0,255) to yellow (255,255,0) at i = 10: red = 255*10/20 = 127 and
                // blue = 255 + (-2550/20) = 128.
                int red = startR + (endR - startR) * i / n;
                int green = startG + (endG - startG) * i / n;
                int blue = startB + (endB - startB) * i / n;
                // Colours built from three components are opaque, while the last entry below is
                // the stored max colour with its own alpha.
                Colors[i] = Color.FromArgb(red, green, blue);
            }
            Colors[n] = maxColor;
            return Colors;
        }

        /// <summary>
        /// Returns n+1 colours, blending min to mid over the first half and mid to max over the
        /// second, and stores them in Colors. With n = 20, halfway is 10: indices 0 to 9 use i/10
        /// toward mid, and indices 10 to 19 use (i-10)/10 from mid toward max.
        /// </summary>
        public Color[] GetThreeColorsList(int n)
        {
            Colors = new Color[n + 1];
            Color minColor = Color.FromArgb(ColorBanding3Min);
            Color midColor = Color.FromArgb(ColorBanding3Mid);
            Color maxColor = Color.FromArgb(ColorBanding3Max);
            int endR = maxColor.R;
            int endG = maxColor.G;
            int endB = maxColor.B;
            int midR = midColor.R;
            int midG = midColor.G;
            int midB = midColor.B;
            int startR = minColor.R;
            int startG = minColor.G;
            int startB = minColor.B;
            double halfway = n / 2.0;

            // First half
            for (int i = 0; i < halfway; i++)
            {
                int red = startR + (int)((midR - startR) * i / halfway);
                int green = startG + (int)((midG - startG) * i / halfway);
                int blue = startB + (int)((midB - startB) * i / halfway);
                Colors[i] = Color.FromArgb(red, green, blue);
            }

            // Second half
            for (int i = (int)halfway; i < n; i++)
            {
                double factor = (i - halfway) / (n - halfway);
                int red = midR + (int)((endR - midR) * factor);
                int green = midG + (int)((endG - midG) * factor);
                int blue = midB + (int)((endB - midB) * factor);
                Colors[i] = Color.FromArgb(red, green, blue);
            }
            Colors[n] = maxColor;
            return Colors;
        }

        /// <summary>
        /// Passing -1 means use the stored ColorBandingMode. Legend requests for two or three
        /// colours call the list builders with 20 steps, giving 21 entries like the Range legend
        /// palettes, and those calls replace Colors. The non-legend two- and three-colour arrays
        /// are new arrays that leave Colors untouched. A mode that matches none of the branches
        /// returns null.
        /// </summary>
        public Color[] GetColors(Boolean legend, int colorBandingMode = -1)
        {
            if (colorBandingMode == -1)
            {
                colorBandingMode = ColorBandingMode;
            }

            Color[] colors = null;

            if (colorBandingMode == (int)GeneralEnums.ColorBandingMode.Two)
            {
                colors = legend ? GetTwoColorsList(20) : new Color[] { Color.FromArgb(ColorBanding2Min), Color.FromArgb(ColorBanding2Max) };
            }
            else if (colorBandingMode == (int)GeneralEnums.ColorBandingMode.Three)
            {
                colors = legend ? GetThreeColorsList(20) : new Color[] { Color.FromArgb(ColorBanding3Min), Color.FromArgb(ColorBanding3Mid), Color.FromArgb(ColorBanding3Max) };
            }
            else if (colorBandingMode == (int)GeneralEnums.ColorBandingMode.Range)
            {
                // sellario_cols is checked before rainbow_cols, so when both are set the rainbow
                // palette is never used.
                if (sellario_cols)
                {
                    colors = InitSELLARIOColors(legend);
                }
                else if (rainbow_cols)
                {
                    colors = InitRainbowColors(legend);
                }
                else
                {
                    colors = InitColors(legend);
                }
            }
            return colors;
        }
        /// <summary>
        /// Below min gives black and at or above max gives the stored max colour. Example with blue
        /// to yellow, min 0, max 100, value 25: factor 0.25, red = (int)(255*0.25) = 63, green 63,
        /// blue = 255 + (int)(-63.75) = 192, so the result is (63,63,192), opaque.
        /// </summary>
        public Color InterpolateTwoColors(double value, double min, double max)
        {
            if (value < min) return Color.Black;
            if (value >= max) return Color.FromArgb(ColorBanding2Max);

            Color color = new Color();
            Color minColor = Color.FromArgb(ColorBanding2Min);
            Color maxColor = Color.FromArgb(ColorBanding2Max);
            int endR = maxColor.R;
            int endG = maxColor.G;
            int endB = maxColor.B;
            int startR = minColor.R;
            int startG = minColor.G;
            int startB = minColor.B;

            if (max - min != 0)
            {
                // The clamp to 1 keeps the factor from passing the max colour; the checks above
                // already keep it at or above 0.
                double factor = Math.Min((value - min) / (max - min), 1);
                int red = startR + (int)((endR - startR) * factor);
                int green = startG + (int)((endG - startG) * factor);
                int blue = startB + (int)((endB - startB) * factor);
                color = Color.FromArgb(red, green, blue);
            }
            return color;
        }

        /// <summary>
        /// Splits the range at its midpoint and blends min to mid up to and including that point,
        /// then mid to max after it. Example with min 0, max 100, value 75, mid red (255,0,0) and
        /// max yellow (255,255,0): halfway 50, factor 0.5, green = (int)(255*0.5) = 127, so the
        /// result is (255,127,0).
        /// </summary>
        public Color InterpolateThreeColors(double value, double min, double max)
        {
            if (value < min) return Color.Black;
            if (value >= max) return Color.FromArgb(ColorBanding3Max);
            Color color = new Color();
            Color minColor = Color.FromArgb(ColorBanding3Min);
            Color midColor = Color.FromArgb(ColorBanding3Mid);
            Color maxColor = Color.FromArgb(ColorBanding3Max);
            int endR = maxColor.R;
            int endG = maxColor.G;
            int endB = maxColor.B;
            int midR = midColor.R;
            int midG = midColor.G;
            int midB = midColor.B;
            int startR = minColor.R;
            int startG = minColor.G;
            int startB = minColor.B;
            if (max - min != 0)
            {
                double halfway = (max - min) / 2 + min;
                if (value <= halfway)
                {
                    double factor = Math.Min((value - min) / (halfway - min), 1);
                    int red = startR + (int)((midR - startR) * factor);
                    int green = startG + (int)((midG - startG) * factor);
                    int blue = startB + (int)((midB - startB) * factor);
                    color = Color.FromArgb(red, green, blue);
                }
                else if (value > halfway)
                {
                    double factor = Math.Min((value - halfway) / (max - halfway), 1);
                    int red = midR + (int)((endR - midR) * factor);
                    int green = midG + (int)((endG - midG) * factor);
                    int blue = midB + (int)((endB - midB) * factor);
                    color = Color.FromArgb(red, green, blue);
                }
            }
            return color;
        }

        public Color InterpolateRangeColors(double value, double min, double max)
        {
            // Colors must already be filled by InitColors, InitSELLARIOColors or
            // InitRainbowColors, since this method reads only that array and not the ColorRange
            // fields.
            if (max - min == 0) return Colors[0];
            // The order of checks matters: when min equals max, Colors[0] is returned before the
            // value is compared at all, even for values below min.
            if (value >= max) return Colors[Colors.Length - 1];
            if (value < min) return Color.Black;

            // Maps the value onto the gaps between palette entries. Example with 11 colours, min
            // 0, max 100, value 37: colorCount 10, rawIndex 3.7, lower 3, upper 4, bounds 30 and
            // 40, so the blend factor is 0.7 between Colors[3] and Colors[4].
            int colorCount = Colors.Length - 1;
            double rawIndex = ((value - min) / (max - min)) * colorCount;
            int lowerIdx = (int)rawIndex;
            // The guard keeps upperIdx inside the array if rawIndex reaches colorCount.
            int upperIdx = (lowerIdx >= colorCount) ? lowerIdx : lowerIdx + 1;

            Color startColor = Colors[lowerIdx];
            Color endColor = Colors[upperIdx];

            double lowerBound = min + ((max - min) * lowerIdx) / colorCount;
            double upperBound = min + ((max - min) * upperIdx) / colorCount;

            // Equal bounds, which happen only when upperIdx equals lowerIdx, give factor 1;
            // otherwise the factor is clamped to the range 0 to 1.
            double blendFactor = (upperBound - lowerBound == 0) ? 1
                    : Math.Min(Math.Max(0, value - lowerBound) / Math.Max(0, upperBound - lowerBound), 1);

            int interpolatedR = startColor.R + (int)((endColor.R - startColor.R) * blendFactor);
            int interpolatedG = startColor.G + (int)((endColor.G - startColor.G) * blendFactor);
            int interpolatedB = startColor.B + (int)((endColor.B - startColor.B) * blendFactor);
            return Color.FromArgb(interpolatedR, interpolatedG, interpolatedB);
        }

        /// <summary>
        /// Blends the RGB components at fraction number, so 0 gives minColor and 1 gives maxColor.
        /// Alpha is not carried over: the result is always opaque.
        /// </summary>
        private Color GetMidColor(Color minColor, Color maxColor, double number)
        {
            int red = minColor.R + (int)((maxColor.R - minColor.R) * number);
            int green = minColor.G + (int)((maxColor.G - minColor.G) * number);
            int blue = minColor.B + (int)((maxColor.B - minColor.B) * number);
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Uses the same palette priority as the Range branch of GetColors. InitColors sets Colors
        /// itself, so every branch leaves Colors filled. The first call to InitSELLARIOColors also
        /// overwrites ColorRange1 to ColorRange11.
        /// </summary>
        public void Initialize()
        {
            if (sellario_cols)
            {
                this.Colors = InitSELLARIOColors();
            }
            else if (rainbow_cols)
            {
                this.Colors = InitRainbowColors();
            }
            else
            {
                InitColors();
            }

            // This reads the TextFormat of the ColorSection held by Settings.Instance, which need
            // not be this object. The format is set up again when its font size is zero or its
            // font name is blank.
            if (Settings.Instance.ConfigSection.Color.TextFormat.FontSize == 0f || string.IsNullOrWhiteSpace(Settings.Instance.ConfigSection.Color.TextFormat.FontName))
                Settings.Instance.ConfigSection.Color.TextFormat.Initialize();
        }

        #endregion
    }

    [Serializable]
    public sealed class RegisterSection
    {
        #region Properties

        #region Files / Folders

        /// <summary>
        /// This dictionary is the one used for lookups and is skipped by XML serialization;
        /// FileLocationsSerialisable is the stored form, and SetFileLocations rebuilds the
        /// dictionary from it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<string, string> FileLocations { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public List<TagKeyValue<string, string>> FileLocationsSerialisable { get; set; } = new List<TagKeyValue<string, string>>();

        /// <summary>
        /// The field is static because the instance initializer of FileLocationsDefault uses it,
        /// and C# does not let an instance field initializer read another instance field. The path
        /// is computed once, when the type is first initialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private static string configFolderPath = Helper.GetConfigFolder();

        /// <summary>
        /// Default paths sit under the Model Lists subfolder of the config folder. The
        /// case-insensitive comparer lets "room type" find the "Room Type" entry.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<string, string> FileLocationsDefault = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Room Type", System.IO.Path.Combine(configFolderPath, @"Model Lists", @"RoomType.txt") },
                    { "Property Type", System.IO.Path.Combine(configFolderPath, @"Model Lists", @"PropertyType.txt") },
                    { "Glass Transmittance", System.IO.Path.Combine(configFolderPath, @"Model Lists", @"GlassTransmittance.txt") },
                };

        #endregion

        #region Expand / Collapse Control
        public int ListboxCollapsedWidth;
        public int ListboxExpandedWidth = 252;
        // Dimension of controls when logo removed
        public int FormExpandWidth = 698;
        public int FormColapseWidth = 422;
        public Boolean CalculateAvgReflectanceUsingArea;
        public Boolean SplitCalcVisibility;
        #endregion
        #region MISC 
        public Boolean checkLabels = true;
        public double FloorHeightTolerance = 0.5;
        #endregion
        #endregion

        #region Constructors

        internal RegisterSection()
        {
        }

        #endregion
        #region Methods
        /// <summary>
        /// Rebuilds FileLocations from scratch. An empty stored list means all defaults are used;
        /// otherwise the stored pairs are loaded and the defaults fill in only missing keys.
        /// </summary>
        public void SetFileLocations()
        {
            try
            {
                // This new dictionary uses the same case-insensitive comparer as the initializer on
                // the property.
                this.FileLocations = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                if (this.FileLocationsSerialisable.HasNoElement())
                {
                    foreach (KeyValuePair<string, string> kvp in this.FileLocationsDefault)
                    {
                        this.FileLocations.Add(kvp.Key, kvp.Value);
                    }
                }
                else
                {
                    foreach (TagKeyValue<string, string> tPair in this.FileLocationsSerialisable)
                    {
                        // Add throws on a repeated key, including keys that differ only in case
                        // under this comparer. The catch below then logs the error and leaves the
                        // dictionary holding only the pairs added before that point.
                        this.FileLocations.Add(tPair.Key, tPair.Value);
                    }
                    // Defaults are merged only when there are fewer loaded entries than defaults.
                    // For example, stored "Room Type" and "Property Type" give a count of 2, which
                    // is less than 3, so "Glass Transmittance" is added from the defaults.
                    if (this.FileLocationsDefault.Count > this.FileLocations.Count)
                    {
                        foreach (KeyValuePair<string, string> kvp in this.FileLocationsDefault)
                        {
                            if (!this.FileLocations.ContainsKey(kvp.Key))
                            {
                                this.FileLocations.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.Logger.Log(exc, "Error Occurred when setting file locations", LogCategory.Error);
            }
        }

        /// <summary>
        /// The indexer replaces an existing entry or adds a new one. A type with no default throws
        /// KeyNotFoundException before Settings.Update is reached; the error is logged and nothing
        /// else changes.
        /// </summary>
        public void ResetFileLocation(string fileType)
        {
            try
            {
                this.FileLocations[fileType] = this.FileLocationsDefault[fileType];
                Settings.Update();
            }
            catch (Exception exc)
            {
                Helper.Logger.Log(exc, "Error Occurred when resetting file location for " + fileType, LogCategory.Error);
            }
        }

        /// <summary>
        /// An unknown key leaves fileLocation empty, and File.Exists returns false for an empty
        /// path, so the default is returned. The default path is returned without checking that the
        /// file exists. A type with no default entry throws inside the try and ends as an empty
        /// string.
        /// </summary>
        public string GetFileLocation(string fileType)
        {
            try
            {
                String fileLocation = String.Empty;
                if (this.FileLocations.ContainsKey(fileType))
                {
                    fileLocation = this.FileLocations[fileType];
                }
                if (!System.IO.File.Exists(fileLocation))
                {
                    return this.FileLocationsDefault[fileType];
                }
                return fileLocation;
            }
            catch (Exception exc)
            {
                Helper.Logger.Log(exc, "Error Occurred when getting file location for " + fileType, LogCategory.Error);
                return String.Empty;
            }
        }
        #endregion
    }

    [Serializable]
    public sealed class SharedSection
    {
        #region Properties

        /// <summary>
        /// The three values start as empty strings, not null.
        /// </summary>
        public string UseSharedFiles = String.Empty;
        public string SharedFiles = String.Empty;
        public string Fileslist = String.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is internal, so outside this assembly instances come only through
        /// ConfigSection, whose Initialize creates one when Shared is null.
        /// </summary>
        internal SharedSection()
        {
        }

        #endregion
    }
}
