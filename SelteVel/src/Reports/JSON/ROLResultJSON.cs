/*
 * Exports room results for the ROL calculation to a JSON file under a "ROLResults" root. CreateROL
 * first chooses which contour groups to export from the first room's tag. For each room it then
 * reads the ROL result details, derives a pass target and a weighted loss value, and triangulates
 * the room outline, its windows and the existing and proposed contours. Those triangles are
 * flattened into point strings, with running index limits that mark where each window or contour
 * ends. Rooms whose outline gives no triangles are reported and left out, so the output can have
 * fewer entries than the input list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.Reports.JSON;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace SelteVel.Reports.JSON
{
    public class ROLResultJSON
    {
        public string Address { get; set; }
        public string Floor { get; set; }
        public string RoomCode { get; set; }
        public string RoomAttribute { get; set; }
        public string PropertyType { get; set; }
        public string RoomUse { get; set; }

        public double RoomArea { get; set; }
        public double LitAreaEx { get; set; }
        public double LitAreaPr { get; set; }
        /// <summary>
        /// Whole-number percentages, such as 46 for a stored fraction of 0.456.
        /// </summary>
        public int ExistingPercentage { get; set; }
        public int ProposedPercentage { get; set; }
        public double TotalAreaLost { get; set; }
        public double PassTarget { get; set; }
        public double EfzValue { get; set; }

        public List<string> RoomPolyline { get; set; }
        public List<string> ExistingContour { get; set; }
        /// <summary>
        /// Each value is the last point index of one contour in ExistingContour. The proposed and
        /// window limits work the same way for their own lists.
        /// </summary>
        public List<int> ExistingContourIndexLimit { get; set; }
        public List<string> ProposedContour { get; set; }
        public List<int> ProposedContourIndexLimit { get; set; }
        public List<string> WindowNames { get; set; }
        public List<string> WindowNormals { get; set; }
        public List<string> WindowTriangles { get; set; }
        public List<int> WindowTrianglesIndexLimit { get; set; }

        /// <summary>
        /// Read from ReportSettings on each access, so every rounding uses the current setting.
        /// </summary>
        private static int decimalPlaces => ReportSettings.Instance.decimalPlaces;

        public static void CreateROL(List<Room> rooms, Point3D shiftCoordinate, string filePath)
        {
            try
            {
                // Used both to show messages for skipped rooms and to reload stored contour ids
                // before triangulation.
                EntityBll entityBll = new EntityBll(true);
                string meter = "meter";

                // One results source for ROL under ORDINANCE_766 in meters, shared by every room
                // in the loop.
                CalculationResults results =
                    CalculationResults.GetInstance(CalculationType.ROL, Regulations.ORDINANCE_766, meter);

                List<GROUPS> calcGroups = new List<GROUPS>();
                List<ROLResultJSON> resultList = new List<ROLResultJSON>();

                // Groups are taken only from the first room's tag and then applied to every room.
                // An empty room list leaves no groups, and the file gets an empty ROLResults list.
                if (rooms.Count >= 1)
                {
                    List<GROUPS> groups = rooms[0].Tag as List<GROUPS>;
                    if (groups.HasElement())
                    {
                        if (groups.Contains(GROUPS.NeighborOrPossible))
                        {
                            calcGroups.Add(GROUPS.CALC_GROUP_A);
                        }

                        if (groups.Contains(GROUPS.Designer))
                        {
                            calcGroups.Add(GROUPS.CALC_GROUP_B);
                        }
                    }
                }

                for (int i = 0; i < rooms.Count; i++)
                {
                    Room room = rooms[i];

                    ROLResultDetails resultDetail = results.GetResults(room) as ROLResultDetails;

                    // A room with no property type, or one missing from ROLPassValues, falls back
                    // to 0.5, which is written as a PassTarget of 50.
                    if (room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out double themePassValue))
                    {
                        themePassValue = 0.5;
                    }

                    // Weighted loss with front losses counted most. For example, front 2, first 1,
                    // second 2, makeWeight 4 gives 3 + 1 + 1 + 1 = 6. Negative totals are clamped
                    // to 0.
                    double efzVal = (1.5 * resultDetail.frontLoss) + resultDetail.firstLoss + (resultDetail.secondLoss / 2) + (resultDetail.makeWeightLoss / 4);
                    if (efzVal < 0)
                    {
                        efzVal = 0;
                    }

                    //For Export Room Polyline Coordinates;
                    List<LightTriangle> roomTriangles = JsonResultHelper.TriangulateRoomPolyline(room, shiftCoordinate);

                    // Without an outline the room cannot be drawn. It is reported on screen and in
                    // the log, then left out of the export entirely.
                    if (roomTriangles.HasNoElement())
                    {
                        string info = $"No triangle info for {room.UniqueId}";
                        entityBll.DisplayMessage(info);
                        Helper.Logger.Log(info);
                        continue;
                    }

                    List<LightTriangle> windowTriangles = new List<LightTriangle>();
                    // ReSharper disable once CollectionNeverQueried.Local
                    List<int> windowTrianglesIndexLimits = new List<int>();
                    List<string> windNorms = new List<string>();
                    List<string> windNames = new List<string>();
                    if (room.Windows.HasElement())
                    {
                        foreach (Window wind in room.Windows)
                        {
                            List<LightTriangle> tris = JsonResultHelper.TriangulatePolyline(wind.Id, shiftCoordinate);
                            // A window without triangles is skipped before its name and normal are
                            // added. This keeps WindowNames, WindowNormals and the index limits
                            // aligned by position.
                            if (tris.HasNoElement())
                            {
                                continue;
                            }

                            windNames.Add(wind.Name);
                            string xyz = string.Format(JsonResultHelper.XYZFormat, wind.Face.Normal.X, wind.Face.Normal.Y,
                                wind.Face.Normal.Z);

                            windNorms.Add(xyz);

                            windowTriangles.AddRange(tris);

                            // Cumulative triangle count times three, minus one, gives the last
                            // point index of this window. For example, windows with 2 and then 4
                            // triangles give limits 5 and 17.
                            windowTrianglesIndexLimits.Add((windowTriangles.Count * 3) - 1);
                        }
                    }

                    //Existing Result Contour
                    //For Export GroupA only contour coordinates;
                    List<LightTriangle> existingGroupTriangles = new List<LightTriangle>();
                    //Proposed Result Contour
                    List<LightTriangle> proposedGroupTriangles = new List<LightTriangle>();
                    // ReSharper disable once CollectionNeverQueried.Local
                    List<int> existingGroupTrianglesIndicesLimits = new List<int>();
                    // ReSharper disable once CollectionNeverQueried.Local
                    List<int> proposedGroupTrianglesIndicesLimits = new List<int>();

                    if (calcGroups.Contains(GROUPS.CALC_GROUP_A))
                    {
                        // Element [1] of the returned array selects the slot in room.ContourIds.
                        // The bounds check below skips rooms that have fewer slots than that.
                        int gAIndex = Room.GetContourArrayIndex(CalculationType.ROL, GROUPS.EXISTING)[1];
                        if (room.ContourIds.HasElement() && room.ContourIds.Count() > gAIndex &&
                            room.ContourIds[gAIndex].Ids.HasElement())
                        {
                            // Stored ids are passed through ReloadId, and only the ids it returns
                            // are triangulated.
                            var contourIds = entityBll.ReloadId(room.ContourIds[gAIndex].Ids);

                            if (contourIds.HasElement())
                            {
                                foreach (var contourId in contourIds)
                                {
                                    List<LightTriangle> tris =
                                        JsonResultHelper.TriangulatePolyline(contourId, shiftCoordinate);

                                    if (tris.HasElement())
                                    {
                                        existingGroupTriangles.AddRange(tris);
                                        // Same running limit as for windows. Contours that give no
                                        // triangles add no limit.
                                        existingGroupTrianglesIndicesLimits.Add((existingGroupTriangles.Count * 3) - 1);
                                    }
                                }
                            }
                        }
                    }

                    if (calcGroups.Contains(GROUPS.CALC_GROUP_B))
                    {
                        int gBIndex = Room.GetContourArrayIndex(CalculationType.ROL, GROUPS.CALC_GROUP_B)[1];
                        if (room.ContourIds.HasElement() && room.ContourIds.Count() > gBIndex &&
                            room.ContourIds[gBIndex].Ids.HasElement())
                        {
                            var contourIds = entityBll.ReloadId(room.ContourIds[gBIndex].Ids);

                            if (contourIds.HasElement())
                            {
                                foreach (var contourId in contourIds)
                                {
                                    List<LightTriangle> tris = JsonResultHelper.TriangulatePolyline(contourId, shiftCoordinate);

                                    if (tris.HasElement())
                                    {
                                        proposedGroupTriangles.AddRange(tris);
                                        proposedGroupTrianglesIndicesLimits.Add((proposedGroupTriangles.Count * 3) - 1);
                                    }
                                }
                            }
                        }
                    }

                    // Flattens each triangle list into point strings. An empty list, for example
                    // when a group is not selected, gives an empty contour.
                    List<string> existingContour = JsonResultHelper.CreateXYZFromLightTriangles(existingGroupTriangles);
                    List<string> proposedContour = JsonResultHelper.CreateXYZFromLightTriangles(proposedGroupTriangles);

                    List<string> roomContour = JsonResultHelper.CreateXYZFromLightTriangles(roomTriangles);
                    List<string> windowContour = JsonResultHelper.CreateXYZFromLightTriangles(windowTriangles);

                    // Areas are rounded to decimalPlaces. Percentages are scaled by 100 and
                    // rounded to whole numbers. PassTarget is scaled by 100 and rounded to two
                    // places.
                    resultList.Add(
                        new ROLResultJSON
                        {
                            Address = room.BuildingName,
                            Floor = room.FloorName,
                            RoomCode = room.Name,
                            RoomAttribute = room.Description,
                            PropertyType = room.PropertyType,
                            RoomUse = room.RoomType,

                            ExistingContour = existingContour,
                            ExistingContourIndexLimit = existingGroupTrianglesIndicesLimits,

                            ProposedContour = proposedContour,
                            ProposedContourIndexLimit = proposedGroupTrianglesIndicesLimits,

                            RoomPolyline = roomContour,

                            WindowNames = windNames,
                            WindowNormals = windNorms,
                            WindowTriangles = windowContour,
                            WindowTrianglesIndexLimit = windowTrianglesIndexLimits,

                            RoomArea = Helper.Round(resultDetail.roomArea, decimalPlaces),
                            LitAreaEx = Helper.Round(resultDetail.Existing, decimalPlaces),
                            LitAreaPr = Helper.Round(resultDetail.Proposed, decimalPlaces),

                            ExistingPercentage = (int)Helper.Round(resultDetail.litAreaExPercent * 100, 0),
                            ProposedPercentage = (int)Helper.Round(resultDetail.litAreaPrPercent * 100, 0),
                            TotalAreaLost = Helper.Round(resultDetail.totalAreaLost, decimalPlaces),
                            PassTarget = Helper.Round(themePassValue * 100, 2),

                            EfzValue = Helper.Round(efzVal, decimalPlaces),
                        });
                }

                // The anonymous wrapper makes the room list the value of a single "ROLResults"
                // root property.
                dynamic json = new { ROLResults = resultList };
                SerializationHelper.JSONSerializeHelper.Serialize(json, filePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
