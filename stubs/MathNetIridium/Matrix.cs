// Stand-in for the MathNet Iridium Matrix class (non-generic, MathNet.Numerics.LinearAlgebra)
// that the project's geometry calls: called members only; the arithmetic is done by the
// MathNet.Numerics package.
using M = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace MathNet.Numerics.LinearAlgebra
{
    public class Matrix
    {
        private readonly M m;

        private Matrix(M inner) { m = inner; }

        /// <summary>A zero matrix of the given size.</summary>
        public Matrix(int rows, int columns) { m = M.Build.Dense(rows, columns); }

        public Matrix(double[,] values) { m = M.Build.DenseOfArray(values); }

        public static Matrix Create(double[,] values) { return new Matrix(values); }

        public static Matrix Identity(int rows, int columns) { return new Matrix(M.Build.DenseIdentity(rows, columns)); }

        public double this[int row, int column]
        {
            get { return m[row, column]; }
            set { m[row, column] = value; }
        }

        public Matrix Multiply(Matrix other) { return new Matrix(m * other.m); }

        public static Matrix operator *(Matrix a, Matrix b) { return a.Multiply(b); }

        public Matrix Inverse() { return new Matrix(m.Inverse()); }
    }
}
