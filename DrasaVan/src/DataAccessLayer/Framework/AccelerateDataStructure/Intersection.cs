using System;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Axis tests of the separating-axis triangle/box overlap used by LightTriangle.BoxOverlap.
    /// Each test projects two triangle vertices (va, vb, already relative to the box centre) on
    /// the axis edge x box-axis, given by a and b with their absolute values fa and fb, and fails
    /// when the projected interval misses the projected box. minext is the slack allowed on that
    /// axis (Entity.Tolerance scaled by the axis length).
    /// </summary>
    public class Intersection
    {
        public void FindMinMax(double x0, double x1, double x2, ref double min, ref double max)
        {
            min = Math.Min(x0, Math.Min(x1, x2));
            max = Math.Max(x0, Math.Max(x1, x2));
        }

        private bool Test(double pa, double pb, ref double min, ref double max, ref double minext, double rad, double fa, double fb)
        {
            min = Math.Min(pa, pb);
            max = Math.Max(pa, pb);
            minext = Entity.Tolerance * (fa + fb);
            return !(min > rad + minext || max < -rad - minext);
        }

        // X axis: p = a * v.Y - b * v.Z, box radius fa * h.Y + fb * h.Z
        public bool AXISTEST_X01(ref double pa, ref double pb, ref double min, ref double max, ref double minext, ref LightVector va, ref LightVector vb, ref LightVector boxhalfsize, double a, double b, double fa, double fb)
        {
            pa = a * va.Y - b * va.Z;
            pb = a * vb.Y - b * vb.Z;
            return Test(pa, pb, ref min, ref max, ref minext, fa * boxhalfsize.Y + fb * boxhalfsize.Z, fa, fb);
        }

        public bool AXISTEST_X2(ref double pa, ref double pb, ref double min, ref double max, ref double minext, ref LightVector va, ref LightVector vb, ref LightVector boxhalfsize, double a, double b, double fa, double fb)
        {
            return AXISTEST_X01(ref pa, ref pb, ref min, ref max, ref minext, ref va, ref vb, ref boxhalfsize, a, b, fa, fb);
        }

        // Y axis: p = -a * v.X + b * v.Z, box radius fa * h.X + fb * h.Z
        public bool AXISTEST_Y02(ref double pa, ref double pb, ref double min, ref double max, ref double minext, ref LightVector va, ref LightVector vb, ref LightVector boxhalfsize, double a, double b, double fa, double fb)
        {
            pa = -a * va.X + b * va.Z;
            pb = -a * vb.X + b * vb.Z;
            return Test(pa, pb, ref min, ref max, ref minext, fa * boxhalfsize.X + fb * boxhalfsize.Z, fa, fb);
        }

        public bool AXISTEST_Y1(ref double pa, ref double pb, ref double min, ref double max, ref double minext, ref LightVector va, ref LightVector vb, ref LightVector boxhalfsize, double a, double b, double fa, double fb)
        {
            return AXISTEST_Y02(ref pa, ref pb, ref min, ref max, ref minext, ref va, ref vb, ref boxhalfsize, a, b, fa, fb);
        }

        // Z axis: p = a * v.X - b * v.Y, box radius fa * h.X + fb * h.Y
        public bool AXISTEST_Z12(ref double pa, ref double pb, ref double min, ref double max, ref double minext, ref LightVector va, ref LightVector vb, ref LightVector boxhalfsize, double a, double b, double fa, double fb)
        {
            pa = a * va.X - b * va.Y;
            pb = a * vb.X - b * vb.Y;
            return Test(pa, pb, ref min, ref max, ref minext, fa * boxhalfsize.X + fb * boxhalfsize.Y, fa, fb);
        }

        public bool AXISTEST_Z0(ref double pa, ref double pb, ref double min, ref double max, ref double minext, ref LightVector va, ref LightVector vb, ref LightVector boxhalfsize, double a, double b, double fa, double fb)
        {
            return AXISTEST_Z12(ref pa, ref pb, ref min, ref max, ref minext, ref va, ref vb, ref boxhalfsize, a, b, fa, fb);
        }

        /// <summary>
        /// True when the plane through vert with the given normal cuts the box centred at the
        /// origin.
        /// </summary>
        public bool PlaneBoxOverlap(LightVector normal, LightVector vert, LightVector maxbox)
        {
            LightVector vmin = LightVector.Zero, vmax = LightVector.Zero;
            for (int q = 0; q < 3; q++)
            {
                double v = vert[q];
                if (normal[q] > 0.0)
                {
                    vmin[q] = -maxbox[q] - v;
                    vmax[q] = maxbox[q] - v;
                }
                else
                {
                    vmin[q] = maxbox[q] - v;
                    vmax[q] = -maxbox[q] - v;
                }
            }
            double slack = Entity.Tolerance * Math.Sqrt(normal.Dot(normal));
            if (normal.Dot(vmin) > slack) return false;
            if (normal.Dot(vmax) >= -slack) return true;
            return false;
        }
    }
}
