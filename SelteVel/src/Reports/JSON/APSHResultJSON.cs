/*
 * Exports per-window results of two calculation types, APSH and WPSH, to a JSON file. CreateAPSH
 * first triangulates every window's polyline into the window's Tag. It then fetches one results
 * object per type and, for each window, reads the triangles back and formats the face centre,
 * normal and triangle vertices with JsonResultHelper.XYZFormat. It copies the existing, proposed
 * and ratio values from both result sets, and windows linked to a room also carry that room's
 * triangulated outline. The finished list is wrapped in EntityJSON and serialized to the given
 * path.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using System;
using System.Collections.Generic;

namespace SelteVel.Reports.JSON
{
    public class APSHResultJSON
    {
        public string Address { get; set; }
        public string Floor { get; set; }
        public string WindowCode { get; set; }
        /// <summary>
        /// Holds the text "Yes" or "No" rather than a bool; the value depends on a project setting
        /// as well as on the window itself.
        /// </summary>
        public string IsNorthFacing { get; set; }
        public double ExistingAPSH { get; set; }
        public double ProposedAPSH { get; set; }
        public double RatioAPSH { get; set; }
        public double ExistingWPSH { get; set; }
        public double ProposedWPSH { get; set; }
        public double RatioWPSH { get; set; }
        public string CentrePoint { get; set; }
        public string WindowNormal { get; set; }
        public List<string> Triangles { get; set; }
        /// <summary>
        /// RoomUniqueId, RoomType and RoomPolyline stay null for windows that have no room.
        /// </summary>
        public string RoomUniqueId { get; set; }
        public string RoomType { get; set; }
        public List<string> RoomPolyline { get; set; }

        public static void CreateAPSH(List<Window> wins, Point3D shiftCoordinate, string filePath)
        {
            try
            {
                // Read once before the loop; it decides whether any window can be reported as
                // north facing.
                bool ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;

                List<APSHResultJSON> apshResults = new List<APSHResultJSON>();

                foreach (Window win in wins)
                {
                    // Tag is overwritten here and read back in the second loop, so anything these
                    // windows held in Tag before the call is replaced.
                    win.Tag = JsonResultHelper.TriangulatePolyline(win.Id, shiftCoordinate);
                }

                #region Collect Results
                // Both result sets use the same regulation and unit and are fetched once, then
                // queried per window inside the loop.
                CalculationResults APSHCalculationResults = CalculationResults.GetInstance(CalculationType.APSH, Regulations.SouthAustralian, "meter");
                CalculationResults WPSHCalculationResults = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.SouthAustralian, "meter");
                #endregion

                for (int i = 0; i < wins.Count; i++)
                {
                    Window w = wins[i];
                    List<LightTriangle> lTriangles = w.Tag as List<LightTriangle>;
                    // Tag was set just above, so null here means triangulation gave no list; such
                    // a window is logged by unique id and left out of the output.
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

                    ResultDetails apshResultDetails = APSHCalculationResults.GetResults(w);
                    ResultDetails wpshResultDetails = WPSHCalculationResults.GetResults(w);

                    // IsNorthFacing is "Yes" only when the project's IgnoreNorthFace setting is on
                    // and the window faces north; with the setting off, every window reports "No".
                    APSHResultJSON apshResult = new APSHResultJSON()
                    {
                        CentrePoint = centrePoint,
                        Triangles = trianglesXYZ,
                        WindowNormal = normal,
                        ExistingAPSH = apshResultDetails.Existing,
                        ProposedAPSH = apshResultDetails.Proposed,
                        RatioAPSH = apshResultDetails.Ratio,
                        ExistingWPSH = wpshResultDetails.Existing,
                        ProposedWPSH = wpshResultDetails.Proposed,
                        RatioWPSH = wpshResultDetails.Ratio,
                        Address = w.BuildingName,
                        Floor = w.FloorName,
                        WindowCode = w.Name,
                        IsNorthFacing = ignoreNorthFace && w.IsNorthFacing ? "Yes" : "No"
                    };

                    if (w.Room != null)
                    {
                        // The room outline is triangulated with the same shift as the window, so
                        // window and room coordinates share one origin.
                        List<LightTriangle> roomlTriangles = JsonResultHelper.TriangulatePolyline(w.Room.Id, shiftCoordinate);
                        List<string> roomTrianglesXYZ = JsonResultHelper.CreateXYZFromLightTriangles(roomlTriangles);
                        apshResult.RoomUniqueId = w.RoomUniqueId;
                        apshResult.RoomType = w.Room.RoomType;
                        apshResult.RoomPolyline = roomTrianglesXYZ;
                    }

                    apshResults.Add(apshResult);
                }

                dynamic entity = new EntityJSON<List<APSHResultJSON>>(apshResults);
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
