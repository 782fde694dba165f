/*
 * Models an unbounded plane as a point plus a normal and answers distance, projection, on-plane
 * and intersection queries. The segment, ray and triangle intersections solve t = -N·(S-P) / N·u
 * and keep only 0 ≤ t ≤ 1, so every edge is treated as a bounded segment. The face and triangle
 * versions run that test on each edge and collect the hits. Distances and projections are true
 * lengths only for a unit normal: CreatePlane normalizes it, but the constructor does not.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract(AsReferenceDefault = true)]
    public struct Plane
    {
        [ProtoMember(1)]
        public LightVector Point;
        [ProtoMember(2)]
        public LightVector Normal;

        public Plane(LightVector point, LightVector normal)
        {
            Point = point;
            Normal = normal;
        }
        /// <summary>
        /// 通过射线创建一个Plane，其中射线的起点对应Plane的任意点，射线的方向对应波传播方向
        /// </summary>
        public static Plane CreatePlane(LightRay ray)
        {
            LightVector other = ray.Start + ray.Dir;
            other.RotateZ(ray.Start, Math.PI / 2.0);
            // Setting the rotated point to the start's height makes the normal's Z component
            // exactly zero, so any plane made here stands vertical.
            other.Z = ray.Start.Z;
            LightVector vector2 = new LightVector(other.X - ray.Start.X, other.Y - ray.Start.Y, other.Z - ray.Start.Z);
            vector2.Normalize();
            return new Plane(ray.Start, vector2);
        }

        /// <summary>
        /// 计算点到平面距离
        /// </summary>
        public double DistanceTo(LightVector p)
        {
            // Example: Point (0,0,0), Normal (0,0,1) and p (3,4,-2) give |-2| = 2.
            return Math.Abs((p - Point).Dot(Normal));
        }

        /// <summary>
        /// 计算点到平面的带有符号的距离
        /// </summary>
        public double SignedDistanceTo(LightVector p)
        {
            // A positive value means p lies on the side the normal points to, so the example above
            // gives -2.
            return (p - Point).Dot(Normal);
        }

        /// <summary>
        /// 计算点到平面的法向投影点
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public LightVector Project(LightVector p)
        {
            double d = (p - Point).Dot(Normal);
            // Stepping back d along the normal lands on the plane, so p (3,4,-2) with d = -2
            // projects to (3,4,0).
            return p + Normal * (-d);
        }

        /// <summary>
        /// 计算平面和面的相交点
        /// </summary>
        /// <param name="f">面</param>
        /// <param name="intersects">相交点</param>
        /// <returns>相交返回true，否则返回false</returns>
        public bool Intersect(Face f, out List<Point3D> intersects)
        {
            intersects = new List<Point3D>();
            // A hit exactly at a vertex is found by both edges that meet there, so the same point
            // can appear twice.
            foreach (Line line in f.Edges)
            {
                LightVector vec;
                if (Intersect(line, out vec))
                {
                    intersects.Add(new Point3D(vec.X, vec.Y, vec.Z));
                }
            }
            return intersects.Count > 0;
        }

        /// <summary>
        /// 计算平面和直线的交点
        /// </summary>
        /// <param name="l">直线</param>
        /// <param name="intersectP">平面和直线的交点</param>
        /// <returns>如果相交，返回true，否则false</returns>
        public bool Intersect(Line l, out LightVector intersectP)
        {
            intersectP = LightVector.Zero;
            LightVector w = l.StartPoint.ToLightVector() - Point;
            LightVector u = new Vector(l.StartPoint, l.EndPoint).ToLightVector();
            double denominator = Normal.Dot(u);
            double d = -1 * Normal.Dot(w);
            // The parallel test uses the raw dot product, so its 1e-5 threshold scales with
            // segment length. A segment lying in the plane is also rejected here.
            if (Math.Abs(denominator) < 1e-5)
            {
                return false;
            }
            double numerator = d;
            // Example: Point at the origin, Normal (0,0,1) and the segment (0,0,-1) to (0,0,3)
            // give u (0,0,4), denominator 4, numerator 1, t 0.25 and the hit (0,0,0).
            double t = numerator / denominator;

            //平面和并不无限长的存在，是有边界的面，因此直线与平面相交需要加以判定，并不能得出相交结论，计算得出的相交点可能在无限平面上，而不在边界范围内。
            //此处的判定思路是：相交偏移量，小于0说明是反方向上的相交，大于1说明超出了线段顶点的范围，此两种情况下相交点并不在相应的线段范围之内
            if (t < 0 || t > 1)
            {
                return false;
            }

            //计算平面和直线的交点
            u = u * t;
            intersectP = l.StartPoint.ToLightVector().Transfer(u.X, u.Y, u.Z);
            return true;
        }

        /// <summary>
        /// Returns 2 when the ray is parallel and its start lies exactly on the plane, and 1 on a
        /// hit, with intersectP set. It returns 0 otherwise and leaves intersectP unchanged. Dir
        /// spans Start to Start+Dir, so t above 1 is a miss.
        /// </summary>
        public int Intersect(LightRay l, ref LightVector intersectP)
        {
            LightVector w = new LightVector(l.Start.X - Point.X, l.Start.Y - Point.Y, l.Start.Z - Point.Z);
            LightVector u = l.Dir;
            double a = Normal.Dot(u);
            double b = -1 * Normal.Dot(w);
            if (Math.Abs(a) < 1e-5)
            {
                if (b == 0)
                {
                    return 2;
                }
                return 0;
            }
            double t = b / a;
            if (t < 0 || t > 1)
            {
                return 0;
            }

            u.X = t * u.X;
            u.Y = t * u.Y;
            u.Z = t * u.Z;
            intersectP = l.Start + u;
            return 1;
        }

        public int Intersect(LightTriangle tri, ref LightVector[] intersectsP)
        {
            int iCount = 0;
            LightVector intersect = new LightVector(0, 0, 0);
            // Each edge becomes a ray whose Dir is the full edge vector, so t from 0 to 1 covers
            // exactly that edge.
            LightRay l0 = new LightRay(tri.P0, tri.P1 - tri.P0, 0);
            if (Intersect(l0, ref intersect) == 1)
            {
                intersectsP[iCount++] = intersect;
            }

            LightRay l1 = new LightRay(tri.P1, tri.P2 - tri.P1, 0);
            if (Intersect(l1, ref intersect) == 1)
            {
                intersectsP[iCount++] = intersect;
            }

            LightRay l2 = new LightRay(tri.P2, tri.P0 - tri.P2, 0);
            if (Intersect(l2, ref intersect) == 1)
            {
                // Only the third hit can grow the array, so callers must pass room for at least
                // two entries. A vertex hit can also be counted by two edges.
                if (iCount >= intersectsP.Length)
                {
                    Array.Resize(ref intersectsP, iCount + 1);
                }
                intersectsP[iCount++] = intersect;
            }

            return iCount;
        }

        public bool IsOn(LightVector p)
        {
            // This returns early because a zero offset has no direction to normalize.
            if (p == Point)
            {
                return true;
            }
            LightVector queryP = p - Point; //transfer to the CS whose origon is this Point
            // Normalizing makes the test angular: it checks that the direction from Point to p is
            // perpendicular to Normal within Entity.isZero, however far away p lies.
            queryP.Normalize();
            return Entity.isZero(queryP.Dot(Normal));
        }

        /// <summary>
        /// 如果一个Plane初始化时，输入参数是null,则会初始化成为每个成员都是0的Plane,此时法线是0，使用初始方法难以赋值该非Nullable的实体
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static bool IsNull(Plane p)
        {
            // Components are compared exactly, so only an all-zero normal counts as unset.
            return p.Normal.X == 0 && p.Normal.Y == 0 && p.Normal.Z == 0;
        }
    }
}
