/*
 * Provides a viewport draw object that an entity's viewport drawing can run against, bundling one
 * geometry object, one traits object, a context and a fixed viewport. All four are built in the
 * constructor and returned unchanged by the properties. Every id is reported valid, the sequence
 * number is zero and the viewport object id is null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

namespace BrameRo.DataAccessLayer.AcadOverruleDraw
{
    internal class AcadViewportDraw : ViewportDraw
    {
        private ViewportGeometry geometry;
        private Autodesk.AutoCAD.GraphicsInterface.Viewport viewport;
        private Context context;
        private SubEntityTraits subEntityTraits;

        /// <summary>
        /// The triangulate DAL is handed to the geometry object here, before anything can draw
        /// through it.
        /// </summary>
        public AcadViewportDraw(AcadTriangulateDal triDal)
        {
            geometry = new AcadViewportGeometry();
            ((AcadViewportGeometry)geometry).TriangulateDal = triDal;
            subEntityTraits = new AcadSubEntityTraits();
            context = new AcadContext();
            viewport = new AcadViewport();
        }
        public override ViewportGeometry Geometry => geometry;

        public override bool IsValidId(System.IntPtr id)
        {
            return true;
        }

        public override int SequenceNumber => 0;

        public override Autodesk.AutoCAD.GraphicsInterface.Viewport Viewport => viewport;

        public override ObjectId ViewportObjectId => ObjectId.Null;

        public override Context Context => context;

        /// <summary>
        /// Returns a fixed deviation of 0.5 for every deviation type and every point on the curve.
        /// </summary>
        public override double Deviation(DeviationType deviationType, Autodesk.AutoCAD.Geometry.Point3d pointOnCurve)
        {
            return 0.5;
        }

        public override bool IsDragging => false;

        public override int NumberOfIsolines => 10;

        /// <summary>
        /// RawGeometry and Geometry return the same object, so primitives reach one geometry object
        /// whichever property the caller uses.
        /// </summary>
        public override Autodesk.AutoCAD.GraphicsInterface.Geometry RawGeometry => geometry;

        public override bool RegenAbort => false;

        public override RegenType RegenType => RegenType.ShadedDisplay;

        public override SubEntityTraits SubEntityTraits => subEntityTraits;
    }
}
