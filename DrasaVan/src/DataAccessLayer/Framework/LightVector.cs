/*
 * A three-component double vector used as both point and direction, with component-wise
 * arithmetic, dot and cross products, distances, reflection, frame conversion, and text formatting
 * and parsing. As a struct it is copied on assignment. Normalize and RotateZ mutate the instance
 * they run on, which is why Angle and PolarAngles normalize local copies and CreateAxis normalizes
 * its by-value parameter. Equality compares each component through Entity.IsEqual.
 */
using BridaNex;
using System;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable]
    [ProtoBuf.ProtoContract]
    public struct LightVector
    {
        [ProtoBuf.ProtoMember(1)]
        public double X;
        [ProtoBuf.ProtoMember(2)]
        public double Y;
        [ProtoBuf.ProtoMember(3)]
        public double Z;

        public static LightVector Zero = new LightVector(0.0, 0.0, 0.0);
        public static LightVector One = new LightVector(1, 1, 1);

        public LightVector(double x, double y, double z) : this() { this.X = x; this.Y = y; this.Z = z; }
        public LightVector(double v) : this() { X = v; Y = v; Z = v; }
        public static bool operator !=(LightVector p1, LightVector p2)
        { return (p1 == p2) ? false : true; }
        /// <summary>
        /// Compares each component through Entity.IsEqual, and != simply negates this result.
        /// </summary>
        public static bool operator ==(LightVector p1, LightVector p2) { return (Entity.IsEqual(p1.X, p2.X) && Entity.IsEqual(p1.Y, p2.Y) && Entity.IsEqual(p1.Z, p2.Z)); }
        public static LightVector operator +(LightVector p1, LightVector p2) { return new LightVector(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z); }
        /// <summary>
        /// Returns the first operand minus the second.
        /// </summary>
        public static LightVector operator -(LightVector p2, LightVector p1) { return new LightVector(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z); }
        public static LightVector operator -(LightVector p1) { return new LightVector(-p1.X, -p1.Y, -p1.Z); }
        /// <summary>
        /// A component-wise product, not a dot or cross product; Dot and Cross provide those.
        /// </summary>
        public static LightVector operator *(LightVector p1, LightVector p2) { return new LightVector(p1.X * p2.X, p1.Y * p2.Y, p1.Z * p2.Z); }
        public static LightVector operator *(LightVector p, double v) { return new LightVector(p.X * v, p.Y * v, p.Z * v); }
        /// <summary>
        /// Multiplies by the reciprocal. With a divisor of 0 the reciprocal is infinite, so nonzero
        /// components become ±Infinity and zero components become NaN.
        /// </summary>
        public static LightVector operator /(LightVector v1, double v) { double temp = 1d / v; return new LightVector(v1.X * temp, v1.Y * temp, v1.Z * temp); }

        /// <summary>
        /// Maps 0, 1 and 2 to X, Y and Z; any other index throws.
        /// </summary>
        public double this[int i]
        {
            get
            {
                switch (i)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new Exception("index out of boundary");
                }
            }
            set
            {
                switch (i)
                {
                    case 0: X = value; break;
                    case 1: Y = value; break;
                    case 2: Z = value; break;
                    default: throw new Exception("index out of boundary");
                }
            }
        }


        /// <summary>
        /// Scales this instance to unit length in place and returns the length it had before. For a
        /// zero vector the length is 0 and the reciprocal is infinite, so every component becomes
        /// NaN while 0 is returned.
        /// </summary>
        public double Normalize()
        {
            double t = Math.Sqrt(this.X * this.X + this.Y * this.Y + this.Z * this.Z);
            double invLength = 1.0 / (t);
            this.X *= invLength;
            this.Y *= invLength;
            this.Z *= invLength;

            return t;
        }

        /// <summary>
        /// Rotates only X and Y about rotationPoint's XY position and keeps Z. With rotationPoint
        /// at the origin and Angle π/2, (1,0) becomes (0,−1), so a positive angle turns clockwise
        /// as seen from +Z.
        /// </summary>
        public void RotateZ(LightVector rotationPoint, double Angle)
        {
            double tempx = X - rotationPoint.X;
            double tempy = Y - rotationPoint.Y;

            X = rotationPoint.X + tempx * Math.Cos(Angle) + tempy * Math.Sin(Angle);
            Y = rotationPoint.Y + tempy * Math.Cos(Angle) - tempx * Math.Sin(Angle);
        }

        public LightVector Transfer(double x, double y, double z)
        {
            return new LightVector(this.X + x, this.Y + y, this.Z + z);
        }

        public double DistanceTo(LightVector p)
        {
            return Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y) + (p.Z - Z) * (p.Z - Z));
        }

        public double Distance2DTo(double x, double y)
        {
            return Math.Sqrt((x - X) * (x - X) + (y - Y) * (y - Y));
        }

        public double Length()
        {
            return Math.Sqrt(this.Dot(this));
        }

        public double Dot(LightVector v2)
        {
            return (this.X * v2.X + this.Y * v2.Y + this.Z * v2.Z);
        }

        public LightVector Cross(LightVector v2)
        {
            return new LightVector(Y * v2.Z - Z * v2.Y, Z * v2.X - X * v2.Z, X * v2.Y - Y * v2.X);
        }

        public LightVector Extent(LightVector dir, double amount)
        {
            return (dir * amount) + this;
        }


        /// <summary>
        /// Computes −v + 2(v·n)n, which mirrors v about the axis n, taken as unit length. For
        /// example, v = (1,1,0) and n = (0,1,0) give (−1,1,0).
        /// </summary>
        public LightVector Reflect(LightVector n)
        {
            return -this + n * (Dot(n) * 2.0);
        }

        public bool IsZero()
        {
            return Entity.isZero(X) && Entity.isZero(Y) && Entity.isZero(Z);
        }

        /// <summary>
        /// Normalizes copies so that this and v stay unchanged. The dot product goes through
        /// Helper.Clamp with bounds −1 and 1 because Acos returns NaN outside that range, and
        /// rounding can reach it for near-parallel vectors.
        /// </summary>
        public double Angle(LightVector v)
        {
            LightVector nt = this;
            LightVector nv = v;
            nt.Normalize();
            nv.Normalize();
            return Math.Acos(Helper.Clamp(nt.Dot(nv), -1, 1));
        }

        /// <summary>
        /// Returns the azimuth from Atan2, passed through Helper.Normalize with 2π, followed by the
        /// angle from +Z, both in radians.
        /// </summary>
        public double[] PolarAngles()
        {
            LightVector nt = this;
            nt.Normalize();

            double theta = Helper.Normalize(Math.Atan2(nt.Y, nt.X), 2 * Math.PI);
            double cosPhi = Math.Abs(Math.Acos(nt.Z));

            return new double[] { theta, cosPhi };
        }

        /// <summary>
        /// u = w × X axis, unless that is shorter than 0.01 (w nearly parallel to X); in that case
        /// u = w × Y axis. Then v = w × u. For example, w = (1,0,0) gives u = (0,0,1) and v =
        /// (0,−1,0).
        /// </summary>
        public static void CreateAxis(LightVector w, out LightVector u, out LightVector v)
        {
            LightVector a = new LightVector(1.0, 0.0, 0.0);
            LightVector b = new LightVector(0.0, 1.0, 0.0);

            w.Normalize();
            u = w.Cross(a);

            if (u.Length() < 0.01)
                u = w.Cross(b);
            v = w.Cross(u);
            u.Normalize();
            v.Normalize();
        }

        /// <summary>
        /// Subtracts origin and projects onto each axis; this inverts ToWorld only when the three
        /// axes are orthonormal.
        /// </summary>
        public LightVector ToLocal(LightVector xAxis, LightVector yAxis, LightVector zAxis, LightVector origin)
        {
            LightVector transPos = this - origin;
            return new LightVector(transPos.Dot(xAxis), transPos.Dot(yAxis), transPos.Dot(zAxis));
        }

        public LightVector ToWorld(LightVector xAxis, LightVector yAxis, LightVector zAxis, LightVector origin)
        {
            return new LightVector(xAxis.X * X + yAxis.X * Y + zAxis.X * Z, xAxis.Y * X + yAxis.Y * Y + zAxis.Y * Z, xAxis.Z * X + yAxis.Z * Y + zAxis.Z * Z) + origin;
        }

        /// <summary>
        /// Works in the XY plane only. u places the foot of the perpendicular along p1→p2 (0 at p1,
        /// 1 at p2). Outside [0,1] the distance to the nearer endpoint is returned, and a
        /// zero-length segment returns the distance to p2. For example, p1 (0,0), p2 (2,0) and
        /// point (1,1) give u = 0.5 and distance 1.
        /// </summary>
        public double ShortestDistanceToLine2D(LightVector p1, LightVector p2)
        {
            double lineMagnitude = (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);

            if (lineMagnitude == 0)
                return Math.Sqrt((X - p2.X) * (X - p2.X) + (Y - p2.Y) * (Y - p2.Y));

            double u = ((X - p1.X) * (p2.X - p1.X) + (Y - p1.Y) * (p2.Y - p1.Y)) / (lineMagnitude);


            if (u < 0.0)
                return Math.Sqrt((X - p1.X) * (X - p1.X) + (Y - p1.Y) * (Y - p1.Y));
            else if (u > 1.0)
                return Math.Sqrt((X - p2.X) * (X - p2.X) + (Y - p2.Y) * (Y - p2.Y));
            else
                return Math.Sqrt((X - (p1.X + u * (p2.X - p1.X))) * (X - (p1.X + u * (p2.X - p1.X))) + (Y - (p1.Y + u * (p2.Y - p1.Y))) * (Y - (p1.Y + u * (p2.Y - p1.Y))));
        }

        /// <summary>
        /// The 3D counterpart, returning the point clamped to the segment. When p1 equals p2 the
        /// divisor is 0, so projAmount is NaN, both comparisons fail, and the result has NaN
        /// components.
        /// </summary>
        public LightVector ClosestPointToLine(LightVector p1, LightVector p2)
        {
            LightVector p1p2 = p2 - p1;
            LightVector p1ptInQuestion = new LightVector(this.X - p1.X, Y - p1.Y, Z - p1.Z);
            double projAmount = p1ptInQuestion.Dot(p1p2) / (p1p2.Length() * p1p2.Length());
            if (projAmount < 0) return p1;
            if (projAmount > 1) return p2;
            else return p1 + (p1p2 * projAmount);
        }

        public override string ToString()
        {
            return ToString(6);
        }

        /// <summary>
        /// A value of 0 uses default formatting, 1 to 5 use fixed decimals, and any other value,
        /// including negatives, uses six decimals. The current culture sets the decimal symbol.
        /// </summary>
        public string ToString(int decimalplaces, char separator = ' ')
        {
            switch (decimalplaces)
            {
                case 0:
                    return string.Format("{0}{3}{1}{3}{2}", this.X, this.Y, this.Z, separator);
                case 1:
                    return string.Format("{0:F1}{3}{1:F1}{3}{2:F1}", this.X, this.Y, this.Z, separator);
                case 2:
                    return string.Format("{0:F2}{3}{1:F2}{3}{2:F2}", this.X, this.Y, this.Z, separator);
                case 3:
                    return string.Format("{0:F3}{3}{1:F3}{3}{2:F3}", this.X, this.Y, this.Z, separator);
                case 4:
                    return string.Format("{0:F4}{3}{1:F4}{3}{2:F4}", this.X, this.Y, this.Z, separator);
                case 5:
                    return string.Format("{0:F5}{3}{1:F5}{3}{2:F5}", this.X, this.Y, this.Z, separator);
                default:
                    return string.Format("{0:F6}{3}{1:F6}{3}{2:F6}", this.X, this.Y, this.Z, separator);
            }

        }

        /// <summary>
        /// Reads three consecutive tokens from position token and leaves token just past them, so
        /// successive calls walk a token array. double.Parse throws on malformed text, and indexing
        /// throws when fewer than three tokens remain.
        /// </summary>
        public static LightVector Parse(String[] lineTokens, ref int token)
        {
            return new LightVector(double.Parse(lineTokens[token++]), double.Parse(lineTokens[token++]), double.Parse(lineTokens[token++]));
        }

        public override bool Equals(object obj)
        {
            return (LightVector)obj == this;
        }
    }
}
