using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MathNet.Numerics.LinearAlgebra;
using System.Runtime.Serialization;
using BridaNex;
using ProtoBuf;
using ProtoBuf.Serializers;
using static BridaNex.Helper;
using static System.Math;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Dreidimensionaler Vektor mit Point3D Operationen.
    /// </summary>
    [Serializable]
    [ProtoContract(AsReferenceDefault = true)]

    public class Vector : Entity , ISerializable
    {
        /// <summary>
        /// Maximale Toleranz bis zu welcher die Z-Achse des Vektors für Inklinationsberechnungen noch als 0 angesehen wird
        /// </summary>
        public static double InclinationTol = 1e-6;
        /// <summary>
        /// Tags 1 to 3 identify X, Y and Z in stored protobuf data, and renumbering them breaks
        /// reading existing data. With AsReferenceDefault, one instance referenced twice comes back
        /// as one shared object, so in-place changes reach every holder.
        /// </summary>
        [ProtoMember(1)]
        public double X { get; set; }
        [ProtoMember(2)]
        public double Y { get; set; }
        [ProtoMember(3)]
        public double Z { get; set; }

        /// <summary>
        /// Atan2 gives radians in (-π, π], counted from +X towards +Y. The zero vector gives 0.
        /// </summary>
        public double Angle2D {
            get
            {
                return Math.Atan2(Y,X);
            }
        }

        public double Length2D { 
            get
            {
                return Math.Sqrt(X*X+Y*Y);
            }
        }

        public double Length { 
            get
            {
                return Math.Sqrt(X * X + Y * Y + Z * Z);
            }
        }

        /// <summary>
        /// Initalisiert einen Vektor mit x=0, y=0 und Z=0
        /// </summary>
        public Vector() : base()
        {
        }

        /// <summary>
        /// Initalisiert einen Vektor mit den benutzerdefinierten Koordinaten.
        /// </summary>
        /// <param name="x">X-Wert</param>
        /// <param name="y">Y-Wert</param>
        /// <param name="z">Z-Wert</param>
        public Vector(double x, double y, double z) : base()
        {
            X = x;
            Y = y;
            Z = z;
        }
        /// <summary>
        /// Erstellt einen Vektor von Punkt p1 zu Punkt p2.
        /// </summary>
        /// <param name="p1">Startpunkt</param>
        /// <param name="p2">Endpunkt</param>
        public Vector(Point3D p1, Point3D p2) : base()
        {
            X = p2.X - p1.X;
            Y = p2.Y - p1.Y;
            Z = p2.Z - p1.Z;
        }

        public override object Clone()
        {
            return new Vector(this.X, this.Y, this.Z);
        }

        /// <summary>
        /// Normiert den Vektor. Das heißt der Vektor wird auf die Länge 1 skaliert (normiert).
        /// </summary>
        public void Normalize()
        {
            // There is no guard for zero length. 1/0 is infinity and 0 times infinity is NaN, so a
            // zero vector turns into NaN components without an exception. This changes the
            // instance in place.
            double factor = 1 / Math.Sqrt(this.X * X + Y * Y + Z * Z);
            this.X *= factor;
            this.Y *= factor;
            this.Z *= factor;
        }

        public LightVector ToLightVector()
        {
            return new LightVector(this.X, this.Y, this.Z);
        }
        public static Vector FromLightVector(LightVector v)
        {
            return new Vector(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Berechnet das Skalarprodukt aus vorliegenden Vektor mit dem Vektor v2.
        /// </summary>
        /// <param name="v2">Der 2. Operand beim Skalarprodukt.</param>
        /// <returns>Gibt das Skalarprodukt zurück.</returns>
        public double Dot(Vector v2)
        {
            return this.X * v2.X + this.Y * v2.Y + this.Z * v2.Z;
        }

        /// <summary>
        /// Berechnet den Kreuzproduktvektor aus vorliegenden Vektor mit dem Vektor v2.
        /// </summary>
        /// <param name="v2">Der 2. Operand beim Kreuzprodukt.</param>
        /// <returns>Gibt das Kreuzprodukt als Vektor zurück.</returns>
        public Vector Cross(Vector v2)
        {
            return new Vector(this.Y * v2.Z - this.Z * v2.Y,
                              this.Z * v2.X - this.X * v2.Z,
                              this.X * v2.Y - this.Y * v2.X);
        }

        /// <summary>
        /// Multipliziert einen Vektor mit einem konstantem Wert.
        /// </summary>
        /// <param name="k">Der konstante Wert</param>
        /// <returns>Neuer Vektor mit skaliertem Wert.</returns>
        public Vector Multiply(double k)
        {
            return new Vector(k * X, k * Y, k * Z);
        }

        /// <summary>
        /// Addiere einen Vektor hinzu.
        /// </summary>
        /// <param name="v">Der Vektor, welcher zu dem vorliegenden Vektor addiert werden soll.</param>
        /// <returns>Gibt den neuen Vektor zurück.</returns>
        public Vector Add(Vector v)
        {
            return new Vector(v.X + X, v.Y + Y, v.Z + Z);
        }

        /// <summary>
        /// This shifts the instance in place, unlike Add, which returns a new vector.
        /// </summary>
        public override void Transfer(double x, double y, double z)
        {
            this.X += x;
            this.Y += y;
            this.Z += z;
        }

        /// <summary>
        /// Treats the vector as a row vector multiplied from the left: new[i] = sum of
        /// old[j]*mat[j,i]. Only entries [0..2, 0..2] are read, so no translation is applied.
        /// </summary>
        public void Transform(Matrix mat)
        {
            // This copy lets the loop read the old components while the new ones are built.
            double[] arr_orig = new double[3] { X, Y, Z };
            double[] arr_new = new double[3];

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    arr_new[i] += arr_orig[j] * mat[j, i];
                }
            }
            X = arr_new[0];
            Y = arr_new[1];
            Z = arr_new[2];
        }

        public override bool isEqual(Entity v)
        {
            // v must be a Vector, since any other Entity throws InvalidCastException. Each axis is
            // checked on its own with inclusive bounds, so the matching region is a cube of edge
            // 2*Tolerance rather than a sphere.
            return (X >= ((Vector)v).X - Tolerance && X <= ((Vector)v).X + Tolerance &&
                    Y >= ((Vector)v).Y - Tolerance && Y <= ((Vector)v).Y + Tolerance &&
                    Z >= ((Vector)v).Z - Tolerance && Z <= ((Vector)v).Z + Tolerance);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // FileVer lets the deserializing constructor pick the field layout.
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("X", X, typeof(double));
            info.AddValue("Y", Y, typeof(double));
            info.AddValue("Z", Z, typeof(double));
        }

        private Vector(SerializationInfo info, StreamingContext context) : base()
        {
            // If FileVer is absent, GetValue throws and the catch keeps this default, which sends
            // such data to the older two-point layout.
            string fileVersion = "1.0.7.0";
            try
            {
                fileVersion = (string)info.GetValue("FileVer", typeof(String));
            }
            catch (Exception) { }

            if (Helper.CompareVer(fileVersion, "1.4.0.1") >= 0 )
            {
                X = (double)info.GetValue("X", typeof(double));
                Y = (double)info.GetValue("Y", typeof(double));
                Z = (double)info.GetValue("Z", typeof(double));
            }
            else
            {
                Point3D p2 = (Point3D)info.GetValue("p2", typeof(Point3D));
                Point3D p1 = (Point3D)info.GetValue("p1", typeof(Point3D));

                X = p2.X - p1.X;
                Y = p2.Y - p1.Y;
                Z = p2.Z - p1.Z;
            }
        }

        public override void rotateZ(double angle)
        {
            Point3D p = new Point3D(X, Y, Z);
            p.rotateZ(angle);
            X = p.X;
            Y = p.Y;
            Z = p.Z;
        }
        /// <summary>
        /// Prüft ob die Vektor vertikal ist.
        /// </summary>
        /// <param name="tol">Toleranz für Berechnungsungenauugkeiten</param>
        /// <returns></returns>
        public bool IsVertical(double tol)
        {
            // The bounds are strict, so Z exactly equal to tol fails. Only Z is tested, so any
            // vector in the XY plane passes, including the zero vector.
            return (-tol < Z && Z < tol);
        }
        /// <summary>
        /// Prüft ob der Vektor vertikal ist.
        /// </summary>
        /// <returns></returns>
        public bool IsVertical()
        {
            return IsVertical(InclinationTol);
        }
        /// <summary>
        /// Prüft ob der Vektor horizontal ist.
        /// </summary>
        /// <param name="tol">Toleranz für Berechnungsungenauugkeiten</param>
        /// <returns></returns>
        public bool IsHorizontal(double tol)

        {
            // Only X and Y are tested, so this holds for vectors along ±Z. The zero vector passes
            // both this and IsVertical.
            return (-tol < X && X < tol && -tol < Y && Y < tol);

        }
        /// <summary>
        /// Prüft ob der Vektor horizontal ist.
        /// </summary>
        /// <returns></returns>
        public bool IsHorizontal()
        {
            return IsHorizontal(InclinationTol);
        }
        /// <summary>
        ///  Prüft ob der Vektor eine schräge Richtung hat.
        /// </summary>
        /// <returns></returns>
        public bool IsSlope()
        {
            // A slope needs both an XY part and a Z part beyond InclinationTol. The zero vector
            // counts as horizontal and vertical, so it is never a slope.
            return (!IsVertical() && !IsHorizontal());
        }
        /// <summary>
        /// Prüft anhand der Z-Inklination des Vektors ob der Vektor ignoriert werdne soll.
        /// </summary>
        /// <param name="orientations">FaceType[Flags]</param>
        /// <returns></returns>
        public bool Ignore(List<FaceType> orientations)
        {
            // A list without elements ignores nothing.
            if (!orientations.HasElement())
                return false;

            // Returns true at the first matching FaceType, so list order does not change the
            // result.
            foreach (FaceType o in orientations)
            {
                
                // Horizontal vectors are checked only against Upper and Lower. Upper drops
                // downward ones and Lower drops upward ones, while the zero vector is dropped by
                // neither.
                if (IsHorizontal())
                {

                    if (o == FaceType.Upper && Z < 0)
                        return true;
                    else if (o == FaceType.Lower && Z > 0)
                        return true;

                }
                else
                {
                    // This is reached only for vectors that are not horizontal, so Vertical here
                    // covers vectors in the XY plane.
                    if (o == FaceType.Vertical && IsVertical())
                        return true;
                    
                    // Left drops downward slopes, Right drops upward slopes, and Slope drops every
                    // slope.
                    if (IsSlope())
                    {
                        if (o == FaceType.Left && Z < 0)
                            return true;
                        if (o == FaceType.Right && Z > 0)
                            return true;
                        if (o == FaceType.Slope)
                            return true;

                        
                    }

                }


            }

            return false;

        }

        /// <summary>
        /// Ermittelt den Winkel in der XY-FLächen zur Y-Achse
        /// </summary>
        /// <returns>Der Winkel im Bogenmaß</returns>
        public double GetXY90AngleFrom()
        {
            // The result is the angle clockwise from +Y in (-180°, 180°], returned in radians.
            // (1,0) gives 90°, (0,1) gives 0°, (-1,0) gives -90°, (0,-1) gives 180°, and the zero
            // vector gives 0.
            double ang = 0;
            double angDegree = Helper.ToDegree(System.Math.Atan2(this.Y, this.X));

            if (this.X > 0 && isZero(this.Y))
            {
                ang = Helper.ToRadian(90);
            }
            else if (this.X < 0 && isZero(this.Y))
            {
                ang = Helper.ToRadian(-90);
            }
            else if (isZero(this.X) && this.Y > 0)
            {
                ang = Helper.ToRadian(0);
            }
            else if (isZero(this.X) && this.Y < 0)
            {
                ang = Helper.ToRadian(180);
            }

            //Winkel zur Y-Achse
            if (this.X > 0 && this.Y > 0)
            {
                // The quadrant cases use strict signs and overwrite the axis results when a
                // near-zero component is not exactly zero. (1,1): 90 - 45 = 45°. (-1,1): 90 - 135
                // = -45°.
                ang = Helper.ToRadian(90 - angDegree);
            }
            else if (this.X < 0 && this.Y > 0)
            {
                ang = Helper.ToRadian(90 - angDegree);
            }
            else if (this.X < 0 && this.Y < 0)
            {
                // Atan2 lies in (-180°, -90°) here. For (-1,-1): |-135| - 270 = -135°.
                ang = Helper.ToRadian((Math.Abs(angDegree) - 270));
            }
            else if (this.X > 0 && this.Y < 0)
            {
                // Atan2 lies in (-90°, 0°) here. For (1,-1): |-45| + 90 = 135°.
                ang = Helper.ToRadian(Math.Abs(angDegree) + 90);
            }

            return ang;
        }

        public override string ToString()
        {
            return String.Format("{0} {1} {2}", X, Y, Z);
        }
    }

    [Serializable]
    [ProtoContract]
    public struct LightVector4
    {
        /// <summary>
        /// W is tag 1 and Z is tag 4, and these numbers fix the stored layout.
        /// </summary>
        [ProtoMember(1)]
        public double W;
        [ProtoMember(2)]
        public double X;
        [ProtoMember(3)]
        public double Y;
        [ProtoMember(4)]
        public double Z;
        public LightVector4(double w, double x, double y, double z)
        {
            this.W = w;
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
        public LightVector4(double w, LightVector lightVector)
        {
            this.W = w;
            this.X = lightVector.X;
            this.Y = lightVector.Y;
            this.Z = lightVector.Z;
        }
        public LightVector4(double v)
        {
            this.W = v;
            this.X = v;
            this.Y = v;
            this.Z = v;
        }
        public static LightVector4 operator +(LightVector4 left, LightVector4 right) => new LightVector4(left.W + right.W, left.X + right.X, left.Y + right.Y,
                                                                                                         left.Z + right.Z);
        /// <summary>
        /// Scales all four components, W included.
        /// </summary>
        public static LightVector4 operator *(LightVector4 left, double v) => new LightVector4(left.W * v, left.X * v, left.Y * v, left.Z * v);
    }

    public class LightVectorEqualityComparer : IEqualityComparer<LightVector>
    {
        double tolerance;

        public LightVectorEqualityComparer(double tol) => tolerance = tol;
        /// <summary>
        /// Compares directions only. Both vectors are normalized, and the angle in radians between
        /// them is checked against tolerance. Opposite directions are π apart, so they never match
        /// for a tolerance below π.
        /// </summary>
        public bool Equals(LightVector v1, LightVector v2)
        {
            v1.Normalize();
            v2.Normalize();
            return Math.Acos(Helper.Clamp(v1.Dot(v2), -1, 1)) <= tolerance;
        }
        /// <summary>
        /// A constant hash puts every vector in one bucket, so hashed lookups compare against all
        /// entries. Any other hash would have to agree for all vectors within tolerance of each
        /// other.
        /// </summary>
        public int GetHashCode(LightVector obj) => 0;
    }
}
