/*
 * Overcast sky whose luminance rises from a third of ZenithRadiance at the horizon to the full
 * value at the zenith, following (1 + 2 sin va) / 3, with CalcMax giving a closed form in the
 * angle S.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.DiagramType
{
    internal class ObliqueOvercast : ObliqueUniform
    {
        public override double MaxFactor
        {
            get { return 50.0; }
        }


        public ObliqueOvercast(int width, int height) : base(width, height)
        {
            DiagramType = Helper.Diagram_Type.OBLIQUE_OVERCAST;
        }

        public override double Max
        {
            get
            {
                return ZenithRadiance * 2.443460952792061; //**empirical factor
            }
        }

        /// <summary>
        /// At S = 0 this is 2π/6 + 0 + 4π/9 = 7π/9 ≈ 2.4435, the same factor Max uses.
        /// </summary>
        public override double CalcMax(double S)
        {
            return
                (Math.PI * (1 + Math.Cos(S))) / 6 +
                (4.0 / 9.0) * Math.Pow(Math.Sin(S), 3) +
                 (4 * Math.Cos(S) * (Math.PI - S + Math.Sin(S) * Math.Cos(S))) / 9;
        }

        public override double CalcLuminance(double ha, double va)
        {
            if (va < 0)
            { return 0; }
            return this.ZenithRadiance * (1.0 + 2 * Math.Sin(va)) / 3.0;
        }

        public override LightVector CalcLuminance(LightVector skyelement)
        {
            // An element exactly on the horizon (Z = 0) still gets ZenithRadiance / 3, while
            // ObliqueClear returns zero there.
            if (skyelement.Z < 0)
            { return DrasaVan.DataAccessLayer.Framework.LightVector.Zero; }

            return new DrasaVan.DataAccessLayer.Framework.LightVector( this.ZenithRadiance * (1.0 + 2 * skyelement.Z) / 3.0);
        }
    }
}
