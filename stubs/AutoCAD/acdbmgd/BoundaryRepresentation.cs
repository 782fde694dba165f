// Stand-in for the AutoCAD host's boundary representation reader (Autodesk.AutoCAD.BoundaryRepresentation,
// acdbmgdbrep): the edges, loops and vertices of a region's (or a solid's faces') outlines.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public class Vertex
    {
        internal Vertex(Point3d p) { Point = p; }
        public Point3d Point { get; }
    }

    /// <summary>A closed outline: its vertices in order.</summary>
    public class BoundaryLoop
    {
        internal BoundaryLoop(List<Point3d> pts) { Vertices = pts.Select(p => new Vertex(p)).ToList(); }
        public IEnumerable<Vertex> Vertices { get; }
    }

    /// <summary>One straight side of a loop, with the loop it bounds.</summary>
    public class Edge
    {
        internal Edge(BoundaryLoop loop) { Loops = new[] { loop }; }
        public IEnumerable<BoundaryLoop> Loops { get; }
    }

    public class Brep : IDisposable
    {
        private readonly List<Edge> edges = new List<Edge>();

        public Brep(Entity entity)
        {
            IEnumerable<List<Point3d>> loops;
            if (entity is Region r) loops = r.Loops;
            else if (entity is Solid3d s) loops = Enumerable.Range(0, s.Body.F.Count).Select(s.Body.Face);
            else throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "No boundary representation for " + entity.GetType().Name + ".");
            foreach (var l in loops)
            {
                var loop = new BoundaryLoop(l);
                for (int i = 0; i < l.Count; i++) edges.Add(new Edge(loop));
            }
        }

        public IEnumerable<Edge> Edges => edges;
        public void Dispose() { }
    }
}
