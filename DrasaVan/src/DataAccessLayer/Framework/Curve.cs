/*
 * Holds the geometry of one curve: start, end and centre points, start and end angles, a normal,
 * and an optional list of sample points. Protobuf serializes the private fields directly, and the
 * ISerializable pair writes and reads them under matching string keys. Transfer and rotateZ mutate
 * these objects in place. BoundingBox.Create reads the start, end and sample points when sizing a
 * box.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable, ProtoContract]
    public class Curve : Entity, ISerializable
    {
        /// <summary>
        /// The tags sit on the backing fields, so protobuf bypasses the properties, which only pass
        /// values through.
        /// </summary>
        [ProtoMember(1)]
        private Point3D startPoint;

        [ProtoMember(2)]
        private Point3D endPoint;

        [ProtoMember(3)]
        private Point3D centerPoint;

        [ProtoMember(4)]
        private double startAngle;

        [ProtoMember(5)]
        private double endAngle;

        /// <summary>
        /// The normal is rotated with the points but is not translated; see Transfer.
        /// </summary>
        [ProtoMember(6)]
        private Vector normal;

        [ProtoMember(7)]
        private List<Point3D> samplePoints;

        #region --properties--

        public Point3D StartPoint
        {
            get { return this.startPoint; }
            set { this.startPoint = value; }
        }

        public Point3D EndPoint
        {
            get { return this.endPoint; }
            set { this.endPoint = value; }
        }

        public Point3D CenterPoint
        {
            get { return this.centerPoint; }
            set { this.centerPoint = value; }
        }

        public double StartAngle
        {
            get { return this.startAngle; }
            set { this.startAngle = value; }
        }

        public double EndAngle
        {
            get { return this.endAngle; }
            set { this.endAngle = value; }
        }

        public Vector Normal
        {
            get { return this.normal; }
            set { this.normal = value; }
        }

        /// <summary>
        /// This may be null; Transfer and rotateZ then return after moving only the fixed points.
        /// </summary>
        public List<Point3D> SamplePoints
        {
            get { return this.samplePoints; }
            set { this.samplePoints = value; }
        }

        #endregion

        #region --constructor--

        public Curve()
        {
        }

        #endregion

        #region --methods--

        /// <summary>
        /// A normal is a direction, and translation leaves directions unchanged, so only the points
        /// move here. Start, end and centre must be non-null, or this throws
        /// NullReferenceException.
        /// </summary>
        public override void Transfer(double x, double y, double z)
        {
            this.startPoint.Transfer(x, y, z);
            this.endPoint.Transfer(x, y, z);
            this.centerPoint.Transfer(x, y, z);

            if (this.samplePoints == null)
            {
                return;
            }

            foreach (var point3D in this.samplePoints)
            {
                point3D.Transfer(x, y, z);
            }
        }

        public override void rotateZ(double angle)
        {
            this.startPoint.rotateZ(angle);
            this.endPoint.rotateZ(angle);
            this.centerPoint.rotateZ(angle);
            // Rotation changes direction, so unlike Transfer this also turns the normal.
            this.normal.rotateZ(angle);

            if (this.samplePoints == null)
            {
                return;
            }

            foreach (var point3D in this.samplePoints)
            {
                point3D.rotateZ(angle);
            }
        }

        #endregion

        #region --Inteface Methods--

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // FileVer is written but never read back; the other keys must stay identical to those
            // read in the private constructor.
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("startPoint", this.startPoint, typeof (Point3D));
            info.AddValue("endPoint", this.endPoint, typeof (Point3D));
            info.AddValue("centerPoint", this.centerPoint, typeof (Point3D));
            info.AddValue("startAngle", this.startAngle, typeof (double));
            info.AddValue("endAngle", this.endAngle, typeof (double));
            info.AddValue("normal", this.normal, typeof (Vector));
            info.AddValue("samplePoints", this.samplePoints, typeof (List<Point3D>));
        }

        /// <summary>
        /// Called by the formatter; a key absent from the stream makes GetValue throw
        /// SerializationException.
        /// </summary>
        private Curve(SerializationInfo info, StreamingContext context)
        {
            this.startPoint = (Point3D) info.GetValue("startPoint", typeof (Point3D));
            this.endPoint = (Point3D) info.GetValue("endPoint", typeof (Point3D));
            this.centerPoint = (Point3D) info.GetValue("centerPoint", typeof (Point3D));
            this.startAngle = (double) info.GetValue("startAngle", typeof (double));
            this.endAngle = (double) info.GetValue("endAngle", typeof (double));
            this.normal = (Vector) info.GetValue("normal", typeof (Vector));
            this.samplePoints = (List<Point3D>) info.GetValue("samplePoints", typeof (List<Point3D>));
        }

        #endregion
    }
}
