using System;

namespace DrasaVan.DataAccessLayer.Framework.GeometryShapes
{
    public class Sphere : LEntity
    {
        public LightVector Center;
        public double Radius;

        public Sphere(LightVector c, double r)
        {
            this.Center = c;
            this.Radius = r;
        }

        public override ISect Intersect(LightRay r)
        {
            LightVector SphereCenterRayStartDelta = this.Center - r.Start;
            // b is the ray parameter of the point on the line closest to the center; this treats
            // r.Dir as unit length, otherwise b and the distance test below are scaled wrongly.
            var b = SphereCenterRayStartDelta.Dot(r.Dir);

            //squared distance between the sphere center and the ray line
            var distSquared = SphereCenterRayStartDelta.Dot(SphereCenterRayStartDelta) - b * b;
            var radiusSquared = this.Radius * this.Radius;

            //No intersection if the line passes the center farther away than the radius
            if (distSquared > radiusSquared)
            {
                return ISect.Null;
            }

            // Half the chord length inside the sphere, e.g. radius 5 with the line passing 3 from
            // the center gives 4.
            var t1 = Math.Sqrt(radiusSquared - distSquared);

            //the two ray parameters where the line enters and leaves the sphere
            var leftOne= b- t1;
            var rightOne = b + t1;

            
            if (leftOne > rightOne)
            {
                double swap = leftOne;
                leftOne = rightOne;
                rightOne = swap;
            }

            //If the nearer hit lies behind the ray start, use the farther one
            if (leftOne < 0.0)
            {
                leftOne = rightOne;
                if (leftOne < 0.0)
                {
                    return ISect.Null;
                }
            }

            // After the swap and the fallback, leftOne is never greater than rightOne, so this
            // always yields leftOne.
            double dval = (leftOne < rightOne) ? leftOne : rightOne;
            return new ISect(this, r, dval);
        }

        public override LightVector NormalAt(LightVector pos)
        {
            var lvr = pos - this.Center;
            lvr.Normalize();
            return lvr;
        }

        public override LightVector TangentAt(LightVector pos)
        {
            LightVector lvr = pos - this.Center;
            lvr.Normalize();

            LightVector vecTan, vecBitan;
            LightVector.CreateAxis(lvr, out vecTan, out vecBitan);
            return vecTan;
        }

        public override LBBox GetBBox()
        {

            // A vector with all three components set to the radius, so the box spans Center plus
            // or minus Radius on every axis.
            LightVector LvRadiusLV = new LightVector(Radius);
            this.BoundingBox = new LBBox(this.Center - LvRadiusLV, this.Center + LvRadiusLV);
            return BoundingBox;
        }
    }
}
