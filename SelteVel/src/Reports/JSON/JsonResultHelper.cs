/*
 * Turns triangulated geometry into lists of coordinate strings for the JSON reports. Both
 * triangulation methods use one shared triangulation object held in a static field, so
 * SetTriangleBll must run before either of them, because the field is null until then. The
 * formatting methods flatten the results into one string per vertex, all built with XYZFormat.
 */
using SelteVel.Reports.JSON;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using System.Data.SqlTypes;
using System.Linq;
using System.Collections.Generic;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;

namespace SelteVel.Reports.JSON
{
    public class JsonResultHelper
    {
        private static TriangulateBll triangulateBll;
        /// <summary>
        /// Replaces any earlier instance, and every caller of the class then shares the one created
        /// here.
        /// </summary>
        public static void SetTriangleBll()
        {
            triangulateBll = new TriangulateBll();
        }

        /// <summary>
        /// Emits three strings per triangle in P0, P1, P2 order, so n triangles give 3n entries and
        /// vertex k of triangle t sits at index 3t+k. A null list gives an empty result.
        /// </summary>
        public static List<string> CreateXYZFromLightTriangles(List<LightTriangle> lightTriangles)
        {
            List<string> contours = new List<string>();
            if (lightTriangles is null) return contours;

            for (int i = 0; i < lightTriangles.Count; i++)
            {
                var triangle = lightTriangles[i];
                contours.Add(string.Format(XYZFormat, triangle.P0.X, triangle.P0.Y, triangle.P0.Z));
                contours.Add(string.Format(XYZFormat, triangle.P1.X, triangle.P1.Y, triangle.P1.Z));
                contours.Add(string.Format(XYZFormat, triangle.P2.X, triangle.P2.Y, triangle.P2.Z));
            }
            return contours;
        }

        /// <summary>
        /// Gives one string per grid point, in input order, and an empty list for null input.
        /// </summary>
        public static List<string> CreateXYZFromGridPoint(List<GridPoint> gridPoints)
        {
            List<string> contours = new List<string>();
            if (gridPoints is null) return contours;
            for (int i = 0; i < gridPoints.Count; i++)
            {
                var p = gridPoints[i];
                contours.Add(string.Format(XYZFormat, p.Point.X, p.Point.Y, p.Point.Z));
            }
            return contours;
        }
        public static List<LightTriangle> TriangulatePolyline(ID polylineId, Point3D shiftCoordinate)
        {
            return triangulateBll.Triangulate(new ID[] { polylineId }, (string)null, (MaterialLibrary)null, shiftCoordinate, true, false)
                .Cast<LightTriangle>().ToList() ?? new List<LightTriangle>();

        }
        public static List<LightTriangle> TriangulateRoomPolyline(Room room, Point3D shiftCoordinate)
        {
            return triangulateBll.TriangulatePolyline(room.Id, room.Face, shiftCoordinate,
                false).Cast<LightTriangle>().ToList() ?? new List<LightTriangle>();
        }
        /// <summary>
        /// Uses six fixed decimals per axis, so the point 1.5, 2, -0.25 becomes
        /// (X=1.500000,Y=2.000000,Z=-0.250000). string.Format applies the current culture's number
        /// format here.
        /// </summary>
        public static string XYZFormat = "(X={0:F6},Y={1:F6},Z={2:F6})";
    }
}
