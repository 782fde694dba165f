/*
 * Provides the world draw counterpart of the viewport draw object: the constructor builds one
 * world geometry object carrying the triangulate DAL, a context and a traits object, and the
 * properties return them unchanged. Geometry and RawGeometry return the same instance; the draw
 * never reports abort or dragging and always asks for shaded display.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;


namespace BrameRo.DataAccessLayer.AcadOverruleDraw
{
    internal class AcadWorldDraw : WorldDraw
    {
        private WorldGeometry geometry;
        private Context context;
        private SubEntityTraits subEntityTraits;

        public AcadWorldDraw(AcadTriangulateDal triDal)
        {
            geometry = new AcadWorldGeometry();
            ((AcadWorldGeometry)geometry).TriangulateDal = triDal;
            context = new AcadContext();
            subEntityTraits = new AcadSubEntityTraits();
        }

        public override WorldGeometry Geometry => geometry;

        public override Context Context => context;

        /// <summary>
        /// Fixed deviation of 0.5 for every type and point, the same value the viewport draw
        /// returns.
        /// </summary>
        public override double Deviation(DeviationType deviationType, Autodesk.AutoCAD.Geometry.Point3d pointOnCurve)
        {
            return 0.5;
        }

        public override bool IsDragging => false;

        public override int NumberOfIsolines => 10;

        public override Autodesk.AutoCAD.GraphicsInterface.Geometry RawGeometry => geometry;

        public override bool RegenAbort => false;

        public override RegenType RegenType =>  RegenType.ShadedDisplay;

        public override SubEntityTraits SubEntityTraits => subEntityTraits;
    }
}
