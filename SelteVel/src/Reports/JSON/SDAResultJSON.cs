/*
 * Exports per-room results of the SDA calculation to a JSON file. CreateSDA fetches one results
 * object and, for each room, triangulates the room and every window polyline. It collects window
 * names, normals, a flattened triangle list with end indices for each window, an outline at
 * calculation height taken from the offset face, and grid points with their hour and lux values
 * through GetGridData. These values fill one SDAResultJSON per room, and the list is wrapped in
 * EntityJSON and serialized. Failures are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.BusinessLayer.Results;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;

namespace SelteVel.Reports.JSON
{
    public class SDAResultJSON
    {
        /// <summary>
        /// Read from ReportSettings on every access, so the rounding of RoomArea follows the
        /// current setting.
        /// </summary>
        private static int decimalPlaces => ReportSettings.Instance.decimalPlaces;
        public string Address { get; set; }
        public string Floor { get; set; }
        public string RoomCode { get; set; }
        public string RoomAttribute { get; set; }
        public string PropertyType { get; set; }
        public string RoomUse { get; set; }
        public double RoomArea { get; set; }
        public List<double> PassTarget { get; set; }
        public List<double> RoomResult { get; set; }
        public List<string> RoomPolyline { get; set; }
        public List<string> ResultPolyline { get; set; }
        public List<string> WindowNames { get; set; }
        public List<string> WindowNormals { get; set; }
        public List<string> WindowTriangles { get; set; }
        /// <summary>
        /// Holds one entry per exported window, each a running end index into WindowTriangles,
        /// computed as the number of triangles so far times three, minus one.
        /// </summary>
        public List<int> WindowTrianglesIndexLimit { get; set; }
        /// <summary>
        /// GridPoints, GridHourResults and GridLuxResults are parallel lists, with one entry per
        /// grid point in the same order.
        /// </summary>
        public List<string> GridPoints { get; set; }
        public List<double> GridHourResults { get; set; }
        public List<double> GridLuxResults { get; set; }

        public static void CreateSDA(List<Room> rooms, Point3D shiftCoordinate, string filePath)
        {
            try
            {
                EntityBll entityBll = new EntityBll(true);

                string unit = "meter";
                CalculationResults SDACalculationResults = CalculationResults.GetInstance(CalculationType.SDA, Regulations.SouthAustralian, unit);

                List<GROUPS> groupsCalculatedList = new List<GROUPS>();
                List<SDAResultJSON> sdaRes = new List<SDAResultJSON>();

                // With no rooms this block is skipped, and an empty list is still serialized to
                // the file.
                if (rooms.Count >= 1)
                {
                    if (rooms[0].Tag is List<GROUPS> tempGroupsCalculatedList && tempGroupsCalculatedList.HasElement())
                    {
                        if (tempGroupsCalculatedList.Contains(GROUPS.REGULAR))
                            groupsCalculatedList.Add(GROUPS.REGULAR);

                        if (tempGroupsCalculatedList.Contains(GROUPS.PROJECT))
                            groupsCalculatedList.Add(GROUPS.PROJECT);
                    }

                    for (int i = 0; i < rooms.Count; i++)
                    {
                        Room roomResult = rooms[i];
                        // The as cast yields null if the result is not SDAResultDetails; the first
                        // use of SDAResults then throws, the outer catch logs it, and no file is
                        // written.
                        SDAResultDetails SDAResults = SDACalculationResults.GetResults(roomResult) as SDAResultDetails;
                        entityBll.ReloadId(roomResult.Id);

                        // Find Tirangle of every Room
                        List<LightTriangle> trianglesRoom = JsonResultHelper.TriangulatePolyline(roomResult.Id, shiftCoordinate);

                        // Collect Triangles for every windows in Room
                        List<LightTriangle> trianglesWindows = new List<LightTriangle>();
                        List<int> windowTrianglesIndexLimit = new List<int>();
                        List<string> windowNames = new List<string>();
                        List<string> normals = new List<string>();
                        if (roomResult.Windows.HasElement())
                        {
                            foreach (Window win in roomResult.Windows)
                            {
                                entityBll.ReloadId(win.Id);
                                List<LightTriangle> trianglesWindow = JsonResultHelper.TriangulatePolyline(win.Id, shiftCoordinate);
                                // A window with an empty triangulation is skipped before anything
                                // is appended, which keeps names, normals and index limits aligned
                                // at one entry per exported window.
                                if (trianglesWindow.HasNoElement()) continue;
                                windowNames.Add(win.Name);
                                string normal = string.Format(JsonResultHelper.XYZFormat, win.Face.Normal.X, win.Face.Normal.Y, win.Face.Normal.Z);
                                normals.Add(normal);
                                trianglesWindows.AddRange(trianglesWindow);
                                // Example: a first window of 2 triangles records 2 × 3 − 1 = 5; a
                                // second window adding 4 more brings the total to 6 triangles and
                                // records 17.
                                windowTrianglesIndexLimit.Add(trianglesWindows.Count * 3 - 1);
                            }
                        }

                        List<string> CalcPoint = new List<string>();
                        // The room's calculation type is set to SDA before its offset face and
                        // calculation height are read below.
                        roomResult.CalculationType = CalculationType.SDA;
                        foreach (Point3D p in roomResult.OffsetFace.Vertecies)
                        {
                            p.TransferFrom(shiftCoordinate);
                            // X and Y come from the shifted vertex, but Z is replaced with the
                            // room's calculation height, so the result outline lies flat at that
                            // height.
                            CalcPoint.Add(string.Format(JsonResultHelper.XYZFormat, p.X, p.Y, roomResult.CalculationHeight));
                        }

                        List<int> hackedLimitIndex = new List<int>();
                        int hackLightTriangleIndex = Room.GetContourArrayIndex(CalculationType.SDA, GROUPS.PROJECT)[1];

                        //Get Grid Data.
                        var getGridData = GetGridData(roomResult.AreaGridPoints);

                        // Collect SDA result details.
                        SDAResultJSON sdaResults = new SDAResultJSON()
                        {
                            Address = roomResult.BuildingName,
                            Floor = roomResult.FloorName,
                            RoomCode = roomResult.Name,
                            RoomAttribute = roomResult.Description,
                            PropertyType = roomResult.PropertyType,
                            RoomUse = roomResult.RoomType,
                            RoomArea = Helper.Round(SDAResults.RoomArea, decimalPlaces),
                            PassTarget = new List<double>() { SDAResults.AreaToComply * 100, SDAResults.TargetLux },
                            RoomResult = new List<double>() { Helper.Round(SDAResults.PercentOfAreaPr * 100, 0), SDAResults.MedianLux },

                            RoomPolyline = JsonResultHelper.CreateXYZFromLightTriangles(trianglesRoom),
                            ResultPolyline = CalcPoint,
                            WindowNames = windowNames,
                            WindowNormals = normals,
                            WindowTriangles = JsonResultHelper.CreateXYZFromLightTriangles(trianglesWindows),
                            WindowTrianglesIndexLimit = windowTrianglesIndexLimit,

                            GridPoints = getGridData.Item1,
                            GridHourResults = getGridData.Item2,
                            GridLuxResults = getGridData.Item3,
                        };

                        // PassTarget holds AreaToComply × 100 and TargetLux; RoomResult holds
                        // PercentOfAreaPr × 100 rounded to a whole number, then MedianLux. For
                        // example, 0.734 becomes 73 and an AreaToComply of 0.5 becomes 50.
                        sdaRes.Add(sdaResults);
                    }
                }

                dynamic entity = new EntityJSON<List<SDAResultJSON>>(sdaRes);
                JSONSerializeHelper.Serialize(entity, filePath);
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and not rethrown, so the method returns normally and the
                // caller cannot tell from the call whether the file was written.
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Flattens grid points into three parallel lists for the JSON fields, and a null input
        /// gives three empty lists. For each point the coordinates are formatted with XYZFormat,
        /// Results[0] goes to the hour list and Results[2] to the lux list, while Results[1] is not
        /// exported. Every point needs at least three result values, or the indexing throws.
        /// </summary>
        private static Tuple<List<string>, List<double>, List<double>> GetGridData(
            List<GridPoint> gridPoints)
        {
            List<string> gridPointsList = new List<string>();
            List<double> gridHourResults = new List<double>();
            List<double> gridLuxResults = new List<double>();

            if (gridPoints == null)
            {
                return Tuple.Create(gridPointsList, gridHourResults, gridLuxResults);
            }

            for (int i = 0; i < gridPoints.Count; i++)
            {
                GridPoint gridPoint = gridPoints[i];
                gridPointsList.Add(string.Format(JsonResultHelper.XYZFormat, gridPoint.Point.X, gridPoint.Point.Y, gridPoint.Point.Z));
                gridHourResults.Add(gridPoint.Results[0]);
                gridLuxResults.Add(gridPoint.Results[2]);
            }

            return Tuple.Create(gridPointsList, gridHourResults, gridLuxResults);
        }
    }
}
