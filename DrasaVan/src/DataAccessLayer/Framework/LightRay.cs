/*
 * Holds a ray as a start point and a direction. An optional epsilon pushes the start forward along
 * the direction, and CreateRay builds a unit-length direction from a horizontal and a vertical
 * angle given in radians.
 */
using ProtoBuf;
using System;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract(AsReferenceDefault = true)]
    public class LightRay
    {
        public static double Epsilon = 1e-5;
        public LightVector Start;
        public LightVector Dir;

        public LightRay(LightVector st, LightVector dir, double epsilon = 0)
        {
            // With the default epsilon of 0, the start is left where it is.
            Start = st + dir * epsilon;
            Dir = dir;
        }
        public void SetRay(LightVector st, LightVector dir, double epsilon = 0)
        {
            Start = st + dir * epsilon;
            Dir = dir;
        }
        public static LightRay CreateRay(LightVector vp, double ha, double va)
        {
            //vertical angle use 0 look horizonal
            double cosv = System.Math.Sin(va);
            double sinv = System.Math.Cos(va);

            // Example: va = 0 gives Z = 0 and a horizontal (cos ha, sin ha, 0), while va = π/2
            // gives straight up (0,0,1). The length is always 1.
            return new LightRay(vp, new LightVector()
            {
                Z = cosv,
                Y = sinv * System.Math.Sin(ha),
                X = sinv * System.Math.Cos(ha)
            });
        }

    }
}
