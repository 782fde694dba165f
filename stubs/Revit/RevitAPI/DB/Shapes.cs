// Stand-in for the Revit host's shape building (TessellatedShapeBuilder, DirectShape), host-object and link utilities, and IFC cut-outs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class TessellatedFace
    {
        internal readonly List<List<XYZ>> loops;
        internal readonly ElementId materialId;
        public TessellatedFace(IList<XYZ> outerLoop, ElementId materialId) { loops = new List<List<XYZ>> { outerLoop.ToList() }; this.materialId = materialId; }
        public TessellatedFace(IList<IList<XYZ>> loops, ElementId materialId) { this.loops = loops.Select(l => l.ToList()).ToList(); this.materialId = materialId; }
    }

    public enum TessellatedShapeBuilderOutcome { Nothing, Sheet, Mesh, Solid }

    public class TessellatedShapeBuilderResult
    {
        internal readonly List<GeometryObject> objects = new List<GeometryObject>();
        public TessellatedShapeBuilderOutcome Outcome { get; internal set; }
        public IList<GeometryObject> GetGeometricalObjects() => objects.ToList();
    }

    /// <summary>Planar faces make one solid: closed when every edge is shared by two faces, an open sheet otherwise.</summary>
    public class TessellatedShapeBuilder
    {
        readonly List<TessellatedFace> faces = new List<TessellatedFace>();
        TessellatedShapeBuilderResult result;
        /// <summary>
        /// Opening and closing a face set do nothing in this stub, so AddFace works without an open
        /// set, unlike Revit, which throws when a face is added while no face set is open.
        /// </summary>
        public void OpenConnectedFaceSet(bool isSolid) { }
        public void CloseConnectedFaceSet() { }
        public void AddFace(TessellatedFace face) { faces.Add(face); }
        public void Build()
        {
            var solid = new Solid();
            foreach (var f in faces.Where(f => f.loops.Count > 0 && f.loops[0].Count >= 3))
                solid.faces.items.Add(new PlanarFace { loops = f.loops.Select(l => l.ToList()).ToList(), materialId = f.materialId ?? ElementId.InvalidElementId });
            result = new TessellatedShapeBuilderResult();
            if (solid.faces.Size == 0) { result.Outcome = TessellatedShapeBuilderOutcome.Nothing; return; }
            var edges = new Dictionary<string, int>();
            foreach (Face f in solid.faces)
                foreach (var l in f.loops)
                    for (int i = 0; i < l.Count; i++)
                    {
                        var a = Key(l[i]); var b = Key(l[(i + 1) % l.Count]);
                        var k = string.CompareOrdinal(a, b) < 0 ? a + b : b + a;
                        edges[k] = edges.TryGetValue(k, out var n) ? n + 1 : 1;
                    }
            // This stub gives only Solid, Sheet or Nothing, so it never gives Mesh, unlike Revit,
            // which returns Mesh when it falls back to building a mesh.
            result.Outcome = edges.Values.All(n => n == 2) ? TessellatedShapeBuilderOutcome.Solid : TessellatedShapeBuilderOutcome.Sheet;
            result.objects.Add(solid);
        }
        static string Key(XYZ p) => FormattableString.Invariant($"{Math.Round(p.X, 6)},{Math.Round(p.Y, 6)},{Math.Round(p.Z, 6)};");
        public TessellatedShapeBuilderResult GetBuildResult() => result;
    }

    public class DirectShape : Element
    {
        public static DirectShape CreateElement(Document document, ElementId categoryId) =>
            document.AddNew(new DirectShape { Category = new Category((BuiltInCategory)categoryId.IntegerValue) });
        public void SetShape(IList<GeometryObject> shape)
        {
            Document.CheckModifiable();
            extraGeometry = shape.Select(o => o is Solid s ? s.Owned(this) : o).ToList();
        }
    }

    public enum ShellLayerType { Exterior, Interior }

    public static class HostObjectUtils
    {
        /// <summary>The wall face looking along (exterior) or against (interior) the wall's orientation.</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side)
        {
            var wall = hostObject as Wall;
            var dir = wall?.Orientation ?? XYZ.BasisY;
            if (side == ShellLayerType.Interior) dir = -dir;
            var res = new List<Reference>();
            foreach (var s in hostObject.get_Geometry(null).AllObjects().OfType<Solid>())
                foreach (Face f in s.Faces)
                    if (f.ComputeNormal(UV.Zero).IsAlmostEqualTo(dir, 1e-6)) res.Add(f.Reference);
            return res;
        }
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Only tag heads and point locations move in this stub, so elements placed along a curve
        /// stay where they are, unlike Revit, which moves those elements too.
        /// </summary>
        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            document.CheckModifiable();
            var e = document.GetElement(elementId);
            if (e is IndependentTag t) t.TagHeadPosition = t.TagHeadPosition + translation;
            else if (e is SpatialElementTag st) st.TagHeadPosition = st.TagHeadPosition + translation;
            if (e?.Location is LocationPoint lp) lp.Point = lp.Point + translation;
        }
    }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }
    public enum AttachmentType { Attachment, Overlay }
    public enum LinkedFileStatus { Invalid, NotFound, Unloaded, Loaded, LocallyUnloaded }
    public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }

    public class ExternalFileReference
    {
        internal LinkedFileStatus status = LinkedFileStatus.Loaded;
        public LinkedFileStatus GetLinkedFileStatus() => status;
    }
    public class CADLinkType : ElementType
    {
        internal ExternalFileReference reference;
        public bool IsExternalFileReference() => reference != null;
        public ExternalFileReference GetExternalFileReference() => reference;
    }

    public class GraphicsStyle : Element
    {
        public Category GraphicsStyleCategory { get; internal set; }
    }

    public class WallType : ElementType
    {
        public WallKind Kind { get; internal set; }
    }
    public class CurtainGrid
    {
        internal readonly List<ElementId> panels = new List<ElementId>();
        public ICollection<ElementId> GetPanelIds() => panels.ToList();
    }
    public class Panel : FamilyInstance { }

    public enum PlanViewPlane { TopClipPlane, CutPlane, BottomClipPlane, UnderlayBottom, ViewDepthPlane }
    public class PlanViewRange
    {
        internal readonly Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>
        { { PlanViewPlane.TopClipPlane, 7.5 }, { PlanViewPlane.CutPlane, 4 }, { PlanViewPlane.BottomClipPlane, 0 }, { PlanViewPlane.ViewDepthPlane, 0 } };
        /// <summary>
        /// The offsets are fixed values in this stub and are not read from any view, unlike Revit,
        /// where the range comes from the plan view's own settings.
        /// </summary>
        public double GetOffset(PlanViewPlane plane) => offsets.TryGetValue(plane, out var v) ? v : 0;
    }

    public class ProjectLocation : Element
    {
        internal Transform transform = Transform.Identity;
        public Transform GetTotalTransform() => new Transform(transform);
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        /// <summary>The outline of the insert on the wall's exterior face: the insert's box seen along the wall.</summary>
        public static CurveLoop GetInstanceCutoutFromWall(Document document, Wall wall, FamilyInstance instance, out XYZ cutDir)
        {
            cutDir = wall.Orientation;
            var bb = instance.get_BoundingBox(null);
            var n = wall.Orientation.Normalize();
            var wb = wall.get_BoundingBox(null);
            // The plane of the wall's exterior face.
            var face = new[] { wb.Min, wb.Max }.OrderByDescending(p => p.DotProduct(n)).First().DotProduct(n);
            var along = XYZ.BasisZ.CrossProduct(n).Normalize();
            double a0 = Math.Min(bb.Min.DotProduct(along), bb.Max.DotProduct(along)), a1 = Math.Max(bb.Min.DotProduct(along), bb.Max.DotProduct(along));
            XYZ P(double a, double z) => along * a + n * face + new XYZ(0, 0, z);
            var pts = new[] { P(a0, bb.Min.Z), P(a1, bb.Min.Z), P(a1, bb.Max.Z), P(a0, bb.Max.Z) };
            var loop = new CurveLoop();
            for (int i = 0; i < 4; i++) loop.Append(Line.CreateBound(pts[i], pts[(i + 1) % 4]));
            return loop;
        }
    }
}
