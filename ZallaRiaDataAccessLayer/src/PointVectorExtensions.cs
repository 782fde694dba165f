using Autodesk.Revit.DB;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using ZallaRia.DataAccessLayer.Wrapper;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Conversions between Revit points and vectors (local: internal feet of the model) and the
    /// calculation's (world: metres, in the project's coordinates). The To&lt;Type&gt; forms only
    /// change the type.
    /// </summary>
    public static class PointVectorExtensions
    {
        private static readonly double toMeter = Helper.FootToMeter(1);
        private static readonly double toFoot = Helper.MeterToFoot(1);

        /// <summary>Model to project coordinates, set for each document opened.</summary>
        private static Transform projectTransform = Transform.Identity;
        private static Transform projectTransformInverse = Transform.Identity;

        /// <summary>
        /// Takes the project coordinates of the document's active location, so world points are
        /// shared between the models that use the same location.
        /// </summary>
        public static void SetProjectTransformation(Document document)
        {
            projectTransform = document?.ActiveProjectLocation?.GetTotalTransform() ?? Transform.Identity;
            projectTransformInverse = projectTransform.Inverse;
        }

        public static Point3D ToWorldPoint(this XYZ p)
        {
            var w = projectTransform.OfPoint(p);
            return new Point3D(w.X * toMeter, w.Y * toMeter, w.Z * toMeter);
        }

        public static LightVector ToWorldPointLV(this XYZ p) => p.ToWorldPoint().ToLightVector();

        public static Vector ToWorldVector(this XYZ v)
        {
            var w = projectTransform.OfVector(v);
            return new Vector(w.X, w.Y, w.Z);
        }

        public static LightVector ToWorldVectorLV(this XYZ v)
        {
            var w = projectTransform.OfVector(v);
            return new LightVector(w.X, w.Y, w.Z);
        }

        public static XYZ ToLocal(this Point3D p) =>
            projectTransformInverse.OfPoint(new XYZ(p.X * toFoot, p.Y * toFoot, p.Z * toFoot));

        public static XYZ ToLocal(this Vector v) => projectTransformInverse.OfVector(new XYZ(v.X, v.Y, v.Z));

        public static XYZ ToLocalPoint(this LightVector p) =>
            projectTransformInverse.OfPoint(new XYZ(p.X * toFoot, p.Y * toFoot, p.Z * toFoot));

        public static Point3D ToPoint3D(this XYZ p) => new Point3D(p.X, p.Y, p.Z);

        public static Vector ToVector(this XYZ v) => new Vector(v.X, v.Y, v.Z);

        public static LightVector ToLightVector(this XYZ p) => new LightVector(p.X, p.Y, p.Z);

        public static XYZ ToXYZ(this Point3D p) => new XYZ(p.X, p.Y, p.Z);

        public static XYZ ToXYZ(this LightVector p) => new XYZ(p.X, p.Y, p.Z);

        // The id and face wrappers called on the Revit objects themselves.
        public static ID WrapId(this ElementId id) => WrapEntity.WrapId(id);

        public static DrasaVan.DataAccessLayer.Framework.Face WrapFace(this Autodesk.Revit.DB.Face face, ElementId id, Transform matrix) =>
            WrapEntity.WrapFace(face, id, matrix);
    }
}
