using MathNet.Numerics.LinearAlgebra;
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// 3D Point
    /// </summary>
    [Serializable]
    [ProtoContract(AsReferenceDefault = true)]
    public class Point3D : Entity, ISerializable
    {
        /// <summary>
        /// X coordinate
        /// </summary>
        [ProtoMember(1)]
        public double X { get; set; }
        /// <summary>
        /// Y coordinate
        /// </summary>
        [ProtoMember(2)]
        public double Y { get; set; }
        /// <summary>
        /// Z coordinate
        /// </summary>
        [ProtoMember(3)]
        public double Z { get; set; }

        /// <summary>
        /// Get an object at origin coordinate
        /// </summary>
        public static Point3D Zero { get { return new Point3D(0, 0, 0); } }

        /// <summary>
        /// Initialize a new instance
        /// </summary>
        public Point3D() : base() { }

        /// <summary>
        /// Initialize a new instance
        /// </summary>
        public Point3D(double x, double y, double z) : base()
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Initialize a new instance
        /// </summary>
        /// <param name="pnt">point</param>
        public Point3D(Point3D pnt) : base()
        {
            X = pnt.X;
            Y = pnt.Y;
            Z = pnt.Z;
        }

        /// <summary>
        /// Measures the distance to the specified point
        /// </summary>
        public double DistanceTo(Point3D p)
        {
            return Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y) + (p.Z - Z) * (p.Z - Z));
        }

        /// <summary>
        /// Transform this point by given matrix
        /// </summary>
        public void Transform(Matrix mat)
        {
            // Row vector with w = 1 times mat, so translation comes from the matrix's last row.
            // The resulting w is dropped, not divided out.
            Matrix matPoint = Matrix.Create(new double[,] { { X, Y, Z, 1 } });
            matPoint *= mat;
            X = matPoint[0, 0];
            Y = matPoint[0, 1];
            Z = matPoint[0, 2];
        }

        /// <summary>
        /// Transfers the current point to a specified coordinate position
        /// </summary>
        public override void Transfer(double x, double y, double z)
        {
            X += x;
            Y += y;
            Z += z;
        }

        /// <summary>
        /// Transfers the current point to a specified coordinate position
        /// </summary>
        public void TransferTo(Point3D point)
        {
            X += point.X;
            Y += point.Y;
            Z += point.Z;
        }

        /// <summary>
        /// Transfers the current point from a specified coordinate position
        /// </summary>
        public void TransferFrom(Point3D point)
        {
            X -= point.X;
            Y -= point.Y;
            Z -= point.Z;
        }

        public override void rotateZ(double angle)
        {
            // Unlike Transform, this uses a column vector.
            Matrix point = Matrix.Create(new double[,] { { X }, { Y }, { Z }, { 1 } });
            point = point.RotateZ(angle);
            X = point[0, 0];
            Y = point[1, 0];
            Z = point[2, 0];
        }

        /// <summary>
        /// Checks whether the current point is equal to the specified point within a tolerance.
        /// </summary>
        public bool Equal(Point3D p)
        {
            // Per-axis box test, not a Euclidean distance. Points up to Tolerance·√3 apart can
            // compare equal.
            return X >= p.X - Entity.Tolerance && X <= p.X + Entity.Tolerance &&
                    Y >= p.Y - Entity.Tolerance && Y <= p.Y + Entity.Tolerance &&
                    Z >= p.Z - Entity.Tolerance && Z <= p.Z + Entity.Tolerance;
        }

        /// <summary>
        /// Returns the max distance between this point and the point in the list.
        /// </summary>
        /// <param name="points">points' array</param>
        /// <returns>max distance</returns>
        public double GetMaxDistance(List<Point3D> points)
        {
            // An empty list throws here.
            double maxDistance = DistanceTo(points[0]);
            for (int i = 1; i < points.Count; i++)
            {
                maxDistance = Math.Max(maxDistance, DistanceTo(points[i]));
            }
            return maxDistance;
        }

        /// <summary>
        /// Moves this point in a specified direction for a specified distance.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="amount"></param>
        public void Extent(Vector direction, double amount)
        {
            // direction is not normalised, so the point moves amount times its length.
            X += direction.X * amount;
            Y += direction.Y * amount;
            Z += direction.Z * amount;
        }

        /// <summary>
        /// 坐标转换
        /// 如果参考坐标系和当前坐标系X,Y,Z轴下的方向矢量依次为：(xx1, xx2, xx3) (xy1,xy2,xy3) (xz1,xz2,xz3)
        /// 当前点向量为：
        ///
        /// 而转换矩阵为3x3，其左乘当前点向量，得到的点的坐标对应的就是：当前点通过cs，转换到参考坐标系中的表达
        /// </summary>
        /// <param name="cs"></param>
        /// <returns></returns>
        public Point3D ToLocal(CoordinateSystem cs)
        {
            // 坐标变换公式：这里的意思是，当使用的坐标系不是基准坐标系，而是cs时，关于此点的表述，并不能僵硬的使用其xyz值，而是要计算出使用cs坐标系的表述
            // 因为基准坐标系是cs时，有(x,y,z)=x1+y2+z3，同理，当使用cs坐标系时，显然要求(x,y,z)=x*Xaix+y*Yaix+z*Zaix，此处先求出向量偏移量，再计算向量表达即可
            Vector xa = new Vector(cs.Origin, this);

            // Projects the offset from cs.Origin onto each axis, which assumes orthonormal axes.
            // Example: origin (1,0,0) with world axes maps (3,2,0) to (2,2,0).
            return new Point3D(xa.Dot(cs.XAxis), xa.Dot(cs.YAxis), xa.Dot(cs.ZAxis));
        }

        /// <summary>
        /// 当前坐标在cs坐标系下，转换到world坐标系下的坐标
        /// </summary>
        /// <param name="cs"></param>
        /// <returns></returns>
        public Point3D ToWorld(CoordinateSystem cs)
        {
            // Inverse of ToLocal for orthonormal axes: a weighted sum of the axes plus the origin.
            Point3D res = new Point3D(
                (cs.XAxis.X * X + cs.YAxis.X * Y + cs.ZAxis.X * Z),
                (cs.XAxis.Y * X + cs.YAxis.Y * Y + cs.ZAxis.Y * Z),
                (cs.XAxis.Z * X + cs.YAxis.Z * Y + cs.ZAxis.Z * Z)) + cs.Origin;
            return res;
        }

        /// <summary>
        /// Add p1 and p2
        /// </summary>
        public static Point3D operator +(Point3D p1, Point3D p2)
        {
            return new Point3D(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
        }

        /// <summary>
        /// p2 remove p1
        /// </summary>
        public static Point3D operator -(Point3D p2, Point3D p1)
        {
            return new Point3D(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
        }

        /// <summary>
        /// p2 remove p1
        /// </summary>
        public static Point3D operator -(Point3D p1)
        {
            return new Point3D(-p1.X, -p1.Y, -p1.Z);
        }

        /// <summary>
        /// p1 mutiple p2
        /// </summary>
        public static Point3D operator *(Point3D p1, Point3D p2)
        {
            // Multiplies component by component, not a dot or cross product.
            return new Point3D(p1.X * p2.X, p1.Y * p2.Y, p1.Z * p2.Z);
        }

        /// <summary>
        /// Multiplies the coordinate indicated by the specified scale.
        /// </summary>
        public static Point3D operator *(Point3D p, double v)
        {
            return new Point3D(p.X * v, p.Y * v, p.Z * v);
        }

        /// <summary>
        /// Divides the point3d indicated by the specified scale.
        /// </summary>
        public static Point3D operator /(Point3D v1, double v)
        {
            // v = 0 gives infinite components, and NaN where a component is 0.
            double inv = 1 / v;
            return new Point3D(v1.X * inv, v1.Y * inv, v1.Z * inv);
        }

        /// <summary>
        /// Returns the X, Y, and Z coordinate values for this instance.
        /// </summary>
        public override string ToString()
        {
            return ToString(-1);
        }

        /// <summary>
        /// Returns the X, Y, and Z coordinate values for this instance.
        /// </summary>
        /// <param name="decimalplaces">指浮点数标记后保留的位数，该参数不为负值时，有效</param>
        /// <param name="separator"></param>
        public string ToString(int decimalplaces, string separator = " ")
        {
            // Only 0 to 6 places are fixed. Negative or larger values fall back to the default
            // number format.
            switch (decimalplaces)
            {
                case 0:
                    return string.Format("{0:F0}{3}{1:F0}{3}{2:F0}", X, Y, Z, separator);
                case 1:
                    return string.Format("{0:F1}{3}{1:F1}{3}{2:F1}", X, Y, Z, separator);
                case 2:
                    return string.Format("{0:F2}{3}{1:F2}{3}{2:F2}", X, Y, Z, separator);
                case 3:
                    return string.Format("{0:F3}{3}{1:F3}{3}{2:F3}", X, Y, Z, separator);
                case 4:
                    return string.Format("{0:F4}{3}{1:F4}{3}{2:F4}", X, Y, Z, separator);
                case 5:
                    return string.Format("{0:F5}{3}{1:F5}{3}{2:F5}", X, Y, Z, separator);
                case 6:
                    return string.Format("{0:F6}{3}{1:F6}{3}{2:F6}", X, Y, Z, separator);
                default:
                    return string.Format("{0}{3}{1}{3}{2}", X, Y, Z, separator);
            }
        }

        public LightVector ToLightVector()
        {
            return new LightVector(X, Y, Z);
        }

        public static Point3D FromLightVector(LightVector v)
        {
            return new Point3D(v.X, v.Y, v.Z);
        }

        public override object Clone()
        {
            return new Point3D(X, Y, Z);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Written alongside the coordinates; the deserialising constructor below does not read
            // it.
            info.AddValue("FileVer", Helper.GetFileVersion());//添加数据版本号
            info.AddValue("x", X, typeof(double));
            info.AddValue("y", Y, typeof(double));
            info.AddValue("z", Z, typeof(double));
        }

        private Point3D(SerializationInfo info, StreamingContext context)
        {
            X = (double)info.GetValue("x", typeof(double));
            Y = (double)info.GetValue("y", typeof(double));
            Z = (double)info.GetValue("z", typeof(double));
        }
    }

    /// <summary>
    /// 在容差范围内比较两个Point3D是否相等。
    /// </summary>
    public class Point3DEqualityComparer : IEqualityComparer<Point3D>
    {
        public bool Equals(Point3D p1, Point3D p2)
        {
            return p1.Equal(p2);
        }

        public int GetHashCode(Point3D obj)
        {
            // A constant hash sends every point to Equals, so hashing never separates points that
            // Equal treats as matching. Equal is not transitive, so no finer hash would agree with
            // it.
            return 0;
        }
    }
}
