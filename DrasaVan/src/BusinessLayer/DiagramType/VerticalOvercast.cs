/*
 * Sky model for an overcast sky drawn on a vertical plane, where luminance grows from a third of
 * ZenithRadiance at the horizon to all of it at the zenith. CalcBriroliaX and CalcBriroliaY map
 * horizontal and vertical angles in radians to pixel positions. CalcSkyComponent integrates
 * numerically over a window of plan and elevation angles. It passes the elevation to its integrand
 * through the elevAngle field, which it sets before each integration.
 */
using MathNet.Numerics;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Runtime.Serialization;

namespace DrasaVan.BusinessLayer.DiagramType
{
    [Serializable]
    class VerticalOvercast : SkyIlluminance, ISerializable
    {
        public override double MaxFactor
        {
            get
            {
                return 39.62;
            }
        }

        public override double Max
        {
            get
            {
                return ZenithRadiance * 2.443460952792061;
            }
        }

        public VerticalOvercast(int width, int height)
            : base(width, height)
        {
            DiagramType = Diagram_Type.VERTICAL_OVERCAST;
        }

        public override double CalcBriroliaX(double ha)
        {
            var x = Math.Sin(ha);

            // sin(ha) spreads -π/2 to π/2 over pixels 0 to width-1; with a width of 101, ha 0
            // gives pixel 50.
            return ((1 + x) / 2) * (width - 1);
        }

        public override double CalcBriroliaY(double va)
        {
            // At va = π/2 the numerator is π/2 + 0 + 4/3 ≈ 2.904, which equals the divisor, so the
            // zenith maps to height-1 and va 0 maps to pixel 0.
            return (va + Math.Sin(va) * Math.Cos(va) + ((4.0 / 3.0) * (1.000 - Math.Pow(Math.Cos(va), 3.000)))) / (2.904129663) * (height - 1);
        }

        public override double CalcHa(int pixelX)
        {
            return PixelXtoHa[pixelX];
        }

        public override double CalcVa(int pixelY)
        {
            return PixelYtoVa[pixelY];
        }

        public override double CalcIlluminance(double elevLow, double elevHight, double planLeft, double planRight)
        {
            var elevLowT = elevLow + Math.Sin(2 * elevLow) / 2 - (4 / 3.0) * Math.Pow(Math.Cos(elevLow), 3.000);
            var elevHightT = elevHight + Math.Sin(2 * elevHight) / 2 - (4 / 3.0) * Math.Pow(Math.Cos(elevHight), 3.000);
            var planRightT = Math.Sin(planRight);
            var planLeftT = Math.Sin(planLeft);
            return (1 / 6.000) * (elevHightT - elevLowT) * (planLeftT - planRightT);
        }

        public override double CalcLuminance(double ha, double va)
        {
            if (va < 0) return 0;

            // va 0 gives ZenithRadiance/3 and va π/2 gives ZenithRadiance; any angle below the
            // horizon returns 0.
            return ZenithRadiance * ((1.0 / 3.0) * (1 + 2 * Math.Sin(va)));
        }

        public override double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow)
        {
            // The integration variable is the sine of the plan angle, which TargetFunctionA turns
            // back into an angle with Asin, so the limits are converted too.
            planAngLeft = Math.Sin(planAngLeft);
            planAngRight = Math.Sin(planAngRight);

            elevAngle = elevAngLow;
            double low = Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001);

            elevAngle = elevAngHigh;
            double result = Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001) - low;

            elevAngle = Math.PI / 2;
            // The whole-sky integral uses elevation π/2 over sines from -1 to 1, so a window
            // covering the whole half-sky gives a ratio of 1 and returns MaxFactor, 39.62.
            double total = Integrate.OnClosedInterval(TargetFunctionA, -1, 1, 0.0001);
            var ratio = result / total;

            return ratio * MaxFactor;
        }

        private double elevAngle;

        private double TargetFunctionA(double x)
        {
            var theta = Math.Atan(Math.Tan(elevAngle) / Math.Sqrt((Math.Pow(1 / Math.Tan(Math.PI / 2 - Math.Asin(x)), 2)) + 1));
            return theta + Math.Sin(theta) * Math.Cos(theta) + (4D / 3.000) * (1.000 - Math.Pow(Math.Cos(theta), 3.000));
        }

        public VerticalOvercast(SerializationInfo info, StreamingContext context)
           : base(info, context)
        { }

        public override LightVector CalcLuminance(LightVector skyelement)
        {
            if (skyelement.Z < 0)
            {
                return LightVector.Zero;
            }
            // Z takes the place of sin(va) in the angle form above.
            return new LightVector(ZenithRadiance * (1.0 / 3.0) * (1 + 2 * skyelement.Z));
        }
    }
}
