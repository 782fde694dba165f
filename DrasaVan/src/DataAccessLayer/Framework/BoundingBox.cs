/*
 * Represents a box as a list of corner points, which both protobuf and the ISerializable path
 * persist. The static builders scan points for their extremes and emit four corners, with the
 * minimum at index 0 and the maximum at index 2. The constructors accept two, eight or any number
 * of corners. BottomLeft and TopRight rely on that ordering, and Transfer and rotateZ move each
 * stored Point3D in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable, ProtoContract]
    public class BoundingBox : Entity, ISerializable
    {
        [ProtoMember(1)]
        public List<Point3D> Corners { get; set; }

        public Point3D BottomLeft => this.Corners[0];

        /// <summary>
        /// Two-corner boxes keep the maximum at index 1, and boxes from Create or Create2D keep it
        /// at index 2; for the eight-corner constructor this is simply whatever corner2 was.
        /// </summary>
        public Point3D TopRight => this.Corners.Count > 2 
            ? this.Corners[2] 
            : this.Corners[1];

        #region --Constructors--
        public BoundingBox()
        {
        }

        public BoundingBox(Point3D min, Point3D max)
        {
            Corners = new List<Point3D> {min, max};
        }

        public BoundingBox(List<Point3D> corners)
        {
            // The caller's list is stored by reference, so later edits to that list change this
            // box.
            Corners = corners;
        }

        public BoundingBox(Point3D corner0, Point3D corner1, Point3D corner2, Point3D corner3,
            Point3D corner4, Point3D corner5, Point3D corner6, Point3D corner7)
        {
            Corners = new List<Point3D>();
            Corners.Add(corner0);
            Corners.Add(corner1);
            Corners.Add(corner2);
            Corners.Add(corner3);
            Corners.Add(corner4);
            Corners.Add(corner5);
            Corners.Add(corner6);
            Corners.Add(corner7);
        }


        #endregion

        #region --methods--

        public override void Transfer(double x, double y, double z)
        {
            // Points are mutated, not replaced, so any Point3D shared with other objects moves as
            // well.
            foreach (var point3D in Corners)
            {
                point3D.Transfer(x, y, z);
            }
        }

        public override void rotateZ(double angle)
        {
            foreach (var point3D in Corners)
            {
                point3D.rotateZ(angle);
            }
        }

        #endregion

        #region --interface methods--

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // FileVer is written, but the deserializing constructor reads back only the corners.
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("corners", Corners, typeof(List<Point3D>));
        }

        private BoundingBox(SerializationInfo info, StreamingContext context)
        {
            Corners = (List<Point3D>)info.GetValue("corners", typeof(List<Point3D>));
        }
        #endregion


        public static BoundingBox Create2D(List<Point3D> vertecies)
        {
            if (vertecies.HasNoElement()) return null;

            // Seeding with the extreme double values lets the first point set all four bounds.
            double minX = double.MaxValue,
                   minY = double.MaxValue;

            double maxX = double.MinValue, maxY = double.MinValue;

            foreach (var pt in vertecies)
            {
                minX = Math.Min(minX, pt.X);
                minY = Math.Min(minY, pt.Y);

                maxX = Math.Max(maxX, pt.X);
                maxY = Math.Max(maxY, pt.Y);
            }

            // Z is dropped, and the corners run from the minimum through (minX,maxY) and the
            // maximum to (maxX,minY): points (1,5) and (4,2) give (1,2), (1,5), (4,5), (4,2).
            var bb = new BoundingBox();
            bb.Corners = new List<Point3D>();
            bb.Corners.Add(new Point3D(minX, minY, 0));
            bb.Corners.Add(new Point3D(minX, maxY, 0));
            bb.Corners.Add(new Point3D(maxX, maxY, 0));
            bb.Corners.Add(new Point3D(maxX, minY, 0));
            return bb;
        }

        public static BoundingBox Create(List<Point3D> vertecies, List<Curve> curves)
        {
            if (vertecies.HasNoElement()) return null;

            // Bounds start at the first vertex; curve points are appended afterwards, so they can
            // only widen the box.
            double minX = vertecies[0].X,
                   minY = vertecies[0].Y,
                   minZ = vertecies[0].Z;

            double maxX = vertecies[0].X,
                   maxY = vertecies[0].Y,
                   maxZ = vertecies[0].Z;

            var listOfVertecies = new List<Point3D>();

            foreach (var pt in vertecies)
            {
                listOfVertecies.Add(pt);
            }

            // A null curve list is allowed; each curve adds its start point, end point and every
            // sample point.
            if (curves != null)
            {
                foreach (var crv in curves)
                {
                    listOfVertecies.Add(crv.StartPoint);
                    listOfVertecies.Add(crv.EndPoint);

                    foreach (Point3D pt in crv.SamplePoints)
                    {
                        listOfVertecies.Add(pt);
                    }
                }
            }

            foreach (Point3D pt in listOfVertecies)
            {
                if (pt.X < minX)
                    minX = pt.X;

                if (pt.Y < minY)
                    minY = pt.Y;

                if (pt.Z < minZ)
                    minZ = pt.Z;

                if (pt.X > maxX)
                    maxX = pt.X;

                if (pt.Y > maxY)
                    maxY = pt.Y;

                if (pt.Z > maxZ)
                    maxZ = pt.Z;
            }

            var bb = new BoundingBox();
            bb.Corners = new List<Point3D>();
            // Only four corners are kept, with Z tied to Y: corner 1 pairs maxY with maxZ and
            // corner 3 pairs minY with minZ, so only corners 0 and 2 hold the full minimum and
            // maximum. Example: (0,0,0) and (2,3,5) give (0,0,0), (0,3,5), (2,3,5), (2,0,0).
            bb.Corners.Add(new Point3D(minX, minY, minZ));
            bb.Corners.Add(new Point3D(minX, maxY, maxZ));
            bb.Corners.Add(new Point3D(maxX, maxY, maxZ));
            bb.Corners.Add(new Point3D(maxX, minY, minZ));
            return bb;
        }

    }


}
