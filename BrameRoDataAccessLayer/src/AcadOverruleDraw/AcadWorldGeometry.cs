/*
 * Collects shell geometry from AutoCAD's draw calls and hands it to an AcadTriangulateDal,
 * ignoring every other primitive. An entity's world-draw code calls the overrides below as if
 * drawing on screen; only Shell does work, passing its points, face list and face data to the
 * assigned triangulation object. Every transform query or push returns identity or success without
 * storing anything, so the points Shell receives reach triangulation exactly as given. The
 * TriangulateDal property must be set before any drawing starts.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
namespace BrameRo.DataAccessLayer.AcadOverruleDraw
{
    internal class AcadWorldGeometry : WorldGeometry
    {
        /// <summary>
        /// Receives every shell passed to Shell; Shell uses it without a null check, so a missing
        /// assignment throws NullReferenceException on the first shell.
        /// </summary>
        private AcadTriangulateDal triDal;

        public AcadTriangulateDal TriangulateDal
        {
            get => triDal;
            set => triDal = value;
        }

        /// <summary>
        /// Extents are ignored, since this object only gathers shell data and keeps no bounds.
        /// </summary>
        public override void SetExtents(Extents3d extents)
        {
            
        }

        public override void StartAttributesSegment()
        {
            
        }

        /// <summary>
        /// Circles, arcs, lines, polylines, text, images and the other primitives below are dropped
        /// with no effect, so an entity drawn only with them adds nothing to triangulation.
        /// </summary>
        public override bool Circle(Point3d center, double radius, Vector3d normal)
        {
            return false;
        }

        public override bool Circle(Point3d firstPoint, Point3d secondPoint, Point3d thirdPoint)
        {
            return false;
        }

        public override bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle,
            ArcType arcType)
        {
            return false;
        }

        public override bool CircularArc(Point3d start, Point3d point, Point3d endingPoint, ArcType arcType)
        {
            return false;
        }

        /// <summary>
        /// Nested drawables are not expanded here, so shells they would draw never reach Shell or
        /// the triangulation object.
        /// </summary>
        public override bool Draw(Drawable value)
        {
            return false;
        }

        public override bool EllipticalArc(Point3d center, Vector3d normal, double majorAxisLength, double minorAxisLength,
            double startDegreeInRads, double endDegreeInRads, double tiltDegreeInRads, ArcType arcType)
        {
            return false;
        }

        public override bool Image(ImageBGRA32 imageSource, Point3d position, Vector3d u, Vector3d v)
        {
            return false;
        }

        public override bool Image(ImageBGRA32 imageSource, Point3d position, Vector3d u, Vector3d v,
            TransparencyMode transparencyMode)
        {
            return false;
        }

        /// <summary>
        /// Mesh data is dropped as well; only the Shell form of face data is triangulated.
        /// </summary>
        public override bool Mesh(int rows, int columns, Point3dCollection points, EdgeData edgeData, FaceData faceData,
            VertexData vertexData, bool bAutoGenerateNormals)
        {
            return false;
        }

        /// <summary>
        /// Identity here and in WorldToModelTransform makes model and world coordinates the same
        /// for any caller that converts points.
        /// </summary>
        public override Matrix3d ModelToWorldTransform => Matrix3d.Identity;

        public override bool OwnerDraw(GdiDrawObject gdiDrawObject, Point3d position, Vector3d u, Vector3d v)
        {
            return false;
        }

        public override bool PolyPolygon(UInt32Collection numPolygonPositions, Point3dCollection polygonPositions,
            UInt32Collection numPolygonPoints, Point3dCollection polygonPoints, EntityColorCollection outlineColors,
            LinetypeCollection outlineTypes, EntityColorCollection fillColors, TransparencyCollection fillOpacities)
        {
            return false;
        }

        public override bool PolyPolyline(PolylineCollection polylineCollection)
        {
            return false;
        }

        public override bool Polygon(Point3dCollection points)
        {
            return false;
        }

        public override bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker)
        {
            return false;
        }

        public override bool Polyline(Autodesk.AutoCAD.GraphicsInterface.Polyline polylineObj)
        {
            return false;
        }

        public override bool Polyline(Autodesk.AutoCAD.DatabaseServices.Polyline value, int fromIndex, int segments)
        {
            return false;
        }

        public override bool Polypoint(Point3dCollection points, Vector3dCollection normals,
            IntPtrCollection subentityMarkers)
        {
            return false;
        }

        public override void PopClipBoundary()
        {
            
        }

        /// <summary>
        /// Pops always report success because the matching pushes keep no stack to run out of.
        /// </summary>
        public override bool PopModelTransform()
        {
            return true;
        }

        /// <summary>
        /// Clip boundaries are accepted but not stored, so clipping never removes any shell faces.
        /// </summary>
        public override bool PushClipBoundary(ClipBoundary boundary)
        {
            return true;
        }

        public override bool PushModelTransform(Vector3d normal)
        {
            return true;
        }

        public override bool PushModelTransform(Matrix3d matrix)
        {
            return true;
        }

        /// <summary>
        /// Orientation, position and scale pushes return identity, so offsets and extents passed in
        /// have no effect on later coordinates.
        /// </summary>
        public override Matrix3d PushOrientationTransform(OrientationBehavior behavior)
        {
            return Matrix3d.Identity;
        }

        public override Matrix3d PushPositionTransform(PositionBehavior behavior, Point3d offset)
        {
            return Matrix3d.Identity;
        }

        public override Matrix3d PushPositionTransform(PositionBehavior behavior, Point2d offset)
        {
            return Matrix3d.Identity;
        }

        public override Matrix3d PushScaleTransform(ScaleBehavior behavior, Point3d extents)
        {
            return Matrix3d.Identity;
        }

        public override Matrix3d PushScaleTransform(ScaleBehavior behavior, Point2d extents)
        {
            return Matrix3d.Identity;
        }

        public override bool Ray(Point3d point1, Point3d point2)
        {
            return false;
        }

        public override bool RowOfDots(int count, Point3d start, Vector3d step)
        {
            return false;
        }

        /// <summary>
        /// Edge and vertex data and the normal-generation flag are not forwarded; only points,
        /// faces and face data reach the triangulation object.
        /// </summary>
        public override bool Shell(Point3dCollection points, IntegerCollection faces, EdgeData edgeData, FaceData faceData,
            VertexData vertexData, bool bAutoGenerateNormals)
        {
            // Each call passes one shell, so an entity that draws several shells makes several
            // separate calls in drawing order.
            triDal.TriangulateShell(points, faces, faceData);
            return false;
        }

        public override bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width,
            double oblique, string message)
        {
            return false;
        }

        public override bool Text(Point3d position, Vector3d normal, Vector3d direction, string message, bool raw,
            TextStyle textStyle)
        {
            return false;
        }

        public override bool WorldLine(Point3d startPoint, Point3d endPoint)
        {
            return false;
        }

        /// <summary>
        /// Matches ModelToWorldTransform, so converting a point either way gives back the same
        /// point.
        /// </summary>
        public override Matrix3d WorldToModelTransform => Matrix3d.Identity;

        public override bool Xline(Point3d point1, Point3d point2)
        {
            return false;
        }

        /// <summary>
        /// Two-dimensional edge curves are dropped like the other non-shell primitives.
        /// </summary>
        public override bool Edge(Curve2dCollection e)
        {
            return false;
        }
    }
}
