/*
 * Loads, sorts and reloads amenities through a data-layer object made by a factory, and wraps the
 * longer queries in progress reports. It also works out an amenity's lit area from its grid
 * results. The contour calculation cuts iso-line segments across the room's triangles at a given
 * level and appends the perimeter pieces at or above that level. It then chains those segments
 * into faces and adds or subtracts each face's 2D area into the lit-area result. ClearResult,
 * WriteResults and the banding helpers reset, round and style those results, and Segment carries
 * the pieces from the cutting phase to the chaining phase.
 */
#region Imports ...
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Drawing;
using System.Runtime.InteropServices;

using DrasaVan.DataAccessLayer;
using MathNet.Numerics.LinearAlgebra;
using BridaNex;

using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;
using static DrasaVan.Notification.Events;
using DrasaVan.BusinessLayer;
using System.Runtime.InteropServices.ComTypes;

using System.Xml.XPath;
using System.Xml.Linq;

using System.ServiceModel;


using MathNet.Numerics.LinearAlgebra.Solvers;


using DrasaVan.BusinessLayer.Settings;

using System.Globalization;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

#endregion

namespace DrasaVan.BusinessLayer 
{
    public class AmenityBll : RoomBll
    {
        #region Attributes ...
        /// <summary>
        /// Created in the constructor only when createDataAccessObj is true, and left null when the
        /// factory object is not an IAmenityDal; of the query methods only GetAll checks it for
        /// null.
        /// </summary>
        protected IAmenityDal amenityDal;
        /// <summary>
        /// Static, so the id order is shared by every AmenityBll; PrepareSortParameters fills it
        /// lazily, and the instance property below reads and replaces this same shared list.
        /// </summary>
        private static List<String> amenityIdsSortRef = new List<string>();
        public List<String> AmenityIdsSortRef { get { return amenityIdsSortRef; } set { amenityIdsSortRef = value; } }

        /// <summary>
        /// Recomputed on each read from the shared id list with "A" as the second argument, so its
        /// value follows whatever PrepareSortParameters has loaded.
        /// </summary>
        public static String AmenityNamePrefix { get { return BllBase.GetPrefixFromList(amenityIdsSortRef, "A"); } }
        /// <summary>
        /// Unlike the sort list, this list belongs to each instance; the property hands out the
        /// list object itself, so a caller that changes it changes this instance's state.
        /// </summary>
        public List<string> AmenityAttributes { get { return this.attributes; } set { this.attributes = value; } }

        private List<string> attributes = new List<string>();
        #endregion

        #region Constructors ...
        /// <summary>
        /// Passing false leaves amenityDal null, and the base constructor receives the same flag.
        /// </summary>
        public AmenityBll(bool createDataAccessObj = true): base(createDataAccessObj)
        {
          
            if (createDataAccessObj)
            {
                // The as cast yields null instead of throwing when the factory returns another
                // type, which the check below guards.
                this.amenityDal = DataLayerFactory.CreateDalInstance("Amenity") as IAmenityDal;
                if (this.amenityDal != null)
                {
                    // Ties this object's handlers to the DAL's event source; the finalizer removes
                    // them again.
                    this.amenityDal.EntityEvents.EntityAdded += new EntityAddedHandler(EntityEvents_EntityAdded);
                    this.amenityDal.EntityEvents.DALError += new DALErrorHandler(EntityEvents_DALError);
                }
            }
        }
        /// <summary>
        /// Removal with freshly created delegates works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        ~AmenityBll()
        {            
            if (this.amenityDal != null)
            {
                this.amenityDal.EntityEvents.EntityAdded -= new EntityAddedHandler(EntityEvents_EntityAdded);
                this.amenityDal.EntityEvents.DALError -= new DALErrorHandler(EntityEvents_DALError);
            }
        }
        #endregion

        #region Methods ...        
        /// <summary>
        /// The argument is not passed on; the base is prepared with index 0. The id list is loaded
        /// from the AmenityName parameter map only when it holds no elements, so later changes to
        /// that map are not seen while the static list stays filled, but the index dictionary is
        /// rebuilt on every call.
        /// </summary>
        public override void PrepareSortParameters(int sortByAttributeOrderIndex = 0)
        {
            base.PrepareSortParameters(0);
           
            if(amenityIdsSortRef.HasNoElement()) { amenityIdsSortRef = GetParameterList(ParameterMapName.AmenityName); }
            Amenity.IdsSortRef = CreateDictionaryWithIndexesFromList(amenityIdsSortRef);
        }
        /// <summary>
        /// Sorts in place with the default comparer for Amenity, after refreshing
        /// Amenity.IdsSortRef so that the comparison sees the current id order; a list with no
        /// elements returns before any preparation.
        /// </summary>
        public void Sort(List<Amenity> amnts)
        {
            if (amnts.HasNoElement())
            {
                return;
            }
            this.PrepareSortParameters();
            amnts.Sort();
        }
        public Face GetAmenityFace(Amenity amenity)
        {
            return this.amenityDal.GetAmenityFace(amenity);
        }
        /// <summary>
        /// Starts progress with twice the "AG_All" group count as the total job number, queries the
        /// group, then reports completion with null arguments. The count runs its own query through
        /// GroupBll before the amenity query.
        /// </summary>
        public List<Amenity> GetBy(string groupId)
        {
            ReportArgs.Message = "searching amenities";
            ReportArgs.TotalJobs = GetAllCount() * 2;
            OnReportStarted(ReportArgs);
            
            List<Amenity> amnts = amenityDal.SelectByGroup(groupId);

            OnReportCreated(null);
            return amnts;
        }
        /// <summary>
        /// Uses the same progress bracket as GetBy, but the total is the plain group count.
        /// </summary>
        public List<Amenity> GetAll()
        {
            ReportArgs.Message = "searching amenities";
            ReportArgs.TotalJobs = GetAllCount();
            OnReportStarted(ReportArgs);

            // The progress start has already been reported here, so with no data layer the method
            // reports completion and returns an empty list.
            if (this.amenityDal == null)
            {
                OnReportCreated(null);
                return new List<Amenity>();
            }
            
            List<Amenity> amnts = this.amenityDal.SelectAll();

            OnReportCreated(null);

            return amnts;            
        }
        /// <summary>
        /// Returns whatever single amenity SelectLucky yields; GetModelSampleCoordinate uses it as
        /// a sample of the model.
        /// </summary>
        public Amenity GetLucky()
        {            
            Amenity amnt = amenityDal.SelectLucky();
            
            return amnt;
        }
        public ID[] GetPreSelected()
        {
            return amenityDal.GetPreSelected();   
        }
        /// <summary>
        /// Unlike the other queries, this one passes ReportArgs to the completion report. The
        /// message carries either the fetched count, e.g. "3 amenities fetched.", or "Amenity not
        /// found." when the result has no elements.
        /// </summary>
        public List<Amenity> GetBy (String buildingId, String floorId, String amenityId)
        {
            ReportArgs.Message = "searching amenities";
            ReportArgs.TotalJobs = GetAllCount();
            OnReportStarted(ReportArgs);

            List<Amenity> amnts = this.amenityDal.SelectBy(buildingId, floorId, amenityId);
            ReportArgs.Message = amnts.HasElement() ? string.Format("{0} amenities fetched.", amnts.Count) : "Amenity not found.";
            OnReportCreated(ReportArgs);

            return amnts;
        }
        /// <summary>
        /// The result is a set, so duplicate names appear once.
        /// </summary>
        public HashSet<String> GetNamesBy (String buildingId, String floorId, String winId)
        {
            HashSet<String> amenityNames = amenityDal.SelectNamesBy(buildingId, floorId, winId);
            return amenityNames;
        }
        /// <summary>
        /// A null list returns null without touching the DAL; otherwise the list the DAL returns,
        /// with true passed as its second argument, is what the caller gets.
        /// </summary>
        public List<Amenity> Reload(List<Amenity> amnts)
        {
            if(amnts == null) { return null; }
            List<Amenity> updatedAmenities = this.amenityDal.Reload(amnts, true);
            return updatedAmenities;
        }        
        public Amenity GetById (String buildingId, String floorId, String amenityId)
        {
            return this.amenityDal.SelectById(buildingId, floorId, amenityId);
        }
        /// <summary>
        /// Uses the first vertex of one amenity's face as a sample coordinate, and returns null
        /// when there is no amenity, no face or no vertex.
        /// </summary>
        public override Point3D GetModelSampleCoordinate()
        {
            Amenity lucky = this.GetLucky();
            
            if (lucky != null && lucky.Face != null && lucky.Face.Vertecies.HasElement())
            {
                return lucky.Face.Vertecies[0];
            }
            return null;            
        }
        /// <summary>
        /// For each room it sets the chosen group's lit-area result to -1, resets the fill contour
        /// id list (and the hatch list when clearHatch is set) to a single ID("0"), and stamps the
        /// calculation info.
        /// </summary>
        public override void ClearResult(List<Room> rooms, CalculationType calcType, GROUPS group, Regulations regulation, bool clearHatch = true, bool clearPrev = true)
        {
            // Index 1 of this array is the fill contour slot and index 2 the hatch slot; the
            // contour method reads indexes 0 and 4 of the same array.
            int[] arrIndex = Room.GetContourArrayIndex(calcType, group);
            int fillContourIndex = arrIndex[1];
            int hatchContourIndex = arrIndex[2];

            foreach (Room room in rooms)
            {
                // Result slot 0 belongs to the existing group and slot 1 to the proposed one; BOTH
                // resets the two.
                if (group == GROUPS.EXISTING || group == GROUPS.BOTH) { room.LitAreas[calcType].Result[0] = -1; }
                if (group == GROUPS.PROPOSED || group == GROUPS.BOTH) { room.LitAreas[calcType].Result[1] = -1; }

                if (room.ContourIds.HasElement())
                {
                    room.ContourIds[fillContourIndex].Ids.Clear(); room.ContourIds[fillContourIndex].Ids.Add(new ID("0"));
                    if (clearHatch) { room.ContourIds[hatchContourIndex].Ids.Clear(); room.ContourIds[hatchContourIndex].Ids.Add(new ID("0")); }
                }
                // The record holds the current local time, the assembly version and an empty third
                // entry.
                room.CalculationsInfo[calcType] = new string[] { DateTime.Now.ToString(), Helper.GetAssemblyVersion(), "" };
            }
        }
        /// <summary>
        /// Works out one room's lit area at contour_Value. It resets the result slot to 0, cuts
        /// iso-line segments from every triangle, appends the perimeter pieces at or above the
        /// level, and chains the segments into faces. Each face's 2D area is added into or
        /// subtracted from LitAreas[calcType].Result, and the faces are stored in ContourFaces at
        /// the slot chosen by GetContourArrayIndex.
        /// </summary>
        public override void CalculateContourWithoutRefinment(Room room, double contour_Value, CalculationType calcType, GROUPS group)
        {
            Room roomGround = room;
            CoordinateSystem roomCsWorldWcs = null;

            // When the face normal is not horizontal, the work is done on a clone moved into the
            // face's own coordinate system, so the original room only receives the faces and the
            // total in the finally block. The cast requires the room to be an Amenity in that
            // case.
            if (!room.Face.Normal.IsHorizontal())
            {                
                roomGround = Helper.CloneObject(((Amenity)room));
                roomCsWorldWcs = roomGround.Face.CoordinateSystem;

                roomGround.ToLocal(roomCsWorldWcs);
            }

            // Index 0 picks the contour face slot and index 4 the result slot. The result slot
            // also indexes each grid point's Results and gridNext's two-entry Results array below,
            // so it must be 0 or 1.
            int[] arrIndex = Room.GetContourArrayIndex(calcType, group);
            int contourArrayIndex = arrIndex[0];
            int resultArrayIndex = arrIndex[4];
            int numberSegs = 0;
            double P1_value = 0;
            double Tri_value1 = 0;
            double Tri_value2 = 0;
            double Tri_value3 = 0;
            int counter_x1 = 0;
            double u = 0;
            bool allIsoLinesClosed = false;
            double tempValueStore1 = 0;
            Point3D[] p_Intersect_Temp = new Point3D[] { new Point3D(), new Point3D(), new Point3D() };
            List<Segment> segmentList = new List<Segment>();

            // Every face vertex built below is placed at this height.
            double calcHeight = roomGround.CalculationHeight;

            try
            {
                // The total starts at 0, and only face areas are added into it or subtracted from
                // it afterwards.
                roomGround.LitAreas[calcType].Result[resultArrayIndex] = 0;

                //Start with contour value
                tempValueStore1 = contour_Value;


                // Perimeter points come first, so perimeter point i is gridPoints[i]; triangle
                // corner indices A, B and C refer to this combined order.
                GridPoint[] gridPoints = roomGround.PerimeterGridPoints.ToArray().Concat(roomGround.AreaGridPoints.ToArray()).ToArray();
                int triangleCounter = 0;
                //Start Triangle loop
                foreach (Triangle triangle in roomGround.TriangleValues)
                {
                    //Value for triangle     
                    Tri_value1 = gridPoints[triangle.B].Results[resultArrayIndex] - gridPoints[triangle.A].Results[resultArrayIndex]; //Value between the points  
                    // Each difference runs along one edge (B minus C for side 2, C minus A for
                    // side 3), matching the start corner of the interpolation below.
                    Tri_value2 = gridPoints[triangle.B].Results[resultArrayIndex] - gridPoints[triangle.C].Results[resultArrayIndex];
                    Tri_value3 = gridPoints[triangle.C].Results[resultArrayIndex] - gridPoints[triangle.A].Results[resultArrayIndex];
                    // counter_x1 counts this triangle's crossings and picks the slot of
                    // p_Intersect_Temp to fill; the three slots are reused from one triangle to
                    // the next.
                    counter_x1 = 0;

                    //Triangular Interpolation (For Triangle Side 1) (A-B)                
                    if ((Math.Abs(Tri_value1) > 0.00000001))
                    {
                        // u is the fraction along A-B at which the value equals the level. For A =
                        // 100, B = 300 and level 150, u = -(100 - 150) / 200 = 0.25, a quarter of
                        // the way along. A u outside 0..1 means the level is not reached on this
                        // edge, and near-zero differences are skipped before any division.
                        u = -(gridPoints[triangle.A].Results[resultArrayIndex] - tempValueStore1) / Tri_value1;
                        if ((u >= 0) & (u <= 1))
                        {
                            p_Intersect_Temp[counter_x1].X = gridPoints[triangle.A].Point.X + u * (gridPoints[triangle.B].Point.X - gridPoints[triangle.A].Point.X);
                            p_Intersect_Temp[counter_x1].Y = gridPoints[triangle.A].Point.Y + u * (gridPoints[triangle.B].Point.Y - gridPoints[triangle.A].Point.Y);
                            p_Intersect_Temp[counter_x1].Z = tempValueStore1;
                            counter_x1 = counter_x1 + 1;
                        }
                    }

                    //Triangular Interpolation (For Triangle Side 2) (C-B)
                    if ((Math.Abs(Tri_value2) > 0.00000001))
                    {
                        // Side 2 runs from C toward B, so u is measured from C.
                        u = -(gridPoints[triangle.C].Results[resultArrayIndex] - tempValueStore1) / Tri_value2;
                        if ((u >= 0) & (u <= 1))
                        {
                            p_Intersect_Temp[counter_x1].X = gridPoints[triangle.C].Point.X + u * (gridPoints[triangle.B].Point.X - gridPoints[triangle.C].Point.X);
                            p_Intersect_Temp[counter_x1].Y = gridPoints[triangle.C].Point.Y + u * (gridPoints[triangle.B].Point.Y - gridPoints[triangle.C].Point.Y);
                            p_Intersect_Temp[counter_x1].Z = tempValueStore1;
                            counter_x1 = counter_x1 + 1;
                        }
                    }

                    //Triangular Interpolation (For Triangle Side 3) (A-C)
                    if ((Math.Abs(Tri_value3) > 0.00000001))
                    {
                        // Side 3 runs from A toward C, so u is measured from A again.
                        u = -(gridPoints[triangle.A].Results[resultArrayIndex] - tempValueStore1) / Tri_value3;
                        if ((u >= 0) & (u <= 1))
                        {
                            p_Intersect_Temp[counter_x1].X = gridPoints[triangle.A].Point.X + u * (gridPoints[triangle.C].Point.X - gridPoints[triangle.A].Point.X);
                            p_Intersect_Temp[counter_x1].Y = gridPoints[triangle.A].Point.Y + u * (gridPoints[triangle.C].Point.Y - gridPoints[triangle.A].Point.Y);
                            p_Intersect_Temp[counter_x1].Z = tempValueStore1;
                            counter_x1 = counter_x1 + 1;
                        }
                    }

                    // Two crossings give one iso-line piece across the triangle. Three appear when
                    // the level passes exactly through a corner, because both edges meeting there
                    // report it. A single crossing, a corner only touched, gives no segment.
                    if ((counter_x1 == 2 | counter_x1 == 3))
                    {
                        if ((counter_x1 == 3))
                        {
                            // When the duplicated corner fills slots 0 and 1, slot 2 is moved into
                            // slot 1 so that the segment joins two distinct points.
                            if (p_Intersect_Temp[0].Equal(p_Intersect_Temp[1]))
                            {
                                p_Intersect_Temp[1].X = p_Intersect_Temp[2].X;
                                p_Intersect_Temp[1].Y = p_Intersect_Temp[2].Y;
                                p_Intersect_Temp[1].Z = p_Intersect_Temp[2].Z;
                            }
                        }

                        Segment seg = new Segment()
                        {
                            P1 = new Point3D(),
                            P2 = new Point3D(),
                            Used = false
                        };

                        // Only X and Y are copied; the segment points keep the Z of a new Point3D.
                        seg.P1.X = p_Intersect_Temp[0].X;
                        seg.P1.Y = p_Intersect_Temp[0].Y;

                        seg.P2.X = p_Intersect_Temp[1].X;
                        seg.P2.Y = p_Intersect_Temp[1].Y;

                        // The triangle number later picks a sample point next to this segment for
                        // the inside/outside test.
                        seg.TriangleNumber = triangleCounter;

                        segmentList.Add(seg);                        
                    }

                    triangleCounter++;
                } //End of Triangle Loop

                bool allZeroSegments = true;
                //Start Perimeter Analysis
                foreach (GridPoint point in roomGround.PerimeterGridPoints)
                {
                    if (point.Results[resultArrayIndex] < tempValueStore1)
                    {
                        allZeroSegments = false;
                        break;
                    }
                }
                // A single triangle segment (a corner triangle) is closed by the perimeter pieces
                // the walk adds. With none, faces are built only when the whole perimeter is at or
                // above the level.
                if ((segmentList.Count > 0 | allZeroSegments))
                {
                    bool pointInZeroZone = true;
                    int p1_Index = 0;
                    int p2_Index = 0;
                    double pointOnSegValue = 0;
                    Point3D p1_Perimeter = new Point3D();
                    Point3D p2_Perimeter = new Point3D();
                    Point3D p_Intersect_Perimeter;
                    // P1_value holds the previous perimeter point's value, starting with point 0.
                    P1_value = roomGround.PerimeterGridPoints[0].Results[resultArrayIndex];

                    // Each perimeter edge is visited once as (previous, current): (0,1), (1,2) and
                    // so on up to (n-2,n-1), and the last pass closes the ring with (n-1,0). For n
                    // = 4, the p2_Index/p1_Index pairs are 0/1, 1/2, 2/3 and 3/0.
                    for (int perimeterPointCount = 1; perimeterPointCount <= roomGround.PerimeterGridPoints.Count; perimeterPointCount++)
                    {
                        if (perimeterPointCount == roomGround.PerimeterGridPoints.Count)
                        {
                            p1_Index = 0;
                            p2_Index = roomGround.PerimeterGridPoints.Count - 1;
                        }
                        else
                        {
                            p1_Index = perimeterPointCount;
                            p2_Index = perimeterPointCount - 1;
                        }
                        // Rising crossing, with the previous point below the level and the current
                        // point above it. The fraction is measured from the previous point:
                        // previous 100, current 300 and level 150 give 0.25. The segment runs from
                        // the crossing to the current point, the part of the edge at or above the
                        // level.
                        if (roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex] > contour_Value & P1_value < contour_Value)
                        {
                            pointInZeroZone = true;                                
                            pointOnSegValue = (contour_Value - P1_value) / (roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex] - P1_value);

                           
                            p1_Perimeter.X = roomGround.PerimeterGridPoints[p2_Index].Point.X;
                            p1_Perimeter.Y = roomGround.PerimeterGridPoints[p2_Index].Point.Y;                                
                            p1_Perimeter.Z = 0;
                            p2_Perimeter.X = roomGround.PerimeterGridPoints[p1_Index].Point.X;
                            p2_Perimeter.Y = roomGround.PerimeterGridPoints[p1_Index].Point.Y;
                            p2_Perimeter.Z = 0;

                            p_Intersect_Perimeter = PolarInterpolatePoint(p1_Perimeter, p2_Perimeter, pointOnSegValue);
                            
                            // Segments made from perimeter crossings keep TriangleNumber -1.
                            Segment seg = new Segment();
                                seg.P1 = new Point3D();
                                seg.P2 = new Point3D();
                                seg.P1.X = p_Intersect_Perimeter.X;
                                seg.P1.Y = p_Intersect_Perimeter.Y;
                                seg.P2.X = roomGround.PerimeterGridPoints[p1_Index].Point.X;
                                seg.P2.Y = roomGround.PerimeterGridPoints[p1_Index].Point.Y;
                                seg.Used = false;
                            segmentList.Add(seg);
                         }
                         else if ((roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex] < contour_Value & P1_value > contour_Value))
                         {
                            // Falling crossing: the fraction is measured from the current point,
                            // e.g. previous 300, current 100 and level 150 give (150 - 100) / (300
                            // - 100) = 0.25. The segment runs from the previous point to the
                            // crossing, again the part at or above the level.
                            pointInZeroZone = false;
                            pointOnSegValue = (contour_Value - roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex]) / (P1_value - roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex]);

                         
                            p1_Perimeter.X = roomGround.PerimeterGridPoints[p2_Index].Point.X;
                            p1_Perimeter.Y = roomGround.PerimeterGridPoints[p2_Index].Point.Y;
                            p1_Perimeter.Z = 0;
                            p2_Perimeter.X = roomGround.PerimeterGridPoints[p1_Index].Point.X;
                            p2_Perimeter.Y = roomGround.PerimeterGridPoints[p1_Index].Point.Y;
                            p2_Perimeter.Z = 0;

                            p_Intersect_Perimeter = PolarInterpolatePoint(p2_Perimeter, p1_Perimeter, pointOnSegValue);

                            
                            Segment seg = new Segment();
                                seg.P1 = new Point3D();
                                seg.P2 = new Point3D();
                                seg.P1.X = roomGround.PerimeterGridPoints[p2_Index].Point.X;
                                seg.P1.Y = roomGround.PerimeterGridPoints[p2_Index].Point.Y;
                                seg.P2.X = p_Intersect_Perimeter.X;
                                seg.P2.Y = p_Intersect_Perimeter.Y;
                                seg.Used = false;
                            segmentList.Add(seg);                            
                        }                           
                        else if ((roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex] >= contour_Value & P1_value >= contour_Value) & pointInZeroZone)
                        {
                            // Whole edges at or above the level are added only while
                            // pointInZeroZone is set, that is after a rising crossing, or before
                            // any crossing since the flag starts true.
                            Segment seg = new Segment();
                                seg.P1 = new Point3D();
                                seg.P2 = new Point3D();
                                seg.P1.X = roomGround.PerimeterGridPoints[p2_Index].Point.X;
                                seg.P1.Y = roomGround.PerimeterGridPoints[p2_Index].Point.Y;
                                seg.P2.X = roomGround.PerimeterGridPoints[p1_Index].Point.X;
                                seg.P2.Y = roomGround.PerimeterGridPoints[p1_Index].Point.Y;
                                seg.Used = false;
                            segmentList.Add(seg);

                            // Unlike crossing segments, a whole edge is given the triangle that
                            // GetTriangleNumber finds for its two perimeter indices.
                            if (this.GetTriangleNumber(roomGround, p2_Index, p1_Index) >= 0)
                            {
                                segmentList[segmentList.Count - 1].TriangleNumber = this.GetTriangleNumber(roomGround, p2_Index, p1_Index);
                            }
                            else
                            {
                                // A boundary point with no triangle at all stops the whole
                                // calculation. The lit area is left at the partial total summed so
                                // far.
                                ErrorArg.ErrorMessage = "Error in triangle number";
                                OnError(this, ErrorArg);
                                return;
                            }                            
                        }
                        else if (roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex] == contour_Value & P1_value < contour_Value & pointInZeroZone)
                        {
                            // A point lying exactly on the level matches neither crossing case;
                            // these branches only carry the zone flag across it. Rising onto the
                            // level keeps the flag set, and leaving the level downward clears it.
                            pointInZeroZone = true;
                        }
                        else if (roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex] < contour_Value & P1_value == contour_Value & pointInZeroZone)
                        {
                            pointInZeroZone = false;
                        }

                        // Moves the current value into P1_value for the next edge.
                        P1_value = roomGround.PerimeterGridPoints[p1_Index].Results[resultArrayIndex];

                    }

                    //End of Perimeter Analysis

                    roomGround.ContourFaces[contourArrayIndex].Faces = new List<Face>();

                    
                    int faceCounter = 0;
                    int zeroSegmentCount = -1;
                    // A scratch sample point reused for every face; its two-entry Results array
                    // holds the sample value in the result slot.
                    GridPoint gridNext = new GridPoint();
                    gridNext.Results = new double[2];
                    
                    // Each pass builds one face from the first unused segment and sets
                    // allIsoLinesClosed. A pass that finds no unused segment leaves the flag false
                    // and ends the loop. The seed is marked used each time, so there are at most
                    // one more pass than there are segments.
                    do //(loop if there is an island, no perimeter connected zero area )
                    {
                        allIsoLinesClosed = false;
                        zeroSegmentCount = zeroSegmentCount + 1;

                        //Create New faces...
                        for (numberSegs = 0; numberSegs < segmentList.Count; numberSegs++)
                        {
                            // Triangle segments were appended before perimeter segments, so seeds
                            // come from them first; a seed needs a triangle number of 0 or more
                            // for the lookups below.
                            if ((segmentList[numberSegs].Used == false))
                            {
                                segmentList[numberSegs].Used = true;
                                int finalIndexNextPoint = 1;                                
                                int finalIndexFromPoint = 1;

                                Point3D nextPoint = new Point3D();
                                List<Point3D> ordPointsNext = new List<Point3D>();
                                List<Point3D> ordPointsFrom = new List<Point3D>();

                                // The chain grows twice: forward from P2 into ordPointsNext, which
                                // starts as [P1, P2], and backward from P1 into ordPointsFrom,
                                // which starts as [P2, P1]. After each GetNextVertex call, the ref
                                // index is read as the last used position in that list.
                                nextPoint.X = segmentList[numberSegs].P2.X;
                                nextPoint.Y = segmentList[numberSegs].P2.Y;

                                ordPointsNext.Add(new Point3D(segmentList[numberSegs].P1.X, segmentList[numberSegs].P1.Y, 0));
                                ordPointsNext.Add(new Point3D(segmentList[numberSegs].P2.X, segmentList[numberSegs].P2.Y, 0));

                                // Corners A, B and C of the seed's triangle are read with their
                                // result values as Z, to build a sample point inside that
                                // triangle.
                                p1_Perimeter.X = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].A].Point.X;
                                p1_Perimeter.Y = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].A].Point.Y;
                                p1_Perimeter.Z = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].A].Results[resultArrayIndex];

                                p2_Perimeter.X = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].B].Point.X;
                                p2_Perimeter.Y = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].B].Point.Y;
                                p2_Perimeter.Z = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].B].Results[resultArrayIndex];
                                Point3D point3DMidPoint = new Line(p1_Perimeter, p2_Perimeter).MidPoint;


                                p1_Perimeter.X = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].C].Point.X;
                                p1_Perimeter.Y = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].C].Point.Y;
                                p1_Perimeter.Z = gridPoints[roomGround.TriangleValues[segmentList[numberSegs].TriangleNumber].C].Results[resultArrayIndex];

                                // The sample is the midpoint of the A-B midpoint and C, so its Z
                                // is 0.25·A + 0.25·B + 0.5·C. For A = 100, B = 200 and C = 300
                                // that is 225, the value compared with the level below.
                                gridNext.Point = new Line(point3DMidPoint, p1_Perimeter).MidPoint.ToLightVector();
                                gridNext.Results[resultArrayIndex] = gridNext.Point.Z;

                                GetNextVertex(nextPoint, segmentList, ordPointsNext, ref finalIndexNextPoint);

                                nextPoint.X = segmentList[numberSegs].P1.X;
                                nextPoint.Y = segmentList[numberSegs].P1.Y;                                

                                List<Point3D> tempList = new List<Point3D>();

                                ordPointsFrom.Add(new Point3D(segmentList[numberSegs].P2.X, segmentList[numberSegs].P2.Y, 0));
                                ordPointsFrom.Add(new Point3D(segmentList[numberSegs].P1.X, segmentList[numberSegs].P1.Y, 0));
                                
                                GetNextVertex(nextPoint, segmentList, ordPointsFrom, ref finalIndexFromPoint);
                                // If the backward chain went past P1, the loop is built from the
                                // backward points at indexes finalIndexFromPoint down to 2,
                                // followed by the forward points at indexes 1 to
                                // finalIndexNextPoint. Otherwise the forward list from index 0 is
                                // used alone.
                                if ((finalIndexFromPoint > 1))
                                {
                                    int c = -1;
                                    for (int j = finalIndexFromPoint; j >= 2; j += -1)
                                    {
                                        c = c + 1;
                                        tempList.Add(ordPointsFrom[j]);
                                    }
                                    for (int j = 1; j <= finalIndexNextPoint; j++)
                                    {
                                        c = c + 1;
                                        tempList.Add(ordPointsNext[j]);
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j <= finalIndexNextPoint; j++)
                                    {
                                        tempList.Add(ordPointsNext[j]);
                                    }
                                }
                                
                                bool contourClosed;
                                triangleCounter = -1;
                                // X and Y come from the chained points, and every vertex is lifted
                                // to the calculation height.
                                var endPoints = new Point3D[tempList.Count];
                                for (int i = 0; i < tempList.Count; i++) 
                                {
                                    endPoints[i] = new Point3D(tempList[i].X, tempList[i].Y, calcHeight);
                                }
                                var face3d = new Face(endPoints.ToList());
                                // A face with fewer than three points gets the room's normal
                                // before MakeClockWise; after its area is taken, every face is
                                // given a clone of the room's normal.
                                if(endPoints.Count() < 3)
                                {
                                    face3d.Normal = (Vector) roomGround.Face.Normal.Clone();
                                }
                                face3d.MakeClockWise();
                                face3d.Elevation = calcHeight;
                                face3d.Area = face3d.CalculateArea2D();                                
                                face3d.Normal = (Vector)roomGround.Face.Normal.Clone();

                                // Faces of 0.01 or less are not stored, but their area still
                                // counts toward the total below.
                                if(face3d.Area > 0.01)
                                {
                                    faceCounter++;
                                    roomGround.ContourFaces[contourArrayIndex].Faces.Add(face3d);
                                }
                            
                                // Compares the first point with the one at index
                                // finalIndexNextPoint, within 0.00001 in X or Y. A mismatch marks
                                // the face open and writes a message into ErrorArg without raising
                                // OnError, and the face is still counted.
                                if (Math.Abs(tempList[0].X - tempList[finalIndexNextPoint].X) > 0.00001 | Math.Abs(tempList[0].Y - tempList[finalIndexNextPoint].Y) > 0.00001)
                                {
                                    face3d.Closed = false;
                                    ErrorArg.ErrorMessage = "Contour closing Error";
                                }

                                face3d.Color = Color.Empty;                                
                                
                                // The sample point decides the sign. If it is inside the face with
                                // a value below the level, or outside with a value above it, the
                                // area is subtracted; in every other case it is added. For
                                // example, a face of area 12 whose sample lies inside at 225 with
                                // level 250 lowers the total by 12.
                                contourClosed = face3d.IsWithin(new Point3D(gridNext.Point.X, gridNext.Point.Y, 0));
                                if ((contourClosed & gridNext.Results[resultArrayIndex] < contour_Value) || (contourClosed == false & gridNext.Results[resultArrayIndex] > contour_Value))
                                {
                                    roomGround.LitAreas[calcType].Result[resultArrayIndex] = roomGround.LitAreas[calcType].Result[resultArrayIndex] - face3d.Area;
                                    if (resultArrayIndex == 0)
                                    {
                                        face3d.Color = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.RolExisting);
                                    }
                                    else
                                    {
                                        face3d.Color = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.RolProposed);
                                    }
                                }
                                else
                                {
                                    roomGround.LitAreas[calcType].Result[resultArrayIndex] = roomGround.LitAreas[calcType].Result[resultArrayIndex] + face3d.Area;
                                }


                                face3d.Color = Color.Empty;

                                // Setting the flag and breaking restarts the scan from the first
                                // segment for the next face.
                                allIsoLinesClosed = true;
                                break;
                                
                            }                            
                        }
                    } while (allIsoLinesClosed);                    
                }
            }
            catch (Exception ex)
            {
                // The message is kept in ErrorArg and logged before the exception leaves the
                // method, and the finally block runs as it propagates.
                this.ErrorArg.ErrorMessage = ex.Message;
                Helper.Logger.Log(ex);
                throw ex;
            }            
            finally
            {
                // Runs on normal exit, on the early return and on an exception, so a transformed
                // room receives whatever faces and total exist at that point. The clone goes back
                // to world coordinates before its contour face entry is assigned to the original
                // room.
                if(roomCsWorldWcs != null)
                {
                    roomGround.ToWorld(roomCsWorldWcs);
                    room.ContourFaces[contourArrayIndex] = roomGround.ContourFaces[contourArrayIndex];
                    room.LitAreas[calcType].Result[resultArrayIndex] = roomGround.LitAreas[calcType].Result[resultArrayIndex];
                }
            } 
        }

        /// <summary>
        /// Joins four parts with underscores. For layerid "L1", group PROPOSED and factor 2.9, the
        /// result is "L1_Amenity_ProposedLitArea_2", since the int cast drops the fraction.
        /// </summary>
        public override string GetContourColorBandingLayername(string layerid, GROUPS gr, CalculationType calctype, decimal factor)
        {
            // The fixed en-US culture makes the title-casing of the group name independent of the
            // current culture.
            CultureInfo EN_us =  new CultureInfo("en-US", false);
            return String.Join("_", layerid, "Amenity", EN_us.TextInfo.ToTitleCase(gr.ToString().ToLower()) + "LitArea", (int)factor);
        }

        public override System.Drawing.Color[] GetContourColorBandingMinMax(CalculationType calcType)
        {
            // Both colours are read as ARGB integers from the project details, minimum first and
            // maximum second.
            return new System.Drawing.Color[] {System.Drawing.Color.FromArgb(ProjectDetails.Instance.AmenityColorBandingMin),
                                                                System.Drawing.Color.FromArgb(ProjectDetails.Instance.AmenityColorBandingMax)}; 
        }

        public override bool EnabledContourColorBanding(CalculationType calcType)
        {
            return DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.AmenityColorBanding;
        }

        /// <summary>
        /// Reads the pass factor of the BRE amenity criterion and raises a negative one to 0. The
        /// cast requires GetAssessmentCriteria to return an AMENITYBRECriterion for that pair.
        /// </summary>
        public override double GetCalculationFactor (CalculationType calcType)
        {
            return Math.Max(0, ((AMENITYBRECriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.AMENITY, Regulations.BRE)).PassFactor);
        }

        /// <summary>
        /// Returns minimum, maximum and step in that order, each raised to 0 if negative. If
        /// reading the project details throws, all three entries fall back to one fixed value.
        /// </summary>
        public override double[] GetCalculationFactorRange(CalculationType calcType)
        {
            double[] CalculationFactorRange = null;
            try
            {
                CalculationFactorRange = new double[3]
{ Math.Max(0, ProjectDetails.Instance.AmenityMinFactor) , Math.Max(0, ProjectDetails.Instance.AmenityMaxFactor) ,
            Math.Max(0, ProjectDetails.Instance.AmenityFactorStep) };
            }
            catch
            {
                CalculationFactorRange = new double[3]
                    { 119.999 , 119.999 , 119.999 };
            }
            
            return CalculationFactorRange;
        }

        /// <summary>
        /// Rounds both result slots of every area and perimeter grid point to one decimal in place,
        /// then hands the list to the DAL. Math.Round rounds halves to even here, so 2.25 becomes
        /// 2.2 and 2.75 becomes 2.8. Every Room must be an Amenity for the foreach cast, and each
        /// non-null Results array needs two entries.
        /// </summary>
        public override void WriteResults (List<Room> amenities, CalculationType calcType, Regulations regulation)
        {
            ReportArgs.Message = "Writing results";
            ReportArgs.TotalJobs = amenities.Count;
            OnReportStarted(ReportArgs);
            foreach (Amenity amenity in amenities)
            {
                if (amenity.AreaGridPoints.HasElement())
                {
                    foreach (GridPoint areaPoint in amenity.AreaGridPoints)
                    {
                        if (areaPoint.Results != null)
                        {
                            areaPoint.Results[0] = Math.Round(areaPoint.Results[0], 1);
                            areaPoint.Results[1] = Math.Round(areaPoint.Results[1], 1);
                        }
                    }
                }

                if (amenity.PerimeterGridPoints.HasElement())
                {
                    foreach (GridPoint perimeterPoint in amenity.PerimeterGridPoints)
                    {
                        if (perimeterPoint.Results != null)
                        {
                            perimeterPoint.Results[0] = Math.Round(perimeterPoint.Results[0], 1);
                            perimeterPoint.Results[1] = Math.Round(perimeterPoint.Results[1], 1);
                        }
                    }
                }
            }
            // The DAL receives the rounded values, because the rounding changed the same grid
            // point objects held in this list.
            this.amenityDal.WriteResult(amenities.Cast<Amenity>().ToList(), regulation);
            OnReportCreated(null);
        }

        /// <summary>
        /// Counts the "AG_All" group through a new GroupBll; the progress reports above use this
        /// number as their total job count.
        /// </summary>
        public override int GetAllCount()
        {
            GroupBll groupBll = new GroupBll();
            return groupBll.GetEntitiesCount("AG_All");            
        }

        /// <summary>
        /// Passes the message and the loadTexts flag straight to the DAL; the method below does the
        /// same but returns a single amenity.
        /// </summary>
        public List<Amenity> GetFromCommand(String msg, bool loadTexts = false)
        {
            return this.amenityDal.SelectAmenitiesFromCommand(msg, loadTexts);
        }

        public Amenity GetSingleFromCommand(String msg, bool loadTexts = false)
        {
            return this.amenityDal.SelectAmenityFromCommand(msg, loadTexts);
        }

        
        /// <summary>
        /// Horizontal faces use the shared calculation height, and any other face uses the point's
        /// own Z.
        /// </summary>
        protected override double GetPointCalcHeight (Room r, LightVector p, double calcH)
        {
            return r.Face.IsHorizontal() ? calcH : p.Z;
        }

        #endregion
    }

    /// <summary>
    /// One piece of a contour loop from P1 to P2, made by CalculateContourWithoutRefinment from a
    /// triangle crossing or a perimeter edge.
    /// </summary>
    public class Segment
    {
        public Point3D P1 { get; set; } 
        public Point3D P2 { get; set; }
        /// <summary>
        /// Starts false and is set to true when the segment seeds a face, which keeps the face loop
        /// from reusing it.
        /// </summary>
        public bool Used = false;
        /// <summary>
        /// -1 means no triangle. Perimeter crossing segments keep it, while triangle segments and
        /// whole perimeter edges receive a triangle index.
        /// </summary>
        public int TriangleNumber = -1;
    }
}
