/*
 * Checks the geometry the calculations use: face area, containment, grid points, centroid and
 * offset, triangle-box overlap, window order along a floor outline, an APSH window's offset point
 * and image name, the triangulation error text, and perspective camera projection. Each test
 * builds its own objects, and only the static Square helper is shared, so the tests need no order.
 * The error-message test bypasses TriangulateBll's constructor and injects a remoting proxy as its
 * data layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using Xunit;
using static BridaNex.Helper;

namespace DrasaVan.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Counter-clockwise s by s square on z = 0 with a corner at the origin, so its area is s
        /// squared.
        /// </summary>
        static Face Square(double s) => new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(s, 0, 0), new Point3D(s, s, 0), new Point3D(0, s, 0) });

        [Fact]
        public void Face_AreaContainmentAndGridPoints()
        {
            var f = Square(10);
            Assert.Equal(100, f.CalculateArea(), 6);
            Assert.True(f.IsWithin(new Point3D(5, 5, 0)));
            Assert.False(f.IsWithin(new Point3D(15, 5, 0)));
            // Grid from 1 with spacing 2: x and y = 1, 3, 5, 7, 9.
            Assert.Equal(25, f.CreateGridPoints(2, 1));
            // An L of three unit squares has its centre of mass at (2.5/3, 2.5/3).
            var c = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(2, 0, 0), new Point3D(2, 1, 0), new Point3D(1, 1, 0), new Point3D(1, 2, 0), new Point3D(0, 2, 0) }).CalculateCentriod();
            Assert.Equal(2.5 / 3, c.X, 6);
            Assert.Equal(2.5 / 3, c.Y, 6);
        }

        [Fact]
        public void Face_Offset2D_GrowsAndShrinksThroughClipper()
        {
            // An offset of +1 moves each side of the 10 m square out by 1 m, giving 12 x 12 = 144;
            // the offset of -1 on the next line gives 8 x 8 = 64.
            var grown = Square(10).Offset2D(1, 0.01);
            var shrunk = Square(10).Offset2D(-1, 0.01);
            Assert.Equal(144, grown.CalculateArea(), 3);
            Assert.Equal(64, shrunk.CalculateArea(), 3);
            // Pulling each side of a 1 m square in by 1 m leaves nothing, and Offset2D then
            // returns null.
            Assert.Null(Square(1).Offset2D(-1, 0.01));
        }

        [Fact]
        public void Triangle_BoxOverlap_SeparatingAxes()
        {
            var mesh = new LightMesh();
            mesh.Vertices.AddRange(new[] { new LightVector(0, 0, 0), new LightVector(4, 0, 0), new LightVector(0, 4, 0) });
            var tri = new LightTriangle(0, 1, 2, mesh, 0);
            var isect = new Intersection();
            // The point (1, 1) lies inside the triangle because x + y = 2 is below 4.
            Assert.True(tri.BoxOverlap(new LightVector(1, 1, 0), new LightVector(0.5), isect));
            // Beside the hypotenuse: inside the triangle's bounding box but not the triangle.
            Assert.False(tri.BoxOverlap(new LightVector(3.5, 3.5, 0), new LightVector(0.5), isect));
            // Same x and y as the overlapping case, but centred 2 above the triangle's z = 0
            // plane, so it is the z axis that separates the two.
            Assert.False(tri.BoxOverlap(new LightVector(1, 1, 2), new LightVector(0.5), isect));
        }

        [Fact]
        public void WindowsOfAnUpperFloor_AreNumberedAlongTheOutlineNotByHeight()
        {
            // Register by model and renumbering walk the ground-level building outline; on a floor at 30 m a
            // window at 1-2 m along the first edge comes before a taller door at 3-4 m.
            Face Pane(double x, double bottom) => new Face(new List<Point3D> { new Point3D(x, 0, bottom), new Point3D(x + 1, 0, bottom), new Point3D(x + 1, 0, 32), new Point3D(x, 0, 32) });
            Face window = Pane(1, 31), door = Pane(3, 30);
            // The door is passed first, so a window-first result must come from the sort, not from
            // the input order.
            var sorted = new EntityBll(false).SortWindowsByRectangularPolyline(Square(10), new List<Face> { door, window });
            Assert.Equal(new[] { window, door }, sorted);
        }

        [Fact]
        public void ApshWindow_TakesItsSunOffsetAndNamesItsDiagram()
        {
            // A 1 x 1.5 m window facing +Y, prepared for an APSH task as GetAPSH prepares it.
            var pts = new List<Point3D> { new Point3D(-0.5, 0, 1), new Point3D(0.5, 0, 1), new Point3D(0.5, 0, 2.5), new Point3D(-0.5, 0, 2.5) };
            // The bounding box is given the same four corners, in the order 0, 3, 2, 1.
            var w = new Window { Face = new Face(pts) { BoundingBoxMin = new BoundingBox(new List<Point3D> { pts[0], pts[3], pts[2], pts[1] }) } };
            w.LoadDefaultValues();
            w.Face.Normal = new Vector(0, 1, 0);
            w.SunOffset = 0.25;
            w.CalculationType = CalculationType.APSH;
            w.CalcCalculationPoint();
            // Runs after CalcCalculationPoint, because it moves the point that call sets.
            w.ApplyOffsetToCalcPoint();
            // Moved 0.25 m in from the face (less the 1 mm kept outside).
            Assert.Equal(-0.249, w.CalcPoint.Y, 6);
            // RayAPSHCalc saves each window's diagram under these names.
            Assert.Equal("APSH-" + w.UniqueId, w.GetBriroliaImageNames(CalculationType.APSH)[0]);
        }

        /// <summary>
        /// Remoting proxy that stands in for ITriangulateDal: every call on it returns an empty
        /// string, with no out arguments.
        /// </summary>
        class TriangulateDal : System.Runtime.Remoting.Proxies.RealProxy
        {
            public TriangulateDal() : base(typeof(DrasaVan.DataAccessLayer.ITriangulateDal)) { }
            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
                => new System.Runtime.Remoting.Messaging.ReturnMessage("", null, 0, null, (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg);
        }

        [Fact]
        public void ConversionError_SaysWhyTheDataLayersObjectsFailed()
        {
            // The triangulation failures of a group as the AutoCAD and Revit data layers file them.
            var bll = (TriangulateBll)FormatterServices.GetUninitializedObject(typeof(TriangulateBll));
            // GetUninitializedObject skips the constructor, so triDal, set here by reflection, is
            // the only field the test gives a value.
            typeof(TriangulateBll).GetField("triDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bll, new TriangulateDal().GetTransparentProxy());
            // Makes n IDs named by their index in hex.
            List<ID> Ids(int n) => new List<ID>(new ID[n].Select((_, i) => new ID(i.ToString("X"))));
            var failed = new Dictionary<TriangulationErrorType, List<ID>> { { TriangulationErrorType.error, Ids(1) }, { TriangulationErrorType.invalid, Ids(2) },
                { TriangulationErrorType.hidden, Ids(1) }, { TriangulationErrorType.Cad_Reference_Not_Loaded, Ids(1) }, { TriangulationErrorType.RevitLink_Not_Loaded, Ids(2) } };
            // Per the asserts below, each count comes with its own wording, with "object" for 1
            // and "objects" for more.
            var message = bll.GetTriangulationErrorMessage(failed, "");
            Assert.Contains("1 object failed to triangulate", message);
            Assert.Contains("2 Xrefs are in the group but not loaded", message);
            Assert.Contains("1 object is hidden", message);
            Assert.Contains("1 Cad link is in the group but not loaded", message);
            Assert.Contains("2 Revit links are in the group but not loaded", message);
        }

        [Fact]
        public void PerspectiveCamera_CentrePixelLooksAtTarget()
        {
            // Camera at the origin aimed at (10, 0, 0) with a 100 x 100 raster, so the target
            // should project to the centre pixel.
            var cam = Camera.Create(CameraType.Perspective, null, new LightVector(0, 0, 0), new LightVector(10, 0, 0), 100, 100, 60, 0);
            var raster = cam.WorldToRaster(new LightVector(10, 0, 0));
            Assert.Equal(50, raster.X, 6);
            Assert.Equal(50, raster.Y, 6);
            var dir = cam.GenerateRay(50, 50, 0, 0).Dir;
            // A unit ray through the centre pixel points straight along +X, so its X component is
            // 1.
            Assert.Equal(1, dir.X, 6);
        }
    }
}
