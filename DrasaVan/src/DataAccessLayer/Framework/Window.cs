/*
 * Models one window of a building for daylight and sunlight studies, holding its geometry,
 * per-calculation offsets, glazing and loss settings, and stored results. It keeps the data in two
 * persisted forms: protobuf-net members, and a version-gated ISerializable path in which
 * GetObjectData writes named keys that the private constructor reads back. Derived properties turn
 * the face normal into a plan angle, a compass label, a north-facing flag and an inclination
 * class. The inclination and ExposureMultiplierType pick a cell of the static ExposureMultiplier
 * table, which with DaylightLoss gives the maintenance factor. CalcCalculationPoint places the
 * point the calculations start from, and the Ha/Va methods turn a window outline into horizontal
 * and vertical angle ranges seen from a viewpoint.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// AsReferenceDefault asks protobuf-net to track references to this type, so a window reached
    /// from several places is stored once and comes back as one shared object.
    /// </summary>
    [Serializable]
    [ProtoContract(AsReferenceDefault = true)]
    public class Window : ComputableEntity, IComparable, ISerializable
    {
        [ProtoMember(1)]
        public double Area { get; set; }

        [ProtoMember(2)]
        public double SunOffset { get; set; }

        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it is zero; without it a zero
        /// would be left out and loading would keep the constructor's 0.15 instead.
        /// </summary>
        [ProtoMember(3, IsRequired = true)]
        public double ADFOffset { get; set; }

        /// <summary>
        /// Eight slots. The deserializing constructor fills them as pairs with existing values at
        /// even indices and proposed at odd ones, and uses -1 for slots it has no value for.
        /// </summary>
        [ProtoMember(4)]
        public double[] SkyComponents;

        /// <summary>
        /// The four seasonal sunlight results are public fields rather than properties;
        /// SunlightAnnualProposed and SunlightAnnualExisting add the summer and winter pairs.
        /// </summary>
        [ProtoMember(5)]
        public float SunlightSummerProposed;
        [ProtoMember(6)]
        public float SunlightWinterProposed;
        [ProtoMember(7)]
        public float SunlightSummerExisting;
        [ProtoMember(8)]
        public float SunlightWinterExisting;

        [ProtoMember(9)]
        public double GlazingTransmitance { get; set; } //glass tranmittance
        [ProtoMember(10)]
        public double GlazeMulitplier { get; set; }

        [ProtoMember(11)]
        public Point3D BelowCenter { get; set; }
        [ProtoMember(12)]
        public Point3D UpperCenter { get; set; }

        [ProtoMember(14)]
        public double BelowArea { get; set; }

        [ProtoMember(15)]
        public bool ROLWindowType { get; set; }
        [ProtoMember(16)]
        public double SkirtCellTransmittance { get; set; }

        [ProtoMember(17)]
        public double VSCHeightAboveFL { get; set; }
        [ProtoMember(18)]
        public bool VSCDaylightHeightCenterOption { get; set; }

        [ProtoMember(19)]
        public double VSCOffset { get; set; }

        [ProtoMember(20)]
        public Point3D CalcPoint { get; set; }

        [ProtoMember(21)]
        public ID RoomId { get; set; }

        [ProtoMember(22)]
        public Dictionary<string, ID> CalcPointId { get; set; }

        [ProtoMember(23)]
        public bool WindowAttribute { get; set; }

        [ProtoMember(25)]
        public double[] SunlightExposure;

        /* Daylight loss factors (Maintenance factor) */
        [ProtoMember(26)]
        public double DaylightLoss { get; set; }

        [ProtoMember(27)]
        public int ExposureMultiplierType { get; set; }

        [ProtoMember(28)]
        public double SpecialExposureMultiplier { get; set; }

        /// <summary>
        /// Used by the constructor, LoadDefaultValues and the load of old files; at 0.0,
        /// MaintenanceFactor works out to exactly 1.0.
        /// </summary>
        public double defaultDaylightLoss = 0.0;

        /* secondary glazing */
        [ProtoMember(29)]
        public bool IsSecondaryGlazing { get; set; }
        /// <summary>
        /// Required for the same reason as ADFOffset: the constructor default is 0.3, so a stored
        /// zero has to be written explicitly to survive a round trip.
        /// </summary>
        [ProtoMember(30, IsRequired = true)]
        public double SEOffset { get; set; }

        [ProtoMember(31)]
        public bool IsSeWindowCentre { get; set; }

        /* parameters */
        [ProtoMember(32)]
        public ParamMode PropertiesFromParam { get; set; }

        public static double BelowAreaTolerance = 0.001;

        /// <summary>
        /// A missing face or normal counts as vertical, so the exposure lookup still finds a column
        /// when the geometry is incomplete.
        /// </summary>
        public Helper.WindowInclination WindowInclination
        {
            get
            {
                if(this.Face == null || this.Face.Normal == null || this.Face.IsVertical())
                    return Helper.WindowInclination.Vertical;
                if(this.Face.IsHorizontal())
                    return Helper.WindowInclination.Horizontal;
                return Helper.WindowInclination.Other;
            }
        }

        /// <summary>
        /// ExposureMultiplierType values outside 0..2 fall back to row 0; the column is the integer
        /// value of WindowInclination.
        /// </summary>
        public double ExposureMultiplierValue
        {
            get
            {
                int exType = this.ExposureMultiplierType;
                int winInc = (int) this.WindowInclination;
                if(exType < 0 || exType > 2)
                    exType = 0;
                return ExposureMultiplier[exType, winInc];
            }
        }

        /// <summary>
        /// Rows are selected by the exposure multiplier type and columns by the window inclination;
        /// both lookups in this class clamp the row to 0..2.
        /// </summary>
        public static double[,] ExposureMultiplier = new double[,] { { 1.0, 2.0, 3.0 }, { 0.5, 1.5, 3.0 }, { 1.0, 3.0, 4.0 } };

        /// <summary>
        /// Static form of the maintenance factor for callers with only a normal. Vertical or null
        /// maps to column 0, horizontal to 2, anything else to 1. Example: type 1, a vertical
        /// normal, daylightLoss 0.1 and specialExpMultip 1.0 read cell [1,0] = 0.5 and return 1 -
        /// 0.1 * 1.0 * 0.5 = 0.95.
        /// </summary>
        public static double CalcExposureMultiplier(Vector normal, int ExpMultipType, double specialExpMultip, double daylightLoss)
        {
            int exType = ExpMultipType;
            int winInc;
            if(normal == null || normal.IsVertical())
                winInc = 0;
            else if(normal.IsHorizontal())
                winInc = 2;
            else
                winInc = 1;
            if(exType < 0 || exType > 2)
                exType = 0;
            return 1.0 - daylightLoss * specialExpMultip * ExposureMultiplier[exType, winInc];
        }

        /// <summary>
        /// Same product as CalcExposureMultiplier but from this window's stored settings and its
        /// own inclination.
        /// </summary>
        public double MaintenanceFactor
        {
            get
            {
                if(Helper.CompareVer(this.FileVersion, "1.4.0.0") < 0) //befor 1.4.0.0 calc. was wrong
                    return 1.0;
                return 1.0 - this.DaylightLoss * this.SpecialExposureMultiplier * this.ExposureMultiplierValue;
            }
        }

        public Helper.ADFCalculationMethod ADFCalcMethod(Helper.ADFCalculationMethod adfCalcMethod)
        {
            // Sloped faces always use split flux (BS8206_2008), whatever method is requested; the
            // settings store split flux as Brirolia and TALDETEC (clear-sky angle) otherwise.
            if(this.Face.IsSlope() || adfCalcMethod == Helper.ADFCalculationMethod.Brirolia)
                return Helper.ADFCalculationMethod.BS8206_2008;
            return Helper.ADFCalculationMethod.TALDETEC_1987;
        }

        /// <summary>
        /// Passes the normal's plan angle (radians) through Helper.ShiftZeroAndNormalize with a
        /// shift of π/2 and a 2π range, then converts it to degrees. CardinalDirection and
        /// GetOrientationInfo read this value.
        /// </summary>
        public double British2DAngle
        {
            get
            {
                return Helper.ToDegree(Helper.ShiftZeroAndNormalize(this.Face.Normal.Angle2D, Math.PI / 2.0, 2.0 * Math.PI));
            }
        }

        /// <summary>
        /// Four 90-degree sectors centred on 90, 180 and 270, with North taking everything else.
        /// Example: 200 gives South, and both 350 and 10 give North.
        /// </summary>
        public string CardinalDirection
        {
            get
            {
                double angle = this.British2DAngle;
                if(angle >= 45 && angle < 135)
                    return "East";
                else if(angle >= 135 && angle < 225)
                    return "South";
                else if(angle >= 225 && angle < 315)
                    return "West";
                else
                    return "North";
            }
        }

        /// <summary>
        /// Works on the raw plan angle of the normal, not on British2DAngle.
        /// </summary>
        public bool IsNorthFacing
        {
            get
            {
                double angle = Helper.ToDegree(this.Face.Normal.Angle2D);
                // Due west comes as 180 or -180 by the sign of Y's rounding; both are 180 here.
                if (angle <= -180.0 + Tolerance) angle += 360.0;
                // Roof lights are never north facing. Otherwise the angle must lie in [0, 180)
                // widened by Tolerance at both ends. Example: a normal at 90 degrees is true, one
                // at -90 is false.
                return (this.IsRoofLight == true) ? false : ((angle >= 0.0 - Tolerance) && (angle < 180.0 + Tolerance));
            }
        }

        public float SunlightAnnualProposed
        {
            get
            {
                // A negative sum collapses to -1. Example: -1 and -1 give -2, reported as -1,
                // while 5 and -1 give 4.
                float res = this.SunlightSummerProposed + this.SunlightWinterProposed;
                return res < 0 ? -1.0f : res;
            }
        }

        public float SunlightAnnualExisting
        {
            get
            {
                // Same rule as the proposed total: any negative sum is reported as -1.
                float res = (this.SunlightSummerExisting + this.SunlightWinterExisting);
                return res < 0 ? -1.0f : res;
            }
        }

        public string RoomUniqueId
        {
            get
            {
                // A window with no room reports the text "No Room" instead of failing; RoomName
                // does the same.
                return this.Room != null ? this.Room.UniqueId : "No Room";
            }
        }

        public string RoomName
        {
            get
            {
                return this.Room != null ? this.Room.Name : "No Room";
            }
        }

        /// <summary>
        /// Has no ProtoMember and is not written by GetObjectData, so a loaded window has Room null
        /// until something assigns it.
        /// </summary>
        public Room Room { get; set; }

        /* tag - roof window */
        public bool IsRoofLight
        {
            get
            {
                return this.Face.IsHorizontal();
            }
        }

        /* flag - light */
        public bool IsLight { get; set; }

        /// <summary>
        /// Static, so the sort order set here is shared by every window; IComparable.CompareTo
        /// passes this and AttributeSortRef to the base comparison.
        /// </summary>
        public static Dictionary<string, int> IdsSortRef { get; set; }

        public static Dictionary<string, int> AttributeSortRef { get; set; }

        public double AdfEx { get; set; }

        public double AdfPr { get; set; }

        public bool RecalculateOffsets { get; set; }

        /// <summary>
        /// Picks the offset that belongs to the current CalculationType. Both VSC kinds share
        /// VSCOffset, and ROL, NSkyline and any unlisted type get 0.
        /// </summary>
        public double GetOffset()
        {
            switch(this.CalculationType)
            {
                case Helper.CalculationType.VSC:
                case Helper.CalculationType.VSC2:
                    return this.VSCOffset;
                case Helper.CalculationType.APSH:
                    return this.SunOffset;
                case Helper.CalculationType.SE:
                    return this.SEOffset;
                case Helper.CalculationType.ADF:
                    return this.ADFOffset;
                case Helper.CalculationType.ROL:
                case Helper.CalculationType.NSkyline:
                default:
                    return 0;
            }
        }

        public void ApplyOffsetToCalcPoint()
        {
            // The point is extended along the face normal by the negated offset plus 0.001.
            // Example: for ADF with the default 0.15 the call passes -0.149, and with a zero
            // offset it passes 0.001. CalcPoint must already be set, for example by
            // CalcCalculationPoint.
            this.CalcPoint.Extent(Face.Normal, (-1.0 * this.GetOffset()) + 0.001);
        }

        /// <summary>
        /// Builds a short label in up to three parts: the rounded angle, an "N" suffix, then a
        /// space and an inclination tag. Example: angle 30, north facing, vertical, with
        /// verticalWindowName "V" and all flags on, gives "30°N V".
        /// </summary>
        public string GetOrientationInfo(bool showDegree, bool showNF, bool showInclination, string verticalWindowName = "")
        {
            string s = "";
            if(showDegree)
            {
                // Angles just under 270 would round to "270" with the {0:0} format, so they are
                // pinned to 269. Example: 269.7 prints as "269°".
                if(this.British2DAngle < 270.0 - Tolerance && this.British2DAngle > 269.0)
                {
                    s = String.Format("{0:0}°", (269));
                }
                else if(this.British2DAngle > 90.0 + Tolerance && this.British2DAngle < 91.0)
                {
                    s = String.Format("{0:0}°", (91));
                }
                else
                    s = String.Format("{0:0}°", (this.British2DAngle));
            }

            if(showNF && this.IsNorthFacing == true)
            {
                s += "N";
            }

            if(showInclination)
            {
                // The separating space is added only when something already precedes the tag.
                if(showDegree || showNF)
                {
                    s += " ";
                }
                // Roof light wins over slope, and a vertical window gets a tag only when a name is
                // supplied, so the label can end with a trailing space.
                if(IsRoofLight)
                    s += "Hz";
                else if(this.Face.IsSlope())
                    s += "Inc";
                else if(verticalWindowName != "")
                    s += verticalWindowName;
            }
            return s;

        }

        /// <summary>
        /// Returns two names per window, the second left as string.Empty when only one image
        /// exists. The names combine the calculation type, the UniqueId and a suffix. Example: a
        /// non-roof-light window with UniqueId 7 under VSC gives "VSC-7" and an empty second name.
        /// </summary>
        public string[] GetBriroliaImageNames(Helper.CalculationType calcType)
        {
            string[] images = new string[] { string.Empty, string.Empty };
            switch(calcType)
            {
                case Helper.CalculationType.VSC:
                    // Roof lights under VSC get a North and a South image named with the ROL
                    // prefix instead of VSC.
                    if(this.IsRoofLight)
                    {
                        images[0] = String.Format("{0}-{1}-{2}", Helper.CalculationType.ROL, this.UniqueId, "North");
                        images[1] = String.Format("{0}-{1}-{2}", Helper.CalculationType.ROL, this.UniqueId, "South");
                    }
                    else
                    {
                        images[0] = String.Format("{0}-{1}", calcType, this.UniqueId);
                    }

                    break;
                case Helper.CalculationType.ADF:
                    if(IsRoofLight)
                    {
                        images[0] = String.Format("{0}{1}-{2}-{3}", calcType, Helper.CalculationType.ROL, this.UniqueId, "C North");
                        images[1] = String.Format("{0}{1}-{2}-{3}", calcType, Helper.CalculationType.ROL, this.UniqueId, "C South");
                    }
                    else if(this.BelowArea > 0 || this.BelowCenter != null || this.UpperCenter != null)
                    {
                        images[0] = String.Format("{0}{1}-{2}-{3}", calcType, Helper.CalculationType.VSC, this.UniqueId, "B");
                        images[1] = String.Format("{0}{1}-{2}-{3}", calcType, Helper.CalculationType.VSC, this.UniqueId, "U");
                    }
                    else
                    {
                        images[0] = String.Format("{0}{1}-{2}-{3}", calcType, Helper.CalculationType.VSC, this.UniqueId, "C");
                    }

                    break;
                // All four of these types share one naming rule: North and South images for roof
                // lights, one image otherwise.
                case Helper.CalculationType.APSH:
                case Helper.CalculationType.Winter:
                case Helper.CalculationType.VSC2:
                case Helper.CalculationType.SE:
                    if(IsRoofLight)
                    {
                        images[0] = String.Format("{0}-{1}-{2}", calcType, this.UniqueId, "North");
                        images[1] = String.Format("{0}-{1}-{2}", calcType, this.UniqueId, "South");
                    }
                    else
                        images[0] = String.Format("{0}-{1}", calcType, this.UniqueId);
                    break;
                // ROL and any other unlisted type return both names empty.
                case Helper.CalculationType.ROL:
                    break;
            }
            return images;
        }

        public double Height
        {
            get
            {
                // Height and Width are distances between corners of the face's minimum bounding
                // box: corners 0 to 1 for height and 3 to 0 for width.
                return this.Face.BoundingBoxMin.Corners[0].DistanceTo(this.Face.BoundingBoxMin.Corners[1]);
            }
        }

        public double Width
        {
            get
            {
                return this.Face.BoundingBoxMin.Corners[3].DistanceTo(this.Face.BoundingBoxMin.Corners[0]);
            }
        }

        public Window()
        {
            this.FileVersion = "1.0.7.0";
            this.CalculationType = BridaNex.Helper.CalculationType.VSC;
            this.TextsId = new Dictionary<string, ID>();
            this.Texts = new Dictionary<string, Text>();
            this.SolidId = new Dictionary<string, ID>();
            this.CalcPointId = new Dictionary<string, ID>();
            this.IsLight = false;
            this.VSCOffset = 0.0;
            this.SEOffset = 0.3;
            this.SunOffset = 0.0;
            this.ADFOffset = 0.15;
            this.GlazeMulitplier = 0.8;
            this.DaylightLoss = this.defaultDaylightLoss;
            this.ExposureMultiplierType = 0;
            this.SpecialExposureMultiplier = 1.0;
        }

        /// <summary>
        /// Chooses the point the calculations start from. The face centre is used for the
        /// centre-height option, horizontal faces, ADF and NSkyline. Otherwise the point sits on
        /// the face at a set height above the bottom of the face's bounding box.
        /// </summary>
        public void CalcCalculationPoint()
        {
            if(this.VSCDaylightHeightCenterOption
                                        || this.Face.IsHorizontal()
                                        || this.CalculationType == Helper.CalculationType.ADF
                                        || this.CalculationType == Helper.CalculationType.NSkyline)
            {
                this.CalcPoint = new Point3D(this.Face.Centre.X, this.Face.Centre.Y, this.Face.Centre.Z);
                return;
            }
            // At this point a missing face or bounding box leaves CalcPoint unchanged.
            if(this.Face == null || this.Face.BoundingBox == null) return;
            // Keeps the centre's X and Y but lifts Z to the face's lowest corner plus
            // VSCHeightAboveFL. Example: with a bottom Z of 10.0 and a height of 1.5, P sits at Z
            // 11.5.
            Point3D P = new Point3D(this.Face.Centre.X, this.Face.Centre.Y, this.Face.BoundingBox.BottomLeft.Z + this.VSCHeightAboveFL);
            // On a vertical face P already lies in the face plane, so no projection is needed.
            if(this.Face.IsVertical())
            {
                this.CalcPoint = P;
                return;
            }

            LightVector v = new LightVector();
            Plane pl = new Plane(Face.Centre.ToLightVector(), Face.Normal.ToLightVector());
            // Only the plan part of the normal is kept, so P is moved horizontally onto the sloped
            // face plane and keeps its height above the floor level.
            Vector Pv = new Vector(Face.Normal.X, Face.Normal.Y, 0.0);
            Point3D Lp = new Point3D(P.X, P.Y, P.Z);
            // A 1000-unit segment along the plan normal stands in for an infinite line; the plane
            // test finds only crossings within this segment.
            Lp.Extent(Pv, 1000.0);

            if(pl.Intersect(new Line(P, Lp), out v))
            {
                CalcPoint = new Point3D(v.X, v.Y, v.Z);
                return;
            }
            else
            {
                // Lp is reset to P before the reverse direction is tried, because Extent moved it
                // in place.
                Lp.X = P.X;
                Lp.Y = P.Y;
                Lp.Z = P.Z;
                Lp.Extent(Pv, -1000.0);

                if(pl.Intersect(new Line(P, Lp), out v))
                {
                    CalcPoint = new Point3D(v.X, v.Y, v.Z);
                    return;
                }
            }

            // Thrown when neither direction meets the plane, so callers must be ready for an
            // exception here.
            throw new Exception(string.Format("Cannot calculate window calc-point above the floor level.\n Id:{0}", this.UniqueId));
        }

        /// <summary>
        /// Gives [Ha1, Ha2, Va1, Va2] for a window outline of four corners seen from vp. Each
        /// corner of minBB is rotated in place about vp by viewdirAngelTo90, so the caller's array
        /// ends up in the rotated frame.
        /// </summary>
        public double[] CalcHaVaBoundingBoxAndAlignTo90(LightVector vp, double viewdirAngelTo90, LightVector[] minBB)
        {
            double[] HaVa = new double[4];
            for(int i = 0; i < 4; i++)
            {
                minBB[i].RotateZ(vp, viewdirAngelTo90);
            }

            /* ha range calculation */
            double Ha1 = Math.Atan2((minBB[0].Y - vp.Y), (minBB[0].X - vp.X));

            // A negative atan2 means the corner is behind vp in the rotated frame. The code finds
            // where the line through corners 0 and 3 crosses vp's Y, and uses π if that crossing
            // lies left of vp and 0 otherwise.
            if(Ha1 >= -Math.PI && Ha1 < 0)
            {
                double bb0x = minBB[0].X;
                double bb3x = minBB[3].X;
                double bb0y = minBB[0].Y;
                double bb3y = minBB[3].Y;
                Ha1 = (vp.Y - bb0y) * (bb3x - bb0x) / (bb3y - bb0y) + bb0x < vp.X ? Math.PI : 0;
            }

            // Converts the atan2 angle into an angle measured from the view direction. Example: a
            // corner at π/4 becomes π/4, and one at 3π/4 becomes -π/4.
            Ha1 = Math.PI / 2.0 - Ha1;

            double Ha2 = Math.Atan2((minBB[2].Y - vp.Y), (minBB[2].X - vp.X));
            if(Ha2 >= -Math.PI && Ha2 < 0)
            {
                double bb0x = minBB[0].X;
                double bb3x = minBB[3].X;
                double bb0y = minBB[0].Y;
                double bb3y = minBB[3].Y;
                Ha2 = (vp.Y - bb0y) * (bb3x - bb0x) / (bb3y - bb0y) + bb0x < vp.X ? Math.PI : 0;
            }
            Ha2 = Math.PI / 2.0 - Ha2;

            // Sorting keeps Ha1 as the lower bound whichever side corner 0 lands on.
            if(Ha1 > Ha2)
            {
                double temp = Ha1;
                Ha1 = Ha2;
                Ha2 = temp;
            }

            /* va range calculation */
            double Va1 = 0;
            // A viewpoint at or above corner 0 sees the sill at or below horizontal, so the lower
            // elevation starts at 0.
            if(vp.Z >= minBB[0].Z)
                Va1 = 0;
            else
            {
                double d0 = vp.DistanceTo(minBB[0]);
                double d3 = vp.DistanceTo(minBB[3]);
                // Takes the elevation to the farther of corners 0 and 3. The farther corner gives
                // the smaller upward angle, so the lower bound stays as low as possible.
                if(d0 >= d3)
                {
                    Va1 = Math.Atan2(minBB[0].Z - vp.Z, vp.Distance2DTo(minBB[0].X, minBB[0].Y));
                }
                else
                    Va1 = Math.Atan2(minBB[3].Z - vp.Z, vp.Distance2DTo(minBB[3].X, minBB[3].Y));
            }


            // The upper elevation uses corner 1's height over the plan distance to the line
            // through corners 1 and 2.
            double shortestLen = vp.ShortestDistanceToLine2D(minBB[1], minBB[2]);
            double Va2 = Math.Atan2(minBB[1].Z - vp.Z, shortestLen);

            // Clamps to the 0..π/2 elevation range before the final ordering.
            if(Va1 < 0) Va1 = 0;
            if(Va2 > Math.PI / 2.0) Va2 = Math.PI / 2.0;

            if(Va1 > Va2)
            {
                double temp = Va1;
                Va1 = Va2;
                Va2 = temp;
            }
            HaVa[0] = Ha1;
            HaVa[1] = Ha2;
            HaVa[2] = Va1;
            HaVa[3] = Va2;


            return HaVa;
        }

        /* calculate Ha, Va in bounding box coord. with perpendicular to bb settings */
        public double[] CalcHaVaBoundingBox1(LightVector vp, LightVector minBB0, LightVector minBB1, LightVector minBB2, LightVector minBB3)
        {
            // Unlike the AlignTo90 version, this one leaves the corners unrotated and keeps raw
            // atan2 angles from corners 0 and 2.
            double Ha1 = Math.Atan2((minBB0.Y - vp.Y), (minBB0.X - vp.X));
            double Ha2 = Math.Atan2((minBB2.Y - vp.Y), (minBB2.X - vp.X));

            // A gap of π or more means the pair straddles the ±π seam, so the negative one is
            // moved up by 2π. Example: 170° and -170° become 170° and 190°, a 20° range rather
            // than 340°.
            if(Math.Abs(Ha2 - Ha1) >= Math.PI)
            {
                if(Ha1 < 0)
                    Ha1 += 2.0 * Math.PI;
                else if(Ha2 < 0)
                    Ha2 += 2.0 * Math.PI;
            }

            if(Ha1 > Ha2)
            {
                double temp = Ha1;
                Ha1 = Ha2;
                Ha2 = temp;
            }

            /* va range calculation */
            double Va1 = 0;
            if(vp.Z >= minBB0.Z)
                Va1 = 0;
            else
            {
                // Same farther-corner rule as the AlignTo90 version, with distances taken from the
                // vector difference.
                double d0 = (vp - minBB0).Length();
                double d3 = (vp - minBB3).Length();
                if(d0 >= d3)
                {
                    Va1 = Math.Atan2(minBB0.Z - vp.Z, vp.Distance2DTo(minBB0.X, minBB0.Y));
                }
                else
                    Va1 = Math.Atan2(minBB3.Z - vp.Z, vp.Distance2DTo(minBB3.X, minBB3.Y));
            }


            double shortestLen = vp.ShortestDistanceToLine2D(minBB1, minBB2);
            double Va2 = Math.Atan2(minBB1.Z - vp.Z, shortestLen);

            if(Va1 < 0) Va1 = 0;
            if(Va2 > Math.PI / 2.0) Va2 = Math.PI / 2.0;

            // Elevations are turned into angles from the zenith, so a horizontal sightline becomes
            // π/2; the swap afterwards restores the lower-first order that the subtraction
            // reversed.
            Va1 = Math.PI / 2 - Va1;
            Va2 = Math.PI / 2 - Va2;
            if(Va1 > Va2)
            {
                double temp = Va1;
                Va1 = Va2;
                Va2 = temp;
            }

            double[] HaVa = new double[4];
            HaVa[0] = Ha1;
            HaVa[1] = Ha2;
            HaVa[2] = Va1;
            HaVa[3] = Va2;

            return HaVa;
        }

        //extract non-vertical calc point method to a function.
        public double[] CalcNonVerticalHaVaBoundingBoxAndAlignTo90(LightVector vp, double viewdirAngelTo90, LightVector[] minBB)
        {
            double[] HaVa = new double[4];
            int Len = minBB.Length;
            for(int i = 0; i < Len; i++)
            {
                minBB[i].RotateZ(vp, viewdirAngelTo90);
            }

            /* bounding box ha calculation */
            double g_tVa = 0, g_bVa = Math.PI / 2.0;
            double g_tHa = 0;
            double g_bHa = Math.PI;
            LightVector p1, p2;
            double angle;
            for(int i = 0; i < Len; i++)
            {
                angle = 0.0;
                if(i == Len - 1)
                {
                    p1 = minBB[i];
                    p2 = minBB[0];
                }
                else
                {
                    p1 = minBB[i];
                    p2 = minBB[i + 1];
                }
                // Only corners with Y greater than vp.Y, that is in front of the viewpoint in the
                // rotated frame, pull the lower elevation down.
                if(vp.Y < p1.Y)
                {
                    angle = Math.Atan2(p1.Z - vp.Z, vp.Distance2DTo(p1.X, p1.Y));

                    if(angle < g_bVa) g_bVa = angle;
                }
                // When an edge crosses the line Y = vp.Y, the crossing X and Z are interpolated by
                // Y. The elevation at that crossing also counts, which covers outlines that wrap
                // round beside the viewpoint.
                if((vp.Y > p1.Y && vp.Y < p2.Y) || (vp.Y > p2.Y && vp.Y < p1.Y))
                {
                    double y1 = (vp.Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;
                    double y1z = (vp.Y - p1.Y) * (p2.Z - p1.Z) / (p2.Y - p1.Y) + p1.Z;
                    angle = Math.Atan2(y1z - vp.Z, vp.Distance2DTo(y1, vp.Y));

                    if(angle < g_bVa) g_bVa = angle;
                }
            }

            // When vp lies over the outline in plan, the window spans the whole half plane and
            // reaches straight up, so the full 0..π and π/2 bounds are used and the edge scan is
            // skipped.
            if(IsPointInsideRect(vp, minBB[0], minBB[1], minBB[3]))
            {
                g_bHa = 0;
                g_tHa = Math.PI;
                g_tVa = Math.PI / 2;
            }
            else
            {
                for(int i = 0; i < Len; i++)
                {
                    angle = 0.0;
                    if(i == Len - 1)
                    {
                        p1 = minBB[i];
                        p2 = minBB[0];
                    }
                    else
                    {
                        p1 = minBB[i];
                        p2 = minBB[i + 1];
                    }
                    if(vp.Y < p1.Y)
                    {
                        angle = Math.Atan2(p1.Z - vp.Z, vp.Distance2DTo(p1.X, p1.Y));

                        if(angle > g_tVa) g_tVa = angle;
                    }

                    double shortestLen;
                    LightVector closestP;
                    // The nearest point on each edge can be higher than either end relative to vp,
                    // so it is also tested for the upper elevation when it lies in front.
                    shortestLen = ShortestDistance(vp, p1, p2, out closestP);
                    if(vp.Y < closestP.Y)
                    {
                        angle = Math.Atan2(closestP.Z - vp.Z, shortestLen);

                        if(angle > g_tVa) g_tVa = angle;
                    }
                    if((vp.Y > p1.Y && vp.Y < p2.Y) || (vp.Y > p2.Y && vp.Y < p1.Y))
                    {
                        double y1 = (vp.Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;
                        double y1z = (vp.Y - p1.Y) * (p2.Z - p1.Z) / (p2.Y - p1.Y) + p1.Z;
                        angle = Math.Atan2(y1z - vp.Z, vp.Distance2DTo(y1, vp.Y));

                        if(angle > g_tVa) g_tVa = angle;
                    }
                }

                for(int i = 0; i < Len; i++)
                {
                    angle = 0.0;
                    if(i == Len - 1)
                    {
                        p1 = minBB[i];
                        p2 = minBB[0];
                    }
                    else
                    {
                        p1 = minBB[i];
                        p2 = minBB[i + 1];
                    }
                    // Corners in front of vp widen the horizontal range through their plan angle.
                    if(p1.Y >= vp.Y)
                    {
                        angle = Math.Atan2(p1.Y - vp.Y, p1.X - vp.X);
                        if(angle < g_bHa) g_bHa = angle;
                        if(angle > g_tHa) g_tHa = angle;
                    }
                    // An edge crossing vp's Y means the outline reaches the side line. A crossing
                    // on the right opens the range to 0 and one on the left opens it to π.
                    if((vp.Y > p1.Y && vp.Y < p2.Y) || (vp.Y > p2.Y && vp.Y < p1.Y))
                    {
                        double y1 = (vp.Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;
                        if(y1 > vp.X)
                            g_bHa = 0;
                        else
                            g_tHa = Math.PI;
                    }
                }
            }

            /* convert to horizontal view direction */
            g_bHa = Math.PI / 2.0 - g_bHa;
            // Same π/2 - angle conversion as the AlignTo90 version, followed by the same swap that
            // puts the lower bound first.
            g_tHa = Math.PI / 2.0 - g_tHa;

            if(g_bHa > g_tHa)
            {
                double temp = g_bHa;
                g_bHa = g_tHa;
                g_tHa = temp;
            }

            /* va range calculation */
            if(g_bVa < 0)
                g_bVa = 0;

            if(g_tVa > Math.PI / 2.0)
                g_tVa = Math.PI / 2.0;

            if(g_bVa > g_tVa)
            {
                double temp = g_bVa;
                g_bVa = g_tVa;
                g_tVa = temp;
            }

            HaVa[0] = g_bHa;
            HaVa[1] = g_tHa;
            HaVa[2] = g_bVa;
            HaVa[3] = g_tVa;

            return HaVa;
        }

        /// <summary>
        /// Gives the 2D distance from p to segment v-w and sets intersectP to the nearest point. If
        /// v and w coincide in plan, it returns the distance from p to w.
        /// </summary>
        private double ShortestDistance(LightVector p, LightVector v, LightVector w, out LightVector intersectP)
        {
            // intersectP starts as w itself. For t inside [0,1] a new point receives the X/Y/Z
            // writes below, and for t > 1 w is returned as is.
            intersectP = w;
            // l2 is the squared plan length of the segment; zero means both ends share X and Y.
            double l2 = (v.X - w.X) * (v.X - w.X) + (v.Y - w.Y) * (v.Y - w.Y);
            if(l2 == 0.0) return Math.Sqrt((p.X - w.X) * (p.X - w.X) + (p.Y - w.Y) * (p.Y - w.Y));

            // t is p's projection along v to w as a fraction of the segment. Example: v=(0,0),
            // w=(2,0), p=(1,1) gives t = 2/4 = 0.5, nearest point (1,0) and distance 1.
            double t = ((p.X - v.X) * (w.X - v.X) + (p.Y - v.Y) * (w.Y - v.Y)) / l2;
            if(t < 0.0)
            {
                intersectP = v;
                return Math.Sqrt((p.X - v.X) * (p.X - v.X) + (p.Y - v.Y) * (p.Y - v.Y));
            }
            if(t > 1.0)
            {
                return Math.Sqrt((p.X - w.X) * (p.X - w.X) + (p.Y - w.Y) * (p.Y - w.Y));
            }

            double x1 = w.X - v.X;
            double y1 = w.Y - v.Y;
            double x2 = x1 * x1 + y1 * y1;
            double p1 = ((p.X - v.X) * x1 + (p.Y - v.Y) * y1) / x2;
            intersectP = new LightVector();
            intersectP.X = v.X + p1 * x1;
            intersectP.Y = v.Y + p1 * y1;
            // Z is interpolated by Y between the ends; an edge with no Y change takes w.Z.
            intersectP.Z = (w.Y - v.Y != 0) ? ((intersectP.Y - v.Y) * (w.Z - v.Z) / (w.Y - v.Y)) + v.Z : w.Z;
            return Math.Sqrt((p.X - (v.X + t * (w.X - v.X))) * (p.X - (v.X + t * (w.X - v.X))) + (p.Y - (v.Y + t * (w.Y - v.Y))) * (p.Y - (v.Y + t * (w.Y - v.Y))));
        }

        //check if poinst p is inside rectangle a(coordinates in corner) Use dot products
        private bool IsPointInsideRect(LightVector p, LightVector a, LightVector b, LightVector d)
        {

            LightVector AB = b - a;
            LightVector AD = d - a;

            if((p.X - a.X) * AB.X + (p.Y - a.Y) * AB.Y < 0) return false;
            if((p.X - b.X) * AB.X + (p.Y - b.Y) * AB.Y > 0) return false;
            if((p.X - a.X) * AD.X + (p.Y - a.Y) * AD.Y < 0) return false;
            if((p.X - d.X) * AD.X + (p.Y - d.Y) * AD.Y > 0) return false;

            return true;
        }

        /// <summary>
        /// Builds a local coordinate system with its origin at the face centre, oriented by the
        /// face normal.
        /// </summary>
        public CoordinateSystem GetUCS()
        {
            return CoordinateSystem.Create(this.Face.Centre, this.Face.Normal);
        }

        /// <summary>
        /// Only the face is rotated; CalcPoint, BelowCenter and UpperCenter keep their positions,
        /// unlike in Transfer.
        /// </summary>
        public override void rotateZ(double angle)
        {
            this.Face.rotateZ(angle);
        }

        /// <summary>
        /// Moves every stored point that exists, so geometry derived from the face stays aligned
        /// with it; null members are skipped.
        /// </summary>
        public override void Transfer(double x, double y, double z)
        {
            this.Face?.Transfer(x, y, z);
            this.CalcPoint?.Transfer(x, y, z);
            this.BelowCenter?.Transfer(x, y, z);
            this.UpperCenter?.Transfer(x, y, z);
        }

        public override void LoadDefaultValues()
        {
            // Sets the same defaults as the constructor plus naming, a BelowArea of -1, a glazing
            // transmittance of 0.68 and the centre-height option.
            this.BuildingName = "B1";
            this.FloorName = "Ground";
            this.Name = "W1";
            //load default values
            this.VSCOffset = 0.0;
            this.SEOffset = 0.3;
            this.SunOffset = 0.0;
            this.ADFOffset = 0.15;
            this.BelowArea = -1.0;
            this.GlazeMulitplier = 0.8;

            this.GlazingTransmitance = 0.68;
            this.VSCDaylightHeightCenterOption = true;
            this.DaylightLoss = this.defaultDaylightLoss;
            this.ExposureMultiplierType = 0;
            this.SpecialExposureMultiplier = 1.0;
        }

        /// <summary>
        /// Case-insensitive search that returns the first match. An absent key also returns 0, the
        /// same as a match at index 0.
        /// </summary>
        public int getIndexOf(List<string> list, string key)
        {
            int index = 0;
            for(int i = 0; i < list.Count; i++)
            {
                if(list[i].ToLower() == key.ToLower())
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Windows are ordered first by room, when a room sort reference is given and both windows
        /// have a room. Ties and every other case fall back to the name order from CompareAscending
        /// with idsSortRef.
        /// </summary>
        protected override int CompareEntityName(ComputableEntity entity, Dictionary<string, int> idsSortRef, Dictionary<string, int> roomIdSortRef)
        {
            Window win = entity as Window;
            int compare = 0;

            if(roomIdSortRef != null && this.Room != null && win != null && win.Room != null)
            {
                compare = this.Room.CompareTo(win.Room);
            }

            if(compare != 0)
            {
                return compare;
            }

            return ComputableEntity.CompareAscending(Name, entity.Name, idsSortRef);
        }

        #region IComparable members

        int IComparable.CompareTo(object obj)
        {
            // The cast means comparing with anything but a Window throws InvalidCastException.
            // Both the window and the room sort references are static, so they must be set before
            // sorting.
            return base.CompareToEntity((Window)obj, Window.IdsSortRef, Window.AttributeSortRef, Room.IdsSortRef, Room.SortByAttributeOrderIndex);
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes named keys that the private constructor reads back. FileVer records the running
        /// program's version so the reader knows which keys exist; renaming a key breaks loading of
        /// saved files.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FileVer", BridaNex.Helper.GetFileVersion());

            info.AddValue("belowArea", this.BelowArea, typeof(double));
            info.AddValue("id", this.Name, typeof(string));
            info.AddValue("glazeMulitplier", this.GlazeMulitplier, typeof(double));
            info.AddValue("glazeTransmitance", this.GlazingTransmitance, typeof(double));

            // The sunlight values are stored with int as their declared type, and the constructor
            // reads them back with an int cast.
            info.AddValue("sunlightWinterEx", this.SunlightWinterExisting, typeof(int));
            info.AddValue("sunlightSummerEx", this.SunlightSummerExisting, typeof(int));
            info.AddValue("sunlightWinterProp", this.SunlightWinterProposed, typeof(int));
            info.AddValue("sunlightSummerProp", this.SunlightSummerProposed, typeof(int));

            info.AddValue("area", this.Area, typeof(double));
            info.AddValue("floorId", this.FloorName, typeof(string));
            info.AddValue("buildingName", this.BuildingName, typeof(string));
            info.AddValue("sunOffset", this.SunOffset, typeof(double));
            info.AddValue("vscOffset", this.VSCOffset, typeof(double));
            info.AddValue("adfOffset", this.ADFOffset, typeof(double));
            info.AddValue("ROLwindowType", this.ROLWindowType, typeof(bool));
            info.AddValue("skirtCellTransmittance", this.SkirtCellTransmittance, typeof(double));
            info.AddValue("VSCDaylightheightCenterOption", this.VSCDaylightHeightCenterOption, typeof(bool));
            info.AddValue("VSCheightAboveFL", this.VSCHeightAboveFL, typeof(double));
            info.AddValue("calcType", this.CalculationType, typeof(BridaNex.Helper.CalculationType));
            info.AddValue("SkyComponents", this.SkyComponents, typeof(double[]));
            info.AddValue("belowCenter", this.BelowCenter, typeof(Point3D));
            info.AddValue("upperCenter", this.UpperCenter, typeof(Point3D));
            info.AddValue("calcPoint", this.CalcPoint, typeof(Point3D));
            info.AddValue("face", this.Face, typeof(Face));

            info.AddValue("desc", this.Description, typeof(string));
            info.AddValue("windowAttribute", this.WindowAttribute, typeof(bool));

            /* 2012-10-08 daylight loss */
            info.AddValue("daylightloss", this.DaylightLoss, typeof(double));
            info.AddValue("exposuretype", this.ExposureMultiplierType, typeof(int));
            info.AddValue("specialexposure", this.SpecialExposureMultiplier, typeof(double));
            info.AddValue("CalculationsInfo", this.CalculationsInfo, typeof(Dictionary<BridaNex.Helper.CalculationType, string[]>));

            info.AddValue("IsSecondaryGlazing", this.IsSecondaryGlazing, typeof(bool));
            info.AddValue("seOffset", this.SEOffset, typeof(double));

            // [2014-03-27] Parameters
            info.AddValue("PropertiesFromParam", this.PropertiesFromParam, typeof(ParamMode));
        }

        //The special constructor is used to deserialize values.
        private Window(SerializationInfo info, StreamingContext context)
        {
            // Files written before FileVer existed get this default; a file that has the key
            // overwrites it in the try below.
            this.FileVersion = "1.0.9.6"; //this is before the Window version was implemented.
            try
            {
                this.FileVersion = (string)info.GetValue("FileVer", typeof(string));
            }
            catch(Exception e)
            {
                // Already version set
            }

            this.BelowArea = (double)info.GetValue("belowArea", typeof(double));
            this.Name = (string)info.GetValue("id", typeof(string));

            // Starts all eight slots at -1; older formats fill them one key at a time and newer
            // ones replace the whole array.
            this.SkyComponents = new double[] { -1, -1, -1, -1, -1, -1, -1, -1 };
            if(BridaNex.Helper.CompareVer(this.FileVersion, "1.2.9.0") >= 0)
                this.SkyComponents = (double[])info.GetValue("SkyComponents", typeof(double[]));
            else if(BridaNex.Helper.CompareVer(this.FileVersion, "1.2.0.0") >= 0)
            {
                this.SkyComponents[1] = (double)info.GetValue("propVal", typeof(double));
                this.SkyComponents[0] = (double)info.GetValue("exVal", typeof(double));
                this.SkyComponents[3] = (double)info.GetValue("HscPropVal", typeof(double));
                this.SkyComponents[2] = (double)info.GetValue("HscExVal", typeof(double));
                this.SkyComponents[7] = (double)info.GetValue("adfProposed_Upper", typeof(double));
                this.SkyComponents[6] = (double)info.GetValue("adfExisting_Upper", typeof(double));
                this.SkyComponents[5] = (double)info.GetValue("adfProposed_Below", typeof(double));
                this.SkyComponents[4] = (double)info.GetValue("adfExisting_Below", typeof(double));
            }
            else
            {
                this.SkyComponents[1] = (double)info.GetValue("propVal", typeof(double));
                this.SkyComponents[0] = (double)info.GetValue("exVal", typeof(double));
                this.SkyComponents[3] = (double)info.GetValue("HscPropVal", typeof(double));
                this.SkyComponents[2] = (double)info.GetValue("HscExVal", typeof(double));
                this.SkyComponents[7] = (double)info.GetValue("clearSkyAngleProposed_Upper", typeof(double));
                this.SkyComponents[6] = (double)info.GetValue("clearSkyAngleExisting_Upper", typeof(double));
                this.SkyComponents[5] = (double)info.GetValue("clearSkyAngleProposed_Below", typeof(double));
                this.SkyComponents[4] = (double)info.GetValue("clearSkyAngleExisting_Below", typeof(double));
            }
            this.GlazeMulitplier = (double)info.GetValue("glazeMulitplier", typeof(double));
            this.GlazingTransmitance = (double)info.GetValue("glazeTransmitance", typeof(double));

            this.SunlightWinterExisting = (int)info.GetValue("sunlightWinterEx", typeof(int));
            this.SunlightSummerExisting = (int)info.GetValue("sunlightSummerEx", typeof(int));
            this.SunlightWinterProposed = (int)info.GetValue("sunlightWinterProp", typeof(int));
            this.SunlightSummerProposed = (int)info.GetValue("sunlightSummerProp", typeof(int));

            this.Area = (double)info.GetValue("area", typeof(double));
            this.FloorName = (string)info.GetValue("floorId", typeof(string));
            this.BuildingName = (string)info.GetValue("buildingName", typeof(string));
            this.SunOffset = (double)info.GetValue("sunOffset", typeof(double));
            this.ADFOffset = (double)info.GetValue("adfOffset", typeof(double));

            // The VSC offset and the calc point were added in 1.0.9.7. Older files keep the
            // property defaults, a VSCOffset of 0 and a null CalcPoint.
            if(BridaNex.Helper.CompareVer(this.FileVersion, "1.0.9.7") >= 0)
            {
                this.VSCOffset = (double)info.GetValue("vscOffset", typeof(double));
            }
            this.ROLWindowType = (bool)info.GetValue("ROLwindowType", typeof(bool));
            this.SkirtCellTransmittance = (double)info.GetValue("skirtCellTransmittance", typeof(double));
            this.VSCDaylightHeightCenterOption = (bool)info.GetValue("VSCDaylightheightCenterOption", typeof(bool));
            this.VSCHeightAboveFL = (double)info.GetValue("VSCheightAboveFL", typeof(double));

            // A missing or unreadable calculation type falls back to VSC instead of failing the
            // load.
            try
            {
                this.CalculationType = (BridaNex.Helper.CalculationType)info.GetValue("calcType", typeof(BridaNex.Helper.CalculationType));
            }
            catch
            {
                this.CalculationType = BridaNex.Helper.CalculationType.VSC;
            }

            if(BridaNex.Helper.CompareVer(this.FileVersion, "1.0.9.7") >= 0)
            {
                this.CalcPoint = (Point3D)info.GetValue("calcPoint", typeof(Point3D));
            }
            this.BelowCenter = (Point3D)info.GetValue("belowCenter", typeof(Point3D));
            this.UpperCenter = (Point3D)info.GetValue("upperCenter", typeof(Point3D));
            this.Face = (Face)info.GetValue("face", typeof(Face));

            if(BridaNex.Helper.CompareVer(this.FileVersion, "1.2.9.1") >= 0)
            {
                this.Description = (string)info.GetValue("desc", typeof(string));
                this.WindowAttribute = (bool)info.GetValue("windowAttribute", typeof(bool));
            }

            // Older files get the same loss defaults as a new window, so MaintenanceFactor and the
            // exposure lookup see 0 loss, type 0 and a multiplier of 1.0.
            if(BridaNex.Helper.CompareVer(this.FileVersion, "1.4.0.0") < 0) //new in 1.4.0.0
            {
                DaylightLoss = this.defaultDaylightLoss;
                ExposureMultiplierType = 0;
                SpecialExposureMultiplier = 1.0;
            }
            else
            {
                this.DaylightLoss = (double)info.GetValue("daylightloss", typeof(double));
                this.ExposureMultiplierType = (int)info.GetValue("exposuretype", typeof(int));
                this.SpecialExposureMultiplier = (double)info.GetValue("specialexposure", typeof(double));
                if(BridaNex.Helper.CompareVer(this.FileVersion, "1.4.0.2") >= 0) //new in 1.4.0.2
                    this.CalculationsInfo = (Dictionary<BridaNex.Helper.CalculationType, string[]>)
                                                    info.GetValue("CalculationsInfo", typeof(Dictionary<BridaNex.Helper.CalculationType, string[]>));
            }

            if(BridaNex.Helper.CompareVer(this.FileVersion, "1.5.0.3") > 0) //new in 1.5.0.3
                this.IsSecondaryGlazing = (bool)info.GetValue("IsSecondaryGlazing", typeof(bool));
            // This constructor does not chain to the public one, so these dictionaries are created
            // here when they are still null.
            try
            {
                if(this.Texts == null) this.Texts = new Dictionary<string, Text>();
                if(this.TextsId == null) this.TextsId = new Dictionary<string, ID>();
                if(this.SolidId == null) this.SolidId = new Dictionary<string, ID>();
                if(this.CalcPointId == null) this.CalcPointId = new Dictionary<string, ID>();
            }
            catch
            {
            }

            try
            {
                if(BridaNex.Helper.CompareVer(this.FileVersion, "1.5.0.8") > 0)
                    this.SEOffset = (double)info.GetValue("seOffset", typeof(double));
                else
                    this.SEOffset = 0.3; //default value
            }
            catch
            {
                this.SEOffset = 0.3; //default value
            }

            // PropertiesFromParam is read without a version check; when the key is absent the
            // exception is swallowed and the property keeps its default value.
            try
            {
                this.PropertiesFromParam = (ParamMode)info.GetValue("PropertiesFromParam", typeof(ParamMode));
            }
            catch(Exception e)
            {
                // Already version set
            }

        }
        #endregion
    }
}
