using System;
using MathNet.Numerics.LinearAlgebra;

namespace DrasaVan.DataAccessLayer.Framework
{
    public static class MatrixExtensions
    {
        /// <summary>
        /// Rotates homogeneous column vectors (a 4-row matrix) about the Z axis by angle radians,
        /// counter-clockwise seen from +Z.
        /// </summary>
        public static Matrix RotateZ(this Matrix columns, double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            var rot = Matrix.Create(new double[,] { { c, -s, 0, 0 }, { s, c, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } });
            return rot * columns;
        }
    }
}
