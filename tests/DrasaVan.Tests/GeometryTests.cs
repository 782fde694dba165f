using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using Xunit;
using static BridaNex.Helper;

namespace DrasaVan.Tests
{
    public class GeometryTests
    {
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
        }

        [Fact]
        public void Face_Offset2D_GrowsAndShrinksThroughClipper()
        {
            var grown = Square(10).Offset2D(1, 0.01);
            var shrunk = Square(10).Offset2D(-1, 0.01);
            Assert.Equal(144, grown.CalculateArea(), 3);
            Assert.Equal(64, shrunk.CalculateArea(), 3);
            Assert.Null(Square(1).Offset2D(-1, 0.01));
        }

        [Fact]
        public void Triangle_BoxOverlap_SeparatingAxes()
        {
            var mesh = new LightMesh();
            mesh.Vertices.AddRange(new[] { new LightVector(0, 0, 0), new LightVector(4, 0, 0), new LightVector(0, 4, 0) });
            var tri = new LightTriangle(0, 1, 2, mesh, 0);
            var isect = new Intersection();
            Assert.True(tri.BoxOverlap(new LightVector(1, 1, 0), new LightVector(0.5), isect));
            // Beside the hypotenuse: inside the triangle's bounding box but not the triangle.
            Assert.False(tri.BoxOverlap(new LightVector(3.5, 3.5, 0), new LightVector(0.5), isect));
            Assert.False(tri.BoxOverlap(new LightVector(1, 1, 2), new LightVector(0.5), isect));
        }

        [Fact]
        public void PerspectiveCamera_CentrePixelLooksAtTarget()
        {
            var cam = Camera.Create(CameraType.Perspective, null, new LightVector(0, 0, 0), new LightVector(10, 0, 0), 100, 100, 60, 0);
            var raster = cam.WorldToRaster(new LightVector(10, 0, 0));
            Assert.Equal(50, raster.X, 6);
            Assert.Equal(50, raster.Y, 6);
            var dir = cam.GenerateRay(50, 50, 0, 0).Dir;
            Assert.Equal(1, dir.X, 6);
        }
    }
}
