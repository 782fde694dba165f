// Stand-in for the Triangle.NET library: the members DaeImporter calls (Polygon, Vertex,
// Triangulate, IMesh.Triangles, Triangle.GetVertexID). The polygon's vertices are taken as one
// closed outline in the order added and triangulated by ear clipping; no Steiner points are
// added, so a triangle's vertex ids are the indices of the vertices as added.
using System;
using System.Collections.Generic;
using TriangleNet.Meshing;
using TriangleNet.Topology;

namespace TriangleNet.Geometry
{
    public class Vertex
    {
        public int ID;
        public double X;
        public double Y;
        public Vertex(double x, double y) { X = x; Y = y; }
    }

    public interface IPolygon
    {
        List<Vertex> Points { get; }
        void Add(Vertex vertex);
    }

    public class Polygon : IPolygon
    {
        public List<Vertex> Points { get; }
        public Polygon(int capacity) { Points = new List<Vertex>(capacity); }
        public void Add(Vertex vertex) { Points.Add(vertex); }
    }

    public static class ExtensionMethods
    {
        public static IMesh Triangulate(this IPolygon polygon)
        {
            var pts = polygon.Points;
            for (int i = 0; i < pts.Count; i++) pts[i].ID = i;
            var mesh = new Mesh();
            if (pts.Count < 3) return mesh;

            var idx = new List<int>();
            for (int i = 0; i < pts.Count; i++) idx.Add(i);
            double area = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i]; var b = pts[(i + 1) % pts.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            if (area < 0) idx.Reverse();

            int guard = 0;
            while (idx.Count > 3 && guard++ < pts.Count * pts.Count)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count; i++)
                {
                    int p = idx[(i + idx.Count - 1) % idx.Count], c = idx[i], n = idx[(i + 1) % idx.Count];
                    if (Cross(pts[p], pts[c], pts[n]) <= 0) continue;
                    bool inside = false;
                    foreach (int o in idx)
                        if (o != p && o != c && o != n && InTriangle(pts[o], pts[p], pts[c], pts[n])) { inside = true; break; }
                    if (inside) continue;
                    mesh.Triangles.Add(new Triangle(p, c, n));
                    idx.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped)
                {
                    // Degenerate (collinear or self-touching) outline: clip the first corner.
                    mesh.Triangles.Add(new Triangle(idx[idx.Count - 1], idx[0], idx[1]));
                    idx.RemoveAt(0);
                }
            }
            if (idx.Count == 3) mesh.Triangles.Add(new Triangle(idx[0], idx[1], idx[2]));
            return mesh;
        }

        private static double Cross(Vertex a, Vertex b, Vertex c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        private static bool InTriangle(Vertex v, Vertex a, Vertex b, Vertex c)
        {
            return Cross(a, b, v) >= 0 && Cross(b, c, v) >= 0 && Cross(c, a, v) >= 0;
        }
    }
}

namespace TriangleNet.Topology
{
    public class Triangle
    {
        private readonly int[] ids;
        public Triangle(int a, int b, int c) { ids = new[] { a, b, c }; }
        public int GetVertexID(int index) { return ids[index]; }
    }
}

namespace TriangleNet.Meshing
{
    public interface IMesh
    {
        ICollection<Topology.Triangle> Triangles { get; }
    }

    internal class Mesh : IMesh
    {
        public ICollection<Topology.Triangle> Triangles { get; } = new List<Topology.Triangle>();
    }
}
