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

        [Fact]
        public void WestFacade_EitherSideOfTheAtan2SeamIsOneAspectAndNorthFacing()
        {
            // SELLARIORegister calls SetDualAspect. Two windows of one west facade whose normals
            // carry the Y noise of a turn by +pi and -pi have Angle2D pi and -pi.
            var r = new Room();
            r.Windows.Add(Win(-1, 1.2246467991473532e-16, 0, 0, 1));
            r.Windows.Add(Win(-1, -1.2246467991473532e-16, 0, 2, 1));
            r.SetDualAspect();
            Assert.False(r.GeoAspect);

            // The APSH reports mark north-facing windows ("N/F"); due west counts, whichever sign.
            Assert.True(r.Windows[0].IsNorthFacing);
            Assert.True(r.Windows[1].IsNorthFacing);

            r.Windows.Add(Win(0, 1, 1, 3, 1));
            r.SetDualAspect();
            Assert.True(r.GeoAspect);
        }

        [Fact]
        public void Angle_SameDirectionIsZeroNotNaN()
        {
            // The Revit result image turns by the angle between the room's X axis and the image
            // face's X axis (the same axis, in feet); at 10 degrees the normalised dot rounds above 1.
            var x = new LightVector(Math.Cos(Math.PI / 18), Math.Sin(Math.PI / 18), 0);
            Assert.Equal(0, x.Angle(x * 3.280839895), 6);
        }
    }
}
