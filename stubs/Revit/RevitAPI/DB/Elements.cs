// Stand-in for the Revit host's element classes (levels, walls, floors, family instances, links, materials, views, text, tags).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public double Elevation { get; internal set; }
        public double ProjectElevation => Elevation;
        public static Level Create(Document document, double elevation) => document.AddNew(new Level { Elevation = elevation, Category = new Category(BuiltInCategory.OST_Levels) });
    }

    public class HostObject : Element
    {
    }
    public class Wall : HostObject
    {
        internal readonly List<ElementId> stackedMembers = new List<ElementId>();
        /// <summary>
        /// A wall without a type gets a new basic wall type that is not in the document; in Revit
        /// every wall has a type.
        /// </summary>
        public WallType WallType => Document.GetElement(typeId) as WallType ?? new WallType { Kind = WallKind.Basic };
        public CurtainGrid CurtainGrid { get; internal set; }
        public bool IsStackedWall => stackedMembers.Count > 0;
        public IList<ElementId> GetStackedWallMemberIds() => stackedMembers.ToList();
        /// <summary>The exterior side: the horizontal normal of the wall's largest vertical face.</summary>
        public XYZ Orientation { get; internal set; } = XYZ.BasisY;
        public double Width { get; internal set; }
    }
    public class Floor : HostObject { }
    public class Ceiling : HostObject { }
    public class RoofBase : HostObject { }
    public class FootPrintRoof : RoofBase { }

    public class Family : Element
    {
        public Category FamilyCategory { get; internal set; }
    }
    public class FamilySymbol : ElementType
    {
        internal ElementId familyId = ElementId.InvalidElementId;
        public Family Family => Document.GetElement(familyId) as Family;
    }

    public class FamilyInstance : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal ElementId fromRoomId = ElementId.InvalidElementId, toRoomId = ElementId.InvalidElementId;
        internal Transform transform = Transform.Identity;
        internal readonly List<ElementId> subComponents = new List<ElementId>();
        internal ElementId superComponentId = ElementId.InvalidElementId;

        public Element Host => Document.GetElement(hostId);
        public FamilySymbol Symbol => Document.GetElement(typeId) as FamilySymbol;
        public Architecture.Room FromRoom => Document.GetElement(fromRoomId) as Architecture.Room;
        public Architecture.Room ToRoom => Document.GetElement(toRoomId) as Architecture.Room;
        public XYZ FacingOrientation { get; internal set; } = XYZ.BasisY;
        public XYZ HandOrientation { get; internal set; } = XYZ.BasisX;
        public bool Invisible { get; internal set; }
        public ICollection<ElementId> GetSubComponentIds() => subComponents.ToList();
        public Transform GetTransform() => new Transform(transform);
        public Transform GetTotalTransform() => new Transform(transform);
    }

    public class Opening : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        public bool IsRectBoundary => boundary == null;
        internal CurveArray boundary;
        /// <summary>The corners of the rectangle, taken from the opening's box.</summary>
        public IList<XYZ> BoundaryRect { get { var b = get_BoundingBox(null); return new List<XYZ> { b.Min, b.Max }; } }
        public CurveArray BoundaryCurves => boundary ?? new CurveArray();
    }

    public class Group : Element
    {
        internal readonly List<ElementId> members = new List<ElementId>();
        public IList<ElementId> GetMemberIds() => members.ToList();
    }

    public class ImportInstance : Element
    {
    }

    public class RevitLinkType : ElementType
    {
        public AttachmentType AttachmentType { get; internal set; }
        public static bool IsLoaded(Document document, ElementId typeId) =>
            document.LiveElements.OfType<RevitLinkInstance>().Any(l => l.GetTypeId() == typeId && l.linkDocument != null);
    }

    public class RevitLinkInstance : Element
    {
        internal Document linkDocument;
        internal Transform transform = Transform.Identity;
        public Document GetLinkDocument() => linkDocument;
        public Transform GetTransform() => new Transform(transform);
        public Transform GetTotalTransform() => new Transform(transform);
        /// <summary>As in the host, the box of the linked model's elements where the link places them.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var pts = linkDocument?.LiveElements.SelectMany(e => e.get_Geometry(null).AllPoints()).Select(transform.OfPoint).ToList();
            if (pts == null || pts.Count == 0) return null;
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }
    }

    public class Material : Element
    {
        public Color Color { get; set; } = new Color(128, 128, 128);
        public int Transparency { get; set; }
        public int Shininess { get; set; }
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
        public bool UseRenderAppearanceForShading { get; set; }
        public static ElementId Create(Document document, string name)
        {
            if (document.LiveElements.OfType<Material>().Any(m => m.Name == name))
                throw new Exceptions.ArgumentException("The name is already in use for a material.");
            return document.AddNew(new Material { name = name, Category = new Category(BuiltInCategory.OST_Materials) }).Id;
        }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; IsValid = true; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsValid { get; }
    }

    public class Phase : Element { }
    public class PhaseArray : IEnumerable
    {
        internal readonly List<Phase> items = new List<Phase>();
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class DesignOption : Element
    {
        public bool IsPrimary { get; internal set; } = true;
    }

    public class CurveElement : Element
    {
        public Curve GeometryCurve { get; set; }
        public SketchPlane SketchPlane { get; set; }
        /// <summary>
        /// The curve is not checked against the sketch plane, unlike Revit, which throws when the
        /// curve does not lie in it.
        /// </summary>
        public void SetSketchPlaneAndCurve(SketchPlane sketchPlane, Curve curve) { Document.CheckModifiable(); SketchPlane = sketchPlane; GeometryCurve = curve; }
        public override GeometryElement get_Geometry(Options options)
        {
            var g = new GeometryElement();
            if (GeometryCurve != null) g.objects.Add(GeometryCurve);
            return g;
        }
    }
    public class ModelCurve : CurveElement { }

    public class SketchPlane : Element
    {
        internal Plane plane;
        public static SketchPlane Create(Document document, Plane plane) => document.AddNew(new SketchPlane { plane = plane });
    }

    public enum HorizontalTextAlignment { Left, Center, Right }
    public enum VerticalTextAlignment { Top, Middle, Bottom }

    public class TextElement : Element
    {
        public string Text { get; set; } = "";
        public XYZ Coord { get; set; } = XYZ.Zero;
        public HorizontalTextAlignment HorizontalAlignment { get; set; }
        public VerticalTextAlignment VerticalAlignment { get; set; }
        public TextElementType Symbol => Document.GetElement(typeId) as TextElementType;
        public double Height => Symbol?.LookupParameter("Text Size")?.AsDouble() ?? 0.0082;
        public XYZ UpDirection => XYZ.BasisY;
        public FormattedText GetFormattedText() => new FormattedText(Text);
        public void SetFormattedText(FormattedText formattedText) { Document.CheckModifiable(); Text = formattedText.GetPlainText(); }
    }
    public class TextElementType : ElementType { }
    public class FormattedText
    {
        string text;
        public FormattedText(string text) { this.text = text ?? ""; }
        public string GetPlainText() => text;
        public void SetPlainText(string t) { text = t; }
    }
    public class TextNoteType : TextElementType { }
    public class TextNoteOptions
    {
        public TextNoteOptions() { }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public HorizontalTextAlignment HorizontalAlignment { get; set; }
        public VerticalTextAlignment VerticalAlignment { get; set; }
        public double Rotation { get; set; }
    }
    public class TextNote : TextElement
    {
        /// <summary>A text note is named by its type, as in Revit (the plug-in deletes and hides its texts by their type's name).</summary>
        public override string Name { get => Symbol?.Name ?? base.Name; set => base.Name = value; }
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            var n = document.AddNew(new TextNote { Text = text, Coord = position, OwnerViewId = viewId, Category = new Category(BuiltInCategory.OST_TextNotes) });
            // Options.Rotation is not used, so every note stays unrotated, unlike Revit.
            n.typeId = options?.TypeId ?? ElementId.InvalidElementId;
            n.HorizontalAlignment = options?.HorizontalAlignment ?? HorizontalTextAlignment.Left;
            n.VerticalAlignment = options?.VerticalAlignment ?? VerticalTextAlignment.Top;
            n.Location = new LocationPoint(position);
            return n;
        }
    }

    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; LinkedElementId = ElementId.InvalidElementId; }
        public ElementId HostElementId { get; }
        public ElementId LinkedElementId { get; }
    }

    public enum TagMode { TM_ADDBY_CATEGORY, TM_ADDBY_MULTICATEGORY, TM_ADDBY_MATERIAL }
    public enum TagOrientation { Horizontal, Vertical, AnyModelDirection }

    public class IndependentTag : Element
    {
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            var tagged = document.GetElement(referenceToTag);
            // addLeader, tagMode and tagOrientation are ignored. The tag category follows the
            // tagged element's category, and any category other than doors, curtain panels and
            // generic models gets a window tag, unlike Revit, which tags by the element's own
            // category.
            var cat = tagged?.Category?.BuiltInCategory == BuiltInCategory.OST_Doors ? BuiltInCategory.OST_DoorTags
                : tagged?.Category?.BuiltInCategory == BuiltInCategory.OST_CurtainWallPanels ? BuiltInCategory.OST_CurtainWallPanelTags
                : tagged?.Category?.BuiltInCategory == BuiltInCategory.OST_GenericModel ? BuiltInCategory.OST_GenericModelTags : BuiltInCategory.OST_WindowTags;
            var t = document.AddNew(new IndependentTag { taggedId = referenceToTag.ElementId, OwnerViewId = ownerDBViewId, TagHeadPosition = pnt, Category = new Category(cat) });
            t.typeId = document.GetDefaultFamilyTypeId(new ElementId(cat));
            return t;
        }
        internal ElementId taggedId = ElementId.InvalidElementId;
        /// <summary>A tag is named by its type, as in Revit (the plug-in clears its labels by their tag types' names).</summary>
        public override string Name { get => Document?.GetElement(typeId)?.Name ?? base.Name; set => base.Name = value; }
        public ElementId TaggedLocalElementId => taggedId;
        public ICollection<ElementId> GetTaggedLocalElementIds() => new List<ElementId> { taggedId };
        public XYZ TagHeadPosition { get; set; } = XYZ.Zero;
    }

    public class Reference
    {
        internal GeometryObject geometry;
        public Reference(Element element) { ElementId = element.Id; }
        internal Reference(ElementId id, ElementId linked) { ElementId = id; LinkedElementId = linked; }
        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; internal set; } = ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; internal set; }
        /// <summary>"uniqueId" for an element, "uniqueId:faceIndex" for a face of its geometry.</summary>
        public string ConvertToStableRepresentation(Document document)
        {
            // This string is not Revit's stable format, so only strings made by this stub parse
            // back.
            var e = document.GetElement(ElementId);
            var faces = e?.get_Geometry(null).AllObjects().OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).ToList();
            int i = faces == null ? -1 : faces.FindIndex(f => ReferenceEquals(f, geometry) || geometry is Face g && f.loops[0].SequenceEqual(g.loops[0], new XYZComparer()));
            return (e?.UniqueId ?? ElementId.ToString()) + (i >= 0 ? ":" + i : "");
        }
        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            var parts = representation.Split(':');
            var e = document.GetElement(parts[0]) ?? throw new Exceptions.ArgumentException("No element for this reference.");
            var r = new Reference(e);
            if (parts.Length > 1)
                r.geometry = e.get_Geometry(null).AllObjects().OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).ElementAtOrDefault(int.Parse(parts[1]));
            return r;
        }
        class XYZComparer : IEqualityComparer<XYZ> { public bool Equals(XYZ a, XYZ b) => a.IsAlmostEqualTo(b, 1e-9); public int GetHashCode(XYZ p) => 0; }
        public Reference CreateLinkReference(RevitLinkInstance link) => new Reference(link.Id, ElementId) { geometry = geometry, GlobalPoint = GlobalPoint };
    }

    public enum FindReferenceTarget { Element, Mesh, Edge, Curve, Face, All }

    public class ReferenceWithContext
    {
        internal ReferenceWithContext(Reference r, double proximity) { reference = r; Proximity = proximity; }
        readonly Reference reference;
        public double Proximity { get; }
        public Reference GetReference() => reference;
    }

    /// <summary>Casts a ray against the faces of the chosen elements in the document.</summary>
    public class ReferenceIntersector
    {
        readonly ICollection<ElementId> ids; readonly View3D view;
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget target, View3D view3d) { this.filter = filter; TargetType = target; view = view3d; }
        readonly ElementFilter filter;
        public FindReferenceTarget TargetType { get; set; }
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var res = new List<ReferenceWithContext>();
            var doc = view.Document;
            var dir = direction.Normalize();
            // The view and TargetType are not used. Every solid face of the filtered live elements
            // in the view's document is tested, even where hidden in the view, and linked models
            // are not searched. Revit honours both the view and the target type.
            foreach (var e in doc.LiveElements.Where(x => ids != null ? ids.Contains(x.Id) : filter == null || filter.PassesFilter(x)))
                foreach (var o in e.get_Geometry(null).AllObjects().OfType<Solid>())
                    foreach (Face f in o.Faces)
                    {
                        var n = f.ComputeNormal(UV.Zero);
                        var den = n.DotProduct(dir);
                        if (Math.Abs(den) < 1e-12) continue;
                        var t = n.DotProduct(f.loops[0][0] - origin) / den;
                        if (t < 0) continue;
                        var hit = origin + dir * t;
                        if (!f.IsInside(f.Project(hit).UVPoint)) continue;
                        res.Add(new ReferenceWithContext(new Reference(e) { geometry = f, GlobalPoint = hit }, t));
                    }
            return res.OrderBy(r => r.Proximity).ToList();
        }
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();
    }

    public class AppearanceAssetElement : Element
    {
        internal Visual.Asset asset = new Visual.Asset { Name = "Generic" };
        public Visual.Asset GetRenderingAsset() => asset;
        public AppearanceAssetElement Duplicate(string name) => Document.AddNew(new AppearanceAssetElement { name = name, asset = asset.Clone(), Category = Category });
    }
}
