using System;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// 4x4 matrix of the cameras, applied to column vectors: A * B applies B first. m[row, col].
    /// </summary>
    [Serializable]
    public class Mat4
    {
        private readonly double[,] m = new double[4, 4];

        public static Mat4 Identity()
        {
            var r = new Mat4();
            for (int i = 0; i < 4; i++) r.m[i, i] = 1;
            return r;
        }

        /// <summary>
        /// Rows 0..2 are the three axes and the last column the translation, so a point maps to
        /// (row0 . p + t.X, row1 . p + t.Y, row2 . p + t.Z).
        /// </summary>
        public static Mat4 Create(LightVector translation, LightVector row0, LightVector row1, LightVector row2)
        {
            var r = Identity();
            LightVector[] rows = { row0, row1, row2 };
            for (int i = 0; i < 3; i++)
            {
                r.m[i, 0] = rows[i].X;
                r.m[i, 1] = rows[i].Y;
                r.m[i, 2] = rows[i].Z;
                r.m[i, 3] = translation[i];
            }
            return r;
        }

        public static Mat4 Scale(LightVector s)
        {
            var r = Identity();
            r.m[0, 0] = s.X;
            r.m[1, 1] = s.Y;
            r.m[2, 2] = s.Z;
            return r;
        }

        public static Mat4 Translate(LightVector t)
        {
            var r = Identity();
            r.m[0, 3] = t.X;
            r.m[1, 3] = t.Y;
            r.m[2, 3] = t.Z;
            return r;
        }

        /// <summary>
        /// Perspective projection for a camera looking down -Z; fov is the full horizontal angle
        /// in degrees. Depths -near..-far map to -1..1 after the division by w; Y is turned over, so
        /// raster row 0 is the top of the view, as the image film, the fisheye and the view crop lay it.
        /// </summary>
        public static Mat4 Perspective(double fov, double near, double far)
        {
            double f = 1.0 / Math.Tan(fov * Math.PI / 360.0);
            double d = 1.0 / (near - far);
            var r = new Mat4();
            r.m[0, 0] = f;
            r.m[1, 1] = -f;
            r.m[2, 2] = (near + far) * d;
            r.m[2, 3] = 2.0 * near * far * d;
            r.m[3, 2] = -1.0;
            return r;
        }

        public static Mat4 operator *(Mat4 a, Mat4 b)
        {
            var r = new Mat4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a.m[i, k] * b.m[k, j];
                    r.m[i, j] = s;
                }
            return r;
        }

        /// <summary>Point with w = 1, divided by the resulting w.</summary>
        public LightVector TransformPoint(LightVector p)
        {
            double w = m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3];
            var r = new LightVector(
                m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
                m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
                m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);
            return w != 0 && w != 1 ? r / w : r;
        }

        /// <summary>Direction: the upper 3x3 only, no translation.</summary>
        public LightVector TransformVec3(LightVector v)
        {
            return new LightVector(
                m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
                m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
                m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
        }

        /// <summary>Inverse by Gauss-Jordan elimination; a singular matrix gives all zeros.</summary>
        public static Mat4 Invert(Mat4 a)
        {
            var t = (double[,])a.m.Clone();
            var r = Identity();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++)
                    if (Math.Abs(t[i, c]) > Math.Abs(t[p, c])) p = i;
                if (Math.Abs(t[p, c]) < 1e-300) return new Mat4();
                for (int j = 0; j < 4; j++)
                {
                    double x = t[c, j]; t[c, j] = t[p, j]; t[p, j] = x;
                    x = r.m[c, j]; r.m[c, j] = r.m[p, j]; r.m[p, j] = x;
                }
                double inv = 1.0 / t[c, c];
                for (int j = 0; j < 4; j++) { t[c, j] *= inv; r.m[c, j] *= inv; }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    double f = t[i, c];
                    if (f == 0) continue;
                    for (int j = 0; j < 4; j++) { t[i, j] -= f * t[c, j]; r.m[i, j] -= f * r.m[c, j]; }
                }
            }
            return r;
        }
    }
}
