// Stand-in for the Revit host's geometry (XYZ, UV, Transform, BoundingBoxXYZ, curves, planar faces, solids, meshes); computed for real on planar polygons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisY = new XYZ(0, 1, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double d) => new XYZ(X * d, Y * d, Z * d);
        public XYZ Divide(double d) => new XYZ(X / d, Y / d, Z / d);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { var l = GetLength(); return l < 1e-12 ? new XYZ(X, Y, Z) : Divide(l); }
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) <= tolerance;
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
        public static XYZ operator *(double d, XYZ a) => a.Multiply(d);
        public static XYZ operator /(XYZ a, double d) => a.Divide(d);
        public override string ToString() => FormattableString.Invariant($"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})");
    }

    public class UV
    {
        public static readonly UV Zero = new UV(0, 0);
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public UV Normalize() { var l = Math.Sqrt(U * U + V * V); return l < 1e-12 ? this : new UV(U / l, V / l); }
        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
        public static UV operator -(UV a, UV b) => new UV(a.U - b.U, a.V - b.V);
        public static UV operator *(UV a, double d) => new UV(a.U * d, a.V * d);
    }

    public class Transform
    {
        public Transform(Transform t) { Origin = t.Origin; BasisX = t.BasisX; BasisY = t.BasisY; BasisZ = t.BasisZ; }
        Transform() { }
        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };
        public static Transform CreateTranslation(XYZ v) { var t = Identity; t.Origin = v; return t; }
        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform right) => new Transform { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };
        public static Transform operator *(Transform a, Transform b) => a.Multiply(b);
        public Transform Inverse
        {
            get
            {
                // Inverse of the 3x3 basis by the adjugate, then the origin mapped back.
                XYZ c0 = BasisX, c1 = BasisY, c2 = BasisZ;
                var det = c0.DotProduct(c1.CrossProduct(c2));
                var r0 = c1.CrossProduct(c2) / det;
                var r1 = c2.CrossProduct(c0) / det;
                var r2 = c0.CrossProduct(c1) / det;
                var t = new Transform { BasisX = new XYZ(r0.X, r1.X, r2.X), BasisY = new XYZ(r0.Y, r1.Y, r2.Y), BasisZ = new XYZ(r0.Z, r1.Z, r2.Z) };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
    }

    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
    }

    public abstract class GeometryObject
    {
        public ElementId GraphicsStyleId { get; internal set; } = ElementId.InvalidElementId;
        internal abstract GeometryObject Transformed(Transform t);
        internal abstract IEnumerable<XYZ> Points();
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> objects = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
        public GeometryElement GetTransformed(Transform t)
        {
            var g = new GeometryElement();
            g.objects.AddRange(objects.Select(o => o.Transformed(t)));
            return g;
        }
        internal override GeometryObject Transformed(Transform t) => GetTransformed(t);
        internal override IEnumerable<XYZ> Points() => objects.SelectMany(o => o.Points());
        internal IEnumerable<XYZ> AllPoints() => Points();
        internal IEnumerable<GeometryObject> AllObjects() => objects.SelectMany(o => o is GeometryInstance gi ? gi.GetInstanceGeometry().AllObjects() : o is GeometryElement ge ? ge.AllObjects() : new[] { o });
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryElement symbol = new GeometryElement();
        public Transform Transform { get; internal set; } = Transform.Identity;
        public GeometryElement SymbolGeometry => symbol;
        public GeometryElement GetInstanceGeometry() => symbol.GetTransformed(Transform);
        public Element Symbol { get; internal set; }
        internal override GeometryObject Transformed(Transform t) => new GeometryInstance { symbol = symbol, Transform = t.Multiply(Transform), Symbol = Symbol };
        internal override IEnumerable<XYZ> Points() => GetInstanceGeometry().Points();
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        /// <summary>
        /// Always true in this stub, which has no unbound curves; in Revit a curve made unbound,
        /// for instance by Line.CreateUnbound, gives false here.
        /// </summary>
        public bool IsBound => true;
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public virtual IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
        public Curve CreateTransformed(Transform t) => (Curve)Transformed(t);
        public abstract Curve CreateReversed();
        internal override IEnumerable<XYZ> Points() => Tessellate();
    }

    public class Line : Curve
    {
        XYZ p0, p1;
        public static Line CreateBound(XYZ a, XYZ b)
        {
            if (a.DistanceTo(b) < 1e-9) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small.");
            return new Line { p0 = a, p1 = b };
        }
        public override XYZ GetEndPoint(int i) => i == 0 ? p0 : p1;
        public override double Length => p0.DistanceTo(p1);
        public override XYZ Evaluate(double t, bool normalized) => p0 + (p1 - p0) * (normalized ? t : t / Length);
        public override Curve CreateReversed() => new Line { p0 = p1, p1 = p0 };
        internal override GeometryObject Transformed(Transform t) => new Line { p0 = t.OfPoint(p0), p1 = t.OfPoint(p1) };
    }

    public class Arc : Curve
    {
        XYZ center, xAxis, yAxis; double radius, a0, a1;
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // Circle through three points in their plane.
            var n = (end1 - end0).CrossProduct(pointOnArc - end0).Normalize();
            XYZ a = end0, b = pointOnArc, c = end1;
            var ab = b - a; var ac = c - a;
            var abXac = ab.CrossProduct(ac);
            var toCenter = (abXac.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(abXac) * ab.DotProduct(ab)) / (2 * abXac.DotProduct(abXac));
            var ctr = a + toCenter;
            var x = (end0 - ctr).Normalize();
            var y = n.CrossProduct(x);
            var arc = new Arc { center = ctr, xAxis = x, yAxis = y, radius = toCenter.GetLength(), a0 = 0 };
            double Ang(XYZ p) { var v = p - ctr; var t = Math.Atan2(v.DotProduct(y), v.DotProduct(x)); return t < 0 ? t + 2 * Math.PI : t; }
            arc.a1 = Ang(end1);
            if (Ang(pointOnArc) > arc.a1) { arc.yAxis = -y; arc.a1 = 2 * Math.PI - arc.a1; }
            return arc;
        }
        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) =>
            new Arc { center = plane.Origin, xAxis = plane.XVec, yAxis = plane.YVec, radius = radius, a0 = startAngle, a1 = endAngle };
        public XYZ Center => center;
        public XYZ Normal => xAxis.CrossProduct(yAxis);
        XYZ At(double ang) => center + xAxis * (radius * Math.Cos(ang)) + yAxis * (radius * Math.Sin(ang));
        public override XYZ GetEndPoint(int i) => At(i == 0 ? a0 : a1);
        public override double Length => radius * (a1 - a0);
        /// <summary>
        /// With normalized false, this stub reads the parameter as a distance along the arc from
        /// its start, so the angle reached is a0 + t / radius. In Revit the raw parameter of an arc
        /// is the angle itself in radians. Both readings agree only when the start angle is zero
        /// and the radius is 1.
        /// </summary>
        public override XYZ Evaluate(double t, bool normalized) => At(a0 + (a1 - a0) * (normalized ? t : t / Length));
        /// <summary>
        /// Always 17 points, 16 equal angle steps from a0 to a1, whatever the radius or sweep.
        /// Revit picks the number of tessellation points from the curve itself.
        /// </summary>
        public override IList<XYZ> Tessellate() => Enumerable.Range(0, 17).Select(i => At(a0 + (a1 - a0) * i / 16.0)).ToList();
        public override Curve CreateReversed() => new Arc { center = center, xAxis = At(a1) - center, yAxis = xAxis * Math.Sin(a1) - yAxis * Math.Cos(a1), radius = radius, a0 = 0, a1 = a1 - a0 }.Fix();
        Arc Fix() { xAxis = xAxis.Normalize(); return this; }
        internal override GeometryObject Transformed(Transform t) => new Arc { center = t.OfPoint(center), xAxis = t.OfVector(xAxis), yAxis = t.OfVector(yAxis), radius = radius, a0 = a0, a1 = a1 };
    }

    public class Ellipse : Curve
    {
        XYZ center, xAxis, yAxis; double rx, ry, a0, a1;
        public XYZ Center => center;
        public XYZ Normal => xAxis.CrossProduct(yAxis);
        XYZ At(double t) => center + xAxis * (rx * Math.Cos(t)) + yAxis * (ry * Math.Sin(t));
        public override XYZ GetEndPoint(int i) => At(i == 0 ? a0 : a1);
        /// <summary>
        /// Found as the length of the 32-segment polyline from Tessellate, so it falls a little
        /// short of the true ellipse length that Revit gives. Tessellate likewise always gives 33
        /// points here.
        /// </summary>
        public override double Length => Tessellate().Zip(Tessellate().Skip(1), (p, q) => p.DistanceTo(q)).Sum();
        public override XYZ Evaluate(double t, bool normalized) => At(normalized ? a0 + (a1 - a0) * t : t);
        public override IList<XYZ> Tessellate() => Enumerable.Range(0, 33).Select(i => At(a0 + (a1 - a0) * i / 32.0)).ToList();
        public override Curve CreateReversed() => new Ellipse { center = center, rx = rx, ry = ry, xAxis = xAxis, yAxis = -yAxis, a0 = -a1, a1 = -a0 };
        internal override GeometryObject Transformed(Transform t) => new Ellipse { center = t.OfPoint(center), rx = rx, ry = ry, xAxis = t.OfVector(xAxis), yAxis = t.OfVector(yAxis), a0 = a0, a1 = a1 };
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        internal readonly List<Curve> curves = new List<Curve>();
        public CurveLoop() { }
        /// <summary>
        /// This stub takes the curves as given and checks nothing. Revit refuses curves that are
        /// not contiguous, here and in Append.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); l.curves.AddRange(curves); return l; }
        /// <summary>
        /// Every input curve is first tessellated into a polyline, so an arc in the loop comes back
        /// as straight Line segments, one per tessellation step. Revit keeps an offset arc as an
        /// arc.
        /// </summary>
        public static CurveLoop CreateViaOffset(CurveLoop original, double offsetDist, XYZ normal)
        {
            // Each edge moves sideways (normal x direction) by the offset; corners are joined where
            // neighbouring offset edges meet; as in the host, an edge the offset turns back (a notch narrower than twice
            // the offset) cannot be trimmed.
            var pts = original.curves.SelectMany(c => { var t = c.Tessellate(); return t.Take(t.Count - 1); }).ToList();
            int n = pts.Count;
            var res = new List<XYZ>();
            for (int i = 0; i < n; i++)
            {
                XYZ prev = pts[(i + n - 1) % n], cur = pts[i], next = pts[(i + 1) % n];
                var d0 = (cur - prev).Normalize(); var d1 = (next - cur).Normalize();
                var o0 = d0.CrossProduct(normal).Normalize() * offsetDist;
                var o1 = d1.CrossProduct(normal).Normalize() * offsetDist;
                var bis = o0 + o1;
                var cos = o0.Normalize().DotProduct(bis.Normalize());
                res.Add(bis.IsZeroLength() ? cur + o0 : cur + bis.Normalize() * (offsetDist / Math.Max(cos, 1e-6)));
            }
            var loop = new CurveLoop();
            for (int i = 0; i < n; i++) loop.curves.Add((res[(i + 1) % n] - res[i]).DotProduct(pts[(i + 1) % n] - pts[i]) < 0
                ? throw new Exceptions.InvalidOperationException("Curve loop couldn't be properly trimmed.") : Line.CreateBound(res[i], res[(i + 1) % n]));
            return loop;
        }
        public void Append(Curve c) => curves.Add(c);
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }

    public class CurveArray : IEnumerable
    {
        internal readonly List<Curve> items = new List<Curve>();
        public int Size => items.Count;
        public Curve this[int i] => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Plane : GeometryObject
    {
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            var n = normal.Normalize();
            var x = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n).Normalize() : n.CrossProduct(XYZ.BasisX).CrossProduct(n).Normalize();
            return new Plane { Normal = n, Origin = origin, XVec = x, YVec = n.CrossProduct(x) };
        }
        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
        internal override GeometryObject Transformed(Transform t) => CreateByNormalAndOrigin(t.OfVector(Normal), t.OfPoint(Origin));
        internal override IEnumerable<XYZ> Points() => new[] { Origin };
    }

    public class Edge : GeometryObject
    {
        internal Curve curve;
        internal Face face;
        public IList<XYZ> Tessellate() => curve.Tessellate();
        internal override GeometryObject Transformed(Transform t) => new Edge { curve = curve.CreateTransformed(t) };
        internal override IEnumerable<XYZ> Points() => curve.Tessellate();
    }
    public class EdgeArray : IEnumerable
    {
        internal readonly List<Edge> items = new List<Edge>();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
    public class EdgeArrayArray : IEnumerable
    {
        internal readonly List<EdgeArray> items = new List<EdgeArray>();
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A planar face: an outer loop and holes, each a closed polygon.</summary>
    public class Face : GeometryObject
    {
        internal List<List<XYZ>> loops = new List<List<XYZ>>();
        /// <summary>The edges of each loop where some are arcs (a room's floor by a curved wall); null: straight.</summary>
        internal List<List<Curve>> curves;
        internal ElementId materialId = ElementId.InvalidElementId;
        internal ElementId paintMaterialId;
        internal Element owner;
        internal Face() { }
        List<Curve> LoopCurves(int k) => curves != null ? curves[k] : Enumerable.Range(0, loops[k].Count).Select(i => (Curve)Line.CreateBound(loops[k][i], loops[k][(i + 1) % loops[k].Count])).ToList();

        public double Area => Polygon.Area(loops[0]) - loops.Skip(1).Sum(Polygon.Area);
        public ElementId MaterialElementId => paintMaterialId ?? materialId;
        public Reference Reference => owner == null ? null : new Reference(owner) { geometry = this };
        /// <summary>
        /// The UV point is ignored and the normal of the outer loop is returned. Every face in this
        /// stub is planar, whereas on a curved face in Revit the normal depends on the point.
        /// </summary>
        public XYZ ComputeNormal(UV point) => Polygon.Normal(loops[0]);
        public Transform ComputeDerivatives(UV point) { var p = Plane; var t = Transform.Identity; t.Origin = Evaluate(point); t.BasisX = p.XVec; t.BasisY = p.YVec; t.BasisZ = p.Normal; return t; }
        public EdgeArrayArray EdgeLoops
        {
            get
            {
                var a = new EdgeArrayArray();
                for (int k = 0; k < loops.Count; k++)
                {
                    var ea = new EdgeArray();
                    foreach (var c in LoopCurves(k)) ea.items.Add(new Edge { curve = c, face = this });
                    a.items.Add(ea);
                }
                return a;
            }
        }
        public IList<CurveLoop> GetEdgesAsCurveLoops() => Enumerable.Range(0, loops.Count).Select(k => CurveLoop.Create(LoopCurves(k))).ToList();

        // UV: coordinates along the face plane's X and Y vectors from the first vertex.
        internal Plane Plane => Plane.CreateByNormalAndOrigin(Polygon.Normal(loops[0]), loops[0][0]);
        public XYZ Evaluate(UV uv) { var p = Plane; return p.Origin + p.XVec * uv.U + p.YVec * uv.V; }
        public IntersectionResult Project(XYZ point)
        {
            var p = Plane;
            var v = point - p.Origin;
            var uv = new UV(v.DotProduct(p.XVec), v.DotProduct(p.YVec));
            var onPlane = Evaluate(uv);
            return new IntersectionResult { XYZPoint = onPlane, UVPoint = uv, Distance = onPlane.DistanceTo(point) };
        }
        /// <summary>Inside and not on the boundary; on the boundary the intersection with it comes back.</summary>
        public bool IsInside(UV uv, out IntersectionResult result)
        {
            result = null;
            if (!IsInside(uv)) return false;
            var p = Evaluate(uv);
            foreach (var l in loops)
                for (int i = 0; i < l.Count; i++)
                {
                    XYZ a = l[i], b = l[(i + 1) % l.Count];
                    var d = b - a; var t = Math.Max(0, Math.Min(1, (p - a).DotProduct(d) / d.DotProduct(d)));
                    var q = a + d * t;
                    if (q.DistanceTo(p) < 1e-9) { result = new IntersectionResult { XYZPoint = q, UVPoint = uv, Distance = 0 }; return true; }
                }
            return true;
        }
        public bool IsInside(UV uv)
        {
            var p = Plane;
            Func<XYZ, UV> to = q => { var v = q - p.Origin; return new UV(v.DotProduct(p.XVec), v.DotProduct(p.YVec)); };
            if (!Polygon.Contains(loops[0].Select(to).ToList(), uv)) return false;
            return !loops.Skip(1).Any(h => Polygon.Contains(h.Select(to).ToList(), uv));
        }
        public BoundingBoxUV GetBoundingBox()
        {
            var p = Plane;
            var uvs = loops[0].Select(q => { var v = q - p.Origin; return new UV(v.DotProduct(p.XVec), v.DotProduct(p.YVec)); }).ToList();
            return new BoundingBoxUV(uvs.Min(u => u.U), uvs.Min(u => u.V), uvs.Max(u => u.U), uvs.Max(u => u.V));
        }
        public Mesh Triangulate() => Triangulate(0.5);
        /// <summary>
        /// The level of detail is ignored, and only the outer loop is triangulated, so the mesh
        /// covers any holes as well. In Revit the level of detail is used, and the mesh leaves the
        /// holes out.
        /// </summary>
        public Mesh Triangulate(double levelOfDetail)
        {
            var m = new Mesh();
            m.vertices.AddRange(loops[0]);
            foreach (var t in Polygon.Triangulate(loops[0])) m.triangles.Add(t);
            return m;
        }
        public Mesh Triangulate(int levelOfDetail) => Triangulate((double)levelOfDetail);
        internal Face Copy(Func<XYZ, XYZ> map)
        {
            var f = this is PlanarFace ? new PlanarFace() : new Face();
            f.loops = loops.Select(l => l.Select(map).ToList()).ToList();
            f.materialId = materialId; f.paintMaterialId = paintMaterialId; f.owner = owner;
            return f;
        }
        internal override GeometryObject Transformed(Transform t) { var f = Copy(t.OfPoint); f.curves = curves?.Select(l => l.Select(c => c.CreateTransformed(t)).ToList()).ToList(); return f; }
        internal override IEnumerable<XYZ> Points() => loops.SelectMany(l => l);
    }

    public class PlanarFace : Face
    {
        internal PlanarFace() { }
        public XYZ FaceNormal => Polygon.Normal(loops[0]);
    }

    public class FaceArray : IEnumerable
    {
        internal readonly List<Face> items = new List<Face>();
        public int Size => items.Count;
        public Face this[int i] => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; }
        public UV Max { get; }
    }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public UV UVPoint { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class Solid : GeometryObject
    {
        internal readonly FaceArray faces = new FaceArray();
        public FaceArray Faces => faces;
        public double SurfaceArea => faces.items.Sum(f => f.Area);
        public double Volume
        {
            // Divergence theorem over the triangulated faces (outward normals).
            get
            {
                double v = 0;
                foreach (Face f in faces)
                {
                    var m = f.Triangulate();
                    foreach (var t in m.triangles)
                        v += m.vertices[t[0]].DotProduct(m.vertices[t[1]].CrossProduct(m.vertices[t[2]])) / 6;
                }
                return Math.Abs(v);
            }
        }
        internal override GeometryObject Transformed(Transform t)
        {
            var s = new Solid();
            foreach (Face f in faces) s.faces.items.Add((Face)f.Transformed(t));
            return s;
        }
        internal override IEnumerable<XYZ> Points() => faces.items.SelectMany(f => f.loops[0]);
        internal Solid Owned(Element e) { foreach (Face f in faces) f.owner = e; return this; }

        /// <summary>A prism: the polygon (counter-clockwise seen from above) extruded by height.</summary>
        internal static Solid Extrude(IList<XYZ> baseLoop, XYZ direction, double height, Element owner, ElementId materialId)
        {
            var s = new Solid();
            var n = Polygon.Normal(baseLoop.ToList());
            var bottom = baseLoop.ToList();
            if (n.DotProduct(direction) > 0) bottom.Reverse();
            var top = bottom.Select(p => p + direction.Normalize() * height).Reverse().ToList();
            void Add(List<XYZ> l) => s.faces.items.Add(new PlanarFace { loops = new List<List<XYZ>> { l }, owner = owner, materialId = materialId ?? ElementId.InvalidElementId });
            Add(bottom);
            Add(top);
            var b = bottom.AsEnumerable().Reverse().ToList();
            for (int i = 0; i < b.Count; i++)
            {
                XYZ p0 = b[i], p1 = b[(i + 1) % b.Count];
                var up = direction.Normalize() * height;
                Add(new List<XYZ> { p0, p1, p1 + up, p0 + up });
            }
            return s;
        }
        internal static Solid Box(XYZ min, XYZ max, Element owner, ElementId materialId) =>
            Extrude(new List<XYZ> { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) }, XYZ.BasisZ, max.Z - min.Z, owner, materialId);
        /// <summary>The boxes a wall or roof cut by its inserts is made of, in the host's own frame, boxesFrame (null: not cut).</summary>
        internal List<XYZ[]> boxes;
        internal Transform boxesFrame;
        /// <summary>A wall (or flat roof) less the opening a hosted insert cuts through it, as in the host: in the host's own frame (X along
        /// it, Y to its exterior, Z up the wall: for a roof, Y up and Z along its first insert's hand), where a host drawn as a box or by a turned
        /// rectangle is a box, the insert's extent along and up the host is cut through the whole thickness; the pieces round the opening
        /// are left, each side of the opening a face of its own (the faces the insert generates). A host of another shape is left uncut.</summary>
        internal static Solid Cut(Solid s, XYZ exterior, IEnumerable<XYZ> insert, Element owner, XYZ along = null)
        {
            var frame = s.boxesFrame ?? Transform.Identity;
            if (s.boxesFrame == null) { frame.BasisY = exterior.Normalize(); frame.BasisZ = along?.Normalize() ?? XYZ.BasisZ; frame.BasisX = frame.BasisY.CrossProduct(frame.BasisZ); }
            XYZ[] Bounds(IEnumerable<XYZ> pts) { var l = pts.Select(frame.Inverse.OfPoint).ToList(); return new[] { new XYZ(l.Min(p => p.X), l.Min(p => p.Y), l.Min(p => p.Z)), new XYZ(l.Max(p => p.X), l.Max(p => p.Y), l.Max(p => p.Z)) }; }
            var boxes = s.boxes ?? new List<XYZ[]> { Bounds(s.Points()) };
            var size = boxes[0][1] - boxes[0][0];
            if (s.boxes == null && Math.Abs(s.Volume - size.X * size.Y * size.Z) > 1e-6) return s;
            var cut = Bounds(insert);
            var pieces = new List<XYZ[]>();
            foreach (var b in boxes)
            {
                XYZ a = b[0], c = b[1];
                double x0 = Math.Max(a.X, cut[0].X), x1 = Math.Min(c.X, cut[1].X), z0 = Math.Max(a.Z, cut[0].Z), z1 = Math.Min(c.Z, cut[1].Z);
                if (x1 <= x0 || z1 <= z0) { pieces.Add(b); continue; }
                double[] xs = { a.X, x0, x1, c.X }, zs = { a.Z, z0, z1, c.Z };
                pieces.AddRange(Enumerable.Range(0, 9).Where(i => i != 4).Select(i => new[] { new XYZ(xs[i % 3], a.Y, zs[i / 3]), new XYZ(xs[i % 3 + 1], c.Y, zs[i / 3 + 1]) })
                    .Where(p => p[1].X - p[0].X > 1e-9 && p[1].Z - p[0].Z > 1e-9));
            }
            var r = new Solid { boxes = pieces, boxesFrame = frame };
            var material = s.faces.items.FirstOrDefault()?.materialId ?? ElementId.InvalidElementId;
            foreach (var p in pieces) r.faces.items.AddRange(((Solid)Box(p[0], p[1], owner, material).Transformed(frame)).faces.items);
            return r;
        }
    }

    public class MeshTriangle
    {
        internal Mesh mesh; internal int[] idx;
        public XYZ get_Vertex(int i) => mesh.vertices[idx[i]];
    }

    public class Mesh : GeometryObject
    {
        internal readonly List<XYZ> vertices = new List<XYZ>();
        internal readonly List<int[]> triangles = new List<int[]>();
        internal ElementId materialId = ElementId.InvalidElementId;
        public int NumTriangles => triangles.Count;
        public IList<XYZ> Vertices => vertices;
        public ElementId MaterialElementId => materialId;
        public MeshTriangle get_Triangle(int i) => new MeshTriangle { mesh = this, idx = triangles[i] };
        internal override GeometryObject Transformed(Transform t)
        {
            var m = new Mesh { materialId = materialId };
            m.vertices.AddRange(vertices.Select(t.OfPoint));
            m.triangles.AddRange(triangles);
            return m;
        }
        internal override IEnumerable<XYZ> Points() => vertices;
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>
        /// The profile curves are tessellated into polygons, so an arc in a loop yields a run of
        /// flat side faces, where Revit would make a curved one. None of the checks Revit makes on
        /// the loops are made here.
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            List<XYZ> Points(CurveLoop l) => l.curves.SelectMany(c => { var t = c.Tessellate(); return t.Take(t.Count - 1); }).ToList();
            var s = Solid.Extrude(Points(profileLoops[0]), extrusionDir, extrusionDist, null, null);
            // Further loops are holes through the prism: each is a hole in both end faces, wound against their outline,
            // and brings its own sides.
            foreach (var hole in profileLoops.Skip(1).Select(Points))
            {
                var sides = Solid.Extrude(hole, extrusionDir, extrusionDist, null, null).faces.items;
                for (int k = 0; k < 2; k++)
                {
                    var outline = s.faces.items[k].loops[0];
                    if (Polygon.Normal(sides[k].loops[0]).DotProduct(Polygon.Normal(outline)) > 0) sides[k].loops[0].Reverse();
                    s.faces.items[k].loops.Add(sides[k].loops[0]);
                }
                foreach (var side in sides.Skip(2)) { side.loops[0].Reverse(); s.faces.items.Add(side); }
            }
            return s;
        }
    }

    /// <summary>Planar polygon helpers behind the stand-in geometry.</summary>
    internal static class Polygon
    {
        public static XYZ Normal(List<XYZ> pts)
        {
            // Newell's method.
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ a = pts[i], b = pts[(i + 1) % pts.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z).Normalize();
        }
        public static double Area(List<XYZ> pts)
        {
            var s = XYZ.Zero;
            for (int i = 0; i < pts.Count; i++) s = s + pts[i].CrossProduct(pts[(i + 1) % pts.Count]);
            return s.GetLength() / 2;
        }
        public static bool Contains(List<UV> poly, UV p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].V > p.V) != (poly[j].V > p.V) && p.U < (poly[j].U - poly[i].U) * (p.V - poly[i].V) / (poly[j].V - poly[i].V) + poly[i].U)
                    inside = !inside;
            return inside;
        }
        /// <summary>Ear clipping in the polygon's own plane; triangles keep the loop's winding.</summary>
        public static List<int[]> Triangulate(List<XYZ> pts)
        {
            var res = new List<int[]>();
            var n = Normal(pts);
            var idx = Enumerable.Range(0, pts.Count).ToList();
            int guard = 0;
            while (idx.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count; i++)
                {
                    int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count];
                    var cross = (pts[b] - pts[a]).CrossProduct(pts[c] - pts[b]);
                    if (cross.DotProduct(n) <= 1e-12) continue;
                    bool any = idx.Where(k => k != a && k != b && k != c).Any(k => InTriangle(pts[k], pts[a], pts[b], pts[c], n));
                    if (any) continue;
                    res.Add(new[] { a, b, c });
                    idx.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped) break;
            }
            if (idx.Count == 3) res.Add(new[] { idx[0], idx[1], idx[2] });
            return res;
        }
        static bool InTriangle(XYZ p, XYZ a, XYZ b, XYZ c, XYZ n) =>
            (b - a).CrossProduct(p - a).DotProduct(n) >= 0 && (c - b).CrossProduct(p - b).DotProduct(n) >= 0 && (a - c).CrossProduct(p - c).DotProduct(n) >= 0;
    }
}
