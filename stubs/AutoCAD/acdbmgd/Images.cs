// Stand-in for the AutoCAD host's hatches and raster images (Autodesk.AutoCAD.DatabaseServices in
// acdbmgd): hatch loops copied from boundary curves, image definitions kept in the drawing's image
// dictionary, and images placed by an origin and two axes with an optional clip polygon.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }
    [Flags] public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16, NotClosed = 32, SelfIntersecting = 64, TextIsland = 128, Duplicate = 256 }
    public enum ClipBoundaryType { Invalid = 0, Rectangle = 1, Poly = 2 }

    /// <summary>A hatch: its loops are outlines copied from the boundary curves when appended.</summary>
    public class Hatch : Entity
    {
        private List<List<Point3d>> loops = new List<List<Point3d>>();
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double PatternScale { get; set; } = 1;
        public double PatternAngle { get; set; }
        public bool PatternDouble { get; set; }
        public bool Associative { get; set; }
        public HatchPatternType PatternType { get; private set; }

        /// <summary>
        /// Only the pattern type is kept and the name is ignored, unlike the host's hatch, which
        /// records it as its pattern name.
        /// </summary>
        public void SetHatchPattern(HatchPatternType patType, string patName) { TrackChange(); PatternType = patType; }

        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            var pts = new List<Point3d>();
            foreach (ObjectId id in dbObjIds)
            {
                if (!(id.Target is Curve c)) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "A hatch loop needs curves.");
                // Each curve is kept only as tessellated points, so the loop holds no curve data,
                // unlike the host, which keeps the boundary geometry.
                pts.AddRange(c.Tessellate());
            }
            if (pts.Count < 3) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The boundary does not close.");
            TrackChange();
            loops.Add(pts);
        }

        /// <summary>
        /// The body is empty, so no hatch lines are computed, whereas the host evaluates the
        /// pattern here.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines) { }
        internal override IEnumerable<Point3d> ExtentPoints() => loops.SelectMany(l => l);
        internal override void Transform(Matrix3d m) { loops = loops.Select(l => l.Select(p => p.TransformBy(m)).ToList()).ToList(); }
        protected override void CloneLists() { loops = loops.Select(l => new List<Point3d>(l)).ToList(); }
    }

    /// <summary>An image file the drawing refers to; Load reads its size in pixels.</summary>
    public class RasterImageDef : DBObject
    {
        private const string DictionaryName = "ACAD_IMAGE_DICT";
        public string SourceFileName { get; set; }
        public bool IsLoaded { get; private set; }
        public Vector2d Size { get; private set; } = new Vector2d(1, 1);

        /// <summary>The source file resolved against the drawing's folder.</summary>
        public string ActiveFileName
        {
            get
            {
                if (string.IsNullOrEmpty(SourceFileName)) return string.Empty;
                var dir = string.IsNullOrEmpty(Database?.Filename) ? Environment.CurrentDirectory : Path.GetDirectoryName(Database.Filename);
                var path = SourceFileName.Replace('\\', Path.DirectorySeparatorChar);
                return Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(dir, path));
            }
        }

        public void Load()
        {
            var f = ActiveFileName;
            if (!File.Exists(f)) return;
            using (var img = System.Drawing.Image.FromFile(f)) Size = new Vector2d(img.Width, img.Height);
            IsLoaded = true;
        }

        public static ObjectId GetImageDictionary(Database database)
        {
            var nod = (DBDictionary)database.NamedObjectsDictionaryId.Target;
            return nod.Contains(DictionaryName) ? nod.GetAt(DictionaryName) : ObjectId.Null;
        }

        public static ObjectId CreateImageDictionary(Database database)
        {
            var id = GetImageDictionary(database);
            if (!id.IsNull) return id;
            var nod = (DBDictionary)database.NamedObjectsDictionaryId.Target;
            return nod.SetAt(DictionaryName, new DBDictionary());
        }
    }

    /// <summary>An image placed at Orientation: its origin is the lower-left corner, its axes the image's width and height.</summary>
    public class RasterImage : Entity
    {
        private CoordinateSystem3d orientation = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        private List<Point2d> clip = new List<Point2d>();

        public ObjectId ImageDefId { get; set; }
        public bool ImageTransparency { get; set; }
        public bool ShowImage { get; set; } = true;
        public bool IsClipped { get; set; }
        public CoordinateSystem3d Orientation { get => orientation; set { TrackChange(); orientation = value; } }

        /// <summary>
        /// This does nothing here, while the host turns raster image reactors on or off.
        /// </summary>
        public static void EnableReactors(bool enable) { }
        public void AssociateRasterDef(RasterImageDef imageDef) { ImageDefId = imageDef.ObjectId; }

        private Vector2d Pixels => (ImageDefId.Target as RasterImageDef)?.Size ?? new Vector2d(1, 1);

        /// <summary>Pixel (column, row) to model space; row 0 is the image's top edge.</summary>
        public Matrix3d PixelToModelTransform
        {
            get
            {
                var px = Pixels; var o = orientation;
                var u = o.Xaxis / px.X; var v = -(o.Yaxis / px.Y); var top = o.Origin + o.Yaxis;
                var n = o.Xaxis.CrossProduct(o.Yaxis).GetNormal();
                return new Matrix3d(new[] { u.X, v.X, n.X, top.X, u.Y, v.Y, n.Y, top.Y, u.Z, v.Z, n.Z, top.Z, 0, 0, 0, 1 });
            }
        }

        public void SetClipBoundary(ClipBoundaryType type, Point2dCollection value) { TrackChange(); clip = value.Cast<Point2d>().ToList(); }

        /// <summary>The corners of the image frame (or of the clip polygon when clipped), in model space.</summary>
        public Point3dCollection GetVertices()
        {
            if (IsClipped && clip.Count > 0) { var m = PixelToModelTransform; return new Point3dCollection(clip.Select(p => new Point3d(p.X, p.Y, 0).TransformBy(m)).ToArray()); }
            var o = orientation;
            return new Point3dCollection(new[] { o.Origin, o.Origin + o.Xaxis, o.Origin + o.Xaxis + o.Yaxis, o.Origin + o.Yaxis, o.Origin });
        }

        internal override IEnumerable<Point3d> ExtentPoints() => GetVertices().Cast<Point3d>();
        internal override void Transform(Matrix3d m)
        {
            var o = orientation;
            orientation = new CoordinateSystem3d(o.Origin.TransformBy(m), o.Xaxis.TransformBy(m), o.Yaxis.TransformBy(m));
        }
    }
}
