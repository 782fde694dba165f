using System;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;

namespace DrasaVan.Tests
{
    public class RoomGeometryTests
    {
        static Window Win(double nx, double ny, double cx, double cy, double area)
        {
            var w = new Window { Area = area, Face = new Face() };
            w.Face.Normal = new Vector(nx, ny, 0);
            w.Face.Centre = new Point3D(cx, cy, 1);
            return w;
        }

        [Fact]
        public void ViewDirection_WindowsOfOneFacadeAddUp()
        {
            // RayViewCalc looks out along Room.DirectionOfMajorFacade. At 0.009 rad the normalised
            // self-dot of the normal rounds above 1, so the two windows of facade A must still be one
            // direction: A gives 2 x 0.179 against B's 0.3.
            double c = Math.Cos(0.009), s = Math.Sin(0.009);
            var r = new Room();
            r.Windows.Add(Win(c, s, 2 * c - s, 2 * s + c, 1));
            r.Windows.Add(Win(c, s, 2 * c + s, 2 * s - c, 1));
            r.Windows.Add(Win(-c, -s, -2 * c, -2 * s, 1.2));

            var dir = r.DirectionOfMajorFacade(new LightVector(0, 0, 1));

            Assert.Equal(c, dir.X, 6);
        }
    }
}
