/*
 * Produces low-discrepancy numbers in (0, 1) as radical inverses of a running counter, which is
 * the van der Corput sequence. One stream uses the base given to the constructor and is served
 * through NextDouble, and a second stream is fixed at base 3. Each stream keeps its own counter
 * starting at 1, so pairing calls to both gives two-dimensional Halton points when the bases are
 * coprime.
 */
using System;
using MathNet.Numerics.LinearAlgebra.Double;

namespace DrasaVan.BusinessLayer
{
    public class QuasiRandom : Random
    {
        #region Attributes
        private Int32 primeBase2;
        private Double invPrimeBase2;
        private Int32 counter2;
        private Int32 primeBase3;
        private Double invPrimeBase3;
        private Int32 counter3;
        #endregion
        #region Constructor1
        public QuasiRandom(Int32 primeBase)
        {
            primeBase2 = primeBase;
            invPrimeBase2 = 1.0 / primeBase2;
            counter2 = 1;
            primeBase3 = 3;
            invPrimeBase3 = 1.0 / primeBase3;
            counter3 = 1;
        }
        #endregion
        #region Constructor2
        public QuasiRandom(int basePrime, Int32 seed)
        {

            primeBase2 = basePrime;
            invPrimeBase2 = 1.0 / primeBase2;
            counter2 = 1;
            primeBase3 = 3;
            invPrimeBase3 = 1.0 / primeBase3;
            counter3 = 1;

        }
        #endregion
        #region NextDouble
        public override double NextDouble()
        {
            return NextDouble2();
        }
        #endregion
        #region NextDouble2
        public Double NextDouble2()
        {
            try
            {
                Double x = counter2;
                Double result = 0.0;
                Double factor = 1.0;
                // Each digit of the counter in the chosen base is mirrored behind the point; in
                // base 2, counters 1, 2 and 3 give 0.5, 0.25 and 0.5 + 0.25 = 0.75. The loop ends
                // only once the floored division brings x to 0, which needs a base of at least 2.
                while (x > 0.0)
                {
                    factor *= invPrimeBase2;
                    result += factor * (x % primeBase2);
                    x = Math.Floor(x * invPrimeBase2);
                }
                counter2++;
                return result;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion
        #region NextDouble3
        /// <summary>
        /// Uses the same digit reversal in base 3: counters 1, 2 and 3 give 1/3, 2/3 and 1/9.
        /// </summary>
        public Double NextDouble3()
        {
            try
            {
                Double x = counter3;
                Double result = 0.0;
                Double factor = 1.0;
                while (x > 0.0)
                {
                    factor *= invPrimeBase3;
                    result += factor * (x % primeBase3);
                    x = Math.Floor(x * invPrimeBase3);
                }
                counter3++;
                return result;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion

    }
}
