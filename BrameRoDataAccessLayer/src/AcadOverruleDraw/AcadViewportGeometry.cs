/*
 * Collects shell geometry from AutoCAD viewport drawing and hands it to a triangulation service,
 * while ignoring every other primitive. When an entity draws into this object, Shell passes the
 * points, face list and face data straight to the AcadTriangulateDal held in triDal. All other
 * primitive overrides ignore their arguments. Transform and clip pushes keep no state and the
 * transform queries report identity, so shell points arrive exactly as the entity supplied them.
 * TriangulateDal has to be assigned before any drawing that can reach Shell.
 */
using Autodesk.AutoCAD.GraphicsInterface;
using System;

namespace BrameRo.DataAccessLayer.AcadOverruleDraw
{
    /// <summary>
    /// Viewport geometry that hands shells to the triangulation service; every other primitive
    /// draws nothing and returns false, so the entity goes on drawing.
    /// </summary>
    internal class AcadViewportGeometry : ViewportGeometry
    {
        /// <summary>
        /// Backing field for TriangulateDal; it is shared by every Shell call made on this
        /// instance, so all shells drawn into one instance go to the same service.
        /// </summary>
        private AcadTriangulateDal triDal;
        /// <summary>
        /// Must be set before drawing; Shell uses it without a null check.
        /// </summary>
        public AcadTriangulateDal TriangulateDal { get => triDal; set => triDal = value; }

        /// <summary>
        /// Device-context polygons have no face list, so nothing is collected from them.
        /// </summary>
        public override bool DeviceContextPolygon(Autodesk.AutoCAD.Geometry.Point3dCollection points)
        {
            return false;
        }

        public override bool DeviceContextPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection points)
        {
            return false;
        }

        /// <summary>
        /// Raster images carry pixels rather than faces, so every argument is ignored and nothing
        /// reaches the service.
        /// </summary>
        public override bool DeviceContextRasterImage(
            Autodesk.AutoCAD.Geometry.Point3d origin,
            Autodesk.AutoCAD.Geometry.Vector3d u,
            Autodesk.AutoCAD.Geometry.Vector3d v,
            Autodesk.AutoCAD.Geometry.Matrix2d pixel,
            Autodesk.AutoCAD.DatabaseServices.ObjectId entityId,
            ImageOrg imageOrg,
            int imageWidth,
            int imageHeight,
            short imageColorDepth,
            bool transparency,
            ImageSource source,
            Autodesk.AutoCAD.Geometry.Vector3d unRotated,
            ImageOrg originalImage,
            Autodesk.AutoCAD.Geometry.Matrix2d unRotatedPixel,
            int unRotatedImageWidth,
            int unRotatedImageHeight)
        {
            return false;
        }

        /// <summary>
        /// Eye-coordinate polygons are dropped as well; only world-space shells are collected.
        /// </summary>
        public override bool PolygonEye(Autodesk.AutoCAD.Geometry.Point3dCollection points)
        {
            return false;
        }

        public override bool PolylineEye(Autodesk.AutoCAD.Geometry.Point3dCollection points)
        {
            return false;
        }

        /// <summary>
        /// Circles given by centre and radius are not broken into faces here, so round outlines add
        /// nothing to the triangulation.
        /// </summary>
        public override bool Circle(Autodesk.AutoCAD.Geometry.Point3d center, double radius, Autodesk.AutoCAD.Geometry.Vector3d normal)
        {
            return false;
        }

        /// <summary>
        /// The three-point circle form is ignored in the same way as the centre-and-radius form.
        /// </summary>
        public override bool Circle(Autodesk.AutoCAD.Geometry.Point3d firstPoint, Autodesk.AutoCAD.Geometry.Point3d secondPoint, Autodesk.AutoCAD.Geometry.Point3d thirdPoint)
        {
            return false;
        }

        /// <summary>
        /// Arcs in either form are ignored, so curved edges produce no faces.
        /// </summary>
        public override bool CircularArc(
            Autodesk.AutoCAD.Geometry.Point3d center,
            double radius,
            Autodesk.AutoCAD.Geometry.Vector3d normal,
            Autodesk.AutoCAD.Geometry.Vector3d startVector,
            double sweepAngle,
            ArcType arcType)
        {
            return false;
        }

        public override bool CircularArc(Autodesk.AutoCAD.Geometry.Point3d start, Autodesk.AutoCAD.Geometry.Point3d point, Autodesk.AutoCAD.Geometry.Point3d endingPoint, ArcType arcType)
        {
            return false;
        }

        /// <summary>
        /// The nested drawable is never touched, so shells it would draw do not reach the service
        /// through this call.
        /// </summary>
        public override bool Draw(Drawable value)
        {
            return false;
        }

        /// <summary>
        /// Elliptical arcs are ignored like circular ones.
        /// </summary>
        public override bool EllipticalArc(
            Autodesk.AutoCAD.Geometry.Point3d center,
            Autodesk.AutoCAD.Geometry.Vector3d normal,
            double majorAxisLength,
            double minorAxisLength,
            double startDegreeInRads,
            double endDegreeInRads,
            double tiltDegreeInRads,
            ArcType arcType)
        {
            return false;
        }
        public override bool Image(ImageBGRA32 imageSource, Autodesk.AutoCAD.Geometry.Point3d position, Autodesk.AutoCAD.Geometry.Vector3d u, Autodesk.AutoCAD.Geometry.Vector3d v)
        {
            return false;
        }

        public override bool Image(ImageBGRA32 imageSource, Autodesk.AutoCAD.Geometry.Point3d position, Autodesk.AutoCAD.Geometry.Vector3d u, Autodesk.AutoCAD.Geometry.Vector3d v, TransparencyMode transparencyMode)
        {
            return false;
        }

        /// <summary>
        /// Mesh grids are not turned into faces even though they describe surfaces; only geometry
        /// sent through Shell is triangulated.
        /// </summary>
        public override bool Mesh(int rows, int columns, Autodesk.AutoCAD.Geometry.Point3dCollection points, EdgeData edgeData, FaceData faceData, VertexData vertexData, bool bAutoGenerateNormals)
        {
            return false;
        }

        /// <summary>
        /// Identity model-to-world transform: shell points reach the service in the coordinates the
        /// entity gave them, and pushed transforms are ignored.
        /// </summary>
        public override Autodesk.AutoCAD.Geometry.Matrix3d ModelToWorldTransform => Autodesk.AutoCAD.Geometry.Matrix3d.Identity;

        /// <summary>
        /// GDI owner-draw objects are ignored.
        /// </summary>
        public override bool OwnerDraw(GdiDrawObject gdiDrawObject, Autodesk.AutoCAD.Geometry.Point3d position, Autodesk.AutoCAD.Geometry.Vector3d u, Autodesk.AutoCAD.Geometry.Vector3d v)
        {
            return false;
        }

        /// <summary>
        /// Filled polygon sets are skipped with all their colours and opacities, so hatched or
        /// filled regions give no faces.
        /// </summary>
        public override bool PolyPolygon(
            Autodesk.AutoCAD.Geometry.UInt32Collection numPolygonPositions,
            Autodesk.AutoCAD.Geometry.Point3dCollection polygonPositions,
            Autodesk.AutoCAD.Geometry.UInt32Collection numPolygonPoints,
            Autodesk.AutoCAD.Geometry.Point3dCollection polygonPoints,
            Autodesk.AutoCAD.Colors.EntityColorCollection outlineColors,
            LinetypeCollection outlineTypes,
            Autodesk.AutoCAD.Colors.EntityColorCollection fillColors,
            Autodesk.AutoCAD.Colors.TransparencyCollection fillOpacities)
        {
            return false;
        }

        /// <summary>
        /// Polyline collections are skipped, as are single polylines in the overloads below.
        /// </summary>
        public override bool PolyPolyline(PolylineCollection polylineCollection)
        {
            return false;
        }

        public override bool Polygon(Autodesk.AutoCAD.Geometry.Point3dCollection points)
        {
            return false;
        }

        public override bool Polyline(Autodesk.AutoCAD.Geometry.Point3dCollection points, Autodesk.AutoCAD.Geometry.Vector3d normal, System.IntPtr subEntityMarker)
        {
            return false;
        }
        public override bool Polyline(Polyline polylineObj)
        {
            return false;
        }

        public override bool Polyline(Autodesk.AutoCAD.DatabaseServices.Polyline value, int fromIndex, int segments)
        {
            return false;
        }

        /// <summary>
        /// Point sets, with their normals and markers, are ignored.
        /// </summary>
        public override bool Polypoint(Autodesk.AutoCAD.Geometry.Point3dCollection points, Autodesk.AutoCAD.Geometry.Vector3dCollection normals, Autodesk.AutoCAD.Geometry.IntPtrCollection subentityMarkers)
        {
            return false;
        }

        /// <summary>
        /// No boundary is stored by PushClipBoundary, so there is nothing to remove here.
        /// </summary>
        public override void PopClipBoundary()
        {

        }

        /// <summary>
        /// Pushes and pops keep no stack, so pairs need not balance and never change output.
        /// </summary>
        public override bool PopModelTransform()
        {
            return true;
        }

        /// <summary>
        /// The boundary is discarded, so shells that lie outside it still reach the service
        /// unclipped.
        /// </summary>
        public override bool PushClipBoundary(ClipBoundary boundary)
        {
            return true;
        }

        /// <summary>
        /// The normal is not applied: a shell point at (5, 2, 0) drawn after this push still
        /// reaches the service as (5, 2, 0).
        /// </summary>
        public override bool PushModelTransform(Autodesk.AutoCAD.Geometry.Vector3d normal)
        {
            return true;
        }
        /// <summary>
        /// The matrix is discarded in the same way, so a translation by (10, 0, 0) leaves later
        /// shell points unchanged.
        /// </summary>
        public override bool PushModelTransform(Autodesk.AutoCAD.Geometry.Matrix3d matrix)
        {
            return true;
        }

        /// <summary>
        /// Orientation, position and scale pushes all return identity to match the unchanged model
        /// transform.
        /// </summary>
        public override Autodesk.AutoCAD.Geometry.Matrix3d PushOrientationTransform(OrientationBehavior behavior)
        {
            return Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
        }

        /// <summary>
        /// The offset is ignored for both the 3D and the 2D offset forms.
        /// </summary>
        public override Autodesk.AutoCAD.Geometry.Matrix3d PushPositionTransform(PositionBehavior behavior, Autodesk.AutoCAD.Geometry.Point3d offset)
        {
            return Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
        }

        public override Autodesk.AutoCAD.Geometry.Matrix3d PushPositionTransform(PositionBehavior behavior, Autodesk.AutoCAD.Geometry.Point2d offset)
        {
            return Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
        }

        /// <summary>
        /// The extents are ignored, so shells drawn at a fixed screen scale keep the size the
        /// entity gave them.
        /// </summary>
        public override Autodesk.AutoCAD.Geometry.Matrix3d PushScaleTransform(ScaleBehavior behavior, Autodesk.AutoCAD.Geometry.Point3d extents)
        {
            return Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
        }

        public override Autodesk.AutoCAD.Geometry.Matrix3d PushScaleTransform(ScaleBehavior behavior, Autodesk.AutoCAD.Geometry.Point2d extents)
        {
            return Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
        }

        /// <summary>
        /// Rays and xlines are unbounded and have no faces, so they are ignored.
        /// </summary>
        public override bool Ray(Autodesk.AutoCAD.Geometry.Point3d point1, Autodesk.AutoCAD.Geometry.Point3d point2)
        {
            return false;
        }

        /// <summary>
        /// A row of dots adds nothing, whatever the count.
        /// </summary>
        public override bool RowOfDots(int count, Autodesk.AutoCAD.Geometry.Point3d start, Autodesk.AutoCAD.Geometry.Vector3d step)
        {
            return false;
        }

        /// <summary>
        /// Only shell faces reach the service, with the face list and face data; edge and vertex
        /// data and the normal flag are dropped. Returning false tells the entity to keep drawing.
        /// </summary>
        public override bool Shell(Autodesk.AutoCAD.Geometry.Point3dCollection points, Autodesk.AutoCAD.Geometry.IntegerCollection faces, EdgeData edgeData, FaceData faceData, VertexData vertexData, bool bAutoGenerateNormals)
        {
            // The face list is passed untouched in the library's count-then-indices layout, with
            // indices into points; a single triangle over the first three points arrives as 3, 0,
            // 1, 2.
            triDal.TriangulateShell(points, faces, faceData);
            return false;
        }

        /// <summary>
        /// Text in both forms is ignored, so glyph outlines never reach the triangulation.
        /// </summary>
        public override bool Text(Autodesk.AutoCAD.Geometry.Point3d position, Autodesk.AutoCAD.Geometry.Vector3d normal, Autodesk.AutoCAD.Geometry.Vector3d direction, double height, double width, double oblique, string message)
        {
            return false;
        }

        public override bool Text(Autodesk.AutoCAD.Geometry.Point3d position, Autodesk.AutoCAD.Geometry.Vector3d normal, Autodesk.AutoCAD.Geometry.Vector3d direction, string message, bool raw, TextStyle textStyle)
        {
            return false;
        }

        /// <summary>
        /// Single world lines are ignored.
        /// </summary>
        public override bool WorldLine(Autodesk.AutoCAD.Geometry.Point3d startPoint, Autodesk.AutoCAD.Geometry.Point3d endPoint)
        {
            return false;
        }

        /// <summary>
        /// Identity, matching ModelToWorldTransform, so mapping a point either way leaves it
        /// unchanged.
        /// </summary>
        public override Autodesk.AutoCAD.Geometry.Matrix3d WorldToModelTransform => Autodesk.AutoCAD.Geometry.Matrix3d.Identity;

        /// <summary>
        /// Construction lines are ignored like rays.
        /// </summary>
        public override bool Xline(Autodesk.AutoCAD.Geometry.Point3d point1, Autodesk.AutoCAD.Geometry.Point3d point2)
        {
            return false;
        }

        public override bool Edge(Autodesk.AutoCAD.Geometry.Curve2dCollection e)
        {
            throw new NotImplementedException();
        }
    }
}
