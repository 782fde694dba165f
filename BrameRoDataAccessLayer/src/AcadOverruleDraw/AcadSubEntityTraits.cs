/*
 * Holds sub-entity drawing traits such as color, layer, linetype, material and transparency in
 * plain fields, so drawing code can set them and read them back without a graphics system behind
 * it. Each overridden property reads or writes only its own backing field, with no checks or side
 * effects, so a value stays as last set. The draw classes each create one instance and hand it out
 * from their SubEntityTraits property, so a trait set during one draw call stays in place for
 * later calls.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

namespace BrameRo.DataAccessLayer.AcadOverruleDraw
{
    internal class AcadSubEntityTraits : SubEntityTraits
    {
        /// <summary>
        /// Until set, each field keeps its type default: zero for color, draw flags, linetype scale
        /// and thickness, false for the two booleans, and the default ObjectId for layer, linetype,
        /// material and visual style.
        /// </summary>
        private short color;
        private int drawFlags;
        private FillType fillType;
        private ObjectId layer;
        private ObjectId lineType;
        private double lineTypeScale;
        private LineWeight lineWeight;
        private Mapper mapper;
        private ObjectId material;
        private PlotStyleDescriptor plotStyleDescriptor;
        private bool sectionable;
        private bool selectionOnlyGeometry;
        private System.IntPtr markerId;
        private ShadowFlags shadowFlags;
        private double thickness;
        private Transparency transparency;
        private EntityColor trueColor;
        private ObjectId visualStyle;

        public override short Color { get => color; set => color = value; }
        public override int DrawFlags { get => drawFlags; set => drawFlags = value; }
        public override FillType FillType { get => fillType; set => fillType = value; }
        public override ObjectId Layer { get => layer; set => layer = value; }
        public override ObjectId LineType { get => lineType; set => lineType = value; }
        public override double LineTypeScale { get => lineTypeScale; set => lineTypeScale = value; }
        public override LineWeight LineWeight { get => lineWeight; set => lineWeight = value; }
        public override Mapper Mapper { get => mapper; set => mapper = value; }
        public override ObjectId Material { get => material; set => material = value; }
        public override PlotStyleDescriptor PlotStyleDescriptor { get => plotStyleDescriptor; set => plotStyleDescriptor = value; }
        public override bool Sectionable { get => sectionable; set => sectionable = value; }
        public override bool SelectionOnlyGeometry { get => selectionOnlyGeometry; set => selectionOnlyGeometry = value; }

        /// <summary>
        /// Records the selection marker handle in its own field; setting it leaves all the other
        /// traits as they were.
        /// </summary>
        public override void SetSelectionMarker(System.IntPtr mrkrId)
        {
            markerId = mrkrId;
        }
        public override ShadowFlags ShadowFlags { get => shadowFlags; set => shadowFlags = value; }
        public override double Thickness { get => thickness; set => thickness = value; }
        public override Autodesk.AutoCAD.Colors.Transparency Transparency { get => transparency; set => transparency = value; }
        public override EntityColor TrueColor { get => trueColor; set => trueColor = value; }
        public override ObjectId VisualStyle { get => visualStyle; set => visualStyle = value; }
        public override Fill Fill { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
    }
}
