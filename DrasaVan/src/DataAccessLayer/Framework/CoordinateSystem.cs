/*
 * Describes a local coordinate system by an origin and three axis vectors, and turns it into a 4x4
 * matrix that maps points into that system. GetWorldUCS and Create build instances, and Create
 * derives the axes from a single normal. Matrix is rebuilt from the current origin and axes on
 * every read, so values assigned through the setters are reflected in the next read.
 */
using BridaNex;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace DrasaVan.DataAccessLayer.Framework
{
    public class CoordinateSystem
    {
        private Point3D origin;
        private Vector xAxis, yAxis, zAxis;
        Matrix matrix;

        public Point3D Origin
        {
            get { return this.origin; }
            set { this.origin = value; }
        }

        public Vector XAxis
        {
            get
            {
                return this.xAxis;
            }
            set
            {
                this.xAxis = value;
            }
        }

        public Vector YAxis
        {
            get
            {
                return this.yAxis;
            }
            set
            {
                this.yAxis = value;
            }
        }

        public Vector ZAxis
        {
            get { return this.zAxis; }
            set { this.zAxis = value; }
        }

        public static CoordinateSystem GetWorldUCS()
        {
            // A new instance is built on every call, so a caller can modify the result without
            // affecting other callers.
            return new CoordinateSystem()
            {
                origin = new Point3D(0, 0, 0),
                xAxis = new Vector(1, 0, 0),
                yAxis = new Vector(0, 1, 0),
                zAxis = new Vector(0, 0, 1)
            };
        }

        public static CoordinateSystem Create(Point3D origin, Vector normal)
        {
            // YAxis copies the normal, and XAxis starts as a second copy that rotateZ(−π/2) then
            // changes; building new vectors leaves the caller's normal untouched. ZAxis is fixed
            // to world Z whatever the normal is.
            Vector YAxis = new Vector(normal.X, normal.Y, normal.Z);
            Vector XAxis = new Vector(YAxis.X, YAxis.Y, YAxis.Z);
            XAxis.rotateZ(-Math.PI / 2);
            Vector ZAxis = new Vector(0, 0, 1);
            CoordinateSystem ucs = new CoordinateSystem()
            {
                Origin = new Point3D(origin.X, origin.Y, origin.Z),
                XAxis = XAxis,
                YAxis = YAxis,
                ZAxis = ZAxis
            };
            return ucs;
        }

        public Matrix Matrix
        {
            get
            {
                // Columns 0 to 2 hold the x, y and z axes, and row 3 is left for translation,
                // which matches a row-vector convention.
                matrix = new Matrix(4, 4);
                matrix[0, 0] = xAxis.X;
                matrix[0, 1] = yAxis.X;
                matrix[0, 2] = zAxis.X;
                matrix[0, 3] = 0;
                matrix[1, 0] = xAxis.Y;
                matrix[1, 1] = yAxis.Y;
                matrix[1, 2] = zAxis.Y;
                matrix[1, 3] = 0;
                matrix[2, 0] = xAxis.Z;
                matrix[2, 1] = yAxis.Z;
                matrix[2, 2] = zAxis.Z;
                matrix[2, 3] = 0;
                matrix[3, 0] = 0;
                matrix[3, 1] = 0;
                matrix[3, 2] = 0;
                matrix[3, 3] = 1;
                //translate
                Matrix translation = Matrix.Identity(4, 4);
                // The negated origin goes in row 3, and translation is multiplied first, so a row
                // vector p maps to the dot products of (p − origin) with each axis. For example,
                // with world axes and origin (1,2,3), the point (1,2,3) maps to (0,0,0).
                translation[3, 0] = -origin.X;
                translation[3, 1] = -origin.Y;
                translation[3, 2] = -origin.Z;
                matrix = translation * matrix;
                return matrix;
            }
        }

        public CoordinateSystem()
        {
            origin = new Point3D();
            xAxis = new Vector();
            yAxis = new Vector();
            zAxis = new Vector();
        }

        /// <summary>
        /// Stores the given origin and axes as they are, with no normalization or orthogonality
        /// check.
        /// </summary>
        public CoordinateSystem(Point3D origin, Vector x, Vector y, Vector z)
        {
            this.origin = origin;
            this.xAxis = x;
            this.yAxis = y;
            this.zAxis = z;
        }
    }
}
