/*
 * Builds and manages facade meshes through the facade data layer created in the constructor, to
 * which most public methods forward directly. GetMeshes takes the mesh of every qualifying object
 * and replaces its vertices with grid points laid over its boundary face. It then folds
 * consecutive meshes that share a handle into one and removes each mesh's result folder under
 * FacadeResultFolder, so that field must be set first. The legend helpers turn per-vertex or
 * per-quad results into the share of vertices or surface area in each colour band.
 * GetResultBasedIndex maps a calculation type and group to a position in a result array, and the
 * triangle helpers split a triangle into spacing-sized cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;
using System.Windows.Forms;
using MathNet.Numerics.LinearAlgebra;
using System.ServiceModel;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using System.Threading.Tasks;
using System.Drawing;
using System.Data;

namespace DrasaVan.BusinessLayer
{
    public class FacadeBll:BllBase
    {
        #region Attributes
        /// <summary>
        /// Root folder that holds one result subfolder per mesh handle; GetMeshes reads it through
        /// DeleteFacadeResults, so it must be assigned before that call.
        /// </summary>
        public string FacadeResultFolder;
        ImageHelper imgHelper;
        IFacadeDal fcdDal;
        #endregion
        #region Constructor
        public FacadeBll()
        {
            // The same instance serves as the base class data layer and as the typed facade data
            // layer used by the methods below.
            baseDal= fcdDal = DataLayerFactory.CreateDalInstance("Facade") as IFacadeDal;
            imgHelper = new ImageHelper(800, 640);
        }
        #endregion
        #region Public Methods
        public List<CalculationType> SupportedFacadeCalcTypes
        {
            get { return fcdDal.SupportedFacadeCalcTypes; }
        }
        //used while reloading the facade results
        public List<ID> InsertMeshes(List<Mesh> meshes, string layer, IConnectionDal conn, int resultIndex, double offset = 0.001)
        {
            return fcdDal.InsertMeshes(meshes, layer, conn, resultIndex, offset);
        }
        public Mesh CreateMesh(DrasaVan.DataAccessLayer.Framework.ID id, double length, Color highlightColor, List<FaceType> excludedOrientations, IConnectionDal conn)
        {
            return fcdDal.CreateMesh(id, length, highlightColor, excludedOrientations, conn);
        }
        public List<Mesh> CreateMeshes(ID[] ids, double length, Color highlightColor, List<FaceType> excludedOrientations, IConnectionDal conn)
        {
            // An empty id array returns null without reaching the data layer, so callers must
            // handle null as well as a list.
            if (!ids.HasElement())
                return null;
            return fcdDal.CreateMeshes(ids, length, highlightColor, excludedOrientations, conn);
        }
        public void DeleteMeshes(ID[] ids, string layer)
        {
            // ReloadId filters the ids first; when nothing remains, the data layer is not called
            // at all.
            var filteredIds = ReloadId(ids);
            if (!filteredIds.HasElement())
                return;
            fcdDal.DeleteMeshes(filteredIds, layer);
        }
        public int GetCount(string facadeName)
        {
            // Meshes are read from the protobuf file DocumentMeshFolder/Facades/<facadeName>.MSH;
            // a file that yields no meshes gives a count of 0.
            List<Mesh> meshes = SerializationHelper.ProtoBufHelper.DeSerialize<List<Mesh>>(Path.Combine(DocumentMeshFolder, "Facades", facadeName + ".MSH"));
            if (!meshes.HasElement())
                return 0;
            return fcdDal.GetCount(meshes);
        }
        public ID[] GetIDsFromMesh(List<Mesh> meshes)
        {
            return fcdDal.GetIDsFromMesh(meshes);
        }
        /// <summary>
        /// in order to compare the TVF Teighti with __id_
        /// for TVF we have the name of the room and group, but for
        /// __id_ we have face number and alco alco the cond block
        /// alco we have to filter out the facestype
        /// </summary>
        /// <param name="id1"></param>
        /// <param name="id2"></param>
        /// <returns></returns>
        public bool IsIDTheSame(ID id1, ID id2)
        {
            return fcdDal.IsIDTheSame(id1, id2);
        }
        public double GetResultForGroup(CalculationType calcType, GROUPS group, double[] results)
        {
            // A null result array yields -1 instead of an index lookup.
            if (results == null)
                return -1;
            int index = GetResultBasedIndex(calcType, group);
            return results[index];
        }
        public int GetResultBasedIndex(CalculationType calcType, GROUPS group)
        {
            //results for EN15193 are: Cеё, Cd, Ccont, Cff, Cwg
            //results for EN ISO 13790 are Solidblocks: Cе, Cd, Ccont, Cff and C*.ci, Cwheavy
            //results for Groups are possibily sorted sorted but be sure to have this sorted order:: SOLID, OPENINGS,TILMWALLS
            int index = group == GROUPS.SOLID ? 0 : 1;
            // index begins at 0 for SOLID and 1 for any other group; ISO13790 adds 3 and
            // TILTEDWALLS adds a further 1. Other types therefore give SOLID 0, OPENINGS 1 and
            // TILTEDWALLS 2, while ISO13790 gives 3, 4 and 5.
            if (calcType == CalculationType.ISO13790)
                index += 3;
            if (group == GROUPS.TILTEDWALLS)
                index++;
            return index;
        }
        public void InsertLegend(LegendInfo legendInfo, LegendMode legendMode, string layerName, string unit, bool showLegendBar, int legendTransparency, List<string> floors = null)
        {
            fcdDal.InsertLegend(legendInfo,legendMode, layerName, unit, showLegendBar, legendTransparency, floors);
        }
        /// <summary>
        /// for the result it assumes the results are in m2
        /// so ResultPercent in the legend colors are in percentage
        /// </summary>
        /// <param name="meshes"></param>
        /// <param name="cols"></param>
        /// <param name="resultindex"></param>
        public void GetResultPercentNonGradientVertices(List<Mesh> meshes, List<LegendColors> cols, bool ratio,int resultindex)
        {
            // The denominator is the number of vertices across all meshes; with no vertices it is
            // 0, and each stored share becomes NaN.
            double total = meshes.SelectMany(m => m.Vertices).Count();
            if (cols.HasElement())
            {
                for (int i = 0; i < cols.Count; i++)
                {
                    double result;
                    // Bands are read in list order, so thresholds must ascend. Band i takes
                    // results from its own threshold up to, but not including, the next one, and
                    // the last band is open-ended. Vertices below the first threshold fall in no
                    // band.
                    double value = ratio ? (double)cols[i].RatioValue : cols[i].ExPrValue;
                    double nextValue = i != cols.Count - 1 ? ratio ? (double)cols[i + 1].RatioValue : cols[i + 1].ExPrValue : 0;
                    if (i == cols.Count - 1)
                        result = meshes.SelectMany(m => m.Vertices).Where(a => a.Results[resultindex] >= value).Count();
                    else
                        result = meshes.SelectMany(m => m.Vertices).Where(a => (a.Results[resultindex] >= value && a.Results[resultindex] < nextValue)).Count();
                    // The stored value is a fraction of the vertex count; for example, 10 vertices
                    // split 4, 3 and 3 over three bands give 0.4, 0.3 and 0.3. SetResult returns
                    // the updated entry, which is written back into the list.
                    cols[i] = cols[i].SetResult(result / total);
                }
            }
        }
        public void GetResultPercentNonGradientQuads(List<Mesh> meshes, List<LegendColors> nonGradientColors, bool isValueARatio, int resultIndex, object applyRatioLock)
        {
            if (nonGradientColors.HasNoElement())
                return;
            // The total surface area of all meshes is the reference for each band's share.
            var total = meshes.Sum(m => m.SurfaceArea);
            // Meshes are processed in parallel, and each quad's area is added to its band inside
            // GetColorNonGradient under applyRatioLock. The lock is needed because list entries
            // are read and replaced from several threads.
            Parallel.ForEach(meshes, m =>
            {
                foreach (var quad in m.Quads)
                {
                    double value = quad.Results[resultIndex];
                    // Areas add to whatever ResultPercent already holds, so bands are expected to
                    // start at zero. When applyRatioLock is null, nothing is accumulated and the
                    // earlier values reach the step below unchanged.
                    GetColorNonGradient(nonGradientColors, value, isValueARatio, quad.Face.Area, applyRatioLock);
                }
                return;
            });
            for (int i = 0; i < nonGradientColors.Count; i++)
            {
                // Replaces each band's summed quad area with its ratio to the total area, as
                // computed by the Ratio helper.
                double result = nonGradientColors[i].ResultPercent.Ratio(total, -1);
                nonGradientColors[i] = nonGradientColors[i].SetResult(result);
            }
        }
        /// <summary>
        /// Returns the colour of the highest band the value reaches and, when a lock object is
        /// given, adds the quad's area to that band's ResultPercent.
        /// </summary>
        private Color GetColorNonGradient(List<LegendColors> legendColors, double value, bool isValueARatio, double quadArea, object applyRatioLock)
        {
            if (legendColors.HasNoElement())
                return Color.Black;
            try
            {
                int index = 0;
                Color color = Color.Black;
                //legend colors should alredy be sorted
                //colors based on existing project so the first condition must be less than existing project proposal
                for (int i = legendColors.Count - 1; i >= 0; i--)
                {
                    // Scanning from the last band down picks the highest threshold the value
                    // reaches, allowing Entity.Tolerance below it; thresholds 0.2, 0.5 and 0.8
                    // with value 0.6 stop at index 1. If no threshold matches, the loop ends at
                    // index 0 and the colour stays black, but the area is still credited to the
                    // first band.
                    index = i;
                    if (isValueARatio)
                    {
                        if (value >= legendColors[i].RatioValue - Entity.Tolerance)
                        {
                            // RatioColor is nullable; when it is unset the colour is black and
                            // the area is still added.
                            color = legendColors[i].RatioColor.HasValue ? Color.FromArgb(legendColors[i].RatioColor.Value) : Color.Black;
                            break;
                        }
                    }
                    else
                    {
                        if (value >= legendColors[i].ExPrValue - Entity.Tolerance)
                        {
                            // ExPrColor has no unset case, so this path always takes the band's
                            // own colour.
                            color = Color.FromArgb(legendColors[i].ExPrColor);
                            break;
                        }
                    }
                }
                if (applyRatioLock != null)
                {
                    lock (applyRatioLock)
                    {
                        var result = legendColors[index].ResultPercent + quadArea;
                        legendColors[index] = legendColors[index].SetResult(result);
                    }
                }
                return color;
            }
            catch (Exception ex)
            {
                // Any failure logs the message and returns black, and the quad's area may then be
                // missing from its band.
                Logger.Log(ex.Message);
                return Color.Black;
            }
        }
        public List<Mesh> GetMeshes(IConnectionDal conn,
            List<FaceType> excludedOrientations, Point3D translationPoint)
        {
            // The cell size comes from configuration; it is used to request the meshes and as the
            // grid spacing in both directions.
            double quadLength = Settings.Settings.Instance.ConfigSection.Facade.QuadLength;
            RoomBll rllBll = new RoomBll(false);
            List<Mesh> meshesToShow = new List<Mesh>();
            ID[] ids = null;//ok to select All objects
            int counter = 0;
            int ignored = 0;
            // Meshes arrive in the order the data layer returns them, and that order decides which
            // meshes merge by handle below.
            foreach (var mesh in fcdDal.CreateMeshes(ids, quadLength, default(Color), excludedOrientations, conn))
            {
                try
                {
                    // counter is 1-based and identifies the failing face in the log. Faces without
                    // a boundary are skipped but not counted as ignored.
                    counter++;
                    Face face = mesh.Boundary;
                    if (face == null)
                        continue;
                    // The normal is reset to +Z before gridding, and it later goes through the
                    // same inverse transformation as the face.
                    face.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0, 0, 1);
                    // A face that yields no grid points at quadLength spacing is counted in
                    // ignored and left out of the results.
                    if (face.CreateGridPoints(quadLength, quadLength) <= 0)
                    {
                        ignored++;
                        continue;
                    }
                    #region
                    Matrix inv = face.Transformation.Inverse();
                    //translation vector
                    if (!translationPoint.Equal(Point3D.Zero))
                    {
                        // Subtracting translationPoint from the translation row of inv shifts the
                        // geometry by minus that point. The face's own transformation is then
                        // rebuilt from the adjusted inverse so that both stay consistent.
                        inv[3, 0] -= translationPoint.X;
                        inv[3, 1] -= translationPoint.Y;
                        inv[3, 2] -= translationPoint.Z;
                        face.Transformation = inv.Inverse();
                    }
                    face.Transform(inv);
                    face.Normal.Transform(inv);
                    face.Normal.Normalize();
                    LightVector lightNormal = face.Normal.ToLightVector();

                    face.CalculateArea(false);
                    // The mesh's vertices are replaced by one vertex per grid point. Each point is
                    // transformed by inv, shares the face normal and gets four result slots that
                    // start at -1.
                    mesh.Vertices = new List<Vertex>();
                    for (int i = 0; i < face.AreaGridPoints.Count; i++)
                    {
                        Point3D p = Point3D.FromLightVector(face.AreaGridPoints[i].Point);
                        p.Transform(inv);
                        Vertex vertex = new Vertex(p, lightNormal) { Results = new double[] { -1, -1, -1, -1 } };
                        mesh.Vertices.Add(vertex);
                    }
                    #endregion
                    // Only consecutive meshes with the same handle merge; a handle that returns
                    // after a different one starts a new mesh.
                    if (meshesToShow.Count == 0 || meshesToShow[meshesToShow.Count - 1].Id.HandleId != mesh.Id.HandleId)
                    {
                        int start = 0;
                        int end = mesh.Vertices.Count - 1;
                        Quad quad = new Quad(face, start, end);
                        mesh.Quads.Add(quad);
                        mesh.SurfaceArea = face.Area;
                        meshesToShow.Add(mesh);
                    }
                    else
                    {
                        Mesh lastMesh = meshesToShow[meshesToShow.Count - 1];
                        // Quad start and end index the merged vertex list; a last mesh with 12
                        // vertices plus 8 new ones gives a quad spanning 12 to 19, and the surface
                        // areas add.
                        int start = lastMesh.Vertices.Count;
                        int end = lastMesh.Vertices.Count + mesh.Vertices.Count - 1;
                        Quad quad = new Quad(face, start, end);
                        lastMesh.Quads.Add(quad);
                        lastMesh.Vertices.AddRange(mesh.Vertices);
                        lastMesh.SurfaceArea += face.Area;
                    }
                }//end try
                catch
                {
                    // A failing face is logged by its counter and dropped, and the loop continues
                    // with the next mesh.
                    Logger.Log(string.Format("face number: {0}", counter));
                }
            }
            if (ignored > 0)
                Logger.Log("Warning: ignored " + ignored + " faces. Possibly too small or narrow to subdivide the face in " + quadLength + "m");
            // Clears the stored results of every returned mesh before the caller receives them.
            DeleteFacadeResults(meshesToShow);
            return meshesToShow;
        }
        #endregion
        #region Methods
        private void DeleteFacadeResults(List<Mesh> meshes)
        {
            // The DirectoryInfo constructor throws when FacadeResultFolder is null, before any
            // folder is touched.
            DirectoryInfo resultsdir = new DirectoryInfo(FacadeResultFolder);
            foreach(var mesh in meshes)
            {
                try
                {
                    string meshResultFolder = Path.Combine(FacadeResultFolder, mesh.Id.HandleId);
                    var dirinfo = new DirectoryInfo(meshResultFolder);
                    if (dirinfo.Exists)
                    {
                        // Files are removed first because a non-recursive Directory.Delete only
                        // removes an empty folder; a folder that still has subfolders throws, is
                        // logged and stays in place.
                        foreach (var file in dirinfo.GetFiles())
                            file.Delete();
                        Directory.Delete(meshResultFolder);
                    }
                }
                catch(Exception)
                {
                    Logger.Log("couldn't delete facade result folder: " + mesh.Id.HandleId);
                }
            }
        }
        /// <summary>
        /// Splits the triangle vertices[0..2] into cells in barycentric coordinates: s runs toward
        /// vertices[2] in steps of 1/rows and t toward vertices[1] in steps of 1/columns. Cells
        /// wholly inside the triangle are four-point quads. In each column, the first cell that
        /// crosses the edge s = 1 - t is clipped and ends that column. With rows = columns = 2 the
        /// result is one full cell of parameter area 0.25 and two triangles of 0.125, which
        /// together cover the triangle's 0.5.
        /// </summary>
        public List<Quad> TrianglesBarycentre(List<Point3D> vertices, double spacing)
        {
            List<Quad> quads = new List<Quad>();
            int[] nodes = GetRowsColumnsCount(vertices, spacing);
            int rows = nodes[0];
            int columns = nodes[1];
            double t = 0;
            double s = 0;
            double p2 = (double)1 / rows;
            double q2 = (double)1 / columns;
            for (int jj = 0; jj <= columns; jj++)
            {

                t = jj * q2;
                // maxs is the largest s inside the triangle at the current t, and maxsprev is the
                // same limit for the previous t.
                double maxs = 1 - t;
                double maxsprev = 1 - (t - q2);
                for (int ii = 0; ii <= rows; ii++)
                {
                    s = ii * p2;
                    // The 0.0001 margin keeps cells that end exactly on the edge from being
                    // treated as crossing it.
                    if (s > maxs + 0.0001 && jj > 0)
                    {
                        //triangle made of end of previous row
                        // and current and finish
                        List<Point3D> v = new List<Point3D>();
                        v.Add(TrianglePoint(s - p2, t - q2, vertices));
                        v.Add(TrianglePoint(s - p2, t, vertices));
                        // The edge point at the current t is added only while the cell's lower s,
                        // s - p2, is still below maxs; otherwise the clipped cell is a triangle.
                        if (s - maxs + .0001 < p2)
                            v.Add(TrianglePoint(maxs, t, vertices));
                        v.Add(TrianglePoint(maxsprev, t - q2, vertices));
                        Quad qq = new Quad();
                        qq.Face = new Face(v);
                        qq.Face.CalcNormal();
                        qq.Face.Area = qq.Face.CalculateArea(false);
                        quads.Add(qq);
                        break;
                    }
                    else if (ii > 0 && jj > 0)
                    {
                        List<Point3D> v = new List<Point3D>();
                        v.Add(TrianglePoint(s - p2, t - q2, vertices));
                        v.Add(TrianglePoint(s - p2, t, vertices));
                        v.Add(TrianglePoint(s, t, vertices));
                        v.Add(TrianglePoint(s, t - q2, vertices));
                        Quad qq = new Quad();
                        qq.Face = new Face(v);
                        qq.Face.CalcNormal();
                        qq.Face.Area = qq.Face.CalculateArea(false);
                        quads.Add(qq);
                    }

                }
            }
            return quads;
        }
        private Point3D TrianglePoint(double s, double t, List<Point3D> vertices)
        {
            // Barycentric mapping: s = t = 0 gives vertices[0], t = 1 gives vertices[1] and s = 1
            // gives vertices[2].
            double x = (1 - s - t) * vertices[0].X + t * vertices[1].X + s * vertices[2].X;
            double y = (1 - s - t) * vertices[0].Y + t * vertices[1].Y + s * vertices[2].Y;
            double z = (1 - s - t) * vertices[0].Z + t * vertices[1].Z + s * vertices[2].Z;
            return new Point3D(x, y, z);
        }
        /// <summary>
        /// For three points, length is the middle side and width the shortest, so sides 5, 4 and 3
        /// with spacing 1 give 4 rows and 3 columns. For more points, the longer of the opposite
        /// edges 0-1 and 2-3 and the longer of 1-2 and 3-0 are used. Counts round up, so a side
        /// shorter than spacing still gets one step.
        /// </summary>
        private int[] GetRowsColumnsCount(List<Point3D> vertices, double spacing)
        {
            double length = 0;
            double width = 0;
            if (vertices.Count == 3)
            {
                double[] distances = new double[3] { vertices[1].DistanceTo(vertices[0]), vertices[2].DistanceTo(vertices[0]), vertices[2].DistanceTo(vertices[1]) };
                Array.Sort<double>(distances, (i1, i2) => i2.CompareTo(i1));//sort descending
                length = distances[1];
                width = distances[2];
            }
            else
            {
                double d1 = vertices[1].DistanceTo(vertices[0]);
                double d2 = vertices[3].DistanceTo(vertices[2]);
                length = Math.Max(d1, d2);
                double d3 = vertices[2].DistanceTo(vertices[1]);
                double d4 = vertices[3].DistanceTo(vertices[0]);
                width = Math.Max(d3, d4);
            }
            int[] result = { (int)Math.Ceiling(length / spacing), (int)Math.Ceiling(width / spacing) };
            return result;
        }

        #endregion

    }
}
