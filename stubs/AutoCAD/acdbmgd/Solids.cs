// Stand-in for the AutoCAD host's 3D entities (Autodesk.AutoCAD.DatabaseServices in acdbmgd): regions,
// 3D solids and surfaces held as planar polygon faces, 3D faces, polyface, polygon and subdivision
// meshes, and the mesh faceter; each draws its faces as shells, as the host's graphics pipe would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Holds each 3D entity as plain geometry: regions as signed point loops, solids and surfaces
    /// as planar Facets, and meshes as vertex lists with face records, index arrays or an M × N
    /// grid. Each entity's WorldDraw turns its faces into triangles and passes them to ShellDrawer,
    /// which sends them as one shell in which no two triangles share a vertex index. GetObjectMesh
    /// runs the same triangulation and subdivides it to the requested edge length. Creation and
    /// boolean methods call TrackChange and then replace the stored geometry, and a boolean leaves
    /// its other operand empty.
    /// </summary>
    public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }
    public enum SubentityType { Null = 0, Face = 1, Edge = 2, Vertex = 3, Mline = 4, Silhouette = 5 }

    public struct SubentityId
    {
        public SubentityType Type { get; }
        public IntPtr IndexPtr { get; }
        public SubentityId(SubentityType type, IntPtr index) { Type = type; IndexPtr = index; }
    }

    public class FullSubentityPath
    {
        private readonly ObjectId[] ids;
        public SubentityId SubentId { get; }
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId) { ids = objectIds; SubentId = subentId; }
    }

    public class SweepOptions : DisposableWrapper
    {
    }

    /// <summary>A loft section: a point or a curve.</summary>
    public class LoftProfile : Runtime.DisposableWrapper
    {
        internal Point3d? Point { get; }
        internal Curve Curve { get; }
        public LoftProfile() { }
        public LoftProfile(Point3d point) { Point = point; }
        public LoftProfile(Entity entity) { Curve = entity as Curve; }
    }

    public class LoftOptions : Runtime.DisposableWrapper
    {
        public bool Ruled { get; internal set; }
    }

    public class LoftOptionsBuilder : Runtime.DisposableWrapper
    {
        public bool Ruled { get; set; }
        public LoftOptions ToLoftOptions() => new LoftOptions { Ruled = Ruled };
    }

    /// <summary>Draws faceted geometry as one triangle shell.</summary>
    internal static class ShellDrawer
    {
        public static void Draw(WorldDraw wd, IEnumerable<Point3d[]> triangles)
        {
            var pts = new Point3dCollection();
            var faces = new IntegerCollection();
            foreach (var t in triangles)
            {
                faces.Add(3);
                foreach (var p in t) { faces.Add(pts.Count); pts.Add(p); }
            }
            if (faces.Count > 0) wd.Geometry.Shell(pts, faces, null, null, null, false);
        }
    }

    /// <summary>A planar area bounded by loops: each loop counts positive, or negative where an area was taken out.</summary>
    public class Region : Entity
    {
        private List<List<Point3d>> loops = new List<List<Point3d>>();
        private List<int> signs = new List<int>();

        internal IEnumerable<List<Point3d>> Loops => loops;

        internal Region(List<Point3d> loop)
        {
            if (loop.Count > 1 && loop[0].IsEqualTo(loop[loop.Count - 1])) loop.RemoveAt(loop.Count - 1);
            loops.Add(loop); signs.Add(1);
        }

        /// <summary>One region for each closed loop that the curves form (a closed curve alone, or lines/arcs meeting end to end).</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var result = new DBObjectCollection();
            var open = new List<List<Point3d>>();
            foreach (DBObject o in curveSegments)
            {
                if (!(o is Curve c)) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Only curves make regions.");
                var pts = c.Tessellate();
                if (c.Closed || (pts.Count > 2 && pts[0].IsEqualTo(pts[pts.Count - 1])))
                {
                    if (!c.IsPlanarCurve) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Curve is not planar.");
                    if (c is Polyline pl && Poly.Normal(pts).DotProduct(pl.Normal) < 0) pts.Reverse(); // the region faces the polyline's normal, whichever way it runs
                    if (Poly.Area(pts) > 1e-12) result.Add(c.CopyPropertiesTo(new Region(pts)));
                }
                else open.Add(pts);
            }
            // Chain open pieces end to end into closed loops.
            while (open.Count > 0)
            {
                var chain = new List<Point3d>(open[0]); open.RemoveAt(0);
                bool grew = true;
                while (grew && !chain[0].IsEqualTo(chain[chain.Count - 1]))
                {
                    grew = false;
                    for (int i = 0; i < open.Count; i++)
                    {
                        var p = open[i];
                        if (p[0].IsEqualTo(chain[chain.Count - 1], new Tolerance(1e-9, 1e-6))) chain.AddRange(p.Skip(1));
                        else if (p[p.Count - 1].IsEqualTo(chain[chain.Count - 1], new Tolerance(1e-9, 1e-6))) chain.AddRange(Enumerable.Reverse(p).Skip(1));
                        else continue;
                        open.RemoveAt(i); grew = true; break;
                    }
                }
                if (chain.Count > 3 && chain[0].IsEqualTo(chain[chain.Count - 1], new Tolerance(1e-9, 1e-6)) && Poly.Area(chain) > 1e-12)
                    result.Add(new Region(chain));
            }
            if (result.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "No closed loop found.");
            return result;
        }

        public double Area => Math.Abs(loops.Select((l, i) => signs[i] * Poly.Area(l)).Sum());
        public Vector3d Normal => loops.Count == 0 ? Vector3d.ZAxis : Poly.Normal(loops[0]);
        public bool IsNull => loops.Count == 0;

        internal override IEnumerable<Point3d> ExtentPoints() => loops.SelectMany(l => l);
        /// <summary>A mirror turns the normal as a vector (a plan region stays facing up), so the loops run the other way round.</summary>
        internal override void Transform(Matrix3d m) { loops = loops.Select(l => l.Select(p => p.TransformBy(m)).ToList()).ToList(); if (m.Determinant < 0) loops.ForEach(l => l.Reverse()); }
        protected override void CloneLists() { loops = loops.Select(l => new List<Point3d>(l)).ToList(); signs = new List<int>(signs); }

        /// <summary>Triangles covering the region: outer loops less the taken-out loops inside them.</summary>
        internal List<Point3d[]> Triangles(double maxEdge)
        {
            var r = new List<Point3d[]>();
            var n = Normal;
            for (int i = 0; i < loops.Count; i++)
            {
                if (signs[i] < 0) continue;
                var outer = Orient(loops[i], n);
                var holes = loops.Where((l, k) => signs[k] < 0).Select(h => Orient(h, -n)).ToList();
                var poly = Bridge(outer, holes, n);
                foreach (var t in Poly.Triangulate(poly)) Poly.Subdivide(poly[t[0]], poly[t[1]], poly[t[2]], maxEdge, r);
            }
            return r;
        }

        private static List<Point3d> Orient(List<Point3d> l, Vector3d n) => Poly.Normal(l).DotProduct(n) >= 0 ? new List<Point3d>(l) : Enumerable.Reverse(l).ToList();

        /// <summary>Joins each hole wholly inside the outer loop to it by a cut from the hole's vertex to the nearest outer vertex.</summary>
        private static List<Point3d> Bridge(List<Point3d> outer, List<List<Point3d>> holes, Vector3d n)
        {
            var poly = new List<Point3d>(outer);
            var m = Matrix3d.WorldToPlane(n);
            foreach (var h in holes)
            {
                if (!h.All(p => Inside(p, outer, m))) continue;
                int bi = 0, bj = 0; double bd = double.MaxValue;
                for (int i = 0; i < poly.Count; i++)
                    for (int j = 0; j < h.Count; j++) { double d = poly[i].DistanceTo(h[j]); if (d < bd) { bd = d; bi = i; bj = j; } }
                var ins = new List<Point3d>();
                for (int k = 0; k <= h.Count; k++) ins.Add(h[(bj + k) % h.Count]);
                ins.Add(poly[bi]);
                poly.InsertRange(bi + 1, ins);
            }
            return poly;
        }

        internal static bool Inside(Point3d p, List<Point3d> loop, Matrix3d toPlane)
        {
            var q = p.TransformBy(toPlane);
            var l = loop.Select(x => x.TransformBy(toPlane)).ToList();
            bool inside = false;
            for (int i = 0, j = l.Count - 1; i < l.Count; j = i++)
                if ((l[i].Y > q.Y) != (l[j].Y > q.Y) && q.X < (l[j].X - l[i].X) * (q.Y - l[i].Y) / (l[j].Y - l[i].Y) + l[i].X) inside = !inside;
            return inside;
        }

        /// <summary>
        /// Unites, intersects or subtracts a coplanar region (which is emptied). Overlaps are
        /// worked out by clipping against whichever loop is convex; the overlap is then added to
        /// this region as a taken-out loop.
        /// </summary>
        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            TrackChange(); otherRegion.TrackChange();
            var overlap = new List<List<Point3d>>();
            for (int i = 0; i < loops.Count; i++)
                for (int j = 0; j < otherRegion.loops.Count; j++)
                    if (signs[i] > 0 && otherRegion.signs[j] > 0)
                    {
                        var o = ClipPolygons(loops[i], otherRegion.loops[j]);
                        if (o != null && o.Count >= 3 && Poly.Area(o) > 1e-12) overlap.Add(o);
                    }
            switch (operation)
            {
                case BooleanOperationType.BoolSubtract:
                    foreach (var o in overlap) { loops.Add(o); signs.Add(-1); }
                    break;
                case BooleanOperationType.BoolIntersect:
                    loops = overlap; signs = overlap.Select(_ => 1).ToList();
                    break;
                default:
                    loops.AddRange(otherRegion.loops); signs.AddRange(otherRegion.signs);
                    foreach (var o in overlap) { loops.Add(o); signs.Add(-1); }
                    break;
            }
            otherRegion.loops = new List<List<Point3d>>(); otherRegion.signs = new List<int>();
        }

        /// <summary>Sutherland–Hodgman: the overlap of two coplanar loops, one of which is convex.</summary>
        internal static List<Point3d> ClipPolygons(List<Point3d> a, List<Point3d> b)
        {
            var n = Poly.Normal(a);
            if (Math.Abs(Poly.Normal(b).DotProduct(n)) < 1 - 1e-6 || Math.Abs((b[0] - a[0]).DotProduct(n)) > 1e-6) return null;
            List<Point3d> subject, clip;
            if (IsConvex(b, n)) { subject = a; clip = b; } else if (IsConvex(a, n)) { subject = b; clip = a; } else throw new Runtime.Exception(ErrorStatus.GeneralModelingFailure, "Boolean of two concave loops is not supported by the stand-in.");
            clip = Orient(clip, n);
            var output = new List<Point3d>(subject);
            for (int i = 0; i < clip.Count && output.Count > 0; i++)
            {
                var c0 = clip[i]; var c1 = clip[(i + 1) % clip.Count];
                var inward = n.CrossProduct(c1 - c0);
                var input = output; output = new List<Point3d>();
                for (int k = 0; k < input.Count; k++)
                {
                    var p = input[k]; var q = input[(k + 1) % input.Count];
                    double dp = (p - c0).DotProduct(inward), dq = (q - c0).DotProduct(inward);
                    if (dp >= 0) output.Add(p);
                    if ((dp >= 0) != (dq >= 0)) output.Add(p + (q - p) * (dp / (dp - dq)));
                }
            }
            return output;
        }

        private static bool IsConvex(List<Point3d> l, Vector3d n)
        {
            int sign = 0;
            for (int i = 0; i < l.Count; i++)
            {
                var c = (l[(i + 1) % l.Count] - l[i]).CrossProduct(l[(i + 2) % l.Count] - l[(i + 1) % l.Count]).DotProduct(n);
                if (Math.Abs(c) < 1e-12) continue;
                int s = Math.Sign(c);
                if (sign == 0) sign = s; else if (s != sign) return false;
            }
            return true;
        }

        /// <summary>The boundary as lines, one per edge of each loop.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var l in loops)
                for (int i = 0; i < l.Count; i++) entitySet.Add(CopyPropertiesTo(new Line(l[i], l[(i + 1) % l.Count])));
        }

        public override bool WorldDraw(WorldDraw wd) { ShellDrawer.Draw(wd, Triangles(0)); return true; }

    }

    public struct Solid3dMassProperties
    {
        public double Volume { get; set; }
        public Point3d Centroid { get; set; }
        public Extents3d Extents { get; set; }
    }

    /// <summary>A solid body held as planar faces (possibly several lumps after a subtraction).</summary>
    public class Solid3d : Entity
    {
        private Facets body = new Facets();
        private List<Colors.Color> faceColors = new List<Colors.Color>();

        internal Facets Body => body;

        public Solid3d() { }
        internal Solid3d(Facets f) { body = f; }


        public void CreateBox(double xLen, double yLen, double zLen)
        {
            TrackChange();
            var p = new List<Point3d> { new Point3d(-xLen / 2, -yLen / 2, -zLen / 2), new Point3d(xLen / 2, -yLen / 2, -zLen / 2), new Point3d(xLen / 2, yLen / 2, -zLen / 2), new Point3d(-xLen / 2, yLen / 2, -zLen / 2) };
            body = Facets.Extrusion(p, new Vector3d(0, 0, zLen), true);
        }

        /// <summary>A UV sphere of 16 × 8 facets.</summary>
        public void CreateSphere(double radius)
        {
            TrackChange();
            body = new Facets();
            int nu = 16, nv = 8;
            Point3d P(int u, int v) { double th = 2 * Math.PI * u / nu, ph = Math.PI * v / nv - Math.PI / 2; return new Point3d(radius * Math.Cos(ph) * Math.Cos(th), radius * Math.Cos(ph) * Math.Sin(th), radius * Math.Sin(ph)); }
            for (int u = 0; u < nu; u++)
                for (int v = 0; v < nv; v++)
                {
                    var q = new List<Point3d> { P(u, v), P(u + 1, v), P(u + 1, v + 1), P(u, v + 1) };
                    q = q.Where((x, i) => !q.Take(i).Any(y => y.IsEqualTo(x))).ToList();
                    if (q.Count >= 3) body.AddFace(q);
                }
        }

        /// <summary>
        /// The taper angle is never read, so the walls always run straight along the region's
        /// normal, whereas the host's Extrude draws them in or out by that angle.
        /// </summary>
        public void Extrude(Region region, double height, double taperAngle)
        {
            if (region.IsNull) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            CreateExtrudedSolid(region, region.Normal * height, new SweepOptions());
        }

        public void CreateExtrudedSolid(Entity sweepEntity, Vector3d directionVector, SweepOptions sweepOptions)
        {
            TrackChange();
            List<Point3d> profile;
            if (sweepEntity is Region r) profile = r.Loops.First();
            else if (sweepEntity is Curve c && (c.Closed || c.StartPoint.IsEqualTo(c.EndPoint))) profile = c.Tessellate();
            else throw new Runtime.Exception(ErrorStatus.InvalidInput, "An extruded solid needs a closed profile.");
            body = Facets.Extrusion(profile, directionVector, true);
        }

        public bool RecordHistory { get; set; }

        /// <summary>A ruled loft through the sections: a point and a closed curve give a pyramid, two closed curves with as many vertices a prism-like body.</summary>
        public void CreateLoftedSolid(LoftProfile[] crossSections, LoftProfile[] guideCurves, LoftProfile pathCurve, LoftOptions options)
        {
            // guideCurves, pathCurve and options are never read, so the loft always runs straight
            // and ruled between the two sections, whereas the host follows the guides and path and
            // applies the loft options.
            if (crossSections == null || crossSections.Length != 2) throw new Runtime.Exception(ErrorStatus.NotImplementedYet, "The stand-in lofts between two sections.");
            List<Point3d> Outline(LoftProfile p) { var t = p.Curve.Tessellate(); if (t.Count > 1 && t[0].IsEqualTo(t[t.Count - 1])) t.RemoveAt(t.Count - 1); return t; }
            var a = crossSections[0]; var b = crossSections[1];
            var f = new Facets();
            if (a.Point.HasValue != b.Point.HasValue)
            {
                var apex = (a.Point ?? b.Point).Value; var baseLoop = Outline(a.Point.HasValue ? b : a);
                if (Poly.Normal(baseLoop).DotProduct(apex - baseLoop[0]) > 0) baseLoop.Reverse();
                f.AddFace(baseLoop);
                for (int i = 0; i < baseLoop.Count; i++) f.AddFace(new[] { baseLoop[(i + 1) % baseLoop.Count], baseLoop[i], apex });
            }
            else if (a.Curve != null && b.Curve != null)
            {
                var la = Outline(a); var lb = Outline(b);
                if (la.Count != lb.Count) throw new Runtime.Exception(ErrorStatus.NotImplementedYet, "The stand-in lofts sections with as many vertices.");
                if (Poly.Normal(la).DotProduct(lb[0] - la[0]) > 0) { la.Reverse(); lb.Reverse(); }
                f.AddFace(la); f.AddFace(Enumerable.Reverse(lb).ToList());
                for (int i = 0; i < la.Count; i++) { int j = (i + 1) % la.Count; f.AddFace(new[] { la[j], la[i], lb[i], lb[j] }); }
            }
            else throw new Runtime.Exception(ErrorStatus.InvalidInput);
            TrackChange();
            body = f;
        }

        public Solid3dMassProperties MassProperties
        {
            get
            {
                double v = body.Volume(out var c);
                return new Solid3dMassProperties { Volume = Math.Abs(v), Centroid = c, Extents = body.Extents };
            }
        }

        /// <summary>True when the bodies share volume (tested on convex lumps by clipping).</summary>
        public bool CheckInterference(Solid3d otherSolid)
        {
            var a = GeometricExtents; var b = otherSolid.GeometricExtents;
            if (a.MaxPoint.X <= b.MinPoint.X || b.MaxPoint.X <= a.MinPoint.X || a.MaxPoint.Y <= b.MinPoint.Y || b.MaxPoint.Y <= a.MinPoint.Y || a.MaxPoint.Z <= b.MinPoint.Z || b.MaxPoint.Z <= a.MinPoint.Z) return false;
            var i = Intersection(body, otherSolid.body);
            return !i.IsEmpty && Math.Abs(i.Volume(out _)) > 1e-9;
        }

        private static Facets Intersection(Facets a, Facets b)
        {
            if (!b.IsConvex())
            {
                if (!a.IsConvex()) throw new Runtime.Exception(ErrorStatus.GeneralModelingFailure, "Boolean of two non-convex solids is not supported by the stand-in.");
                var t = a; a = b; b = t;
            }
            var r = a.Copy();
            foreach (var (o, n) in b.Planes()) { r = r.ClipConvex(o, n); if (r.IsEmpty) break; }
            return r;
        }

        /// <summary>
        /// Unites, intersects or subtracts the other solid (which is emptied). One of the two
        /// must be convex; a subtraction leaves pieces, one outside each face of the
        /// convex operand.
        /// </summary>
        public void BooleanOperation(BooleanOperationType operation, Solid3d solid)
        {
            TrackChange(); solid.TrackChange();
            switch (operation)
            {
                case BooleanOperationType.BoolIntersect:
                    body = Intersection(body, solid.body);
                    break;
                case BooleanOperationType.BoolSubtract:
                    if (!solid.body.IsConvex()) throw new Runtime.Exception(ErrorStatus.GeneralModelingFailure, "Subtracting a non-convex solid is not supported by the stand-in.");
                    var pieces = new Facets();
                    var rest = body.Copy();
                    foreach (var (o, n) in solid.body.Planes())
                    {
                        if (rest.IsEmpty) break;
                        var outside = rest.ClipConvex(o, -n);
                        foreach (var f in outside.F) pieces.AddFace(f.Select(k => outside.V[k]).ToList());
                        rest = rest.ClipConvex(o, n);
                    }
                    body = pieces;
                    break;
                default:
                    var u = body.Copy();
                    foreach (var f in solid.body.F) u.AddFace(f.Select(k => solid.body.V[k]).ToList());
                    body = u;
                    break;
            }
            solid.body = new Facets();
        }

        /// <summary>
        /// The subentity type is not checked, and the stored colours are never drawn because
        /// WorldDraw sends one shell with no face data. The host shows the colour on that face.
        /// </summary>
        public void SetSubentityColor(SubentityId subentityId, Colors.Color color)
        {
            TrackChange();
            int i = subentityId.IndexPtr.ToInt32();
            while (faceColors.Count < body.F.Count) faceColors.Add(null);
            if (i >= 0 && i < faceColors.Count) faceColors[i] = color;
        }

        /// <summary>The face as a region (the host hands back the face's surface; a region carries the same outline).</summary>
        public Entity GetSubentity(FullSubentityPath id)
        {
            int i = id.SubentId.IndexPtr.ToInt32();
            if (id.SubentId.Type != SubentityType.Face || i < 0 || i >= body.F.Count) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            return CopyPropertiesTo(new Region(body.Face(i)));
        }

        internal override IEnumerable<Point3d> ExtentPoints() => body.V;
        internal override void Transform(Matrix3d m) { body.Transform(m); }
        protected override void CloneLists() { body = body.Copy(); faceColors = new List<Colors.Color>(faceColors); }

        /// <summary>One region per face.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            for (int i = 0; i < body.F.Count; i++) entitySet.Add(CopyPropertiesTo(new Region(body.Face(i))));
        }

        public override bool WorldDraw(WorldDraw wd) { ShellDrawer.Draw(wd, body.Triangles(0)); return true; }
    }

    /// <summary>A surface held as planar faces with no caps.</summary>
    public class Surface : Entity
    {
        private Facets body = new Facets();
        internal Facets Body { get => body; set => body = value; }

        /// <summary>A surface from a 3D face, a region or a closed planar curve.</summary>
        public static Surface CreateFrom(Entity fromEntity)
        {
            var s = new PlaneSurface();
            if (fromEntity is Face f) s.body.AddFace(f.Corners());
            else if (fromEntity is Region r) foreach (var l in r.Loops) s.body.AddFace(l);
            else if (fromEntity is Curve c && (c.Closed || c.StartPoint.IsEqualTo(c.EndPoint)) && c.IsPlanarCurve) s.body.AddFace(c.Tessellate().Take(c.Tessellate().Count - 1).ToList());
            else throw new Runtime.Exception(ErrorStatus.NotApplicable, "No surface can be made from " + fromEntity.GetType().Name + ".");
            fromEntity.CopyPropertiesTo(s);
            return s;
        }

        internal override IEnumerable<Point3d> ExtentPoints() => body.V;
        internal override void Transform(Matrix3d m) { body.Transform(m); }
        protected override void CloneLists() { body = body.Copy(); }
        public override bool WorldDraw(WorldDraw wd) { ShellDrawer.Draw(wd, body.Triangles(0)); return true; }
    }

    public class PlaneSurface : Surface { }

    public class ExtrudedSurface : Surface
    {
        /// <summary>The walls swept by moving the profile along the direction (no caps).</summary>
        public void CreateExtrudedSurface(Entity sweepEntity, Vector3d directionVector, SweepOptions sweepOptions)
        {
            if (!(sweepEntity is Curve c)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            TrackChange();
            var pts = c.Tessellate();
            Body = Facets.Extrusion(pts, directionVector, false);
            c.CopyPropertiesTo(this);
        }
    }

    /// <summary>A 3D face: four corners, a repeated fourth corner making a triangle.</summary>
    public class Face : Entity
    {
        private Point3d[] corners = new Point3d[4];

        /// <summary>
        /// The four edge-visibility flags are dropped, so every edge counts as visible, whereas the
        /// host keeps a flag for each edge.
        /// </summary>
        public Face(Point3d pointer1, Point3d pointer2, Point3d pointer3, Point3d pointer4, bool edge1visibility, bool edge2visibility, bool edge3visibility, bool edge4visibility)
        {
            corners = new[] { pointer1, pointer2, pointer3, pointer4 };
        }
        public Face(Point3d pointer1, Point3d pointer2, Point3d pointer3, bool edge1visibility, bool edge2visibility, bool edge3visibility, bool edge4visibility)
            : this(pointer1, pointer2, pointer3, pointer3, edge1visibility, edge2visibility, edge3visibility, edge4visibility) { }

        public Point3d GetVertexAt(short vertexIndex) => corners[vertexIndex];
        internal List<Point3d> Corners() => corners[2].IsEqualTo(corners[3]) ? corners.Take(3).ToList() : corners.ToList();
        public Plane GetPlane() => new Plane(corners[0], Poly.Normal(Corners()));

        internal override IEnumerable<Point3d> ExtentPoints() => corners;
        internal override void Transform(Matrix3d m) { corners = corners.Select(p => p.TransformBy(m)).ToArray(); }
        protected override void CloneLists() { corners = (Point3d[])corners.Clone(); }

        public override bool WorldDraw(WorldDraw wd)
        {
            var c = Corners();
            ShellDrawer.Draw(wd, Poly.Triangulate(c).Select(t => new[] { c[t[0]], c[t[1]], c[t[2]] }));
            return true;
        }
    }

    public class PolyFaceMeshVertex : Entity
    {
        private Point3d position;
        public PolyFaceMeshVertex(Point3d position) { this.position = position; }
        public Point3d Position { get => position; set { TrackChange(); position = value; } }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { position };
        internal override void Transform(Matrix3d m) { position = position.TransformBy(m); }
    }

    /// <summary>A face of a polyface mesh: up to four 1-based vertex numbers, negative for a hidden edge, 0 for none.</summary>
    public class FaceRecord : Entity
    {
        private short[] idx = new short[4];
        public FaceRecord(short vertexIndex1, short vertexIndex2, short vertexIndex3, short vertexIndex4) { idx = new[] { vertexIndex1, vertexIndex2, vertexIndex3, vertexIndex4 }; }
        public short GetVertexAt(short faceIndex) => idx[faceIndex];
        internal override IEnumerable<Point3d> ExtentPoints() => new Point3d[0];
        internal override void Transform(Matrix3d m) { }
        protected override void CloneLists() { idx = (short[])idx.Clone(); }
    }

    /// <summary>A polyface mesh: vertex and face-record objects of its own, vertices first.</summary>
    public class PolyFaceMesh : Entity, IEnumerable<ObjectId>
    {
        private List<ObjectId> items = new List<ObjectId>();
        private List<Entity> pending = new List<Entity>();

        public PolyFaceMesh() { }

        private IEnumerable<Entity> Items => pending.Concat(items.Select(i => i.Target as Entity).Where(e => e != null && !e.IsErased));

        public ObjectId AppendVertex(PolyFaceMeshVertex vertex) => Append(vertex);
        public ObjectId AppendFaceRecord(FaceRecord face) => Append(face);

        private ObjectId Append(Entity e)
        {
            TrackChange();
            if (Database == null) { pending.Add(e); return ObjectId.Null; }
            var id = Database.AddObject(e, ObjectId);
            items.Add(id);
            return id;
        }

        internal override void Attached()
        {
            foreach (var e in pending) items.Add(Database.AddObject(e, ObjectId));
            pending = new List<Entity>();
        }

        internal List<Point3d[]> Polygons()
        {
            var v = Items.OfType<PolyFaceMeshVertex>().Select(x => x.Position).ToList();
            var r = new List<Point3d[]>();
            foreach (var f in Items.OfType<FaceRecord>())
            {
                var pts = Enumerable.Range(0, 4).Select(k => (int)f.GetVertexAt((short)k)).Where(k => k != 0).Select(k => v[Math.Abs(k) - 1]).ToList();
                if (pts.Count >= 3) r.Add(pts.ToArray());
            }
            return r;
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Items.OfType<PolyFaceMeshVertex>().Select(x => x.Position);
        internal override void Transform(Matrix3d m) { foreach (var e in Items.OfType<PolyFaceMeshVertex>()) { e.TrackChange(); e.Transform(m); } }

        protected override void CloneLists()
        {
            pending = Items.Select(e => (Entity)e.Clone()).ToList();
            items = new List<ObjectId>();
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var p in Polygons()) entitySet.Add(CopyPropertiesTo(p.Length == 3 ? new Face(p[0], p[1], p[2], true, true, true, true) : new Face(p[0], p[1], p[2], p[3], true, true, true, true)));
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            ShellDrawer.Draw(wd, Polygons().SelectMany(p => Poly.Triangulate(p).Select(t => new[] { p[t[0]], p[t[1]], p[t[2]] })));
            return true;
        }

        public IEnumerator<ObjectId> GetEnumerator() => items.Where(i => i.IsValid && !i.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum PolyMeshType { SimpleMesh = 0, QuadSurfaceMesh = 5, CubicSurfaceMesh = 6, BezierSurfaceMesh = 8 }

    /// <summary>An M × N grid of vertices (row by row), each cell a quad.</summary>
    public class PolygonMesh : Entity
    {
        private List<Point3d> grid = new List<Point3d>();
        private int m, n;
        private bool mClosed, nClosed;

        /// <summary>
        /// The mesh type is dropped and the grid is always used as flat quads, whereas the host
        /// keeps the type on the mesh.
        /// </summary>
        public PolygonMesh(PolyMeshType type, int mSize, int nSize, Point3dCollection vertices, bool isMClosed, bool isNClosed)
        { m = mSize; n = nSize; grid = vertices.Cast<Point3d>().ToList(); mClosed = isMClosed; nClosed = isNClosed; }

        internal List<Point3d[]> Quads()
        {
            var r = new List<Point3d[]>();
            int mi = mClosed ? m : m - 1, ni = nClosed ? n : n - 1;
            for (int i = 0; i < mi; i++)
                for (int j = 0; j < ni; j++)
                {
                    Point3d P(int a, int b) => grid[(a % m) * n + (b % n)];
                    r.Add(new[] { P(i, j), P(i, j + 1), P(i + 1, j + 1), P(i + 1, j) });
                }
            return r;
        }

        internal override IEnumerable<Point3d> ExtentPoints() => grid;
        internal override void Transform(Matrix3d mx) { grid = grid.Select(p => p.TransformBy(mx)).ToList(); }

        /// <summary>One 3D face per cell.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var q in Quads()) entitySet.Add(CopyPropertiesTo(new Face(q[0], q[1], q[2], q[3], true, true, true, true)));
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            ShellDrawer.Draw(wd, Quads().SelectMany(q => new[] { new[] { q[0], q[1], q[2] }, new[] { q[0], q[2], q[3] } }));
            return true;
        }
    }

    public class Int32Collection : List<int> { }

    public struct MeshDataCollection
    {
        public Point3dCollection VertexArray { get; set; }
        public Int32Collection FaceArray { get; set; }
        public Int32Collection EdgeArray { get; set; }
    }

    public class MeshFaceterData
    {
        public double FaceterMaxEdgeLength { get; set; }
        public MeshFaceterData() { }
    }

    /// <summary>A subdivision mesh at level 0: vertices and polygon faces (count then indices), a colour per face.</summary>
    public class SubDMesh : Entity
    {
        private Point3dCollection vertices = new Point3dCollection();
        private Int32Collection faces = new Int32Collection();
        private List<Colors.Color> faceColors = new List<Colors.Color>();

        public Point3dCollection Vertices => vertices;
        public Int32Collection FaceArray => faces;

        /// <summary>Each vertex's normal: the normalised sum of the normals of the faces around it.</summary>
        public Vector3dCollection NormalArray
        {
            get
            {
                var sum = new Vector3d[vertices.Count];
                for (int i = 0; i < faces.Count; i += faces[i] + 1)
                {
                    var idx = Enumerable.Range(1, faces[i]).Select(k => faces[i + k]).ToList();
                    var n = Poly.Normal(idx.Select(k => vertices[k]).ToList());
                    foreach (var k in idx) sum[k] = sum[k] + n;
                }
                var r = new Vector3dCollection();
                r.AddRange(sum.Select(v => v.IsZeroLength() ? v : v.GetNormal()));
                return r;
            }
        }

        /// <summary>
        /// smoothLevel is never read, so the mesh stays at level 0, whereas the host applies that
        /// smoothing level to the mesh.
        /// </summary>
        public void SetSubDMesh(Point3dCollection vertexArray, Int32Collection indexArray, int smoothLevel)
        {
            TrackChange();
            vertices = new Point3dCollection(vertexArray.ToArray()); faces = new Int32Collection(); faces.AddRange(indexArray);
            faceColors = new List<Colors.Color>();
        }

        /// <summary>
        /// The marker is used directly as the subentity index and exactly one path comes back,
        /// whereas the host looks the marker up in the mesh's graphics to find the subentity it
        /// names.
        /// </summary>
        public FullSubentityPath[] GetSubentPath(int graphicsSystemMarker, SubentityType type) =>
            new[] { new FullSubentityPath(new[] { ObjectId }, new SubentityId(type, new IntPtr(graphicsSystemMarker))) };

        /// <summary>
        /// As with solids, these colours are never drawn, because WorldDraw sends one uncoloured
        /// shell. The host draws each face in its own colour.
        /// </summary>
        public void SetSubentColor(SubentityId id, Colors.Color color)
        {
            TrackChange();
            int i = id.IndexPtr.ToInt32();
            while (faceColors.Count <= i) faceColors.Add(null);
            faceColors[i] = color;
        }

        public Colors.Color GetSubentColor(SubentityId id)
        {
            int i = id.IndexPtr.ToInt32();
            return i < faceColors.Count && faceColors[i] != null ? faceColors[i] : Color;
        }

        internal List<Point3d[]> Polygons()
        {
            var r = new List<Point3d[]>();
            for (int i = 0; i < faces.Count; i += faces[i] + 1) r.Add(Enumerable.Range(1, faces[i]).Select(k => vertices[faces[i + k]]).ToArray());
            return r;
        }

        /// <summary>The faceter: an entity's faces as triangles no longer than the max edge length.</summary>
        public static MeshDataCollection GetObjectMesh(DBObject obj, MeshFaceterData faceterData)
        {
            double max = faceterData?.FaceterMaxEdgeLength ?? 0;
            List<Point3d[]> tris;
            switch (obj)
            {
                case Solid3d s: tris = s.Body.Triangles(max); break;
                case Surface s: tris = s.Body.Triangles(max); break;
                case Region r: tris = r.Triangles(max); break;
                case Face f: tris = Tri(new List<Point3d[]> { f.Corners().ToArray() }, max); break;
                case SubDMesh m: tris = Tri(m.Polygons(), max); break;
                case PolyFaceMesh m: tris = Tri(m.Polygons(), max); break;
                case PolygonMesh m: tris = Tri(m.Quads(), max); break;
                case Curve c when (c.Closed || c.StartPoint.IsEqualTo(c.EndPoint)) && c.IsPlanarCurve:
                    var pts = c.Tessellate(); pts.RemoveAt(pts.Count - 1);
                    tris = new Region(pts).Triangles(max); break;
                default: throw new Runtime.Exception(ErrorStatus.NotApplicable, "Cannot facet " + obj.GetType().Name + ".");
            }
            var v = new Point3dCollection(); var fa = new Int32Collection();
            foreach (var t in tris) { fa.Add(3); foreach (var p in t) { fa.Add(v.Count); v.Add(p); } }
            return new MeshDataCollection { VertexArray = v, FaceArray = fa, EdgeArray = new Int32Collection() };
        }

        private static List<Point3d[]> Tri(List<Point3d[]> polys, double max)
        {
            var r = new List<Point3d[]>();
            foreach (var p in polys) foreach (var t in Poly.Triangulate(p)) Poly.Subdivide(p[t[0]], p[t[1]], p[t[2]], max, r);
            return r;
        }

        public static SubDMesh CreateFrom(Entity entity)
        {
            var d = GetObjectMesh(entity, new MeshFaceterData());
            var m = new SubDMesh();
            m.SetSubDMesh(d.VertexArray, d.FaceArray, 0);
            entity.CopyPropertiesTo(m);
            return m;
        }

        internal override IEnumerable<Point3d> ExtentPoints() => vertices;
        internal override void Transform(Matrix3d m) { vertices = new Point3dCollection(vertices.Select(p => p.TransformBy(m)).ToArray()); }

        /// <summary>One 3D face per triangle or quad.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var p in Polygons())
                foreach (var t in p.Length <= 4 ? new List<Point3d[]> { p } : Poly.Triangulate(p).Select(t => new[] { p[t[0]], p[t[1]], p[t[2]] }).ToList())
                    entitySet.Add(CopyPropertiesTo(t.Length == 3 ? new Face(t[0], t[1], t[2], true, true, true, true) : new Face(t[0], t[1], t[2], t[3], true, true, true, true)));
        }

        public override bool WorldDraw(WorldDraw wd) { ShellDrawer.Draw(wd, Tri(Polygons(), 0)); return true; }
    }
}
