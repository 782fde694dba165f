// Stand-in for the Revit host's rooms and spatial elements (Autodesk.Revit.DB.SpatialElement, Autodesk.Revit.DB.Architecture).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SpatialElementBoundaryOptions
    {
    }

    public class BoundarySegment
    {
        readonly Curve curve;
        internal BoundarySegment(Curve c, ElementId id) { curve = c; ElementId = id; }
        public Curve GetCurve() => curve;
        public ElementId ElementId { get; }
    }

    /// <summary>A room-like element: a floor polygon at its level, extruded to its height.</summary>
    public class SpatialElement : Element
    {
        internal List<XYZ> polygon = new List<XYZ>();
        internal List<ElementId> boundaryIds = new List<ElementId>();
        /// <summary>Edges that are arcs (a curved wall): edge index to a point on the arc.</summary>
        internal Dictionary<int, XYZ> arcPoints = new Dictionary<int, XYZ>();
        internal double height = 8;
        internal ElementId phaseId = ElementId.InvalidElementId;
        internal ElementId upperLimitId = ElementId.InvalidElementId;

        public string Number
        {
            get => get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString();
            set => get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(value);
        }
        public override string Name
        {
            get => get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? "";
            set => get_Parameter(BuiltInParameter.ROOM_NAME).Set(value);
        }
        public Level Level => Document.GetElement(LevelId) as Level;
        public double Area => polygon.Count < 3 ? 0 : Polygon.Area(Outline);
        public double BaseOffset { get; internal set; }
        public double UnboundedHeight => height;
        internal double LevelZ => Level?.Elevation ?? 0;
        internal double BaseZ => LevelZ + BaseOffset;

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            var loop = new List<BoundarySegment>();
            for (int i = 0; i < polygon.Count; i++)
                loop.Add(new BoundarySegment(Edge(i, OnLevel), i < boundaryIds.Count ? boundaryIds[i] : ElementId.InvalidElementId));
            return new List<IList<BoundarySegment>> { loop };
        }
        Curve Edge(int i, Func<XYZ, XYZ> at) => arcPoints.TryGetValue(i, out var m)
            ? (Curve)Arc.Create(at(polygon[i]), at(polygon[(i + 1) % polygon.Count]), at(m)) : Line.CreateBound(at(polygon[i]), at(polygon[(i + 1) % polygon.Count]));
        /// <summary>The floor outline with its arcs tessellated.</summary>
        internal List<XYZ> Outline => Enumerable.Range(0, polygon.Count).SelectMany(i => { var t = Edge(i, p => p).Tessellate(); return t.Take(t.Count - 1); }).ToList();
        XYZ At(XYZ p) => new XYZ(p.X, p.Y, BaseZ);
        // As in the host, the boundary (and the location point) lie on the room's level; the base offset raises its solid.
        XYZ OnLevel(XYZ p) => new XYZ(p.X, p.Y, LevelZ);
        /// <summary>Where the room is placed, inside it as in the host: the middle of its corners, else of its largest triangle (an L's corners centre on its notch).</summary>
        internal XYZ PlacedPoint
        {
            get
            {
                var o = Outline; var c = new UV(polygon.Average(p => p.X), polygon.Average(p => p.Y));
                if (!Polygon.Contains(o.Select(p => new UV(p.X, p.Y)).ToList(), c))
                    c = Polygon.Triangulate(o).OrderByDescending(t => (o[t[1]] - o[t[0]]).CrossProduct(o[t[2]] - o[t[0]]).GetLength()).Select(t => new UV(t.Average(i => o[i].X), t.Average(i => o[i].Y))).DefaultIfEmpty(c).First();
                return OnLevel(new XYZ(c.U, c.V, 0));
            }
        }

        public override GeometryElement get_Geometry(Options options)
        {
            var g = new GeometryElement();
            if (polygon.Count < 3) return g;
            var solid = Solid.Extrude(Outline.Select(At).ToList(), XYZ.BasisZ, height, this, null);
            // As in the host, the floor face of a room by a curved wall is bounded by the arc itself.
            if (arcPoints.Count > 0)
                solid.faces.items[0].curves = new List<List<Curve>> { Polygon.Normal(Outline).Z > 0
                    ? Enumerable.Range(0, polygon.Count).Reverse().Select(i => Edge(i, At).CreateReversed()).ToList()
                    : Enumerable.Range(0, polygon.Count).Select(i => Edge(i, At)).ToList() };
            g.objects.Add(solid);
            return g;
        }
    }

    public class SpatialElementTag : Element
    {
        public XYZ TagHeadPosition { get; set; } = XYZ.Zero;
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public bool IsPointInRoom(XYZ point)
        {
            if (polygon.Count < 3 || point.Z < BaseZ - 1e-9 || point.Z > BaseZ + height + 1e-9) return false;
            return Polygon.Contains(Outline.Select(p => new UV(p.X, p.Y)).ToList(), new UV(point.X, point.Y));
        }
    }

    public class RoomTag : SpatialElementTag
    {
        internal ElementId roomId = ElementId.InvalidElementId;
        public override string Name { get => Document?.GetElement(typeId)?.Name ?? base.Name; set => base.Name = value; }
        public Room Room => Document.GetElement(roomId) as Room;
        public ElementId TaggedLocalRoomId => roomId;
    }

    public class TopographySurface : Element
    {
        internal Mesh mesh = new Mesh();
        public override GeometryElement get_Geometry(Options options)
        {
            var g = new GeometryElement();
            g.objects.Add(mesh);
            return g;
        }
    }
}
