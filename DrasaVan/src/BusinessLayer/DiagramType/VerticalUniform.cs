using MathNet.Numerics;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Runtime.Serialization;

namespace DrasaVan.BusinessLayer.DiagramType
{
    /// <summary>
    /// Uniform sky mapped for illuminance on a vertical plane. The x axis is spaced by sin(ha) and
    /// the y axis by va + sin va cos va.
    /// </summary>
    [Serializable]
    internal class VerticalUniform : SkyIlluminance, ISerializable
    {
        #region Fields

        /// <summary>
        /// Elevation angle to be used for integral calculations time by time
        /// </summary>
        private double elevAngle;

        #endregion Fields

        #region Properties

        public override double MaxFactor
        {
            // Sky component results are scaled so that the whole sky equals 50.
            get { return 50; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="width">diagram width</param>
        /// <param name="height">diagram height</param>
        public VerticalUniform(int width, int height)
            : base(width, height)
        {
            DiagramType = Helper.Diagram_Type.Brirolia_VerticalUniformDiagram;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Compute the x coordinate in Brirolia diagram function of azimuth, horizontal angle
        /// </summary>
        /// <returns>x value in Brirolia diagram</returns>
        public override double CalcBriroliaX(double ha)
        {
            // ha of -pi/2 to pi/2 maps to x from 0 to width-1. For example, ha 0 gives the middle
            // column.
            double x = Math.Sin(ha);
            return ((1 + x) / 2.0) * (width - 1);
        }

        /// <summary>
        /// Compute the y coordinate in Brirolia diagram function of altitude, vertical angle
        /// </summary>
        /// <returns>y value in Brirolia diagram</returns>
        public override double CalcBriroliaY(double va)
        {
            // Normalised so that va = pi/2 gives y = 1, so the zenith lands on row height-1.
            double y = (va + Math.Sin(va) * Math.Cos(va)) * 2 / Math.PI;
            return (y) * (height - 1);
        }

        public override double CalcHa(int pixelX)
        {
            // Reads the tables built by LoadBriroliaPixelToHaVaArray, which must run first, or this
            // throws.
            return PixelXtoHa[pixelX];
        }

        public override double CalcVa(int pixelY)
        {
            return PixelYtoVa[pixelY];
        }

        /// <summary>
        /// Calculate illuminance of the given contour raw, values are in radians
        /// </summary>
        /// <param name="elevLow"></param>
        /// <param name="elevHigh"></param>
        /// <returns></returns>
        public override double CalcIlluminance(double elevLow, double elevHigh, double planLeft, double planRight)
        {
            // Each term is twice the y-mapping integral of cos squared, and their difference gives
            // the band's contribution.
            double va1s = (elevLow) + Math.Sin(2 * (elevLow)) / 2;
            double va2s = (elevHigh) + Math.Sin(2 * (elevHigh)) / 2;
            double s = Math.Sin(planRight);
            double s1 = Math.Sin(planLeft);

            // Azimuth is weighted by sin, so the result is positive when planLeft is greater than
            // planRight.
            return .5 * (va2s - va1s) * (s1 - s);
        }

        public override double CalcLuminance(double ha, double va)
        {
            if (va < 0)
                return 0;

            return ZenithRadiance;
        }

        public override double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow)
        {
            // The limits are swapped to sine space because TargetFunctionA takes x = sin(azimuth).
            planAngLeft = Math.Sin(planAngLeft);
            planAngRight = Math.Sin(planAngRight);

            // TargetFunctionA reads elevAngle as hidden state, so each assignment has to come
            // before its own integration.
            elevAngle = elevAngLow;
            double illuminance1 = Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001);
            elevAngle = elevAngHigh;
            double illuminance2 = Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001) - illuminance1;
            elevAngle = (Math.PI / 2);
            // The whole-sky reference spans sin from -1 to 1 at a 90 degree elevation.
            double wholeSky = Integrate.OnClosedInterval(TargetFunctionA, -1.0, 1.0, 0.0001);

            return ((illuminance2 / wholeSky) * MaxFactor);
        }

        /// <summary>
        /// vertical sky illuminance part 1 mapping to Brirolia Diagram
        /// </summary>
        /// <param name="x">azimuth angle as radians</param>
        /// <returns></returns>
        private double TargetFunctionA(double x)
        {
            // Converts the obstruction's elevation, measured on the normal plane, to the altitude
            // seen at the azimuth whose sine is x. At x = ±1 the denominator grows without limit,
            // so a becomes 0.
            double a = Math.Atan(Math.Tan(elevAngle) / Math.Sqrt(Math.Pow(1 / Math.Tan(Math.PI / 2 - Math.Asin(x)), 2) + 1));

            return (a + Math.Sin(a) * Math.Cos(a));
        }

        public VerticalUniform(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override LightVector CalcLuminance(LightVector skyelement)
        {
            // Only the sign of Z matters, so it stands in for the vertical angle.
            double va = skyelement.Z;
            if (va < 0)
                return LightVector.Zero;

            return new LightVector(ZenithRadiance);
        }

        #endregion Methods
    }
}
