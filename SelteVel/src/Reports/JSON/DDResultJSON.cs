/*
 * Exports daylight-distribution results for a set of rooms as a JSON file. The class doubles as
 * the record shape, since its public properties become the fields of each array entry. CreateDD
 * fetches each room's DD calculation result and triangulates the room outline, its windows and up
 * to two contour sets, all shifted by shiftCoordinate. It then flattens the triangles into
 * coordinate strings and serializes every record in one pass at the end.
 */
using SelteVel.Reports.JSON;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Collections.Generic;
using static BridaNex.Helper;
using static SelteVel.Reports.JSON.JsonResultHelper;
using DrasaVan.BusinessLayer.Settings;
using System.ComponentModel;

namespace SelteVel.Reports.JSON
{
    /// <summary>
    /// One JSON record per exported room for the daylight-distribution report: areas, lit-area
    /// percentages, lit contours and window geometry.
    /// </summary>
    public class DDResultJSON
    {
        /// <summary>
        /// Read from ReportSettings on every access and used for the area and ratio fields; the two
        /// percentage fields are rounded to whole numbers instead.
        /// </summary>
        public static int decimalPlaces => ReportSettings.Instance.decimalPlaces;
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
        /// Holds litAreaExPercent scaled by 100 and rounded to no decimals, e.g. 0.456 becomes 46;
        /// ProposedPercentage follows the same rule.
        /// </summary>
        public int ExistingPercentage { get; set; }
        public int ProposedPercentage { get; set; }
        public double PrEx { get; set; }
        public double PassTarget { get; set; }
        /// <summary>
        /// The contour and polyline lists hold flattened points from CreateXYZFromLightTriangles,
        /// and the IndexLimit lists split them by counting three entries per triangle.
        /// </summary>
        public List<string> RoomPolyline { get; set; }
        public List<string> ExistingContour { get; set; }
        /// <summary>
        /// Has one entry per contour polyline that produced triangles, so a contour that
        /// triangulates to nothing adds no boundary.
        /// </summary>
        public List<int> ExistingContourIndexLimit { get; set; }
        public List<string> ProposedContour { get; set; }
        public List<int> ProposedContourIndexLimit { get; set; }
        public List<string> WindowNames { get; set; }
        public List<string> WindowNormals { get; set; }
        public List<string> WindowTriangles { get; set; }
        /// <summary>
        /// Matches WindowNames and WindowNormals by position, with one boundary per window that was
        /// kept.
        /// </summary>
        public List<int> WindowTrianglesIndexLimit { get; set; }

        /// <summary>
        /// Writes each room with outline triangles to filePath as a JSON array; rooms whose outline
        /// cannot be triangulated are reported and left out.
        /// </summary>
        public static void CreateDD(List<Room> rooms, Point3D shiftCoordinate, string filePath)
        {
            try
            {
                // This instance reports untriangulated rooms and reloads contour ids, so it lives
                // for the whole export.
                EntityBll entityBll = new EntityBll(true);
                // One calculator serves every room, so PassTarget and its rounding precision are
                // the same on each record.
                var calculator = CalculationResults.GetInstance(CalculationType.DD, Regulations.NSW, "meter");


                // The contour groups come from the first room's Tag alone and are applied to every
                // room, so all rooms in one call are assumed to share the same groups.
                List<GROUPS> groups = new List<GROUPS>();
                // When the list is empty, groups stays empty, no contours are read and an empty
                // JSON array is still written.
                if (rooms.Count >= 1)
                {
                    Room room = rooms[0];
                    if (room.Tag is List<GROUPS> tempgroups)
                    {
                        if (tempgroups.HasElement())
                        {
                            // The Tag's NeighborOrPossible flag turns on the existing contour and
                            // Designer turns on the proposed one. A Tag that is not a List<GROUPS>
                            // turns on neither.
                            if (tempgroups.Contains(GROUPS.NeighborOrPossible)) groups.Add(GROUPS.RESIDENTIAL);
                            if (tempgroups.Contains(GROUPS.Designer)) groups.Add(GROUPS.SLEEPING_ROOM);
                        }
                    }
                }

                List<DDResultJSON> ddResults = new List<DDResultJSON>();
                for (int i = 0; i < rooms.Count; i++)
                {
                    Room room = rooms[i];
                    // The result is only read when the record is built, after the room passes the
                    // triangle check below.
                    var result = calculator.GetResults(room) as DDResultDetails;

                    // The outline is triangulated before windows and contours, so a room without
                    // outline triangles skips all further geometry work.
                    var roomPolylineTris = TriangulatePolyline(room.Id, shiftCoordinate);
                    if (roomPolylineTris.HasNoElement())
                    {
                        string info = $"No triangle info for {room.UniqueId}";
                        // The room's UniqueId is both shown through the entity layer and logged,
                        // and the loop moves on to the next room.
                        entityBll.DisplayMessage(info);
                        Logger.Log(info);
                        continue;
                    }


                    List<LightTriangle> windowTriangles = new List<LightTriangle>();
                    List<int> windowTriLimits = new List<int>();
                    List<string> windowNames = new List<string>();
                    List<string> windowNormals = new List<string>();

                    // Unlike the sunlight-hours export, rooms without windows are still exported
                    // here with empty window lists.
                    if (room.Windows.HasElement())
                    {
                        foreach (var window in room.Windows)
                        {
                            var windowTtriangles = TriangulatePolyline(window.Id, shiftCoordinate);
                            // A window with no triangles adds no name, normal or limit, so these
                            // lists stay aligned per kept window.
                            if (windowTtriangles.HasNoElement()) continue;
                            windowNames.Add(window.Name);
                            // Uses the shared XYZFormat so window normals match the text style of
                            // the other exported coordinates.
                            string normal = $"{string.Format(XYZFormat, window.Face.Normal.X, window.Face.Normal.Y, window.Face.Normal.Z)}";
                            windowNormals.Add(normal);
                            windowTriangles.AddRange(windowTtriangles);
                            // Window triangles are flattened into one list, and each limit marks
                            // the last point of one window. For example, windows with 2 and then 3
                            // triangles give limits 5 and 14.
                            windowTriLimits.Add(windowTriangles.Count * 3 - 1);
                        }
                    }

                    List<LightTriangle> existingContourTriangles = new List<LightTriangle>();
                    List<LightTriangle> proposedContourTriangles = new List<LightTriangle>();
                    List<int> existingContourTriLimits = new List<int>();
                    List<int> proposedContourTriLimits = new List<int>();

                    // The existing contour is read only when the RESIDENTIAL group is present, and
                    // the proposed contour only when SLEEPING_ROOM is present.
                    if (groups.Contains(GROUPS.RESIDENTIAL))
                    {
                        // Element [1] of the index pair selects the slot in ContourIds; the count
                        // check that follows guards against rooms holding fewer contour slots.
                        int existingContourIndex = Room.GetContourArrayIndex(CalculationType.DD, GROUPS.EXISTING)[1];
                        if (room.ContourIds.HasElement() && room.ContourIds.Count() > existingContourIndex)
                        {
                            if (room.ContourIds[existingContourIndex].Ids.HasElement())
                            {
                                // Contour ids are reloaded through the entity layer before
                                // triangulation, and an empty reload leaves the contour with no
                                // triangles.
                                List<ID> realExContourIds = entityBll.ReloadId(room.ContourIds[existingContourIndex].Ids);
                                if (realExContourIds.HasElement())
                                {
                                    foreach (var id in realExContourIds)
                                    {
                                        var exTttriangles = TriangulatePolyline(id, shiftCoordinate);
                                        if (exTttriangles.HasElement())
                                        {
                                            existingContourTriangles.AddRange(exTttriangles);
                                            // Each limit is the zero-based index of the last point
                                            // of one contour polyline in the flattened
                                            // ExistingContour list, e.g. 4 triangles then 2 give
                                            // 11 and 17.
                                            existingContourTriLimits.Add(existingContourTriangles.Count * 3 - 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (groups.Contains(GROUPS.SLEEPING_ROOM))
                    {
                        // The slot for the proposed contour comes from GetContourArrayIndex with
                        // SLEEPING_ROOM, and element [1] is the index used, as for the existing
                        // contour.
                        int proposedContourIndex = Room.GetContourArrayIndex(CalculationType.DD, GROUPS.SLEEPING_ROOM)[1];
                        if (room.ContourIds.HasElement() && room.ContourIds.Count() > proposedContourIndex)
                        {
                            if (room.ContourIds[proposedContourIndex].Ids.HasElement())
                            {
                                // The reloaded ids replace the stored ones for triangulation, and
                                // an empty reload leaves ProposedContour with no triangles.
                                List<ID> realPrContourIds = entityBll.ReloadId(room.ContourIds[proposedContourIndex].Ids);
                                if (realPrContourIds.HasElement())
                                {
                                    foreach (var id in realPrContourIds)
                                    {
                                        var prTttriangles = TriangulatePolyline(id, shiftCoordinate);
                                        if (prTttriangles.HasElement())
                                        {
                                            proposedContourTriangles.AddRange(prTttriangles);
                                            // Same flattening rule as the existing contour,
                                            // applied to ProposedContour.
                                            proposedContourTriLimits.Add(proposedContourTriangles.Count * 3 - 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // All four triangle lists go through the same converter, so rooms with no
                    // contour groups or no kept windows still pass their empty triangle lists to
                    // it.
                    var existingContour = CreateXYZFromLightTriangles(existingContourTriangles);
                    var proposedContour = CreateXYZFromLightTriangles(proposedContourTriangles);
                    var roomContour = CreateXYZFromLightTriangles(roomPolylineTris);
                    var windowTris = CreateXYZFromLightTriangles(windowTriangles);


                    // Each area and ratio field uses decimalPlaces, while PassTarget uses the
                    // calculator's own RoundingPrecision.
                    ddResults.Add(new DDResultJSON
                    {
                        Address = room.BuildingName,
                        Floor = room.FloorName,
                        RoomCode = room.Name,
                        RoomAttribute = room.Description,
                        PropertyType = room.PropertyType,
                        RoomUse = room.RoomType,
                        ExistingContour = existingContour,
                        ExistingContourIndexLimit = existingContourTriLimits,
                        ProposedContour = proposedContour,
                        ProposedContourIndexLimit = proposedContourTriLimits,
                        RoomPolyline = roomContour,
                        WindowNames = windowNames,
                        WindowNormals = windowNormals,
                        WindowTriangles = windowTris,
                        WindowTrianglesIndexLimit = windowTriLimits,
                        RoomArea = Round(result.RoomArea, decimalPlaces),
                        LitAreaEx = Round(result.Existing, decimalPlaces),
                        LitAreaPr = Round(result.Proposed, decimalPlaces),
                        ExistingPercentage = (int)Round(result.litAreaExPercent * 100, 0),
                        ProposedPercentage = (int)Round(result.litAreaPrPercent * 100, 0),
                        PrEx = Round(result.Ratio, decimalPlaces),
                        PassTarget = Round(calculator.Criterion.RatioTarget, calculator.RoundingPrecision),
                    });
                }

                // The records are wrapped as a dynamic JSON array before serialization and written
                // only after every room is done, so an exception in any room leaves the file
                // unwritten.
                dynamic dDResult = new DynamicJsonArray<List<DDResultJSON>>(ddResults);
                JSONSerializeHelper.Serialize(dDResult, filePath);
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace, and this method
                // adds no handling of its own.
                throw;
            }
        }
    }
}
