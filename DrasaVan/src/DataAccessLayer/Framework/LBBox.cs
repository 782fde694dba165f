/*
 * Defines a serializable axis-aligned box whose Extends array holds the minimum corner at index 0
 * and the maximum corner at index 1. Intersect clips a ray against the three axis slabs in turn
 * and returns a hit distance with no entity attached. The other members test whether a point lies
 * inside, merge two boxes, reject boxes that have double.MaxValue or double.MinValue coordinates,
 * and index the six coordinates.
 */
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract]
    public class LBBox : LEntity
    {
        [ProtoMember(1)]
        public LightVector[] Extends;

        public LBBox(LightVector a, LightVector b)
        {
            Extends = new LightVector[2];
            Extends[0] = a;
            Extends[1] = b;
        }

        public LBBox() { }

        public LightVector Min()
        { return Extends[0]; }

        public LightVector Max()
        { return Extends[1]; }

        public override ISect Intersect(LightRay r)
        {
            double tmin = 1.0e-6;
            double tmax = 1.0e+06f;
            // For each axis, the even slot picks the corner hit first and the odd slot picks the
            // other corner: a non-negative direction enters at the minimum (index 0), and a
            // negative one enters at the maximum.
            int[] sign = new int[6];

            sign[0] = r.Dir.X >= 0.0 ? 0 : 1;
            sign[1] = sign[0] ^ 1;
            sign[2] = r.Dir.Y >= 0.0 ? 0 : 1;
            sign[3] = sign[2] ^ 1;
            sign[4] = r.Dir.Z >= 0.0 ? 0 : 1;
            sign[5] = sign[4] ^ 1;

            var divx = 1 / r.Dir.X;
            var divy = 1 / r.Dir.Y;
            var divz = 1 / r.Dir.Z;

            double tmin1 = (Extends[sign[0]].X - r.Start.X) * divx;
            double tmax1 = (Extends[sign[1]].X - r.Start.X) * divx;

            // The entry distance only moves later and the exit distance only moves earlier, so
            // after each axis [tmin, tmax] is the span the ray spends inside every slab so far. If
            // the span is empty, the ray misses.
            if (tmin1 > tmin)
                tmin = tmin1;
            if (tmax1 < tmax)
                tmax = tmax1;
            if (tmin > tmax)
                return ISect.Null;

            tmin1 = (Extends[sign[2]].Y - r.Start.Y) * divy;
            tmax1 = (Extends[sign[3]].Y - r.Start.Y) * divy;

            if (tmin1 > tmin)
                tmin = tmin1;
            if (tmax1 < tmax)
                tmax = tmax1;
            if (tmin > tmax)
                return ISect.Null;

            tmin1 = (Extends[sign[4]].Z - r.Start.Z) * divz;
            tmax1 = (Extends[sign[5]].Z - r.Start.Z) * divz;

            if (tmin1 > tmin)
                tmin = tmin1;
            if (tmax1 < tmax)
                tmax = tmax1;

            // Example: box (0,0,0)-(1,1,1), ray from (-1,-1,-1) along (1,1,1). Every axis gives
            // the span [1,2], so the hit distance is 1 minus Entity.Tolerance.
            if (tmin <= tmax)
                return new ISect(null, r, tmin - Entity.Tolerance);

            return ISect.Null;
        }

        public bool IsWithin(LightVector p)
        {
            // Both bounds are inclusive, so points that lie on a face count as inside.
            return (p.X >= Extends[0].X && p.Y >= Extends[0].Y && p.Z >= Extends[0].Z && p.X <= Extends[1].X && p.Y <= Extends[1].Y && p.Z <= Extends[1].Z);
        }

        public static LBBox Surround(LBBox b1, LBBox b2)
        {
            // Takes the component-wise minimum of the two minimum corners and the maximum of the
            // two maximum corners. Example: (0,2,0)-(1,3,1) and (1,0,0)-(2,1,1) give
            // (0,0,0)-(2,3,1).
            LBBox bBox = new LBBox(new LightVector(b1.Min().X < b2.Min().X ? b1.Min().X : b2.Min().X, b1.Min().Y < b2.Min().Y ? b1.Min().Y : b2.Min().Y, b1.Min().Z < b2.Min().Z ? b1.Min().Z : b2.Min().Z),
                           new LightVector(b1.Max().X > b2.Max().X ? b1.Max().X : b2.Max().X, b1.Max().Y > b2.Max().Y ? b1.Max().Y : b2.Max().Y, b1.Max().Z > b2.Max().Z ? b1.Max().Z : b2.Max().Z));
            return bBox;
        }

        public bool IsValid()
        {
            if (Extends != null && Extends.Length == 2)
            {
                // Any coordinate sitting at the extreme double value makes the box invalid.
                if (Extends[0].X == double.MaxValue || Extends[0].Y == double.MaxValue || Extends[0].Z == double.MaxValue
                     || Extends[0].X == double.MinValue || Extends[0].Y == double.MinValue || Extends[0].Z == double.MinValue
                           || Extends[1].X == double.MaxValue || Extends[1].Y == double.MaxValue || Extends[1].Z == double.MaxValue
                            || Extends[1].X == double.MinValue || Extends[1].Y == double.MinValue || Extends[1].Z == double.MinValue)
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return false;
        }

        public double this[int i]
        {
            get
            {
                // Indices 0 to 2 are the minimum corner's X, Y and Z, and 3 to 5 are the maximum
                // corner's. Any other index throws.
                switch (i)
                {
                    case 0: return Extends[0].X;
                    case 1: return Extends[0].Y;
                    case 2: return Extends[0].Z;
                    case 3: return Extends[1].X;
                    case 4: return Extends[1].Y;
                    case 5: return Extends[1].Z;
                    default: throw (new System.Exception("index out of boundary"));
                }
            }
            set
            {
                switch (i)
                {
                    case 0: Extends[0].X = value; break;
                    case 1: Extends[0].Y = value; break;
                    case 2: Extends[0].Z = value; break;
                    case 3: Extends[1].X = value; break;
                    case 4: Extends[1].Y = value; break;
                    case 5: Extends[1].Z = value; break;
                    default: throw (new System.Exception("index out of boundary"));
                }
            }
        }
    }
}
