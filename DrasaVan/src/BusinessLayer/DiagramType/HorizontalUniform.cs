using MathNet.Numerics;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Runtime.Serialization;

namespace DrasaVan.BusinessLayer.DiagramType
{
    /// <summary>
    /// Uniform sky mapped for illuminance on a horizontal plane. x is linear in azimuth, and y
    /// follows 1 - cos(2va).
    /// </summary>
    [Serializable]
    internal class HorizontalUniform : SkyIlluminance, ISerializable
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
            get { return 50; }
        }

        public override double Max
        {
            get
            {
                // The horizontal illuminance of a uniform sky of unit luminance is pi, so
                // MakeMax100 scales the zenith value to make this 100.
                return ZenithRadiance * Math.PI;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="width">diagram width</param>
        /// <param name="height">diagram height</param>
        public HorizontalUniform(int width, int height)
            : base(width, height)
        {
            DiagramType = Helper.Diagram_Type.Brirolia_HorizontalUniformDiagram;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Compute the x coordinate in Brirolia diagram function of azimuth
        /// </summary>
        /// <returns>x value in Brirolia diagram</returns>
        public override double CalcBriroliaX(double ha)
        {
            // ha from -90 to 90 degrees maps linearly to x from 0 to width-1.
            return (Helper.ToDegree(ha) / 90 + 1) * ((width - 1) / 2.0);
        }

        /// <summary>
        /// Compute the y coordinate in Brirolia diagram function of altitude
        /// </summary>
        /// <returns>y value in Brirolia diagram</returns>
        public override double CalcBriroliaY(double va)
        {
            // va 0 gives 0, va 45 degrees gives (height-1)/2, and va 90 degrees gives height-1.
            return (1 - Math.Cos(2 * va)) * ((height - 1) / 2.0);
        }

        /// <summary>
        /// Calculate illuminance of the given contour raw, values are in radians
        /// </summary>
        /// <param name="elevLow"></param>
        /// <param name="elevHigh"></param>
        /// <param name="planLeft"></param>
        /// <param name="planRight"></param>
        /// <returns>illuminance</returns>
        public override double CalcIlluminance(double elevLow, double elevHigh, double planLeft, double planRight)
        {
            double va1s = 1 - Math.Cos(elevLow * 2);
            double va2s = 1 - Math.Cos(elevHigh * 2);
            // The planLeft to planRight span is linear, in radians, to match the linear x mapping.
            return (.25 * (va2s - va1s) * (planLeft - planRight));
        }

        public override double CalcLuminance(double ha, double va)
        {
            if (va < 0)
                return 0;

            return ZenithRadiance;
        }

        public override double CalcHa(int pixelX)
        {
            // This is the inverse of CalcBriroliaX, but sign-flipped and shifted: pixel 0 gives pi
            // and the last pixel gives 0.
            return -1 * (Math.PI / 2 * (pixelX / ((width - 1) / 2.0) - 1) - Math.PI / 2);
        }

        public override double CalcVa(int pixelY)
        {
            // This is the inverse of CalcBriroliaY, so the top row gives pi/2.
            return Math.Acos(1 - 2 * pixelY / (double)(height - 1)) / 2;
        }

        public override double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow)
        {
            // elevAngle is the hidden input of TargetFunctionA, so set it before each integration.
            elevAngle = elevAngLow;
            double illuminance1 = Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001);
            elevAngle = elevAngHigh;
            double illuminance2 = Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001) - illuminance1;
            elevAngle = (Math.PI / 2);
            // The whole sky at a 90 degree elevation over azimuths from -pi/2 to pi/2 is the
            // normalising reference.
            double wholeSky = Integrate.OnClosedInterval(TargetFunctionA, -Math.PI / 2, Math.PI / 2, 0.0001);

            return ((illuminance2 / wholeSky) * MaxFactor);
        }

        /// <summary>
        /// horizontal sky illuminance part 1 mapping to brirolia diagram
        /// </summary>
        /// <param name="x">azimuth angle as radians</param>
        /// <returns></returns>
        private double TargetFunctionA(double x)
        {
            // Reduces the elevation on the normal plane to altitude at azimuth x. At x = ±pi/2
            // this gives 0.
            double a = Math.Atan(Math.Tan(elevAngle) / Math.Sqrt(Math.Pow(1 / Math.Tan(Math.PI / 2 - x), 2) + 1));

            return 1 - Math.Cos(2 * a);
        }

        public HorizontalUniform(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Calculate Horizontal Illuminance
        /// </summary>
        /// <param name="skyelement"></param>
        /// <returns></returns>
        public override LightVector CalcLuminance(LightVector skyelement)
        {
            double va = skyelement.Z;
            if (va < 0)
                return LightVector.Zero;

            return new LightVector(ZenithRadiance);
        }

        #endregion Methods
    }
}
