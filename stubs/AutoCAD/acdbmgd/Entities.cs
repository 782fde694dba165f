// Stand-in for the AutoCAD host's graphic entities (Autodesk.AutoCAD.DatabaseServices in acdbmgd):
// the entity base with layer, colour and extents, curves (lines, arcs, circles, 2D/3D polylines),
// points, texts and block references, with their geometry computed for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Entity : DBObject
    {
        private string layer = "0";
        private Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private bool visible = true;
        private Transparency transparency;
        private LineWeight lineWeight = LineWeight.ByLayer;

        public string Layer
        {
            get => layer;
            set
            {
                if (Database != null && !((LayerTable)Database.LayerTableId.Target).Has(value))
                    throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Layer not found: " + value);
                TrackChange(); layer = value;
            }
        }

        public ObjectId LayerId
        {
            get
            {
                var lt = Database?.LayerTableId.Target as LayerTable;
                return lt != null && lt.Has(layer) ? lt[layer] : ObjectId.Null;
            }
            set { TrackChange(); layer = value.IsNull ? "0" : ((LayerTableRecord)value.Target).Name; }
        }

        public Color Color { get => color; set { TrackChange(); color = value; } }
        public int ColorIndex { get => color.ColorIndex; set { TrackChange(); color = Color.FromColorIndex(value == 256 ? ColorMethod.ByLayer : value == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci, (short)value); } }
        public bool Visible { get => visible; set { TrackChange(); visible = value; } }
        public Transparency Transparency { get => transparency; set { TrackChange(); transparency = value; } }
        public string Material { get; set; } = "ByLayer";
        public string BlockName => (OwnerId.Target as BlockTableRecord)?.Name ?? string.Empty;

        public void SetPropertiesFrom(Entity entity) { TrackChange(); entity.CopyPropertiesTo(this); }
        /// <summary>
        /// This stub leaves the entity unchanged. AutoCAD instead sets the entity's layer, colour,
        /// linetype and other common properties to the current values of the working database.
        /// </summary>
        public void SetDatabaseDefaults() { }
        /// <summary>
        /// This stub records nothing. AutoCAD marks the entity's graphics as changed so that its
        /// display is regenerated.
        /// </summary>
        public void RecordGraphicsModified(bool setModified) { }

        /// <summary>The entity's own coordinate system (identity for 3D entities).</summary>
        public virtual Matrix3d Ecs => Matrix3d.Identity;

        /// <summary>The points whose box is the entity's extents.</summary>
        internal abstract IEnumerable<Point3d> ExtentPoints();
        internal abstract void Transform(Matrix3d m);

        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());
        public Extents3d? Bounds { get { try { return GeometricExtents; } catch (Runtime.Exception) { return null; } } }

        public void TransformBy(Matrix3d transform)
        {
            TrackChange();
            Transform(transform);
        }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var c = (Entity)Clone();
            c.Transform(transform);
            return c;
        }

        /// <summary>Puts the simpler entities this one breaks into into entitySet.</summary>
        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " cannot be exploded.");

        internal Entity CopyPropertiesTo(Entity e)
        {
            e.layer = layer; e.color = color; e.visible = visible; e.transparency = transparency; e.lineWeight = lineWeight;
            return e;
        }

        public override bool WorldDraw(WorldDraw wd) => true;
    }

    public enum Intersect { OnBothOperands = 0, ExtendNone = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    public abstract class Curve : Entity
    {
        public abstract Point3d StartPoint { get; set; }
        public abstract Point3d EndPoint { get; set; }
        public virtual bool Closed { get => false; set { } }
        public virtual double Area => 0;
        public virtual Vector3d Normal { get => Vector3d.ZAxis; set { } }

        /// <summary>The curve as a chain of points (arcs in short chords).</summary>
        internal abstract List<Point3d> Tessellate();
        internal override IEnumerable<Point3d> ExtentPoints() => Tessellate();

        internal bool IsPlanarCurve
        {
            get
            {
                var pts = Tessellate();
                var n = Poly.Normal(pts);
                if (n.IsZeroLength()) return true;
                return pts.All(p => Math.Abs((p - pts[0]).DotProduct(n)) < 1e-6);
            }
        }

        public new bool IsPlanar => IsPlanarCurve;

        public virtual Plane GetPlane()
        {
            var pts = Tessellate();
            var n = Poly.Normal(pts);
            if (n.IsZeroLength()) n = Normal;
            if (!IsPlanarCurve) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Curve is not planar.");
            return new Plane(pts[0], n);
        }

        public virtual double Length => Poly.Length(Tessellate());

        /// <summary>Points where this curve meets the other entity's curves (in 3D, within 1e-8).</summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            // Intersections here are found between chords of each curve's tessellation, so points
            // on arcs and circles are approximate. AutoCAD intersects the exact curve geometry.
            var a = Tessellate();
            var b = entityPointer is Curve c ? c.Tessellate() : (entityPointer as Region)?.Loops.SelectMany(l => l.Concat(new[] { l[0] })).ToList();
            if (b == null) throw new Runtime.Exception(ErrorStatus.NotApplicable);
            // Only a Line is extended in this stub. AutoCAD also extends other curves for the
            // Extend options, for example an arc to its full circle.
            bool extA = (intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth) && this is Line;
            bool extB = (intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth) && entityPointer is Line;
            for (int i = 1; i < a.Count; i++)
                for (int j = 1; j < b.Count; j++)
                {
                    var p = Poly.SegmentIntersection(a[i - 1], a[i], b[j - 1], b[j], extA, extB);
                    if (p.HasValue && !points.Any(q => q.IsEqualTo(p.Value))) points.Add(p.Value);
                }
        }

        public DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var r = new DBObjectCollection();
            var pts = Tessellate();
            var n = Poly.Normal(pts); if (n.IsZeroLength()) n = Normal;
            // As in AutoCAD, a positive distance offsets to the right of the path seen along the entity's normal
            // (outward on a counter-clockwise outline): a mirrored, clockwise outline offsets the other way.
            var off = Poly.Offset(pts, n.DotProduct(Normal) < 0 ? -n : n, offsetDist, Closed);
            // A closed outline whose offset crosses itself (a neck narrower than twice the distance) gives, as in
            // AutoCAD, one curve per loop that turns like the outline; the turned-over loops are dropped.
            foreach (var loop in Closed ? Poly.SplitLoops(off).Where(l => Poly.Normal(l).DotProduct(n) > 0).ToList() : new List<List<Point3d>> { off })
            {
                // Every offset comes back here as a Polyline built from chords. In AutoCAD,
                // offsetting a line gives a Line, a circle gives a Circle and an arc gives an Arc.
                var pl = new Polyline(); pl.SetFrom3d(loop, n); pl.Closed = Closed;
                r.Add(CopyPropertiesTo(pl));
            }
            return r;
        }

        public void ReverseCurve() { TrackChange(); Reverse(); }
        internal virtual void Reverse() => throw new Runtime.Exception(ErrorStatus.NotApplicable);
    }

    public class Line : Curve
    {
        private Point3d start, end;
        private Vector3d normal = Vector3d.ZAxis;
        private double thickness;
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }
        public override Point3d StartPoint { get => start; set { TrackChange(); start = value; } }
        public override Point3d EndPoint { get => end; set { TrackChange(); end = value; } }
        public override Vector3d Normal { get => normal; set { TrackChange(); normal = value; } }
        public double Thickness { get => thickness; set { TrackChange(); thickness = value; } }
        public override double Length => start.DistanceTo(end);
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(normal);
        internal override List<Point3d> Tessellate() => new List<Point3d> { start, end };
        internal override void Transform(Matrix3d m) { start = start.TransformBy(m); end = end.TransformBy(m); normal = normal.TransformBy(m).GetNormal(); }
        internal override void Reverse() { var t = start; start = end; end = t; }
    }

    public class Circle : Curve
    {
        private Point3d center;
        private Vector3d normal = Vector3d.ZAxis;
        private double radius, thickness;
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { this.center = center; this.normal = normal.GetNormal(); this.radius = radius; }
        public Point3d Center { get => center; set { TrackChange(); center = value; } }
        public double Radius { get => radius; set { TrackChange(); radius = value; } }
        public double Circumference => 2 * Math.PI * radius;
        public override Vector3d Normal { get => normal; set { TrackChange(); normal = value.GetNormal(); } }
        public double Thickness { get => thickness; set { TrackChange(); thickness = value; } }
        public override bool Closed { get => true; set { } }
        public override double Area => Math.PI * radius * radius;
        public override double Length => Circumference;
        public override Point3d StartPoint { get => Tessellate()[0]; set { } }
        public override Point3d EndPoint { get => Tessellate()[0]; set { } }
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(normal);
        internal override List<Point3d> Tessellate() => Poly.ArcPoints(center, normal, radius, 0, 2 * Math.PI);
        internal override void Transform(Matrix3d m)
        {
            var p = (center + Matrix3d.PlaneToWorld(normal).CoordinateSystem3d.Xaxis * radius).TransformBy(m);
            center = center.TransformBy(m); normal = normal.TransformBy(m).GetNormal(); radius = center.DistanceTo(p);
        }
    }

    public class Arc : Curve
    {
        private Point3d center;
        private Vector3d normal = Vector3d.ZAxis;
        private double radius, startAngle, endAngle, thickness;
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        { this.center = center; this.normal = normal.GetNormal(); this.radius = radius; this.startAngle = startAngle; this.endAngle = endAngle; }
        public Point3d Center { get => center; set { TrackChange(); center = value; } }
        public double StartAngle { get => startAngle; set { TrackChange(); startAngle = value; } }
        public double EndAngle { get => endAngle; set { TrackChange(); endAngle = value; } }
        public double TotalAngle { get { double a = endAngle - startAngle; while (a <= 0) a += 2 * Math.PI; return a; } }
        public override Vector3d Normal { get => normal; set { TrackChange(); normal = value.GetNormal(); } }
        public double Thickness { get => thickness; set { TrackChange(); thickness = value; } }
        public override double Length => radius * TotalAngle;
        public override Point3d StartPoint { get => Tessellate()[0]; set { } }
        public override Point3d EndPoint { get { var t = Tessellate(); return t[t.Count - 1]; } set { } }
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(normal);
        internal override List<Point3d> Tessellate() => Poly.ArcPoints(center, normal, radius, startAngle, startAngle + TotalAngle);
        internal override void Transform(Matrix3d m)
        {
            var s = StartPoint.TransformBy(m); var e = EndPoint.TransformBy(m);
            if (m.Determinant < 0) { var t = s; s = e; e = t; } // a mirror turns the arc round: it runs on counter-clockwise from the old end
            center = center.TransformBy(m); normal = normal.TransformBy(m).GetNormal(); radius = center.DistanceTo(s);
            var x = Matrix3d.PlaneToWorld(normal).CoordinateSystem3d.Xaxis;
            startAngle = x.GetAngleTo(s - center, normal); endAngle = x.GetAngleTo(e - center, normal);
        }
    }

    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    /// <summary>The lightweight polyline: 2D vertices with bulges in the plane of Normal at Elevation.</summary>
    public class Polyline : Curve
    {
        private struct Vertex { public Point2d Point; public double Bulge, StartWidth, EndWidth; }
        private List<Vertex> vertices = new List<Vertex>();
        private bool closed;
        private Vector3d normal = Vector3d.ZAxis;
        private double elevation, thickness, constantWidth;

        public Polyline() { }
        public Polyline(int vertices) { }

        public int NumberOfVertices => vertices.Count;
        public override bool Closed { get => closed; set { TrackChange(); closed = value; } }
        public override Vector3d Normal { get => normal; set { TrackChange(); normal = value.GetNormal(); } }
        public double Elevation { get => elevation; set { TrackChange(); elevation = value; } }
        public double Thickness { get => thickness; set { TrackChange(); thickness = value; } }
        public double ConstantWidth { get => constantWidth; set { TrackChange(); constantWidth = value; } }
        public bool HasBulges => vertices.Any(v => v.Bulge != 0);
        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(normal);

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            TrackChange();
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }

        public void RemoveVertexAt(int index) { TrackChange(); vertices.RemoveAt(index); }
        public Point2d GetPoint2dAt(int index) => vertices[index].Point;
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].Point.X, vertices[index].Point.Y, elevation).TransformBy(Ecs);
        public double GetBulgeAt(int index) => vertices[index].Bulge;
        public void SetBulgeAt(int index, double bulge) { TrackChange(); var v = vertices[index]; v.Bulge = bulge; vertices[index] = v; }

        public override Point3d StartPoint { get => GetPoint3dAt(0); set { } }
        public override Point3d EndPoint { get => closed ? GetPoint3dAt(0) : GetPoint3dAt(vertices.Count - 1); set { } }

        public SegmentType GetSegmentType(int index)
        {
            if (index < 0 || index >= vertices.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            if (vertices.Count == 1) return SegmentType.Point;
            if (!closed && index == vertices.Count - 1) return SegmentType.Empty;
            var a = vertices[index].Point; var b = vertices[(index + 1) % vertices.Count].Point;
            if (a.IsEqualTo(b)) return SegmentType.Coincident;
            return vertices[index].Bulge == 0 ? SegmentType.Line : SegmentType.Arc;
        }

        public LineSegment3d GetLineSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Line) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Segment is not a line.");
            return new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % vertices.Count));
        }

        /// <summary>The arc of a bulged segment: bulge = tan(θ/4), positive counter-clockwise.</summary>
        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Segment is not an arc.");
            var a = vertices[index].Point; var b = vertices[(index + 1) % vertices.Count].Point; double bulge = vertices[index].Bulge;
            ArcFromBulge(a, b, bulge, out var c, out double r, out double sa, out double ea);
            var ecs = Ecs;
            var c3 = new Point3d(c.X, c.Y, elevation).TransformBy(ecs);
            var x = ecs.CoordinateSystem3d.Xaxis;
            return bulge > 0 ? new CircularArc3d(c3, normal, x, r, sa, ea) : new CircularArc3d(c3, -normal, x.RotateBy(0, normal), r, -sa, -ea);
        }

        internal static void ArcFromBulge(Point2d a, Point2d b, double bulge, out Point2d center, out double radius, out double startAngle, out double endAngle)
        {
            double theta = 4 * Math.Atan(bulge);
            double chord = a.DistanceTo(b);
            radius = chord / (2 * Math.Sin(Math.Abs(theta) / 2));
            var mid = new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2);
            var dir = (b - a).GetNormal();
            var perp = new Vector2d(-dir.Y, dir.X);
            double h = radius * Math.Cos(theta / 2) * Math.Sign(bulge);
            center = mid + perp * h;
            startAngle = Math.Atan2(a.Y - center.Y, a.X - center.X);
            endAngle = startAngle + theta;
        }

        /// <summary>The outline in plane coordinates, arcs cut into chords of at most 1°.</summary>
        internal List<Point2d> Outline2d()
        {
            var r = new List<Point2d>();
            int n = vertices.Count, segs = closed ? n : n - 1;
            if (n == 0) return r;
            r.Add(vertices[0].Point);
            for (int i = 0; i < segs; i++)
            {
                var a = vertices[i].Point; var b = vertices[(i + 1) % n].Point; double bulge = vertices[i].Bulge;
                if (bulge != 0 && !a.IsEqualTo(b))
                {
                    ArcFromBulge(a, b, bulge, out var c, out double rad, out double sa, out double ea);
                    int k = Math.Max(2, (int)Math.Ceiling(Math.Abs(ea - sa) / (Math.PI / 180)));
                    for (int j = 1; j < k; j++) { double t = sa + (ea - sa) * j / k; r.Add(new Point2d(c.X + rad * Math.Cos(t), c.Y + rad * Math.Sin(t))); }
                }
                r.Add(b);
            }
            if (closed && r.Count > 1) r.RemoveAt(r.Count - 1);
            return r;
        }

        internal override List<Point3d> Tessellate()
        {
            var ecs = Ecs;
            var pts = Outline2d().Select(p => new Point3d(p.X, p.Y, elevation).TransformBy(ecs)).ToList();
            if (closed && pts.Count > 0) pts.Add(pts[0]);
            return pts;
        }

        /// <summary>The enclosed area, arcs included (the shoelace sum plus each bulge's circular segment).</summary>
        public override double Area
        {
            get
            {
                int n = vertices.Count;
                if (n < 3 && !HasBulges) return 0;
                double a = 0;
                for (int i = 0; i < n; i++)
                {
                    var p = vertices[i].Point; var q = vertices[(i + 1) % n].Point;
                    a += p.X * q.Y - q.X * p.Y;
                    if (i < n - 1 || closed)
                    {
                        double b = vertices[i].Bulge;
                        if (b != 0)
                        {
                            double theta = 4 * Math.Atan(b), c = p.DistanceTo(q);
                            double r = c / (2 * Math.Sin(Math.Abs(theta) / 2));
                            a += Math.Sign(b) * r * r * (Math.Abs(theta) - Math.Sin(Math.Abs(theta)));
                        }
                    }
                }
                return Math.Abs(a / 2);
            }
        }

        /// <summary>
        /// Arc segments are measured along their chords of at most 1°, so the result is slightly
        /// shorter than AutoCAD's exact arc length.
        /// </summary>
        public override double Length => Poly.Length(Tessellate());

        internal void SetFrom3d(IList<Point3d> pts, Vector3d n)
        {
            normal = n.GetNormal();
            var w2p = Matrix3d.WorldToPlane(normal);
            vertices.Clear();
            foreach (var p in pts)
            {
                var q = p.TransformBy(w2p);
                vertices.Add(new Vertex { Point = new Point2d(q.X, q.Y) });
                elevation = q.Z;
            }
        }

        internal override void Transform(Matrix3d m)
        {
            // Each vertex goes through the matrix; the new plane's normal follows the old one.
            var pts = Enumerable.Range(0, vertices.Count).Select(i => GetPoint3dAt(i).TransformBy(m)).ToList();
            var newNormal = normal.TransformBy(m).GetNormal();
            bool mirrored = m.Determinant < 0;
            var bulges = vertices.Select(v => mirrored ? -v.Bulge : v.Bulge).ToList();
            var widths = vertices.Select(v => (v.StartWidth, v.EndWidth)).ToList();
            SetFrom3d(pts, newNormal);
            for (int i = 0; i < vertices.Count; i++) vertices[i] = new Vertex { Point = vertices[i].Point, Bulge = bulges[i], StartWidth = widths[i].StartWidth, EndWidth = widths[i].EndWidth };
        }

        internal override void Reverse()
        {
            var n = vertices.Count;
            var rev = new List<Vertex>();
            for (int i = n - 1; i >= 0; i--)
            {
                var v = vertices[i];
                double bulge = closed ? -vertices[(i - 1 + n) % n].Bulge : (i > 0 ? -vertices[i - 1].Bulge : 0);
                rev.Add(new Vertex { Point = v.Point, Bulge = bulge, StartWidth = v.EndWidth, EndWidth = v.StartWidth });
            }
            vertices = rev;
        }

        /// <summary>One line or arc per segment.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            int n = vertices.Count, segs = closed ? n : n - 1;
            for (int i = 0; i < segs; i++)
            {
                var st = GetSegmentType(i);
                if (st == SegmentType.Line)
                    entitySet.Add(CopyPropertiesTo(new Line(GetPoint3dAt(i), GetPoint3dAt((i + 1) % n)) { Normal = normal }));
                else if (st == SegmentType.Arc)
                {
                    var a = GetArcSegmentAt(i);
                    var x = Ecs.CoordinateSystem3d.Xaxis;
                    var s = a.StartPoint; var e = a.EndPoint;
                    if (vertices[i].Bulge < 0) { var t = s; s = e; e = t; }
                    entitySet.Add(CopyPropertiesTo(new Arc(a.Center, normal, a.Radius, x.GetAngleTo(s - a.Center, normal), x.GetAngleTo(e - a.Center, normal))));
                }
            }
        }

        /// <summary>The polyline moved onto a plane along a direction (bulges kept).</summary>
        public Curve GetProjectedCurve(Plane planeToProjectOn, Vector3d projectDirection)
        {
            var n = planeToProjectOn.Normal; double d = projectDirection.DotProduct(n);
            if (Math.Abs(d) < 1e-12) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Direction is parallel to the plane.");
            var pts = Enumerable.Range(0, vertices.Count).Select(i => { var p = GetPoint3dAt(i); return p + projectDirection * ((planeToProjectOn.PointOnPlane - p).DotProduct(n) / d); }).ToList();
            var r = (Polyline)Clone();
            r.SetFrom3d(pts, n.DotProduct(normal) < 0 ? -n : n);
            for (int i = 0; i < vertices.Count; i++) r.SetBulgeAt(i, vertices[i].Bulge);
            return r;
        }
    }

    public enum Poly3dType { SimplePoly = 0, QuadSplinePoly = 1, CubicSplinePoly = 2 }

    public class PolylineVertex3d : Entity
    {
        private Point3d position;
        public PolylineVertex3d(Point3d position) { this.position = position; }
        public Point3d Position { get => position; set { TrackChange(); position = value; } }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { position };
        internal override void Transform(Matrix3d m) { position = position.TransformBy(m); }
    }

    /// <summary>A 3D polyline: its vertices are database objects of their own, reached by enumerating it.</summary>
    public class Polyline3d : Curve, IEnumerable<ObjectId>
    {
        private List<ObjectId> vertexIds = new List<ObjectId>();
        private List<PolylineVertex3d> pending = new List<PolylineVertex3d>();
        private bool closed;

        public Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            PolyType = type; this.closed = closed;
            foreach (Point3d p in vertices) pending.Add(new PolylineVertex3d(p));
        }

        public Poly3dType PolyType { get; set; }
        public override bool Closed { get => closed; set { TrackChange(); closed = value; } }

        private List<PolylineVertex3d> Vertices =>
            pending.Concat(vertexIds.Select(id => id.Target as PolylineVertex3d).Where(v => v != null && !v.IsErased)).ToList();

        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend)
        {
            TrackChange();
            if (Database == null) { pending.Add(vertexToAppend); return ObjectId.Null; }
            var id = Database.AddObject(vertexToAppend, ObjectId);
            vertexIds.Add(id);
            return id;
        }

        internal override void Attached()
        {
            foreach (var v in pending) vertexIds.Add(Database.AddObject(v, ObjectId));
            pending = new List<PolylineVertex3d>();
        }

        public override Point3d StartPoint { get => Vertices[0].Position; set { } }
        public override Point3d EndPoint { get { var v = Vertices; return closed ? v[0].Position : v[v.Count - 1].Position; } set { } }

        internal override List<Point3d> Tessellate()
        {
            var pts = Vertices.Select(v => v.Position).ToList();
            if (closed && pts.Count > 0) pts.Add(pts[0]);
            return pts;
        }

        /// <summary>The area of a closed planar outline.</summary>
        public override double Area
        {
            get
            {
                var pts = Vertices.Select(v => v.Position).ToList();
                if (!closed) return 0;
                if (!IsPlanarCurve) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Polyline is not planar.");
                return Poly.Area(pts);
            }
        }

        internal override void Transform(Matrix3d m)
        {
            foreach (var v in pending) v.Transform(m);
            foreach (var id in vertexIds) if (id.Target is PolylineVertex3d v) { v.TrackChange(); v.Transform(m); }
        }

        protected override void CloneLists()
        {
            var pts = Vertices.Select(v => new PolylineVertex3d(v.Position)).ToList();
            vertexIds = new List<ObjectId>(); pending = pts;
        }

        internal override void Reverse()
        {
            var vs = Vertices; var pts = vs.Select(v => v.Position).Reverse().ToList();
            for (int i = 0; i < vs.Count; i++) vs[i].Position = pts[i];
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            var pts = Tessellate();
            for (int i = 1; i < pts.Count; i++) entitySet.Add(CopyPropertiesTo(new Line(pts[i - 1], pts[i])));
        }

        public IEnumerator<ObjectId> GetEnumerator() => vertexIds.Where(id => id.IsValid && !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DBPoint : Entity
    {
        private Point3d position;
        public DBPoint(Point3d position) { this.position = position; }
        public Point3d Position { get => position; set { TrackChange(); position = value; } }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { position };
        internal override void Transform(Matrix3d m) { position = position.TransformBy(m); }
    }

    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12,
        BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15, TopAlign = 16, BaseFit = 17, BottomFit = 18,
        MiddleFit = 19, TopFit = 20, BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24,
    }

    /// <summary>Single-line text; its extents are taken as 0.8 × height per character wide.</summary>
    public class DBText : Entity
    {
        private Point3d position, alignmentPoint;
        private string text = string.Empty;
        private double height = 1, rotation, widthFactor = 1;
        private TextHorizontalMode hmode;
        private TextVerticalMode vmode;
        private AttachmentPoint justify = AttachmentPoint.BaseLeft;

        public Point3d Position { get => position; set { TrackChange(); position = value; } }
        public Point3d AlignmentPoint { get => alignmentPoint; set { TrackChange(); alignmentPoint = value; } }
        public string TextString { get => text; set { TrackChange(); text = value ?? string.Empty; } }
        public double Height { get => height; set { TrackChange(); height = value; } }
        public double Rotation { get => rotation; set { TrackChange(); rotation = value; } }
        public AttachmentPoint Justify { get => justify; set { TrackChange(); justify = value; } }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public AnnotativeStates Annotative { get; set; } = AnnotativeStates.False;
        public bool IsDefaultAlignment => hmode == TextHorizontalMode.TextLeft && vmode == TextVerticalMode.TextBase;

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var dir = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);
            var up = Vector3d.ZAxis.CrossProduct(dir);
            double w = Math.Max(1, text.Length) * height * 0.8 * widthFactor;
            return new[] { position, position + dir * w, position + up * height, position + dir * w + up * height };
        }

        internal override void Transform(Matrix3d m)
        {
            var dir = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0).TransformBy(m);
            var scaled = new Vector3d(0, height, 0).TransformBy(m).Length;
            position = position.TransformBy(m); alignmentPoint = alignmentPoint.TransformBy(m);
            rotation = Math.Atan2(dir.Y, dir.X); height = scaled;
        }
    }

    /// <summary>Multi-line text; Text is Contents without formatting codes.</summary>
    public class MText : Entity
    {
        private Point3d location;
        private string contents = string.Empty;
        private double textHeight = 1, rotation;
        private AttachmentPoint attachment = AttachmentPoint.TopLeft;

        public Point3d Location { get => location; set { TrackChange(); location = value; } }
        public string Contents { get => contents; set { TrackChange(); contents = value ?? string.Empty; } }
        public string Text => System.Text.RegularExpressions.Regex.Replace(contents.Replace("\\P", "\n"), @"\\[A-Za-z][^;]*;|[{}]", "");
        public double TextHeight { get => textHeight; set { TrackChange(); textHeight = value; } }
        public double Rotation { get => rotation; set { TrackChange(); rotation = value; } }
        public AttachmentPoint Attachment { get => attachment; set { TrackChange(); attachment = value; } }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d Direction => new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);
        public double LineSpacingFactor { get; set; } = 1;
        public AnnotativeStates Annotative { get; set; } = AnnotativeStates.False;
        public void SetPaperOrientation(bool isPaperOrientation) { }
        public bool BackgroundFill { get; set; }
        /// <summary>
        /// The size is estimated from the character count (0.8 × height per character) and the line
        /// count, unlike AutoCAD, which measures the laid-out text with its font.
        /// </summary>
        public double ActualWidth => Text.Split('\n').Max(l => l.Length) * textHeight * 0.8;
        public double ActualHeight => Text.Split('\n').Length * textHeight * 1.66 * LineSpacingFactor;

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            double w = ActualWidth, h = ActualHeight;
            int a = (int)attachment;
            double dx = a % 3 == 1 ? 0 : a % 3 == 2 ? -w / 2 : -w;
            double dy = a <= 3 ? -h : a <= 6 ? -h / 2 : 0;
            var o = location + new Vector3d(dx, dy, 0);
            return new[] { o, o + new Vector3d(w, h, 0) };
        }

        internal override void Transform(Matrix3d m)
        {
            var dir = Direction.TransformBy(m);
            textHeight = new Vector3d(0, textHeight, 0).TransformBy(m).Length;
            location = location.TransformBy(m); rotation = Math.Atan2(dir.Y, dir.X);
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            int i = 0;
            foreach (var line in Text.Split('\n'))
                entitySet.Add(CopyPropertiesTo(new DBText { TextString = line, Height = textHeight, Position = location - new Vector3d(0, textHeight * 1.66 * ++i, 0) }));
        }
    }

    public enum AnnotativeStates { False = 0, True = 1, NotApplicable = 2 }
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Millimeters = 4, Centimeters = 5, Meters = 6 }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; }
        public bool Constant { get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
        /// <summary>Takes the definition's tag, text, height, rotation and entity properties, then goes through the block transform (place, height, rotation), as AutoCAD's does.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            Tag = attDef.Tag; TextString = attDef.TextString; Height = attDef.Height; Rotation = attDef.Rotation;
            Position = attDef.Position; attDef.CopyPropertiesTo(this); Transform(blockTransform);
        }
    }

    /// <summary>The attributes a block reference owns.</summary>
    public class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference owner;
        private readonly List<ObjectId> ids = new List<ObjectId>();
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            if (owner.Database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Block reference is not in a database.");
            var id = owner.Database.AddObject(attributeToAdd, owner.ObjectId);
            ids.Add(id);
            return id;
        }
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An insert of a block definition: its transform places the block's entities.</summary>
    public class BlockReference : Entity
    {
        private Point3d position;
        private ObjectId blockId;
        private Scale3d scale = new Scale3d(1);
        private double rotation;
        private Vector3d normal = Vector3d.ZAxis;

        public BlockReference(Point3d position, ObjectId blockTableRecord) { this.position = position; blockId = blockTableRecord; AttributeCollection = new AttributeCollection(this); }
        public UnitsValue BlockUnit { get; set; }
        public Point3d Position { get => position; set { TrackChange(); position = value; } }
        public ObjectId BlockTableRecord => blockId;
        public string Name => (blockId.Target as BlockTableRecord)?.Name ?? string.Empty;
        public Scale3d ScaleFactors { get => scale; set { TrackChange(); scale = value; } }
        public AttributeCollection AttributeCollection { get; }

        public Matrix3d BlockTransform
        {
            get
            {
                var origin = (blockId.Target as BlockTableRecord)?.Origin ?? Point3d.Origin;
                var s = new Matrix3d(new double[] { scale.X, 0, 0, 0, 0, scale.Y, 0, 0, 0, 0, scale.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(position.GetAsVector()) * Matrix3d.PlaneToWorld(normal) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin) * s * Matrix3d.Displacement(-origin.GetAsVector());
            }
        }

        private IEnumerable<Entity> BlockEntities => (blockId.Target as BlockTableRecord)?.Cast<ObjectId>().Select(id => id.Target as Entity).Where(e => e != null) ?? Enumerable.Empty<Entity>();

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var pts = BlockEntities.SelectMany(e => e.ExtentPoints()).Select(p => p.TransformBy(m)).ToList();
            return pts.Count > 0 ? pts : new List<Point3d> { position };
        }

        internal override void Transform(Matrix3d m)
        {
            // A mirror keeps the insert a mirror image, as AutoCAD does: its X scale changes sign and its X axis turns round.
            double mirror = m.Determinant < 0 ? -1 : 1;
            var x = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0).TransformBy(Matrix3d.PlaneToWorld(normal)).TransformBy(m) * mirror;
            double f = x.Length;
            position = position.TransformBy(m); normal = normal.TransformBy(m).GetNormal();
            var xl = x.TransformBy(Matrix3d.WorldToPlane(normal));
            rotation = Math.Atan2(xl.Y, xl.X);
            scale = new Scale3d(scale.X * f * mirror, scale.Y * f, scale.Z * f);
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in BlockEntities) entitySet.Add(e.GetTransformedCopy(m));
        }
    }
}
