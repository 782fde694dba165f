// Stand-in for the AutoCAD host's geometry library (Autodesk.AutoCAD.Geometry in acdbmgd): points,
// vectors, matrices and the curves the project reads, with the math done for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Tolerance
    {
        public double EqualPoint { get; }
        public double EqualVector { get; }
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }
        public static Tolerance Global { get; set; } = new Tolerance(1e-12, 1e-10);
    }

    public struct Point2d
    {
        public double X { get; }
        public double Y { get; }
        public Point2d(double x, double y) { X = x; Y = y; }
        public double DistanceTo(Point2d p) => (p - this).Length;
        public bool IsEqualTo(Point2d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point2d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator +(Point2d a, Vector2d b) => new Point2d(a.X + b.X, a.Y + b.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.IsEqualTo(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.IsEqualTo(b);
        public override bool Equals(object o) => o is Point2d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
        public override string ToString() => $"({X},{Y})";
    }

    public struct Vector2d
    {
        public double X { get; }
        public double Y { get; }
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public Vector2d GetNormal() => Length == 0 ? this : this / Length;
        public static Vector2d operator *(Vector2d a, double s) => new Vector2d(a.X * s, a.Y * s);
        public static Vector2d operator /(Vector2d a, double s) => new Vector2d(a.X / s, a.Y / s);
    }

    public struct Point3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Vector3d GetVectorTo(Point3d p) => p - this;
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Point3d Add(Vector3d v) => this + v;
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public bool IsEqualTo(Point3d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public Point2d Convert2d(Plane plane) { var q = TransformBy(Matrix3d.WorldToPlane(plane)); return new Point2d(q.X, q.Y); }
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Matrix3d m, Point3d p) => p.TransformBy(m);
        public static bool operator ==(Point3d a, Point3d b) => a.IsEqualTo(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.IsEqualTo(b);
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Vector3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
        public Vector3d GetNormal() => Length == 0 ? this : this / Length;
        public Vector3d MultiplyBy(double s) => this * s;
        public Vector3d Add(Vector3d v) => this + v;
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double GetAngleTo(Vector3d v) => Math.Acos(Math.Max(-1, Math.Min(1, GetNormal().DotProduct(v.GetNormal()))));
        /// <summary>Angle from this to v, counter-clockwise seen from the tip of reference (0..2π).</summary>
        public double GetAngleTo(Vector3d v, Vector3d reference)
        {
            double a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(reference) < 0 ? 2 * Math.PI - a : a;
        }
        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector3d v, Tolerance t) => GetNormal().CrossProduct(v.GetNormal()).Length <= Math.Max(t.EqualVector, 1e-9);
        public bool IsEqualTo(Vector3d v) => IsEqualTo(v, Tolerance.Global);
        public bool IsEqualTo(Vector3d v, Tolerance t) => (this - v).Length <= Math.Max(t.EqualVector, 1e-12);
        public Vector3d TransformBy(Matrix3d m) => m.ApplyVector(this);
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.X * s, a.Y * s, a.Z * s);
        public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.X / s, a.Y / s, a.Z / s);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static bool operator ==(Vector3d a, Vector3d b) => a.IsEqualTo(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.IsEqualTo(b);
        public override bool Equals(object o) => o is Vector3d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Scale3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Scale3d(double s) { X = Y = Z = s; }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public struct CoordinateSystem3d
    {
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis { get; }
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin; Xaxis = xAxis; Yaxis = yAxis; Zaxis = xAxis.CrossProduct(yAxis).GetNormal();
        }
    }

    /// <summary>A 4×4 row-major matrix acting on column vectors.</summary>
    public struct Matrix3d
    {
        private double[] m;
        private double[] M => m ?? (m = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public Matrix3d(double[] data) { m = (double[])data.Clone(); }
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        public double[] ToArray() => (double[])M.Clone();

        internal Point3d Apply(Point3d p)
        {
            var a = M;
            double w = a[12] * p.X + a[13] * p.Y + a[14] * p.Z + a[15];
            if (w == 0) w = 1;
            return new Point3d((a[0] * p.X + a[1] * p.Y + a[2] * p.Z + a[3]) / w,
                (a[4] * p.X + a[5] * p.Y + a[6] * p.Z + a[7]) / w,
                (a[8] * p.X + a[9] * p.Y + a[10] * p.Z + a[11]) / w);
        }

        internal Vector3d ApplyVector(Vector3d v)
        {
            var a = M;
            return new Vector3d(a[0] * v.X + a[1] * v.Y + a[2] * v.Z, a[4] * v.X + a[5] * v.Y + a[6] * v.Z, a[8] * v.X + a[9] * v.Y + a[10] * v.Z);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a.M[i * 4 + k] * b.M[k * 4 + j];
                    r[i * 4 + j] = s;
                }
            return new Matrix3d(r);
        }

        /// <summary>PreMultiplyBy(l) gives l × this; PostMultiplyBy(r) gives this × r.</summary>
        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;
        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;

        public double Determinant => Det(M);

        private static double Det(double[] a)
        {
            double s0 = a[0] * a[5] - a[4] * a[1], s1 = a[0] * a[6] - a[4] * a[2], s2 = a[0] * a[7] - a[4] * a[3];
            double s3 = a[1] * a[6] - a[5] * a[2], s4 = a[1] * a[7] - a[5] * a[3], s5 = a[2] * a[7] - a[6] * a[3];
            double c5 = a[10] * a[15] - a[14] * a[11], c4 = a[9] * a[15] - a[13] * a[11], c3 = a[9] * a[14] - a[13] * a[10];
            double c2 = a[8] * a[15] - a[12] * a[11], c1 = a[8] * a[14] - a[12] * a[10], c0 = a[8] * a[13] - a[12] * a[9];
            return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
        }

        public Matrix3d Inverse()
        {
            // Gauss-Jordan elimination with partial pivoting.
            var a = (double[])M.Clone();
            var inv = Identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) throw new InvalidOperationException("Matrix is singular.");
                for (int k = 0; k < 4; k++)
                {
                    double t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t;
                    t = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = t;
                }
                double d = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r * 4 + c];
                    if (f == 0) continue;
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return new Matrix3d(inv);
        }

        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(new Point3d(M[3], M[7], M[11]), new Vector3d(M[0], M[4], M[8]), new Vector3d(M[1], M[5], M[9]));

        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double s, Point3d center) =>
            new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[] {
                t*u.X*u.X + c,     t*u.X*u.Y - s*u.Z, t*u.X*u.Z + s*u.Y, 0,
                t*u.X*u.Y + s*u.Z, t*u.Y*u.Y + c,     t*u.Y*u.Z - s*u.X, 0,
                t*u.X*u.Z - s*u.Y, t*u.Y*u.Z + s*u.X, t*u.Z*u.Z + c,     0,
                0, 0, 0, 1 });
            return Displacement(center.GetAsVector()) * r * Displacement(-center.GetAsVector());
        }

        public static Matrix3d Mirroring(Plane plane)
        {
            var n = plane.Normal.GetNormal();
            var refl = new Matrix3d(new double[] {
                1 - 2*n.X*n.X, -2*n.X*n.Y, -2*n.X*n.Z, 0,
                -2*n.X*n.Y, 1 - 2*n.Y*n.Y, -2*n.Y*n.Z, 0,
                -2*n.X*n.Z, -2*n.Y*n.Z, 1 - 2*n.Z*n.Z, 0,
                0, 0, 0, 1 });
            var o = plane.PointOnPlane.GetAsVector();
            return Displacement(o) * refl * Displacement(-o);
        }

        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromX, Vector3d fromY, Vector3d fromZ,
            Point3d toOrigin, Vector3d toX, Vector3d toY, Vector3d toZ)
        {
            return FromAxes(toOrigin, toX, toY, toZ) * FromAxes(fromOrigin, fromX, fromY, fromZ).Inverse();
        }

        private static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        /// <summary>The arbitrary-axis rule: the plane's X axis for a normal.</summary>
        internal static Vector3d ArbitraryXAxis(Vector3d normal)
        {
            var n = normal.GetNormal();
            return (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(n) : Vector3d.ZAxis.CrossProduct(n)).GetNormal();
        }

        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            var n = normal.GetNormal();
            var x = ArbitraryXAxis(n);
            return FromAxes(Point3d.Origin, x, n.CrossProduct(x), n);
        }

        public static Matrix3d PlaneToWorld(Plane plane)
        {
            var cs = plane.GetCoordinateSystem();
            return FromAxes(cs.Origin, cs.Xaxis, cs.Yaxis, cs.Zaxis);
        }

        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();
        public static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();

        public bool IsEqualTo(Matrix3d o)
        {
            for (int i = 0; i < 16; i++) if (Math.Abs(M[i] - o.M[i]) > 1e-10) return false;
            return true;
        }

        public static bool operator ==(Matrix3d a, Matrix3d b) => a.IsEqualTo(b);
        public static bool operator !=(Matrix3d a, Matrix3d b) => !a.IsEqualTo(b);
        public override bool Equals(object o) => o is Matrix3d x && x == this;
        public override int GetHashCode() => 0;
    }

    public struct Extents3d
    {
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }

        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }

        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }

        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "No extents.");
            var e = new Extents3d(list[0], list[0]);
            foreach (var p in list) e.AddPoint(p);
            return e;
        }

        public override string ToString() => $"({MinPoint},{MaxPoint})";
    }

    /// <summary>
    /// Matrix2d has no members in this stub, unlike AutoCAD's Matrix2d, which carries a 2D
    /// transform with members such as Identity and Inverse.
    /// </summary>
    public struct Matrix2d
    {
    }

    public class Plane : Entity3d
    {
        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal.GetNormal(); }
        public CoordinateSystem3d GetCoordinateSystem()
        {
            var x = Matrix3d.ArbitraryXAxis(Normal);
            return new CoordinateSystem3d(PointOnPlane, x, Normal.CrossProduct(x));
        }
        public double DistanceTo(Point3d p) => Math.Abs((p - PointOnPlane).DotProduct(Normal));
        public bool IsOn(Point3d p) => DistanceTo(p) <= 1e-8;
        public bool IsParallelTo(Plane other) => Normal.IsParallelTo(other.Normal);
        public bool IsCoplanarTo(Plane other) => IsParallelTo(other) && other.IsOn(PointOnPlane);
    }

    public class Entity3d : IDisposable
    {
        /// <summary>
        /// Dispose does nothing in this stub, unlike AutoCAD, where Entity3d wraps a native
        /// geometry object and Dispose releases it.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class Curve3d : Entity3d
    {
        public abstract Point3d StartPoint { get; }
        public abstract Point3d EndPoint { get; }
        public abstract Point3d EvaluatePoint(double t);
        /// <summary>Points spaced evenly over the curve's parameter range, both ends included.</summary>
        public PointOnCurve3d[] GetSamplePoints(int n)
        {
            var r = new PointOnCurve3d[Math.Max(n, 2)];
            for (int i = 0; i < r.Length; i++) { double t = (double)i / (r.Length - 1); r[i] = new PointOnCurve3d(EvaluatePoint(t)); }
            return r;
        }
    }

    /// <summary>
    /// PointOnCurve3d here keeps only the point, while AutoCAD's PointOnCurve3d also ties the point
    /// to its curve and a parameter on it.
    /// </summary>
    public class PointOnCurve3d
    {
        public Point3d Point { get; }
        public PointOnCurve3d(Point3d p) { Point = p; }
    }

    public class LineSegment3d : Curve3d
    {
        private readonly Point3d s, e;
        public LineSegment3d(Point3d start, Point3d end) { s = start; e = end; }
        public override Point3d StartPoint => s;
        public override Point3d EndPoint => e;
        public double Length => s.DistanceTo(e);
        public Vector3d Direction => (e - s).GetNormal();
        public override Point3d EvaluatePoint(double t) => s + (e - s) * t;
    }

    /// <summary>An arc about Center in the plane of Normal, from StartAngle to EndAngle measured from ReferenceVector.</summary>
    public class CircularArc3d : Curve3d
    {
        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d refVec, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal.GetNormal(); ReferenceVector = refVec.GetNormal(); Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public override Point3d StartPoint => At(StartAngle);
        public override Point3d EndPoint => At(EndAngle);
        private Point3d At(double a) => Center + (ReferenceVector * Math.Cos(a) + Normal.CrossProduct(ReferenceVector) * Math.Sin(a)) * Radius;
        /// <summary>
        /// In this stub, t is a fraction of the sweep, so with StartAngle 0 and EndAngle π, t = 0.5
        /// gives the point at π/2, and GetSamplePoints spreads its samples over t from 0 to 1.
        /// AutoCAD's CircularArc3d instead takes its parameter as an angle.
        /// </summary>
        public override Point3d EvaluatePoint(double t) => At(StartAngle + (EndAngle - StartAngle) * t);
    }

    public class Curve2dCollection : List<object> { }

    public class Point3dCollection : List<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] pts) : base(pts) { }
        public void Dispose() { }
    }

    public class Point2dCollection : List<Point2d>
    {
        public Point2dCollection() { }
    }

    public class Vector3dCollection : List<Vector3d> { }
    public class IntegerCollection : List<int>
    {
        public IntegerCollection() { }
    }
    public class UInt32Collection : List<uint> { }
    public class IntPtrCollection : List<IntPtr> { }
}
