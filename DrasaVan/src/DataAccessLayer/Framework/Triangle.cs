/*
 * Mesh triangles for ray queries that store three indices into their mesh's vertex list instead of
 * coordinates. The constructor caches the unit Normal and the unnormalized edge Tangent = P1 − P0.
 * Intersect, Sample and Area use Tangent as that edge, so both caches must be refreshed whenever
 * mesh vertices move, and CalcNormal refreshes only Normal. LightTriangleUV adds texture-vertex
 * indices and attaches an interpolated UV to each hit.
 */
using System;
using System.Linq;
using BridaNex;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// ProtoInclude tag 131 lets a serialized LightTriangleUV come back as its own type.
    /// </summary>
    [ProtoBuf.ProtoContract(AsReferenceDefault = true), ProtoBuf.ProtoInclude(131, typeof(LightTriangleUV))]
    public class LightTriangle : LEntity
    {
        /// <summary>
        /// These are indices into Mesh.Vertices and are not range-checked here.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        protected int p0index;

        [ProtoBuf.ProtoMember(2)]
        protected int p1index;

        [ProtoBuf.ProtoMember(3)]
        protected int p2index;

        [ProtoBuf.ProtoMember(5)]
        public LightVector Normal;
        [ProtoBuf.ProtoMember(9)]
        public LightVector Tangent;


        public LightVector P0
        {
            get { return this.Mesh.Vertices[p0index]; }
        }

        public LightVector P1
        {
            get { return this.Mesh.Vertices[p1index]; }
        }

        public LightVector P2
        {
            get { return this.Mesh.Vertices[p2index]; }
        }

        /// <summary>
        /// Sets only EntityType; after deserialization, the indices, Normal and Tangent come from
        /// the serialized fields.
        /// </summary>
        public LightTriangle()
        {
            EntityType = EntityTypes.lEntityTriangle;
        }
        public LightTriangle(int p0, int p1, int p2, LightMesh Mesh, int materialIndx = 0)
        {
            p0index = p0;
            p1index = p1;
            p2index = p2;
            this.Mesh = Mesh;
            MaterialIndex = materialIndx;
            CalcNormal();
            Tangent = Mesh.Vertices[p1index] - Mesh.Vertices[p0index];
            EntityType = EntityTypes.lEntityTriangle;
        }

        public int[] GetVertexIndices()
        {
            return new int[] { p0index, p1index, p2index };
        }

        public override LightVector NormalAt(LightVector pos)
        {
            return this.Normal;
        }

        public override LightVector TangentAt(LightVector pos)
        {
            return Tangent;
        }



        /// <summary>
        /// Normal = (P1 − P0) × (P2 − P0), so vertices that appear counter-clockwise from one side
        /// give a normal pointing toward that side. Collinear vertices give a zero cross product,
        /// which Normalize turns into NaN components.
        /// </summary>
        public void CalcNormal()
        {
            LightVector e1 = Mesh.Vertices[p1index] - Mesh.Vertices[p0index];
            LightVector e2 = Mesh.Vertices[p2index] - Mesh.Vertices[p0index];
            this.Normal = e1.Cross(e2);
            this.Normal.Normalize();
        }

        /// <summary>
        /// Takes the per-axis minimum and maximum of the three vertices, pads them by
        /// Entity.Tolerance on both sides, and caches the result in BoundingBox. For example, X
        /// values 3, 1 and 2 give [1, 3] before padding.
        /// </summary>
        public override LBBox GetBBox()
        {

            LightVector corner0 = new LightVector(0, 0, 0);
            LightVector corner1 = new LightVector(0, 0, 0);
            LightVector v0 = P0, v1 = P1, v2 = P2;
            if (v0.X < v1.X)
            {
                corner0.X = v0.X;
                corner1.X = v1.X;
            }
            else
            {
                corner0.X = v1.X;
                corner1.X = v0.X;
            }

            if (v2.X < corner0.X) corner0.X = v2.X;
            if (v2.X > corner1.X) corner1.X = v2.X;

            if (v0.Y < v1.Y)
            {
                corner0.Y = v0.Y;
                corner1.Y = v1.Y;
            }
            else
            {
                corner0.Y = v1.Y;
                corner1.Y = v0.Y;
            }

            if (v2.Y < corner0.Y) corner0.Y = v2.Y;
            if (v2.Y > corner1.Y) corner1.Y = v2.Y;

            if (v0.Z < v1.Z)
            {
                corner0.Z = v0.Z;
                corner1.Z = v1.Z;
            }
            else
            {
                corner0.Z = v1.Z;
                corner1.Z = v0.Z;
            }

            if (v2.Z < corner0.Z) corner0.Z = v2.Z;
            if (v2.Z > corner1.Z) corner1.Z = v2.Z;

            corner0.X -= Entity.Tolerance;
            corner0.Y -= Entity.Tolerance;
            corner0.Z -= Entity.Tolerance;

            corner1.X += Entity.Tolerance;
            corner1.Y += Entity.Tolerance;
            corner1.Z += Entity.Tolerance;

            return this.BoundingBox = new LBBox(corner0, corner1);
        }

        /// <summary>
        /// A separating-axis test between the triangle and an axis-aligned box given by its centre
        /// and half sizes. Vertices are moved into box-centred space. The code then tests the nine
        /// axes formed by each edge with X, Y and Z, then the box face normals, then the triangle's
        /// plane. The first separating axis found returns false.
        /// </summary>
        public override bool BoxOverlap(LightVector boxcenter, LightVector boxhalfsize, Intersection intersect)
        {
            LightVector v0, v1, v2;
            double min = double.MinValue, max = double.MaxValue, p0 = 0.0, p1 = 0.0, p2 = 0.0, fex = 0.0, fey = 0.0, fez = 0.0, minext = 0.0;
            v0 = P0 - boxcenter;
            v1 = P1 - boxcenter;
            v2 = P2 - boxcenter;


            LightVector e0 = v1 - v0, e1 = v2 - v1, e2 = v0 - v2;
            fex = Math.Abs(e0.X);
            fey = Math.Abs(e0.Y);
            fez = Math.Abs(e0.Z);
            // Each test receives the two vertices it projects and the edge's components with their
            // absolute values. min, max, p0 to p2 and minext are scratch values shared by ref
            // across calls.
            if (!intersect.AXISTEST_X01(ref p0, ref p2, ref min, ref max, ref minext, ref v0, ref v2, ref boxhalfsize, e0.Z, e0.Y, fez, fey)) return false;
            if (!intersect.AXISTEST_Y02(ref p0, ref p2, ref min, ref max, ref minext, ref v0, ref v2, ref boxhalfsize, e0.Z, e0.X, fez, fex)) return false;
            if (!intersect.AXISTEST_Z12(ref p1, ref p2, ref min, ref max, ref minext, ref v1, ref v2, ref boxhalfsize, e0.Y, e0.X, fey, fex)) return false;

            fex = Math.Abs(e1.X);
            fey = Math.Abs(e1.Y);
            fez = Math.Abs(e1.Z);
            if (!intersect.AXISTEST_X01(ref p0, ref p2, ref min, ref max, ref minext, ref v0, ref v2, ref boxhalfsize, e1.Z, e1.Y, fez, fey)) return false;
            if (!intersect.AXISTEST_Y02(ref p0, ref p2, ref min, ref max, ref minext, ref v0, ref v2, ref boxhalfsize, e1.Z, e1.X, fez, fex)) return false;
            if (!intersect.AXISTEST_Z0(ref p0, ref p1, ref min, ref max, ref minext, ref v0, ref v1, ref boxhalfsize, e1.Y, e1.X, fey, fex)) return false;

            fex = Math.Abs(e2.X);
            fey = Math.Abs(e2.Y);
            fez = Math.Abs(e2.Z);
            if (!intersect.AXISTEST_X2(ref p0, ref p1, ref min, ref max, ref minext, ref v0, ref v1, ref boxhalfsize, e2.Z, e2.Y, fez, fey)) return false;
            if (!intersect.AXISTEST_Y1(ref p0, ref p1, ref min, ref max, ref minext, ref v0, ref v1, ref boxhalfsize, e2.Z, e2.X, fez, fex)) return false;
            if (!intersect.AXISTEST_Z12(ref p1, ref p2, ref min, ref max, ref minext, ref v1, ref v2, ref boxhalfsize, e2.Y, e2.X, fey, fex)) return false;

            intersect.FindMinMax(v0.X, v1.X, v2.X, ref min, ref max);
            // The triangle's coordinate range on each axis must meet [−half, half], widened by
            // Entity.Tolerance and, on the low side, also by minext.
            if (min > boxhalfsize.X + Entity.Tolerance || max < -boxhalfsize.X - minext - Entity.Tolerance) return false;

            intersect.FindMinMax(v0.Y, v1.Y, v2.Y, ref min, ref max);
            if (min > boxhalfsize.Y + Entity.Tolerance || max < -boxhalfsize.Y - minext - Entity.Tolerance) return false;

            intersect.FindMinMax(v0.Z, v1.Z, v2.Z, ref min, ref max);
            if (min > boxhalfsize.Z + Entity.Tolerance || max < -boxhalfsize.Z - minext - Entity.Tolerance) return false;

            // e0 × e1 is an unnormalized normal of the triangle's plane; together with v0 it fixes
            // the plane tested against the box.
            LightVector normal = e0.Cross(e1);
            if (!intersect.PlaneBoxOverlap(normal, v0, boxhalfsize)) return false;
            return true;

        }

        /// <summary>
        /// Solves start + t·dir = P0 + u(P1 − P0) + v(P2 − P0) with cross products, where a is the
        /// determinant and approaches zero for a ray parallel to the plane. Because a may be
        /// negative, either face can be hit. Returns ISect.Null when u or v falls outside the
        /// triangle or when t &lt; 0, meaning the hit lies behind the start.
        /// </summary>
        public override ISect Intersect(LightRay ray)
        {
            LightVector e = Mesh.Vertices[p2index] - Mesh.Vertices[p0index];
            LightVector g = ray.Dir.Cross(e);
            double a = Tangent.Dot(g);

            // double.Epsilon is the smallest positive subnormal, so only a zero or subnormal
            // determinant counts as parallel.
            if (a > -double.Epsilon && a < double.Epsilon)
            {
                return ISect.Null;
            }

            double f = 1.0 / a;
            LightVector s = ray.Start - Mesh.Vertices[p0index];
            double u = s.Dot(g);
            u *= f;
            if (u < 0 || u > 1)
            {
                return ISect.Null;
            }

            LightVector q = s.Cross(Tangent);
            double v = ray.Dir.Dot(q);
            v *= f;
            if (v < 0 || (u + v) > 1)
            {
                return ISect.Null;
            }

            double t = (e.Dot(q));
            t *= f;

            if (t < 0)
            {
                return ISect.Null;
            }
            else
            {
                return new ISect(this, ray, t);
            }
        }

        /// <summary>
        /// Returns P0 + b0·(P1 − P0) + b1·(P2 − P0). Since b0 + b1 = 1 − u1·u2, inputs in [0,1]
        /// stay inside the triangle. For example, u1 = 0 gives P1, u1 = 1 with u2 = 0 gives P2, and
        /// u1 = u2 = 1 gives P0.
        /// </summary>
        public override LightVector Sample(double u1, double u2)
        {
            double t0 = u1;
            double t1 = u2;

            double b0 = 1.0 - t0;
            double b1 = (1.0 - t1) * t0;

            LightVector Tmp = Mesh.Vertices[p2index] - Mesh.Vertices[p0index];

            return Tangent * b0 + Tmp * b1 + Mesh.Vertices[p0index];
        }

        /// <summary>
        /// Projects the vertices onto the unit sphere around sphereCentre. Returns the angles at
        /// v1, v2 and v3, and at index 3 the arc length between v1 and v2.
        /// </summary>
        double[] GetSphericalAngles(LightVector sphereCentre, out LightVector[] sphericalVertices)
        {
            LightVector v1 = P0 - sphereCentre;
            LightVector v2 = P1 - sphereCentre;
            LightVector v3 = P2 - sphereCentre;
            v1.Normalize();
            v2.Normalize();
            v3.Normalize();

            double a = 0, b = 0, c = 0, alpha = 0, beta = 0, gamma = 0;

            sphere01_triangle_vertices_to_sides(v1, v2, v3, ref a, ref b, ref c);
            sphere01_triangle_sides_to_angles(a, b, c, ref alpha, ref beta, ref gamma);
            sphericalVertices = new LightVector[] { v1, v2, v3 };
            return new double[] { alpha, beta, gamma, c };
        }

        /// <summary>
        /// Picks a point on the spherical triangle this triangle subtends from sphereCentre and
        /// reports its solid angle in area. The solid angle is the excess α + β + γ − π: for
        /// (1,0,0), (0,1,0) and (0,0,1) seen from the origin, every angle is π/2 and area is π/2.
        /// The returned point is sphereCentre plus a unit vector, so it lies on the unit sphere,
        /// not on the triangle.
        /// </summary>
        public LightVector Sample(LightVector sphereCentre, double u1, double u2, out double area)
        {
            LightVector[] sphericalVertices;
            double[] sa = GetSphericalAngles(sphereCentre, out sphericalVertices);
            LightVector v1 = sphericalVertices[0];
            LightVector v2 = sphericalVertices[1];
            LightVector v3 = sphericalVertices[2];
            double alpha = sa[0];
            double beta = sa[1];
            double gamma = sa[2];
            double Area = sa[3];

            double sin_alpha = Math.Sin(alpha);
            double cos_alpha = Math.Cos(alpha);

            area = alpha + beta + gamma - Math.PI;
            // A degenerate or edge-on triangle gives a non-positive or NaN excess; area is then 0
            // and sphereCentre itself is returned.
            if (area <= 0 || double.IsNaN(area))
            {
                area = 0;
                return sphereCentre;
            }

            // u1 selects the sub-area A_hat, and q is the cosine of the arc from v1 to the point
            // c1 on arc v1–v3 that bounds it. q is clamped because rounding can push it past ±1
            // before the square root.
            double A_hat = u1 * area;
            double s = Math.Sin(A_hat - alpha);
            double t = Math.Cos(A_hat - alpha);
            double u = t - cos_alpha;
            double v = s + sin_alpha * Math.Cos(Area);
            double q = (((v * t - u * s) * cos_alpha) - v) /
             ((v * s + u * t) * sin_alpha);



            q = Math.Max(q, -1);
            q = Math.Min(q, 1);
            LightVector t1 = v3 - v1 * v3.Dot(v1);
            t1.Normalize();
            LightVector c1 = (v1 * q) + t1 * Math.Sqrt(1 - q * q);


            // u2 places the point on the arc from v2 to c1 by setting its cosine with v2 between 1
            // (at v2) and c1·v2 (at c1).
            double z = 1 - u2 * (1 - c1.Dot(v2));
            LightVector t2 = c1 - (v2 * c1.Dot(v2));
            t2.Normalize();
            LightVector c = (v2 * z) + t2 * Math.Sqrt(1 - z * z);

            return sphereCentre + c;
        }

        /// <summary>
        /// |(P1 − P0) × (P2 − P1)| equals the area of the parallelogram spanned by two edges, and
        /// half of it is the triangle area. For example, (0,0,0), (2,0,0) and (0,2,0) give the
        /// cross product (0,0,4) and area 2.
        /// </summary>
        public override double Area()
        {
            LightVector v = Tangent.Cross(Mesh.Vertices[p2index] - Mesh.Vertices[p1index]);
            return Math.Sqrt(v.Dot(v)) * 0.5;
        }


        /// <summary>
        /// Each side is the arc between the two vertices other than the one it faces. A dot product
        /// that rounds past ±1 yields NaN, which reaches the IsNaN check in Sample.
        /// </summary>
        void sphere01_triangle_vertices_to_sides(LightVector v1, LightVector v2, LightVector v3, ref double sideA, ref double sideB, ref double sideC)
        {
            sideA = Math.Acos(v2.Dot(v3));
            sideB = Math.Acos(v3.Dot(v1));
            sideC = Math.Acos(v1.Dot(v2));
        }

        /// <summary>
        /// Applies tan(A/2) = √(sin(s−b)·sin(s−c) / (sin s·sin(s−a))) to each angle, with s as the
        /// half perimeter. Max(0, …) stops rounding from making a sine negative, and the 1e-9 floor
        /// avoids division by zero. For example, three sides of π/2 give a ratio of 1 and angles of
        /// π/2.
        /// </summary>
        void sphere01_triangle_sides_to_angles(double sideA, double sideB, double sideC, ref double a, ref double b, ref double c)
        {
            double a1 = sideA;
            double a2 = sideB;
            double a3 = sideC;
            double s = (a1 + a2 + a3) / 2;
            double B, C, D, tan_a_4, tan_b_4, tan_c_4, sin_d;
            sin_d = Math.Max(0, Math.Sin(s - a1));
            tan_a_4 = Math.Sin(Math.Max(0, s - a2)) * Math.Sin(Math.Max(0, s - a3));
            sin_d = Math.Sin(s) * sin_d;
            if (sin_d < 1e-9) sin_d = 1e-9;
            B = Math.Sqrt(tan_a_4 / sin_d);
            a = 2 * Math.Atan(B);

            sin_d = Math.Sin(Math.Max(s - a2, 0));
            tan_b_4 = Math.Sin(Math.Max(s - a3, 0)) * Math.Max(0, Math.Sin(s - a1));
            sin_d = Math.Sin(s) * sin_d;
            if (sin_d < 1e-9) sin_d = 1e-9;
            C = Math.Sqrt(tan_b_4 / sin_d);
            b = 2 * Math.Atan(C);

            sin_d = Math.Sin(Math.Max(s - a3, 0));
            tan_c_4 = Math.Max(0, Math.Sin(s - a1)) * Math.Sin(Math.Max(s - a2, 0));
            sin_d = Math.Sin(s) * sin_d;
            if (sin_d < 1e-9) sin_d = 1e-9;
            D = Math.Sqrt(tan_c_4 / sin_d);
            c = 2 * Math.Atan(D);
        }
        public override string ToString()
        {
            return String.Format("{0} {1} {2}", this.P0.ToString(), this.P1.ToString(), this.P2.ToString());
        }
    }
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class LightTriangleUV : LightTriangle
    {

        [ProtoBuf.ProtoMember(1)]
        protected int uv0index;
        [ProtoBuf.ProtoMember(2)]
        protected int uv1index;
        [ProtoBuf.ProtoMember(3)]
        protected int uv2index;



        public LightVector UV0
        {
            get { return this.Mesh.TextureVertices[uv0index]; }
        }

        public LightVector UV1
        {
            get { return this.Mesh.TextureVertices[uv1index]; }
        }

        public LightVector UV2
        {
            get { return this.Mesh.TextureVertices[uv2index]; }
        }

        /// <summary>
        /// Implicitly runs LightTriangle(), so EntityType is still set.
        /// </summary>
        LightTriangleUV()
        {
        }
        public LightTriangleUV(int p0, int p1, int p2, int uv0, int uv1, int uv2, LightMesh Mesh, int materialIndex = 0)
            : base(p0, p1, p2, Mesh, materialIndex)
        {
            uv0index = uv0;
            uv1index = uv1;
            uv2index = uv2;
        }

        public int[] GetTextureIndices()
        {
            return new int[] { uv0index, uv1index, uv2index };
        }

        public override ISect Intersect(LightRay ray)
        {
            LightVector e = Mesh.Vertices[p2index] - Mesh.Vertices[p0index];
            LightVector g = ray.Dir.Cross(e);
            double a = Tangent.Dot(g);

            if (a > -double.Epsilon && a < double.Epsilon)
            {
                return ISect.Null;
            }

            double f = 1.0 / a;
            LightVector s = ray.Start - Mesh.Vertices[p0index];
            double u = s.Dot(g);
            u *= f;
            if (u < 0 || u > 1)
            {
                return ISect.Null;
            }

            LightVector q = s.Cross(Tangent);
            double v = ray.Dir.Dot(q);
            v *= f;
            if (v < 0 || (u + v) > 1)
            {
                return ISect.Null;
            }

            double t = (e.Dot(q));
            t *= f;

            if (t < 0)
            {
                return ISect.Null;
            }
            // Blends the UVs with the barycentric weights: u weights UV1, v weights UV2 and 1 − u
            // − v weights UV0. For example, u = 0.25 and v = 0.5 give 0.25·UV0 + 0.25·UV1 +
            // 0.5·UV2.
            LightVector uv = UV0 * (1 - v - u) + UV1 * u + UV2 * v;
            return new ISectUV(this, ray, t, uv);
        }
    }
}
