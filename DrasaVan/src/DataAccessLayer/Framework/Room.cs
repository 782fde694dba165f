/*
 * Holds one room's geometry, calculation settings and stored daylight and sunlight results.
 * Results are kept in dictionaries keyed by calculation type and regulation, and the room also
 * carries its floor face, windows, contour faces and two-slot sunlight arrays. Geometric helpers
 * derive surface areas, a weighted reflectance, room width and depth measured from a window, inset
 * perimeter points and a window-aligned coordinate system. The room can be saved two ways: by
 * protobuf-net through the numbered members, or by ISerializable, whose constructor uses the
 * stored FileVersion to decide which keys to read and which defaults to apply. Sorting compares
 * rooms through static reference tables shared by every instance.
 */
using DrasaVan.BusinessLayer.DiagramType;
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using static BridaNex.Helper;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Both serializer attributes apply. AsReferenceDefault makes protobuf-net write a room that is
    /// referenced from several places once and restore it as one shared instance. Tag 101 marks the
    /// Amenity subtype, so it must stay clear of every member tag number below.
    /// </summary>
    [Serializable]
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(101, typeof(Amenity))]
    public class Room : ComputableEntity, IComparable, ISerializable
    {
        /// <summary>
        /// Lit area results, one array wrapper per calculation type; the constructor creates this
        /// empty.
        /// </summary>
        [ProtoMember(5)]
        public Dictionary<CalculationType, DoubleArrayWrapper> LitAreas;

        [ProtoMember(37)]
        public Dictionary<Regulations, Dictionary<CalculationType, DoubleArrayWrapper>> ClimateCalcFactors;

        /// <summary>
        /// Has no ProtoMember tag and is not written by GetObjectData, so it resets to 0 after
        /// either kind of load.
        /// </summary>
        public int WorstLitPointGridIndex;

        /// <summary>
        /// Sun dot lists are runtime-only and are excluded from binary serialization.
        /// </summary>
        [NonSerialized]
        public List<SunDot> ExistingSunDots;
        [NonSerialized]
        public List<SunDot> ProposedSunDots;

        /// <summary>
        /// Static, so one value steers CompareTo for every room; it is passed straight to
        /// CompareToEntity.
        /// </summary>
        public static int SortByAttributeOrderIndex;

        [ProtoMember(1)]
        public double VSCUsed { get; set; }

        [ProtoMember(2)]
        public bool OverideSurfArea { get; set; }

        [ProtoMember(3)]
        public double SurfaceArea { get; set; }

        [ProtoMember(6)]
        public Dictionary<CalculationType, DoubleArrayWrapper> PreLitAreas { get; set; }

        [ProtoMember(7)]
        public string RoomType { get; set;}

        [ProtoMember(8)]
        public string PropertyType { get; set; }

        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it equals the default of 0.
        /// </summary>
        [ProtoMember(9, IsRequired = true)]
        public double RequiredADF { get; set; }

        [ProtoMember(10)]
        public bool SplitWindowCalc { get; set; }

        [ProtoMember(11, IsRequired = true)]
        public double BelowWPFactor { get; set; }

        [ProtoMember(12)]
        public double AvgSurfaceReflectance { get; set; }

        [ProtoMember(13)]
        public double CeilingHeight { get; set; }

        [ProtoMember(14)]
        public double GridSpacing { get; set; }

        [ProtoMember(15)]
        public List<Window> Windows { get; set; }

        [ProtoMember(16)]
        public HashSet<string> WinRefs { get; set; }       

        [ProtoMember(19)]
        public List<Triangle> TriangleValues { get; set; }

        [ProtoMember(20)]
        public bool GeoAspect { get; set; }

        [ProtoMember(32)]
        public bool RoomAttribute { get; set; }

        public virtual double CalculationHeight
        {
            get
            {
                var wph = this.Face.Vertecies[0].Z;
                if (Helper.CompareVer(FileVersion, "1.2.3.0") < 0)
                    return wph;

                // A height stored for the current calculation type wins. Otherwise ROLDF falls
                // back to the ROL height and every other type to the DD height.
                // These fallbacks throw if that key is absent.
                if (WorkingPlaneHeights.ContainsKey(this.CalculationType))
                    return wph + WorkingPlaneHeights[this.CalculationType];

                if (this.CalculationType == CalculationType.ROLDF)
                    return wph + WorkingPlaneHeights[CalculationType.ROL];

                return wph + WorkingPlaneHeights[CalculationType.DD];
            }
        }
     

        [ProtoMember(21)]
        public Dictionary<CalculationType, double> WorkingPlaneHeights { get; set; }

        [ProtoMember(22)]
        public ContourFacesWrapper[] ContourFaces { get; set; }

        [ProtoMember(23)]
        public ContourIdsWrapper[] ContourIds { get; set; }

        [ProtoMember(24)]
        public ContourIdsWrapper[] PreContourIds { get; set; }

        [ProtoMember(25)]
        public float[] SunlightSummer { get; set; }

        [ProtoMember(26)]
        public float[] SunlightWinter { get; set; }

        [ProtoMember(27)]
        public List<ID> WinIds { get; set; }

        [ProtoMember(28)]
        public bool RetainContours { get; set; }

        [ProtoMember(29)]
        public double CeilingReflectance { get; set; }

        [ProtoMember(30)]
        public double WallReflectance { get; set; }

        [ProtoMember(31)]
        public double FloorReflectance { get; set; }

        [ProtoMember(33)]
        public bool AreaWeightedAvgReflectance { get; set; }

        [ProtoMember(34)]
        public Dictionary<Regulations, DoubleArrayWrapper> AverageDaylightFactor { get; set; }

        [ProtoMember(35)]
        public Dictionary<Regulations, DoubleArrayWrapper> MinDaylightFactor { get; set; }

        [ProtoMember(36)]
        public double[] DaylightAutonomyResults { get; set; }

        [ProtoMember(38)]
        public Face OffsetFace { get; set; }

        [ProtoMember(39)]
        public Dictionary<Regulations, DoubleArrayWrapper> MaxDaylightFactor { get; set; }

        public bool ReregisterRequired { get; set; }

        /// <summary>
        /// Each sunlight array holds two slots: index 0 is read by the Ex accessors and index 1 by
        /// the Pr accessors.
        /// </summary>
        public float SunlightSummerEx => SunlightSummer[0];

        public float SunlightSummerPr => SunlightSummer[1];

        public float SunlightWinterEx => SunlightWinter[0];

        public float SunlightWinterPr => SunlightWinter[1];

        /// <summary>
        /// A negative sum is reported as -1. For example, -1 plus -1 gives -2, which becomes -1,
        /// while 3 plus -1 stays 2.
        /// </summary>
        public float SunlightAnnualEx
        {
            get
            {
                float rValue = SunlightSummer[0] + SunlightWinter[0];
                if (rValue < 0)
                    return -1;
                return rValue;
            }
        }

        public float SunlightAnnualPr
        {
            get
            {
                float rValue = SunlightSummer[1] + SunlightWinter[1];
                if (rValue < 0)
                    return -1;
                return rValue;
            }
        }

        /// <summary>
        /// The getter returns null when there is no Face. The setter writes straight through to
        /// Face, so Face must be assigned first.
        /// </summary>
        public List<GridPoint> AreaGridPoints
        {
            get
            {
                if (this.Face != null)
                    return this.Face.AreaGridPoints;

                return null;
            }
            set => this.Face.AreaGridPoints = value;
        }

        public List<GridPoint> PerimeterGridPoints
        {
            get
            {
                if (this.Face != null)
                    return this.Face.PerimeterGridPoints;

                return null;
            }
            set => this.Face.PerimeterGridPoints = value;
        }
        public List<DrasaVan.DataAccessLayer.Framework.Window> DetachedWindows { get; set; }

        public bool OverrideAttachedWindows { get; set; }

        /// <summary>
        /// Static lookup tables shared by all rooms and used by CompareTo; they must be filled
        /// before rooms are sorted.
        /// </summary>
        public static Dictionary<string, int> IdsSortRef { get; set; }

        public static Dictionary<string, int> AttributeSortRef { get; set; }

        /// <summary>
        /// Instance field shared by the constructor, LoadDefaultValues and the legacy branch of
        /// deserialization, so those three paths always agree on the below-working-plane factor.
        /// </summary>
        public double DefaultBelowWPFactor = 0.15;


        public Room()
        {
            //Default things that needs to be included the newly created room.
            //Default Environmental values
            this.FileVersion = "1.0.7.0";
            this.OverideSurfArea = false;
            this.SplitWindowCalc = true;
            this.CalculationType = CalculationType.ROL;
            this.LitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>();
            this.PreLitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>();
            this.WorkingPlaneHeights = new Dictionary<CalculationType, double>();
            this.ClimateCalcFactors = new Dictionary<Regulations, Dictionary<CalculationType, DoubleArrayWrapper>>();
            this.TextsId = new Dictionary<string, ID>();
            this.SolidId = new Dictionary<string, ID>();
            this.Texts = new Dictionary<string, Text>();
            this.Windows = new List<Window>();
            this.WinIds = new List<ID>();
            this.WinRefs = new HashSet<string>();
            this.GridSpacing = 0.3;                     //Default grid spacing for DA / ADF /Energy Cal.
            this.CeilingHeight = 2.50;                  //Deafult ceiling height
            this.BelowWPFactor = this.DefaultBelowWPFactor;
            this.RequiredADF = 1.5;
            this.FloorReflectance = 0.3;
            this.WallReflectance = 0.5;
            this.CeilingReflectance = 0.7;
            this.AvgSurfaceReflectance = 0.50;
        }

        /// <summary>
        /// Resets the descriptive and environmental values to fixed defaults. It does not clear
        /// windows or results.
        /// </summary>
        public override void LoadDefaultValues()
        {
            this.FloorReflectance = 0.3;
            this.WallReflectance = 0.5;
            this.CeilingReflectance = 0.7;
            this.AvgSurfaceReflectance = 0.50;
            this.BuildingName = "B1";
            this.FloorName = "Ground";
            this.Name = "R1";
            this.CalculationType = CalculationType.ROL;
            this.CeilingHeight = 2.50;
            this.BelowWPFactor = this.DefaultBelowWPFactor;
            this.GridSpacing = 0.30;
            this.RoomType = "Bedroom";
            this.PropertyType = "Residential";
            this.RequiredADF = 1.00;
            // Replacing the dictionary guarantees that the ROL and DD keys exist, which the
            // CalculationHeight fallbacks rely on.
            this.WorkingPlaneHeights = new Dictionary<CalculationType, double>
            {
                {CalculationType.ROL,0.8382},
                {CalculationType.DD,0.85},
                {CalculationType.View, 1.2}
            };
        }

        

        /// <summary>
        /// Stops at the first window whose face is horizontal. A null or empty window list yields
        /// false.
        /// </summary>
        public bool HasHorizontalWindow
        {
            get
            {
                bool rValue = false;
                if (Windows != null)
                {
                    foreach (var window in Windows)
                    {
                        if (window.Face.IsHorizontal())
                        {
                            rValue = true;
                            break;
                        }
                    }
                }
                return rValue;
            }
        }

        /// <summary>
        /// GeoAspect becomes true when any window tilts out of the vertical beyond Tolerance, or
        /// when any window faces a different plan direction from the first window.
        /// </summary>
        public void SetDualAspect()
        {
            this.GeoAspect = false;
            if (Windows.HasElement())
            {
                // Every window's plan angle is compared against the first window's angle.
                double windowAngle = Windows[0].Face.Normal.Angle2D;
                foreach (var win in Windows)
                {
                    //sky lights
                    if (win.Face.Normal.Z < -Tolerance || win.Face.Normal.Z > Tolerance)
                    {
                        this.GeoAspect = true;
                        break;
                    }

                    // West lies on the atan2 seam: pi and -pi are one plan direction.
                    double angleDiff = Math.Abs(win.Face.Normal.Angle2D - windowAngle);
                    // Taking the smaller of the raw difference and its complement handles the
                    // seam. For example, angles of pi and -pi+0.001 differ raw by about 2pi-0.001,
                    // but the minimum is 0.001, so they count as one direction.
                    if (Math.Min(angleDiff, 2 * Math.PI - angleDiff) > Tolerance)
                    {
                        this.GeoAspect = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Weights each window by its area times the cosine between its normal and the ray from vp
        /// to its centre, divided by the squared distance. It sums these weights per facade
        /// direction and returns the direction with the largest total.
        /// </summary>
        public LightVector DirectionOfMajorFacade(LightVector vp)
        {
            if (Windows.HasNoElement())
                throw new Exception("Room " + UniqueId + " has no window.");

            // The comparer merges normals within 1.5 degrees of each other, so near-parallel
            // windows pool their scores. Each group is keyed by the first normal that entered it.
            Dictionary<LightVector, double> dir_area = new Dictionary<LightVector, double>(new LightVectorEqualityComparer(Helper.ToRadian(1.5)));
            foreach (var win in Windows)
            {
                LightVector dir = win.Face.Normal.ToLightVector();
                LightVector vt = win.Face.Centre.ToLightVector() - vp;
                double dist2 = vt.Dot(vt);
                vt.Normalize();
                // For example, a 2 m² window whose centre is 2 m from vp along its normal scores 2
                // × 1 / 4 = 0.5. A window facing back toward vp gives a negative contribution.
                double svalue = win.Area * vt.Dot(dir) / dist2;
                if (!dir_area.ContainsKey(dir))
                {
                    dir_area.Add(dir, svalue);
                }
                else
                {
                    dir_area[dir] += svalue;
                }
            }

            // When several totals tie for the maximum, the first one met in dictionary enumeration
            // is returned.
            return dir_area.FirstOrDefault(x => x.Value == dir_area.Values.Max()).Key;
        }

        /// <summary>
        /// Adds the walls (perimeter × ceiling height) to the floor and ceiling (twice the face
        /// area). For a 4 × 5 room 2.5 m high: 18 × 2.5 + 2 × 20 = 85. An override returns
        /// SurfaceArea unchanged.
        /// </summary>
        public double CalculateTotalSurfArea()
        {
            if (OverideSurfArea)
                return SurfaceArea;
            return this.Face.Primeter * this.CeilingHeight + 2.0 * this.Face.Area;
        }

        /// <summary>
        /// winArea_Refl, when given, holds the window area at index 0 and the window reflectance at
        /// index 1.
        /// </summary>
        public double CalculateAvgSurfReflectance(bool splitFlux = false, double[] winArea_Refl = null)
        {
            if (AreaWeightedAvgReflectance || splitFlux)
            {
                double WinArea = winArea_Refl != null ? winArea_Refl[0] : 0;
                double floorArea = this.Face.Area;
                double ceilingArea = this.Face.Area;
                // The window area is cut out of the walls and then added back as its own surface,
                // so the total area stays perimeter × height + 2 × floor area.
                double wallArea = this.Face.Primeter * this.CeilingHeight - WinArea;
                double floorAreaxRef = FloorReflectance * floorArea;
                double ceilingAreaxRef = CeilingReflectance * ceilingArea;
                double wallAreaxRef = WallReflectance * wallArea;
                double winAreaxRef = winArea_Refl != null ? (winArea_Refl[1] * WinArea) : 0;
                // With defaults, a 4 × 5 × 2.5 room and no windows gives (6 + 14 + 22.5) / 85 =
                // 0.5. Adding 5 m² of window at 0.1 gives (6 + 14 + 20 + 0.5) / 85 ≈ 0.476.
                double area_total = floorArea + ceilingArea + wallArea + WinArea;
                return (floorAreaxRef + ceilingAreaxRef + wallAreaxRef + winAreaxRef) / area_total;
            }
            else
            {
                // Unweighted mean of the three surfaces; with defaults this is (0.3 + 0.5 + 0.7) /
                // 3 = 0.5.
                return (FloorReflectance + CeilingReflectance + WallReflectance) / 3;
            }
        }

        /// <summary>
        /// If an edge length is an exact multiple of the spacing, the spacing is nudged up by
        /// 0.0001 once. For example, an edge of 2.0 with spacing 0.5 leaves remainder 0, so the
        /// spacing becomes 0.5001. Only the first matching edge is acted on.
        /// </summary>
        public void AdjustGridSpacing()
        {
            double tolerance = 0.0001;
            foreach (var edge in Face.Edges)
            {
                double mod = edge.Length % GridSpacing;
                if (mod >= -tolerance && mod <= tolerance)
                {
                    GridSpacing += tolerance;
                    break;
                }
            }
        }

        /// <summary>
        /// Casts a 200-unit line from the window centre in the reverse of its normal. It returns
        /// the length of the first floor edge, in Face.Edges order, that the line crosses in plan.
        /// Roof lights and lines that cross nothing give 0.
        /// </summary>
        public double GetRoomWidth(Window window)
        {
            if (window.IsRoofLight)
                return 0;

            // Rotating about Z by pi reverses the plan components of the normal and leaves its Z
            // component unchanged.
            var invWinNorm = (Vector)window.Face.Normal.Clone();
            invWinNorm.rotateZ(Math.PI);
            var start = new Point3D(window.Face.Centre.X, window.Face.Centre.Y, window.Face.Centre.Z);
            var end = new Point3D(window.Face.Centre.X, window.Face.Centre.Y, window.Face.Centre.Z);
            end.Extent(invWinNorm, 200);
            var line = new Line(start, end);
            foreach (var edge in this.Face.Edges)
            {
                Point3D pt;
                if (edge.Intersect2D(line, out pt))
                {
                    return edge.Length;
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Uses the same reversed-normal line as GetRoomWidth, but measures between two crossing
        /// points instead of taking an edge length.
        /// </summary>
        public double GetRoomDepth(Window window)
        {
            if (window.IsRoofLight)
                return 0;

            var invWinNorm = (Vector)window.Face.Normal.Clone();
            invWinNorm.rotateZ(Math.PI);
            var start = new Point3D(window.Face.Centre.X, window.Face.Centre.Y, window.Face.Centre.Z);
            var end = new Point3D(window.Face.Centre.X, window.Face.Centre.Y, window.Face.Centre.Z);
            end.Extent(invWinNorm, 200);
            var line = new Line(start, end);
            Point3D pt1 = null;
            Point3D pt2 = null;
            // pt1 keeps the first crossing found and pt2 the last, so with more than two crossings
            // the depth spans first to last in edge order.
            foreach (var edge in this.Face.Edges)
            {
                Point3D intersection;
                if (edge.Intersect2D(line, out intersection))
                {
                    if (pt1 == null)
                        pt1 = intersection;
                    else
                        pt2 = intersection;
                }
            }

            // At least two crossings are needed; otherwise the depth is 0.
            if (pt1 != null && pt2 != null)
            {
                Line diagonal = new Line(pt1, pt2);
                return diagonal.Length;
            }
            return 0;
        }

        /// <summary>
        /// Moves a perimeter point along the bisector of its corner, measured counterclockwise from
        /// the edge toward the previous point. The default point list is the floor face's perimeter
        /// grid.
        /// </summary>
        public LightVector OffsetPointFromPrimeter(int index, double Offset, List<GridPoint> perimeterGridPoints = null)
        {
            if (perimeterGridPoints == null)
                perimeterGridPoints = this.Face.PerimeterGridPoints;
            //calculates the angle at the conrers
            //positive offset will opperate towards the center of the grid. 
            //i.e.. a positive offset would create a poly shape with less area than the overall poly shape.
            //a negative offset would create a poly shape more area than the overall poly shape.
            try
            {
                int nextAddress = 0;
                int lastAddress = 0;
                double refAngle2 = 0;

                // Neighbour indices wrap, so index 0 uses the last point as its previous neighbour
                // and the final index uses point 0 as its next.
                if (index <= perimeterGridPoints.Count - 1)
                    lastAddress = index - 1;

                if (lastAddress == -1)
                    lastAddress = perimeterGridPoints.Count - 1;

                nextAddress = index + 1;
                if (nextAddress > perimeterGridPoints.Count - 1)
                    nextAddress = 0;

                LightVector refc = perimeterGridPoints[index].Point;

                LightVector p1 = perimeterGridPoints[nextAddress].Point;
                LightVector p2 = perimeterGridPoints[lastAddress].Point;

                LightVector n2 = (p2 - refc);
                LightVector n3 = (p1 - refc);

                double refAngle1 = Math.Atan2(n2.Y, n2.X);
                //method to determine angle refAngle1
                double angle = Math.Atan2(n3.Y, n3.X) - refAngle1;
                // Normalising into 0..2pi keeps the bisector on the counterclockwise side. For
                // example, with the previous point along +X (0) and the next along +Y (pi/2), the
                // angle is pi/2, and an offset of 1 moves the point by about (0.707, 0.707).
                if (angle < 0) { angle += 2 * Math.PI; }

                refAngle2 = refAngle1 + (angle / 2);

                return new LightVector(refc.X + Offset * Math.Cos(refAngle2), refc.Y + Offset * Math.Sin(refAngle2), refc.Z);
            }
            catch (Exception)
            {
                // Any failure, such as an index outside the list, is rethrown as this one generic
                // exception without the original as its inner exception.
                throw new Exception("cannot offset poly perimeter point.");
            }
        }

        /// <summary>
        /// Builds axes whose j points into the room against the first qualifying window's normal,
        /// flattened to plan. The origin is the first floor vertex. With no qualifying window, the
        /// face's own coordinate system is used.
        /// </summary>
        public CoordinateSystem GetAlignedCoordinateSystem()
        {
            Window win = Windows.Where(w => !w.Face.Normal.IsHorizontal()).FirstOrDefault();

            if(win == null)
            {
                return Face.CoordinateSystem;
            }

            Point3D o = Face.Vertecies[0];
            Vector k = new Vector(0, 0, 1);
            // Zeroing Z and renormalising keeps j horizontal even for a tilted window normal.
            Vector j = win.Face.Normal.Multiply(-1);
            j.Z = 0;
            j.Normalize();
            // j × k gives a right-handed set; for example, j = (0,1,0) and k = (0,0,1) give i =
            // (1,0,0).
            Vector i = j.Cross(k);
            return new CoordinateSystem(o, i, j, k);
        }
        
        /// <summary>
        /// After the base transform, contour face vertices are mapped into local coordinates as
        /// well, so the contours stay registered to the floor.
        /// </summary>
        public override void ToLocal(CoordinateSystem cs)
        {
            base.ToLocal(cs);

            if (ContourFaces.HasElement())
            {
                foreach (var contourFace in ContourFaces)
                {
                    if(!contourFace.Faces.HasNoElement())
                    {
                        foreach(var face in contourFace.Faces)
                        {
                            if (!face.Vertecies.HasNoElement())
                            {
                                for (int i = 0; i < face.Vertecies.Count; i++)
                                {
                                    face.Vertecies[i] = face.Vertecies[i].ToLocal(cs);
                                }

                                // Normal and area are recomputed from the moved vertices, so they
                                // match the new coordinates.
                                face.CalcNormal();
                                face.CalculateArea(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ToLocal: maps the contour faces back to world coordinates and refreshes their
        /// normals and areas.
        /// </summary>
        public override void ToWorld(CoordinateSystem cs)
        {
            base.ToWorld(cs);

            if (ContourFaces.HasElement())
            {
                foreach (var contourFace in ContourFaces)
                {
                    if (!contourFace.Faces.HasNoElement())
                    {
                        foreach (var face in contourFace.Faces)
                        {
                            if (!face.Vertecies.HasNoElement())
                            {
                                for (int i = 0; i < face.Vertecies.Count; i++)
                                {
                                    face.Vertecies[i] = face.Vertecies[i].ToWorld(cs);
                                }

                                face.CalcNormal();
                                face.CalculateArea(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Translates every geometric part the room owns by the same offset: windows, floor face,
        /// contour faces and the floor's inner faces. Null parts are skipped.
        /// </summary>
        public override void Transfer(double x, double y, double z)
        {
            if (this.Windows != null)
            {
                foreach (Window w in this.Windows)
                {
                    w.Transfer(x, y, z);
                }
            }

            if (this.Face != null)
                this.Face.Transfer(x, y, z);


            if (this.ContourFaces != null)
            {
                for (int i = 0; i < this.ContourFaces.Length; i++)
                {
                    if (this.ContourFaces[i].Faces.HasElement())
                    {
                        this.ContourFaces[i].Faces.ForEach(f => f.Transfer(x, y, z));
                    }
                }
            }

            if (this.Face != null && this.Face.InnerFaces.HasElement())
            {
                foreach (var face in this.Face.InnerFaces)
                {
                    face.Transfer(x, y, z);
                }
            }
        }

        /// <summary>
        /// Returns five slots. Slots 0 to 2 are left at int.MaxValue unless the calculation type
        /// sets them. Slot 2 is a legend index.
        /// </summary>
        public static int[] GetContourArrayIndex(CalculationType calcType, GROUPS group)
        {
            // The EXISTING group reads even indices and every other group reads the odd index next
            // to it.
            var colorOffset = group == GROUPS.EXISTING ? 0 : 1;

            //Sunpath Diagrams aren't shown
            var rValue = new int[] {colorOffset, colorOffset, 4, 0, colorOffset};

            //rValue[0] => indexReading, rValue[1] => valueReading, rValue[2] => legendDisplay

            rValue = new[] { int.MaxValue, int.MaxValue, int.MaxValue, colorOffset, colorOffset };

            // Slots 3 and 4 always keep the group offset. PointInTime, SGA and DI use
            // fixed indices that ignore the group.
            switch (calcType)
            {
                // For example, ROL in a non-existing group gives {1, 1, 4, 1, 1}.
                case CalculationType.ROL:
                case CalculationType.AMENITY:
                    rValue[0] = colorOffset; rValue[1] = colorOffset; rValue[2] = 4;
                    break;
                // For example, DD in the existing group gives {2, 2, 5, 0, 0}.
                case CalculationType.DD:
                    rValue[0] = colorOffset + 2; rValue[1] = colorOffset + 2; rValue[2] = 5;
                    break;
                // From here on, most types set only slot 1, leaving slots 0 and 2 at int.MaxValue.
                case CalculationType.DF:
                    rValue[1] = colorOffset + 6;
                    break;
                case CalculationType.SDA:
                    rValue[1] = colorOffset + 8;
                    break;
                case CalculationType.ASE:
                    rValue[1] = colorOffset + 10;
                    break;
                case CalculationType.View:
                    rValue[1] = colorOffset + 14;
                    break;
                case CalculationType.UDI:
                    rValue[1] = colorOffset + 12;
                    break;
                // Here slots 0 and 1 are identical for both groups.
                case CalculationType.PointInTime:
                    rValue[0] = rValue[1] = 16;
                    break;
                case CalculationType.SGA:
                    rValue[0] = rValue[1] = 17;
                    break;
                case CalculationType.DI:
                    rValue[0] = rValue[1] = 18;
                    break;
                case CalculationType.ROLDF:
                    rValue[1] = colorOffset + 19;
                    break;
                default:
                    //Others are not shown (sun light hours, area lux)
                    break;
            }
            return rValue;
        }

        /// <summary>
        /// Throws InvalidCastException when obj is not a Room. Ordering comes from CompareToEntity
        /// using the shared static sort tables.
        /// </summary>
        public int CompareTo(object obj)
        {
            Room toCompare = (Room)obj;
            return CompareToEntity(toCompare, Room.IdsSortRef, Room.AttributeSortRef, null, Room.SortByAttributeOrderIndex);
        }

        /// <summary>
        /// These key names are what the private constructor reads back, so renaming one would stop
        /// older files from loading that value.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stamps the running application's version, which the reading constructor compares
            // against to decide which keys exist.
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("geoAspect", this.GeoAspect, typeof(bool));
            info.AddValue("triangleVals", this.TriangleValues, typeof(List<Triangle>));
            info.AddValue("ceilingHeight", this.CeilingHeight, typeof(double));
            info.AddValue("surfaceReflectance", this.AvgSurfaceReflectance, typeof(double));
            info.AddValue("passRate", this.RequiredADF, typeof(double));
            info.AddValue("roomType", this.RoomType, typeof(string));
            info.AddValue("propertyType", this.PropertyType, typeof(string));
            info.AddValue("litAreas", this.LitAreas, typeof(Dictionary<CalculationType, double[]>));
            info.AddValue("surface_Area", this.SurfaceArea, typeof(double));
            info.AddValue("id", this.Name, typeof(string));
            info.AddValue("buildingName", this.BuildingName, typeof(string));
            info.AddValue("floorId", this.FloorName, typeof(string));
            info.AddValue("gridSpacing", this.GridSpacing, typeof(double));
            info.AddValue("overideSurfArea", this.OverideSurfArea, typeof(bool));
            info.AddValue("vscUsed", this.VSCUsed, typeof(double));
            info.AddValue("belowWPFactor", this.BelowWPFactor, typeof(double));
            info.AddValue("ceilingReflectance", this.CeilingReflectance, typeof(double));
            info.AddValue("wallReflectance", this.WallReflectance, typeof(double));
            info.AddValue("floorReflectance", this.FloorReflectance, typeof(double));
            info.AddValue("workPlaneHeights", this.WorkingPlaneHeights, typeof(Dictionary<CalculationType, double>));
            info.AddValue("sunlightSummer", this.SunlightSummer, typeof(float[]));
            info.AddValue("sunlightWinter", this.SunlightWinter, typeof(float[]));
            info.AddValue("desc", this.Description, typeof(string));

            //Keeps reference to original so that changes on the original can be done
            info.AddValue("floor", this.Face, typeof(Face));
            info.AddValue("wins", this.Windows, typeof(List<Window>));
            info.AddValue("winIDs", this.WinRefs, typeof(List<string>));
            info.AddValue("roomAttribute", this.RoomAttribute, typeof(bool));
            info.AddValue("SplitWindowCalc", this.SplitWindowCalc, typeof(bool));
            info.AddValue("AreaWeightedAvgReflectance", this.AreaWeightedAvgReflectance, typeof(bool));
            info.AddValue("RetainContours", this.RetainContours, typeof(bool));
            info.AddValue("CalculationsInfo", this.CalculationsInfo, typeof(Dictionary<CalculationType, string[]>));
        }

        /// <summary>
        /// Does not run the public constructor, so collections it would create start null here
        /// unless this code assigns them. Field initialisers such as DefaultBelowWPFactor still
        /// apply.
        /// </summary>
        private Room(SerializationInfo info, StreamingContext context)
        {
            // A missing version key is ignored, leaving FileVersion at whatever the base type set.
            try { this.FileVersion = (string)info.GetValue("FileVer", typeof(string)); } catch (Exception) { }
            this.GeoAspect = (bool)info.GetValue("geoAspect", typeof(bool));
            this.TriangleValues = (List<Triangle>)info.GetValue("triangleVals", typeof(List<Triangle>));
            this.CeilingHeight = (double)info.GetValue("ceilingHeight", typeof(double));
            this.AvgSurfaceReflectance = (double)info.GetValue("surfaceReflectance", typeof(double));
            this.RequiredADF = (double)info.GetValue("passRate", typeof(double));
            this.RoomType = (string)info.GetValue("roomType", typeof(string));
            this.SurfaceArea = (double)info.GetValue("surface_Area", typeof(double));
            this.Name = (string)info.GetValue("id", typeof(string));
            this.BuildingName = (string)info.GetValue("buildingName", typeof(string));
            this.FloorName = (string)info.GetValue("floorId", typeof(string));
            this.GridSpacing = (double)info.GetValue("gridSpacing", typeof(double));
            this.OverideSurfArea = (bool)info.GetValue("overideSurfArea", typeof(bool));
            this.VSCUsed = (double)info.GetValue("vscUsed", typeof(double));
            if (Helper.CompareVer(this.FileVersion, "1.2.9.1") >= 0)
            {
                this.BelowWPFactor = (double)info.GetValue("belowWPFactor", typeof(double));
                this.WallReflectance = (double)info.GetValue("wallReflectance", typeof(double));
                this.CeilingReflectance = (double)info.GetValue("ceilingReflectance", typeof(double));
                this.FloorReflectance = (double)info.GetValue("floorReflectance", typeof(double));
                this.RoomAttribute = (bool)info.GetValue("roomAttribute", typeof(bool));
            }
            else
            {
                this.FloorReflectance = 0.3;
                this.WallReflectance = 0.5;
                this.CeilingReflectance = 0.7;
                this.AvgSurfaceReflectance = 0.50;
                this.BelowWPFactor = this.DefaultBelowWPFactor;
            }

            // Ensures a dictionary exists, because the catch below adds entries to it.
            if (WorkingPlaneHeights == null)
                this.WorkingPlaneHeights = new Dictionary<CalculationType, double>();

            try
            {
                if (Helper.CompareVer(FileVersion, "1.4.0.1") >= 0)
                {
                    this.WorkingPlaneHeights = (Dictionary<CalculationType, double>)info.GetValue("workPlaneHeights", typeof(Dictionary<CalculationType, double>));
                }
                else if (Helper.CompareVer(FileVersion, "1.2.3.0") >= 0)
                    throw new Exception();
                else if (Helper.CompareVer(FileVersion, "1.2.2.0") == 0)
                {
                    // The single stored height is used for both ROL and DD.
                    this.WorkingPlaneHeights[CalculationType.ROL] = this.WorkingPlaneHeights[CalculationType.DD] = (double)info.GetValue("rolWorkPlaneHeight", typeof(double));
                }
                else
                {
                    // The first entry whose name contains "workPlaneHeight" supplies the height;
                    // any later matches are ignored.
                    SerializationInfoEnumerator ser = info.GetEnumerator();
                    while (ser.MoveNext())
                    {
                        if (ser.Name.Contains("workPlaneHeight"))
                        {
                            this.WorkingPlaneHeights[CalculationType.ROL] = this.WorkingPlaneHeights[CalculationType.DD] = (double)info.GetValue(ser.Name, typeof(double));
                            break;
                        }
                    }
                }
            }
            catch
            {
                // The same three heights as LoadDefaultValues. The dictionary is still empty when
                // this runs, so these Adds do not meet existing keys.
                this.WorkingPlaneHeights.Add(CalculationType.ROL, 0.8382);
                this.WorkingPlaneHeights.Add(CalculationType.DD, 0.85);
                this.WorkingPlaneHeights.Add(CalculationType.View, 1.2);
            }

            try
            {
                if (this.LitAreas == null)
                    this.LitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>();

                if (Helper.CompareVer(FileVersion, "1.4.0.2") >= 0)
                {
                    this.LitAreas = (Dictionary<CalculationType, DoubleArrayWrapper>)info.GetValue("litAreas", typeof(Dictionary<CalculationType, DoubleArrayWrapper>));
                }
                else if (Helper.CompareVer(FileVersion, "1.2.3.0") < 0)
                {
                    this.LitAreas[CalculationType.ROL] = new DoubleArrayWrapper((double[])info.GetValue("litArea", typeof(double[])));
                    this.LitAreas[CalculationType.DD] = new DoubleArrayWrapper((double[])info.GetValue("noSkyline", typeof(double[])));
                }
            }
            catch { }

            if (Helper.CompareVer(this.FileVersion, "1.0.9.6") >= 0)
            {
                try { PropertyType = info.GetString("propertyType"); }
                catch (System.Runtime.Serialization.SerializationException) { }
            }

            // If either key is missing, reading stops here; an array not yet assigned stays null.
            try
            {
                this.SunlightSummer = (float[])info.GetValue("sunlightSummer", typeof(float[]));
                this.SunlightWinter = (float[])info.GetValue("sunlightWinter", typeof(float[]));
            }
            catch { }

            // Descriptions exist only from 1.2.4.0.
            if (Helper.CompareVer(FileVersion, "1.2.4.0") >= 0)
            {
                Description = (string)info.GetValue("desc", typeof(string));
            }

            //Keeps reference to original so that changes on the original can be done
            this.Face = (Face)info.GetValue("floor", typeof(Face));
            // Unlike most optional values, floor and windows are read without a guard, so a stream
            // missing either key fails to load.
            this.Windows = (List<Window>)info.GetValue("wins", typeof(List<Window>));

            try
            {
                // These lookups are normally set by the public constructor, which this path skips,
                // so they are created here when absent.
                if (Texts == null)
                    Texts = new Dictionary<string, Text>();

                if (TextsId == null)
                    TextsId = new Dictionary<string, ID>();

                if (SolidId == null)
                    SolidId = new Dictionary<string, ID>();
            }
            catch { }

            SplitWindowCalc = true;
            RetainContours = AreaWeightedAvgReflectance = false;
            if (Helper.CompareVer(this.FileVersion, "1.4.0.0") >= 0)
            {
                this.SplitWindowCalc = (bool)info.GetValue("SplitWindowCalc", typeof(bool));
                this.AreaWeightedAvgReflectance = (bool)info.GetValue("AreaWeightedAvgReflectance", typeof(bool));
                this.RetainContours = (bool)info.GetValue("RetainContours", typeof(bool));
                if (Helper.CompareVer(this.FileVersion, "1.4.0.2") >= 0)
                {
                    this.CalculationsInfo = (Dictionary<CalculationType, string[]>)info.GetValue("CalculationsInfo", typeof(Dictionary<CalculationType, string[]>));
                }
            }
        }
    }
}
