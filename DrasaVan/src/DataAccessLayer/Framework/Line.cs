/*
 * Represents a line segment between two Point3D endpoints that can be serialized both through
 * protobuf member tags and through the ISerializable path. It computes lengths, the midpoint and
 * points at given distances along the segment, and tests points against it using the Tolerance
 * member. Intersect2D runs a planar segment–segment intersection that relies on the padded Left,
 * Right, Top and Bottom bounds below. Transfer and rotateZ pass each movement on to both
 * endpoints.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;
using BridaNex;

namespace  DrasaVan.DataAccessLayer.Framework
{
    [Serializable()]
    [ProtoContract]
    public class Line:Entity,ISerializable
    {
        /// <summary>
        /// Tags 1 and 2 identify the fields in protobuf data, so renumbering them stops existing
        /// data from reading back.
        /// </summary>
        [ProtoMember(1)]
        private Point3D startPoint;
        [ProtoMember(2)]
        private Point3D endPoint;
        public Point3D StartPoint
        {
            get { return this.startPoint; }
            set
            {
                this.startPoint = value;
            }
        }
        public Point3D EndPoint
        {
            get { return this.endPoint; }
            set
            {
                this.endPoint = value;
            }
        }

        public double Length
        {
            get 
            {
                // Full Euclidean distance; for example, (0,0,0) to (3,4,12) gives 13.
                return Math.Sqrt(Math.Pow(this.endPoint.X - this.startPoint.X, 2) + Math.Pow(this.endPoint.Y - this.startPoint.Y, 2) + Math.Pow(this.endPoint.Z - this.startPoint.Z, 2));
            }
        }

        public double Length2D
        {
            get
            {
                // Ignores Z, so the same example gives 5.
                return Math.Sqrt(Math.Pow(this.endPoint.X - this.startPoint.X, 2) + Math.Pow(this.endPoint.Y - this.startPoint.Y, 2));
            }
        }

        /// <summary>
        /// Leaves both endpoints null, and the geometry members dereference them, so set both
        /// before use.
        /// </summary>
        public Line() { }

        /// <summary>
        /// Stores the given references as they are, without copying them.
        /// </summary>
        public Line(Point3D startPoint, Point3D endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public override object Clone()
        {
            // Builds new Point3D instances so the clone shares no endpoint object with this line;
            // a null endpoint stays null.
            return new Line(this.startPoint == null ? null : new Point3D(this.startPoint.X, this.startPoint.Y, this.startPoint.Z),
                this.endPoint == null ? null : new Point3D(this.endPoint.X, this.endPoint.Y, this.endPoint.Z));
        }

        public Point3D MidPoint
        {
            get
            {
                return new Point3D((this.endPoint.X + startPoint.X) / 2, (this.endPoint.Y + startPoint.Y) / 2, (endPoint.Z + startPoint.Z) / 2);
            }
        }


        public bool IsOn(Point3D p)
        {
            // XY cross product of (p − start) and (end − start). Because it is not divided by the
            // length, the tolerance scales with the segment; for (0,0)–(10,0) and p=(5,0.1) the
            // value is 1.
            if((Math.Abs((p.Y - startPoint.Y) * (endPoint.X - startPoint.X) - (endPoint.Y - startPoint.Y) * (p.X - startPoint.X)))<= Tolerance)
           {
               if( IsOnBoundry(p))
                return true;
           }
            return false;
        }

        public bool IsOnBoundry(Point3D p)
        {
            // Checks both endpoint orderings, so direction does not matter; Z is not tested.
            bool xPosIn = (p.X >= startPoint.X - Tolerance && p.X <= endPoint.X + Tolerance) || (p.X >= endPoint.X - Tolerance && p.X <= startPoint.X + Tolerance);
            bool yPosIn = (p.Y >= startPoint.Y - Tolerance && p.Y <= endPoint.Y + Tolerance) || (p.Y >= endPoint.Y - Tolerance && p.Y <= startPoint.Y + Tolerance);            
            return xPosIn && yPosIn;
        }

        public Point3D GetPointAlongTheLine(double distance)
        {
            // Normalizes by the XY length only, so Z in the result is left at its default. For
            // (0,0)–(3,4) and distance 10 the result is (6,8). If start and end share X and Y, l
            // is zero and the coordinates become non-finite.
            Vector v = new Vector(this.startPoint, this.endPoint);
            double l = v.Length2D;
            v.X = v.X / l; v.Y = v.Y / l;
            return new Point3D() { X = this.startPoint.X + v.X * distance, Y = this.startPoint.Y + v.Y * distance };
        }


        public Point3D GetPointAlongTheLine3D(double distance)
        {
            // Uses the full 3D direction; a negative distance gives a point behind the start.
            Vector v = new Vector(this.startPoint, this.endPoint);
            v.Normalize();
            return new Point3D() { X = this.startPoint.X + v.X * distance, Y = this.startPoint.Y + v.Y * distance, Z = this.startPoint.Z + v.Z * distance };
        }

        public List<Point3D> GetPointsAlongTheLine(double step)
        {
            // A step that isZero accepts returns null rather than an empty list.
            if (isZero(step)) return null;
            Vector v = new Vector(this.startPoint, this.endPoint);
            v.Normalize();
            List<Point3D> pList = new List<Point3D>();
            double len = this.Length;
            double d = step;
            // Sampling starts at one step, so the start point is never included. For a length of
            // 10 and a step of 3 it yields distances 3, 6 and 9.
            while (d <= len)
            {
                Point3D p = new Point3D();
                p.X = this.startPoint.X + v.X * d;
                p.Y = this.startPoint.Y + v.Y * d;
                p.Z = this.startPoint.Z + v.Z * d;
                d += step;
                pList.Add(p);
            }
            return pList;
        }

        public override void Transfer(double x, double y, double z)
        {
            this.startPoint.Transfer(x, y, z);
            this.endPoint.Transfer(x, y, z);
        }

        public override void rotateZ(double angle)
        {
            this.startPoint.rotateZ(angle);
            this.endPoint.rotateZ(angle);
        }

        #region 二维求交算法
        public bool Intersect2D(Line l, out Point3D interesectPoint)
        {
            interesectPoint = null;
            // Quick rejection when the padded bounding boxes do not overlap.
            if (Left() > l.Right() || Right() < l.Left() || Top() < l.Bottom() || Bottom() > l.Top())
                return false;
            // XY cross product of the two directions; near zero means parallel or collinear
            // segments, which report no intersection even when they overlap.
            double d = (l.EndPoint.X - l.StartPoint.X) * (this.endPoint.Y - this.startPoint.Y) + (l.EndPoint.Y - l.StartPoint.Y) * (this.startPoint.X - this.endPoint.X);
            if (d > -0.00001 && d < 0.00001)
                return false;
            // u is the parameter along l. For this=(0,0)–(2,2) and l=(0,2)–(2,0), d=8 and u=0.5,
            // giving (1,1).
            double u = ((this.startPoint.X - l.StartPoint.X) * (this.endPoint.Y - this.startPoint.Y) +
                (this.startPoint.Y - l.StartPoint.Y) * (this.startPoint.X - this.endPoint.X)) / d;

            interesectPoint = new Point3D(l.StartPoint.X + (l.EndPoint.X - l.StartPoint.X) * u,
                              l.StartPoint.Y + (l.EndPoint.Y - l.StartPoint.Y) * u, 0);
            // The out point keeps the computed value even when this returns false.
            if (interesectPoint.X < Left() || interesectPoint.X > Right() || interesectPoint.X < l.Left() || interesectPoint.X > l.Right())
                return false;
            if (interesectPoint.Y < Bottom() || interesectPoint.Y > Top() || interesectPoint.Y < l.Bottom() || interesectPoint.Y > l.Top())
                return false;

            return true;
        }
        /// <summary>
        /// Left, Right, Top and Bottom return the min or max coordinate widened by 0.00001 to
        /// absorb rounding.
        /// </summary>
        private double Left()
        {
            if (startPoint.X > EndPoint.X)
                return EndPoint.X - 0.00001;
            else
                return startPoint.X - 0.00001;
        }
        private double Right()
        {
            if (startPoint.X < EndPoint.X)
                return EndPoint.X + 0.00001;
            else
                return startPoint.X + 0.00001;
        }
        private double Top()
        {
            if (startPoint.Y < EndPoint.Y)
                return EndPoint.Y + 0.00001;
            else
                return startPoint.Y + 0.00001;
        }
        private double Bottom()
        {
            if (startPoint.Y > EndPoint.Y)
                return EndPoint.Y - 0.00001;
            else
                return startPoint.Y - 0.00001;
        }
        #endregion

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // FileVer is written but the deserializing constructor never reads it.
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("startPoint", startPoint, typeof(Point3D));
            info.AddValue("endPoint", endPoint, typeof(Point3D));
        }

        /// <summary>
        /// Constructor used by ISerializable deserialization; it restores only the two endpoints.
        /// </summary>
        private Line(SerializationInfo info, StreamingContext context)
        {
            this.startPoint = (Point3D)info.GetValue("startPoint", typeof(Point3D));
            this.endPoint = (Point3D)info.GetValue("endPoint", typeof(Point3D));

        }
    }
    
       
}
