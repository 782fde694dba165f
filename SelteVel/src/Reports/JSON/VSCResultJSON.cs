/*
 * Exports per-window VSC results to a JSON file. CreateVSC first triangulates every window's
 * polyline into the window's Tag and fetches one results object. For each window it reads the
 * triangles back, formats the face centre, normal and triangle vertices with
 * JsonResultHelper.XYZFormat, and copies the existing, proposed and ratio values. Windows linked
 * to a room also get the room's unique id, type and triangulated outline, and the list is then
 * wrapped in EntityJSON and serialized to the given path.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using System;
using System.Collections.Generic;

namespace SelteVel.Reports.JSON
{
    public class VSCResultJSON
    {
        public string Address { get; set; }
        public string Floor { get; set; }
        public string WindowCode { get; set; }
        public double ExistingVSC { get; set; }
        public double ProposedVSC { get; set; }
        public double RatioVSC { get; set; }
        public string CentrePoint { get; set; }
        public string WindowNormal { get; set; }
        public List<string> Triangles { get; set; }
        public string RoomUniqueId { get; set; }
        public string RoomType { get; set; }
        /// <summary>
        /// RoomUniqueId, RoomType and RoomPolyline stay null for windows that have no room.
        /// </summary>
        public List<string> RoomPolyline { get; set; }

        public static void CreateVSC(List<Window> wins, Point3D shiftCoordinate, string filePath)
        {
            try
            {
                List<VSCResultJSON> vscResults = new List<VSCResultJSON>();

                foreach (Window win in wins)
                {
                    // Tag is overwritten here and read back in the second loop, so anything these
                    // windows held in Tag before the call is replaced.
                    win.Tag = JsonResultHelper.TriangulatePolyline(win.Id, shiftCoordinate);
                }

                #region Collect Results
                // Fetched once with a fixed regulation and unit, then queried per window inside
                // the loop.
                CalculationResults VSCCalculationResults = CalculationResults.GetInstance(CalculationType.VSC, Regulations.SouthAustralian, "meter");
                #endregion

                for (int i = 0; i < wins.Count; i++)
                {
                    Window w = wins[i];
                    List<LightTriangle> lTriangles = w.Tag as List<LightTriangle>;
                    // Tag was set just above, so null here means triangulation gave no list; the
                    // window is logged by unique id and omitted from the file.
                    if (lTriangles == null)
                    {
                        Logger.Log("No triangle info for " + w.UniqueId);
                        continue;
                    }
                    // Build Centre Point
                    string centrePoint = string.Format(JsonResultHelper.XYZFormat, w.Face.Centre.X, w.Face.Centre.Y, w.Face.Centre.Z);

                    // Build Window Normal
                    string normal = string.Format(JsonResultHelper.XYZFormat, w.Face.Normal.X, w.Face.Normal.Y, w.Face.Normal.Z);

                    // Build Triangles
                    List<string> trianglesXYZ = JsonResultHelper.CreateXYZFromLightTriangles(lTriangles);

                    ResultDetails vscResultDetails = VSCCalculationResults.GetResults(w);

                    VSCResultJSON vscResult = new VSCResultJSON()
                    {
                        CentrePoint = centrePoint,
                        Triangles = trianglesXYZ,
                        WindowNormal = normal,
                        ExistingVSC = vscResultDetails.Existing,
                        ProposedVSC = vscResultDetails.Proposed,
                        RatioVSC = vscResultDetails.Ratio,
                        Address = w.BuildingName,
                        Floor = w.FloorName,
                        WindowCode = w.Name,
                    };

                    if (w.Room != null)
                    {
                        // The room outline uses the same shift as the window, so both sets of
                        // coordinates share one origin.
                        List<LightTriangle> roomlTriangles = JsonResultHelper.TriangulatePolyline(w.Room.Id, shiftCoordinate);
                        List<string> roomTrianglesXYZ = JsonResultHelper.CreateXYZFromLightTriangles(roomlTriangles);
                        vscResult.RoomUniqueId = w.RoomUniqueId;
                        vscResult.RoomType = w.Room.RoomType;
                        vscResult.RoomPolyline = roomTrianglesXYZ;
                    }

                    vscResults.Add(vscResult);
                }

                dynamic entity = new EntityJSON<List<VSCResultJSON>>(vscResults);
                JSONSerializeHelper.Serialize(entity, filePath);
            }
            catch (Exception )
            {
                // Rethrows the exception unchanged, so the caller sees the original error, and
                // nothing is serialized when any earlier step fails.
                throw;
            }
        }
    }
}
