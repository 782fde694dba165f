/*
 * Wraps a Point3D with an optional normal and per-vertex result values, exposing the point's
 * coordinates as X, Y and Z. Protobuf stores the point, normal and results, while the
 * ISerializable path stores only the point. Moves and rotations act on the point alone.
 */
using System;
using System.Runtime.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable, ProtoContract(AsReferenceDefault = true)]
    public class Vertex : Entity, ISerializable
    {
        /// <summary>
        /// The coordinates are read through Point, so they throw when Point is null.
        /// </summary>
        public double X
        {
            get { return Point.X; }
        }

        public double Y
        {
            get { return Point.Y; }
        }

        public double Z
        {
            get { return Point.Z; }
        }


        [ProtoMember(1)]
        public Point3D Point { get; set; }

        [ProtoMember(2)]
        public LightVector Normal;

        [ProtoMember(3)]
        public double[] Results { get; set; }

        #region --Constructors--
        public Vertex()
        {
        }

        /// <summary>
        /// Construct a new Vertex with x,y and z co-ordinates
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        public Vertex(double x, double y, double z)
        {
            Point = new Point3D(x, y, z);
        }

        /// <summary>
        /// Construct a new Vertex with a Point
        /// </summary>
        /// <param name="p">A Point</param>
        public Vertex(Point3D p)
        {
            // The point is stored by reference, so Transfer and rotateZ also change a Point3D the
            // caller still holds.
            Point = p;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">3d point</param>
        /// <param name="n">3d vector normal</param>
        public Vertex(Point3D p, LightVector n)
        {
            Point = p;
            Normal = n;
        }
        #endregion

        #region --Methods--

        public override void Transfer(double x, double y, double z)
        {
            Point.Transfer(x, y, z);
        }

        public override void rotateZ(double angle)
        {
            Point.rotateZ(angle);
        }

        public override object Clone()
        {
            // Copies Id and a clone of Point only; Normal and Results are left unset in the copy.
            return new Vertex
            {
                Id = this.Id,
                Point = Point == null ? null : Point.Clone() as Point3D
            };
        }
        #endregion


        #region --interface methods--

        /// <summary>
        /// Only the point and FileVer are written, so Normal and Results do not survive this path.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("point", Point, typeof(Point3D));
        }

        public Vertex(SerializationInfo info, StreamingContext context)
        {
            // Reads back just the point; FileVer is ignored.
            Point = (Point3D)info.GetValue("point", typeof(Point3D));
        }
        #endregion
    }
}
