/*
 * Base class for geometric entities, which registers its subtypes with protobuf-net under tags 101
 * and 133 to 140 and serializes instances as references. Id is the only protobuf member, so Color
 * and Tag are not written by protobuf. The virtual members do nothing or return defaults until
 * subclasses override them. The static helpers compare doubles against one shared Tolerance.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;
using System.Drawing;
using MathNet.Numerics.LinearAlgebra;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(101, typeof(Face))]
    [ProtoInclude(133, typeof(ComputableEntity))]
    [ProtoInclude(134, typeof(Mesh))]
    [ProtoInclude(135, typeof(Point3D))]
    [ProtoInclude(136, typeof(Line))]
    [ProtoInclude(137, typeof(Vector))]
    [ProtoInclude(138, typeof(Vertex))]
    [ProtoInclude(139, typeof(BoundingBox))]
    [ProtoInclude(140, typeof(Curve))]
    [Serializable()]
    public class Entity: ICloneable,ISerializable
    {
        [ProtoMember(1)]
        public ID Id { get; set; }

        public System.Drawing.Color Color { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Every comparison helper reads this one static field, so changing it changes the results
        /// of all of them.
        /// </summary>
        public static double Tolerance = 0.000001;

        public virtual void Transfer(double x, double y, double z) { }

        //rotate about z axis
        public virtual void rotateZ(double angle) { }

        /// <summary>
        /// The base version returns false even when an entity is compared with itself.
        /// </summary>
        public virtual bool isEqual(Entity entity) { return false; }

        public virtual object Clone()
        {
            return null;
        }

        public static bool isZero(double n)
        {
            return (n > -Tolerance && n < Tolerance);
        }

        /// <summary>
        /// The interval is open, so a difference of exactly Tolerance counts as unequal. IsNotEqual
        /// returns the exact opposite result for every input.
        /// </summary>
        public static bool IsEqual(double a, double b)
        {
            double tol = a - b;
            return (tol > -Tolerance && tol < Tolerance);
        }

        public static bool IsNotEqual(double a, double b)
        {
            double tol = a - b;
            return (tol <= -Tolerance || tol >= Tolerance);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
