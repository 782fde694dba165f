// Stand-in helper for the AutoCAD host's geometry kernel (acdbmgd): polygon normals, areas,
// triangulation, segment intersection, offsets and faceted (polygon mesh) bodies, used by the
// stand-in's entities, solids and meshes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class Poly
    {
        /// <summary>Newell's normal of a polygon (zero for a degenerate one); a repeated closing point is harmless.
        /// Taken about the first point, so an outline drawn flat in a plane of the axes has that axis exactly.</summary>
        public static Vector3d Normal(IList<Point3d> p)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < p.Count; i++)
            {
                var a = p[i] - p[0]; var b = p[(i + 1) % p.Count] - p[0];
                x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
            }
            var n = new Vector3d(x, y, z);
            return n.Length < 1e-12 ? new Vector3d(0, 0, 0) : n.GetNormal();
        }

        public static double Area(IList<Point3d> p)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < p.Count; i++)
            {
                var a = p[i]; var b = p[(i + 1) % p.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new Vector3d(x, y, z).Length / 2;
        }

        public static double Length(IList<Point3d> p)
        {
            double s = 0;
            for (int i = 1; i < p.Count; i++) s += p[i - 1].DistanceTo(p[i]);
            return s;
        }

        public static List<Point3d> ArcPoints(Point3d c, Vector3d n, double r, double a0, double a1)
        {
            var cs = Matrix3d.PlaneToWorld(n).CoordinateSystem3d;
            int k = Math.Max(2, (int)Math.Ceiling(Math.Abs(a1 - a0) / (Math.PI / 180)));
            var r2 = new List<Point3d>();
            for (int i = 0; i <= k; i++) { double t = a0 + (a1 - a0) * i / k; r2.Add(c + (cs.Xaxis * Math.Cos(t) + cs.Yaxis * Math.Sin(t)) * r); }
            return r2;
        }

        /// <summary>The meeting point of two segments (or their lines when extended), if they meet within 1e-8.</summary>
        public static Point3d? SegmentIntersection(Point3d a, Point3d b, Point3d c, Point3d d, bool extAB, bool extCD)
        {
            var u = b - a; var v = d - c; var w = a - c;
            double A = u.DotProduct(u), B = u.DotProduct(v), C = v.DotProduct(v), D = u.DotProduct(w), E = v.DotProduct(w);
            double den = A * C - B * B;
            if (Math.Abs(den) < 1e-14 * Math.Max(1, A * C)) return null;
            double s = (B * E - C * D) / den, t = (A * E - B * D) / den;
            const double eps = 1e-9;
            if (!extAB && (s < -eps || s > 1 + eps)) return null;
            if (!extCD && (t < -eps || t > 1 + eps)) return null;
            var p = a + u * s; var q = c + v * t;
            return p.DistanceTo(q) < 1e-8 ? p : (Point3d?)null;
        }

        /// <summary>Offsets a planar chain sideways by dist (positive to the right of travel seen from n).</summary>
        public static List<Point3d> Offset(List<Point3d> pts, Vector3d n, double dist, bool closed)
        {
            // A repeated vertex (a closing point drawn on the start point) is a zero-length segment, with no side to offset to.
            var p = pts.Where((q, i) => i == 0 || !q.IsEqualTo(pts[i - 1])).ToList();
            if (closed && p.Count > 1 && p[0].IsEqualTo(p[p.Count - 1])) p.RemoveAt(p.Count - 1);
            int cnt = p.Count;
            var r = new List<Point3d>();
            for (int i = 0; i < cnt; i++)
            {
                bool hasPrev = closed || i > 0, hasNext = closed || i < cnt - 1;
                Vector3d off(Point3d a, Point3d b) => (b - a).CrossProduct(n).GetNormal() * dist;
                if (hasPrev && hasNext)
                {
                    var a = p[(i - 1 + cnt) % cnt]; var b = p[i]; var c = p[(i + 1) % cnt];
                    var o1 = off(a, b); var o2 = off(b, c);
                    var q = SegmentIntersection(a + o1, b + o1, b + o2, c + o2, true, true);
                    r.Add(q ?? b + o1);
                }
                else if (hasNext) r.Add(p[i] + off(p[i], p[i + 1]));
                else r.Add(p[i] + off(p[i - 1], p[i]));
            }
            // As AutoCAD trims, a side whose offset runs backwards (eaten at a sharp corner, as an arc's short chords next
            // to one are) is left out: its neighbours' offsets meet instead, at the offset of their lines' meeting point.
            for (int i = 0; closed && cnt > 3 && i < cnt; i++)
                if ((r[(i + 1) % cnt] - r[i]).DotProduct(p[(i + 1) % cnt] - p[i]) < 0 && SegmentIntersection(p[(i - 1 + cnt) % cnt], p[i], p[(i + 1) % cnt], p[(i + 2) % cnt], true, true) is Point3d x)
                { p[i] = x; p.RemoveAt((i + 1) % cnt); return Offset(p, n, dist, closed); }
            return r;
        }

        /// <summary>Splits a closed chain at the first crossing of two of its non-adjacent segments, again in each part.</summary>
        public static List<List<Point3d>> SplitLoops(List<Point3d> p)
        {
            int cnt = p.Count;
            for (int i = 0; i < cnt; i++)
                for (int j = i + 2; j < cnt; j++)
                {
                    if (i == 0 && j == cnt - 1) continue;
                    var x = SegmentIntersection(p[i], p[i + 1], p[j], p[(j + 1) % cnt], false, false);
                    if (!x.HasValue) continue;
                    var a = new List<Point3d> { x.Value }; a.AddRange(p.GetRange(i + 1, j - i));
                    var b = new List<Point3d> { x.Value }; b.AddRange(p.Skip(j + 1)); b.AddRange(p.Take(i + 1));
                    return SplitLoops(a).Concat(SplitLoops(b)).ToList();
                }
            return new List<List<Point3d>> { p };
        }

        /// <summary>Ear-clipping triangulation of a simple planar polygon; triangles wind like the polygon.</summary>
        public static List<int[]> Triangulate(IList<Point3d> poly)
        {
            var tris = new List<int[]>();
            int n = poly.Count;
            if (n < 3) return tris;
            var normal = Normal(poly);
            if (normal.IsZeroLength()) return tris;
            var m = Matrix3d.WorldToPlane(normal);
            var p2 = poly.Select(p => p.TransformBy(m)).Select(p => new Point2d(p.X, p.Y)).ToList();
            var idx = Enumerable.Range(0, n).ToList();
            double Cross(Point2d a, Point2d b, Point2d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
            bool Inside(Point2d p, Point2d a, Point2d b, Point2d c) => Cross(a, b, p) >= -1e-12 && Cross(b, c, p) >= -1e-12 && Cross(c, a, p) >= -1e-12;
            int guard = 0;
            while (idx.Count > 3 && guard++ < 10 * n * n)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count; i++)
                {
                    int ia = idx[(i - 1 + idx.Count) % idx.Count], ib = idx[i], ic = idx[(i + 1) % idx.Count];
                    var a = p2[ia]; var b = p2[ib]; var c = p2[ic];
                    double cr = Cross(a, b, c);
                    if (cr <= 1e-14) { if (Math.Abs(cr) <= 1e-14) { idx.RemoveAt(i); clipped = true; break; } continue; }
                    bool ear = true;
                    foreach (int j in idx)
                        if (j != ia && j != ib && j != ic && !p2[j].IsEqualTo(a) && !p2[j].IsEqualTo(b) && !p2[j].IsEqualTo(c) && Inside(p2[j], a, b, c)) { ear = false; break; }
                    if (!ear) continue;
                    tris.Add(new[] { ia, ib, ic });
                    idx.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped) break;
            }
            if (idx.Count == 3 && Math.Abs(Cross(p2[idx[0]], p2[idx[1]], p2[idx[2]])) > 1e-14) tris.Add(idx.ToArray());
            return tris;
        }

        /// <summary>Splits a triangle into four until no edge is longer than maxEdge (no limit when maxEdge ≤ 0).</summary>
        public static void Subdivide(Point3d a, Point3d b, Point3d c, double maxEdge, List<Point3d[]> output, int depth = 0)
        {
            double l = Math.Max(a.DistanceTo(b), Math.Max(b.DistanceTo(c), c.DistanceTo(a)));
            if (maxEdge <= 0 || l <= maxEdge * (1 + 1e-9) || depth > 10) { output.Add(new[] { a, b, c }); return; }
            var ab = a + (b - a) * 0.5; var bc = b + (c - b) * 0.5; var ca = c + (a - c) * 0.5;
            Subdivide(a, ab, ca, maxEdge, output, depth + 1);
            Subdivide(ab, b, bc, maxEdge, output, depth + 1);
            Subdivide(ca, bc, c, maxEdge, output, depth + 1);
            Subdivide(ab, bc, ca, maxEdge, output, depth + 1);
        }
    }

    /// <summary>A body as planar polygon faces over shared vertices (the stand-in's modeler data).</summary>
    internal sealed class Facets
    {
        public List<Point3d> V = new List<Point3d>();
        public List<int[]> F = new List<int[]>();

        public Facets Copy() => new Facets { V = new List<Point3d>(V), F = F.Select(f => (int[])f.Clone()).ToList() };

        public int AddFace(IList<Point3d> pts)
        {
            var f = new int[pts.Count];
            for (int i = 0; i < pts.Count; i++) { f[i] = V.Count; V.Add(pts[i]); }
            F.Add(f);
            return F.Count - 1;
        }

        public List<Point3d> Face(int i) => F[i].Select(k => V[k]).ToList();

        public void Transform(Matrix3d m)
        {
            V = V.Select(p => p.TransformBy(m)).ToList();
            if (m.Determinant < 0) F = F.Select(f => f.Reverse().ToArray()).ToList();
        }

        /// <summary>Every face as triangles, each no longer than maxEdge on a side.</summary>
        public List<Point3d[]> Triangles(double maxEdge)
        {
            var r = new List<Point3d[]>();
            foreach (var f in F)
            {
                var pts = f.Select(k => V[k]).ToList();
                foreach (var t in Poly.Triangulate(pts)) Poly.Subdivide(pts[t[0]], pts[t[1]], pts[t[2]], maxEdge, r);
            }
            return r;
        }

        /// <summary>Volume and centroid by the divergence theorem over the triangulated faces.</summary>
        public double Volume(out Point3d centroid)
        {
            double vol = 0, cx = 0, cy = 0, cz = 0;
            foreach (var t in Triangles(0))
            {
                var a = t[0].GetAsVector(); var b = t[1].GetAsVector(); var c = t[2].GetAsVector();
                double v = a.DotProduct(b.CrossProduct(c)) / 6;
                vol += v; cx += v * (a.X + b.X + c.X) / 4; cy += v * (a.Y + b.Y + c.Y) / 4; cz += v * (a.Z + b.Z + c.Z) / 4;
            }
            centroid = vol == 0 ? Point3d.Origin : new Point3d(cx / vol, cy / vol, cz / vol);
            return vol;
        }

        /// <summary>A prism: the profile, the profile moved by dir, and one side quad per edge, faces pointing out.</summary>
        public static Facets Extrusion(IList<Point3d> profile, Vector3d dir, bool capped)
        {
            var f = new Facets();
            var p = profile.ToList();
            bool closed = p.Count > 1 && p[0].IsEqualTo(p[p.Count - 1]);
            if (closed) p.RemoveAt(p.Count - 1);
            if (Poly.Normal(p).DotProduct(dir) > 0) p.Reverse(); // bottom faces away from dir
            if (capped)
            {
                f.AddFace(p);
                f.AddFace(p.Select(q => q + dir).Reverse().ToList());
            }
            for (int i = 0; i < p.Count; i++)
            {
                var a = p[i]; var b = p[(i + 1) % p.Count];
                if (!capped && !closed && i == p.Count - 1) break; // an open profile has no side back to its start
                f.AddFace(new[] { b, a, a + dir, b + dir });
            }
            return f;
        }

        /// <summary>The part of a body on the inner side of a plane (normal pointing out), with the cut capped.</summary>
        public Facets ClipConvex(Point3d o, Vector3d n)
        {
            var r = new Facets();
            var cut = new List<(Point3d, Point3d)>(); // the kept faces' sides in the plane, reversed: the cap's sides
            foreach (var f in F)
            {
                var pts = f.Select(k => V[k]).ToList();
                // A face lying in the plane: facing along n it bounds the kept part (the cap is only
                // where the body goes on across the plane); facing against n the body lies beyond it.
                bool inPlane = pts.All(p => Math.Abs((p - o).DotProduct(n)) <= 1e-10);
                if (inPlane && Poly.Normal(pts).DotProduct(n) < 0) continue;
                var outPts = inPlane ? pts : new List<Point3d>();
                for (int i = 0; i < pts.Count && !inPlane; i++)
                {
                    var a = pts[i]; var b = pts[(i + 1) % pts.Count];
                    double da = (a - o).DotProduct(n), db = (b - o).DotProduct(n);
                    if (da <= 1e-10) outPts.Add(a);
                    if ((da < -1e-10 && db > 1e-10) || (da > 1e-10 && db < -1e-10))
                    {
                        outPts.Add(a + (b - a) * (da / (da - db)));
                    }
                }
                if (outPts.Count >= 3 && Poly.Area(outPts) > 1e-12)
                {
                    r.AddFace(outPts);
                    for (int i = 0; i < outPts.Count; i++)
                    {
                        var a = outPts[i]; var b = outPts[(i + 1) % outPts.Count];
                        if (Math.Abs((a - o).DotProduct(n)) <= 1e-9 && Math.Abs((b - o).DotProduct(n)) <= 1e-9 && a.DistanceTo(b) > 1e-9)
                        {
                            int k = cut.FindIndex(s => s.Item1.DistanceTo(a) < 1e-9 && s.Item2.DistanceTo(b) < 1e-9); // a side two kept faces share
                            if (k >= 0) cut.RemoveAt(k); else cut.Add((b, a));
                        }
                    }
                }
            }
            // Chain the cap's sides into loops (a cross-section need not be convex, nor in one piece), each facing along n.
            while (cut.Count > 0)
            {
                var cap = new List<Point3d> { cut[0].Item1 }; var end = cut[0].Item2; cut.RemoveAt(0);
                for (int k; end.DistanceTo(cap[0]) > 1e-9 && (k = cut.FindIndex(s => s.Item1.DistanceTo(end) < 1e-9)) >= 0; cut.RemoveAt(k)) { cap.Add(end); end = cut[k].Item2; }
                if (cap.Count >= 3 && Poly.Area(cap) > 1e-12) r.AddFace(cap);
            }
            return r;
        }

        /// <summary>The planes of a convex body's faces (a point on each and its outward normal).</summary>
        public List<(Point3d, Vector3d)> Planes() => F.Select(f => (V[f[0]], Poly.Normal(f.Select(k => V[k]).ToList()))).Where(p => !p.Item2.IsZeroLength()).ToList();

        public bool IsConvex()
        {
            foreach (var (o, n) in Planes())
                if (V.Any(p => (p - o).DotProduct(n) > 1e-7)) return false;
            return true;
        }

        public bool IsEmpty => F.Count == 0;

        public Extents3d Extents => Extents3d.Of(V);
    }
}
