/*
 * Computes SE results for each room and its windows with an NSW calculator in meters, pairs them
 * with triangulated geometry, and writes the collection as a JSON array to a file. CreateSE
 * triangulates through JsonResultHelper, which therefore needs SetTriangleBll called beforehand,
 * and it fills one SEResultJSON per room. Rooms without triangles are reported one by one. Rooms
 * without windows are gathered into a single message at the end.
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
using System.Collections.Generic;
using static BridaNex.Helper;
using static SelteVel.Reports.JSON.JsonResultHelper;
using DrasaVan.BusinessLayer.Settings;
using System.ComponentModel;

namespace SelteVel.Reports.JSON
{
    public class SEResultJSON
    {
        public static int decimalPlaces = ReportSettings.Instance.decimalPlaces;
        public string Address { get; set; }
        public string Floor { get; set; }
        public string RoomCode { get; set; }
        public string RoomAttribute { get; set; }
        public string PropertyType { get; set; }
        public string RoomUse { get; set; }
        public double ExistingSE { get; set; }
        public double ProposedSE { get; set; }
        public string Rating { get; set; }
        public List<string> RoomPolyline { get; set; }
        /// <summary>
        /// WindowNames, WindowNormals and WindowTrianglesIndexLimit hold one entry per window that
        /// produced triangles, in the same order, so index k in each of them refers to the same
        /// window.
        /// </summary>
        public List<string> WindowNames { get; set; }
        public List<string> WindowNormals { get; set; }
        public List<string> WindowTriangles { get; set; }
        /// <summary>
        /// Holds the cumulative index of the last vertex string each window owns in
        /// WindowTriangles. Window k spans from the previous limit plus one, or from 0 for the
        /// first window, up to its own limit.
        /// </summary>
        public List<int> WindowTrianglesIndexLimit { get; set; }
        /// <summary>
        /// Holds two values per window, existing hours then proposed hours, so window k's values
        /// sit at 2k and 2k+1.
        /// </summary>
        public List<double> WindowResults { get; set; }

        public static void CreateSE(List<Room> rooms, Point3D shiftCoordinate, string filePath)
        {
            try
            {
                EntityBll entityBll = new EntityBll(true);
                var calculator = CalculationResults.GetInstance(CalculationType.SE, Regulations.NSW, "meter");

                List<SEResultJSON> seResults = new List<SEResultJSON>();
                List<string> noWindowRoomUniqueIds = new List<string>();
                for (int i = 0; i < rooms.Count; i++)
                {
                    Room room = rooms[i];
                    // This runs before the skip checks below, so the result is fetched even for
                    // rooms that end up excluded.
                    var result = calculator.GetResults(room) as SEResultDetails;

                    var roomPolylineTris = TriangulatePolyline(room.Id, shiftCoordinate);
                    // A room without triangles gets no record at all and is reported right away
                    // instead of in the end summary.
                    if (roomPolylineTris.HasNoElement())
                    {
                        string info = $"No triangle info for {room.UniqueId}";
                        entityBll.DisplayMessage(info);
                        Logger.Log(info);
                        continue;
                    }
                    // Windowless rooms are also left out of the output, and only their unique ids
                    // are kept for one combined message after the loop.
                    if (room.Windows.HasNoElement())
                    {
                        noWindowRoomUniqueIds.Add(room.UniqueId);
                        continue;
                    }
                    List<string> roomPolyline = CreateXYZFromLightTriangles(roomPolylineTris);

                    List<LightTriangle> windowTriangles = new List<LightTriangle>();
                    List<int> windowTriLimits = new List<int>();

                    List<string> windowNames = new List<string>();
                    List<string> windowNormals = new List<string>();

                    List<double> windowResults = new List<double>();


                    foreach (var window in room.Windows)
                    {
                        var windowTtriangles = TriangulatePolyline(window.Id, shiftCoordinate);
                        // A window without triangles adds nothing to any list, which keeps the
                        // per-window lists aligned.
                        if (windowTtriangles.HasNoElement()) continue;
                        windowNames.Add(window.Name);

                        string normal = $"{string.Format(XYZFormat, window.Face.Normal.X, window.Face.Normal.Y, window.Face.Normal.Z)}";
                        windowNormals.Add(normal);

                        windowTriangles.AddRange(windowTtriangles);
                        // For example, a first window of 2 triangles gives 6 vertex strings and
                        // limit 5. A next window of 1 triangle raises the triangle count to 3, so
                        // its limit is 8.
                        windowTriLimits.Add(windowTriangles.Count * 3 - 1); // 3 is because 3 points for each triangle

                        var windowResult = calculator.GetResults(window) as SEResultDetails;
                        windowResults.Add(windowResult.ExistingHours);
                        windowResults.Add(windowResult.ProposedHours);
                    }
                    List<string> windowPolyline = CreateXYZFromLightTriangles(windowTriangles);

                    seResults.Add(new SEResultJSON
                    {
                        Address = room.BuildingName,
                        Floor = room.FloorName,
                        RoomCode = room.Name,
                        RoomAttribute = room.Description,
                        PropertyType = room.PropertyType,
                        RoomUse = room.RoomType,
                        RoomPolyline = roomPolyline,
                        WindowNames = windowNames,
                        WindowNormals = windowNormals,
                        WindowTriangles = windowPolyline,
                        WindowTrianglesIndexLimit = windowTriLimits,
                        WindowResults = windowResults,
                        ExistingSE = result.ExistingHours,
                        ProposedSE = result.ProposedHours,
                        Rating = result.ProposedRating,
                    });
                }
                if (noWindowRoomUniqueIds.HasElement())
                {
                    string info = $"No window found for below {noWindowRoomUniqueIds.Count} rooms.\n";
                    // A newline follows indices 0, 4, 8 and so on, so the first id stands alone
                    // and later ids come four to a line. Six ids a to f give 'a, ' then 'b, c, d,
                    // e, ' then 'f, '.
                    for (int i = 0; i< noWindowRoomUniqueIds.Count;i++)
                    {
                        info += noWindowRoomUniqueIds[i] + ", ";
                        if (i % 4 == 0) info += "\n";
                    }
                    entityBll.DisplayMessage(info);
                    Logger.Log(info);
                }
                // Serialization happens once, after every room has been processed, and writes the
                // whole list to filePath.
                dynamic dSEResult = new DynamicJsonArray<List<SEResultJSON>>(seResults);
                JSONSerializeHelper.Serialize(dSEResult, filePath);
            }
            catch (Exception)
            {
                throw;
            }

        }

    }
}
