/*
 * Uniform sky of constant ZenithRadiance above the horizon, plus the oblique projection its
 * subclasses inherit: columns follow (sigma + sin sigma cos sigma) / π and rows follow sine
 * heights offset by S. CalcHaVa inverts the projection for a pixel, CalcIlluminance and
 * CalcSkyComponent give analytic and numeric patch totals, and DrawDroopLines paints the angle
 * grid into a width × height ARGB buffer.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace DrasaVan.BusinessLayer.DiagramType
{

    [Serializable()]
    internal class ObliqueUniform : SkyIlluminance, ISerializable
    {
        /// <summary>
        /// Read by TargetFunctionA; CalcSkyComponent sets it before each integration, so the order
        /// of those assignments decides which elevation each integral uses.
        /// </summary>
        private double elevAngle;
        public override double MaxFactor
        {
            get { return 50.0; }
        }


        public ObliqueUniform(int width, int height) : base(width, height)
        {
            DiagramType = Helper.Diagram_Type.OBLIQUE_UNIFORM;
        }

        /// <summary>
        /// The bracket runs from 0 at sigma = -π/2 through 0.5 at 0 to 1 at π/2, so the ends land
        /// on columns 0 and width - 1; Convert.ToInt32 rounds to the nearest column.
        /// </summary>
        public override double CalcBriroliaX(double sigma)
        { return System.Convert.ToInt32((((sigma + Math.Sin(sigma) * Math.Cos(sigma)) / Math.PI) + 0.5) * (width - 1.0)); }

        public override double CalcBriroliaY(double va)
        { return CalcBriroliaY(va, 0); }

        /// <summary>
        /// sin(π/2 - S) is cos S, so phi = -S gives row 0 and phi = π/2 - S gives row height - 1;
        /// sigma is not used.
        /// </summary>
        public override double CalcBriroliaY(double phi, double sigma)
        {
            double denum = Math.Sin(Math.PI / 2.0 - S) + Math.Sin(S);
            return ((Math.Sin(phi) + Math.Sin(S)) / denum) * (height - 1.0);
        }

        public override void CalcHaVa(int px, int py, out double ha, out double va)
        {
            ha = va = 0;
            var vheight = System.Convert.ToDouble(height);
            var Py = System.Convert.ToDouble(py);
            var Ha = PixelXtoHa[px];

            var denum = Math.Sin(System.Math.PI / 2.0 - S) + Math.Sin(S);
            // Solves the row formula of CalcBriroliaY backwards for sin(phi); values that rounding
            // pushes just past 1 are pinned to 1 so Math.Asin does not return NaN.
            var partB = (Py * denum / (vheight - 1)) - Math.Sin(S);
            if (partB > 1 - Entity.Tolerance && partB < 1 + Entity.Tolerance) { partB = 1; }
            var partA = Math.Asin(partB) + S;

            var partC = Math.Sin(Ha) * Math.Sin(partA);
            if (partC > 1 - Entity.Tolerance && partC < 1 + Entity.Tolerance) { partC = 1; }
            va = Math.Asin(partC);
            // ha comes from the relation cos Ha = cos ha · cos va.
            ha = Math.Acos(Math.Cos(Ha) / Math.Cos(va));
        }

        public override double CalcHa(int pixelX) { return PixelXtoHa[pixelX]; }
        public override double CalcVa(int pixelY) { return PixelYtoVa[pixelY]; }

        public override double CalcIlluminance(double elevLow, double elevHight, double planLeft, double planRight)
        {
            double value = 0;
            var low = Math.Sin(elevLow);
            var high = Math.Sin(elevHight);
            var lft = planRight - Math.Sin(planRight) * Math.Cos(planRight);
            var rgt = planLeft - Math.Sin(planLeft) * Math.Cos(planLeft);

            // With elevations 0 to π/2, planLeft = π/2 and planRight = -π/2, the terms are 1 and
            // π, giving π/2.
            value = 0.5 * (high - low) * (rgt - lft);
            return value;
        }

        public override double CalcLuminance(double ha, double va)
        {
            if (va < 0)
            { return 0; }
            return this.ZenithRadiance;
        }

        public override double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow)
        {
            planAngLeft = Math.Sin(planAngLeft);
            planAngRight = Math.Sin(planAngRight);
            elevAngle = elevAngLow;
            var valA = MathNet.Numerics.Integrate.OnClosedInterval(this.TargetFunctionA, planAngRight, planAngLeft, 0.0001);
            elevAngle = elevAngHigh;
            var valB = MathNet.Numerics.Integrate.OnClosedInterval(this.TargetFunctionA, planAngRight, planAngLeft, 0.0001);
            elevAngle = Math.PI / 2;
            // Reference integral over the whole horizon at elevation π/2; the result is one minus
            // the share of it lying between the low and high elevations.
            var valA2 = MathNet.Numerics.Integrate.OnClosedInterval(this.TargetFunctionA, -1, 1, 0.0001);
            var total = valB - valA;
            var ratio = 1 - total / valA2;
            return ratio;
        }

        private double TargetFunctionA(double x)
        {
            // x is a plan-angle sine and the square root equals 1 / cos(asin x), so denum is
            // atan(tan(elevAngle) · cos(asin x)).
            var denum = Math.Atan(Math.Tan(elevAngle) / Math.Sqrt(Math.Pow(1 / Math.Tan(Math.PI / 2 - Math.Asin(x)), 2) + 1));

            return denum + Math.Sin(denum) * Math.Cos(denum) + 4.0 / 3.0 * (1 - Math.Pow(Math.Cos(denum), 3));
        }

        public override void DrawDroopLines(int[] imgData)
        {
            var black = Color.Navy.ToArgb();
            // The buffer is row-major with width pixels per row and is cleared to transparent
            // before the navy grid goes on.
            var transparent = Color.FromArgb(0, Color.White).ToArgb();
            for (int j = 0; j < height; j++)
            {
                var streamIndex = j * width;
                for (int i = 0; i < width; i++)
                {
                    imgData[i + streamIndex] = transparent;
                }
            }
            for (int iha = -90; iha < 90; iha++) //iha is the integer part of ha in degree
            {
                var ha = Helper.ToRadian(iha);
                var px = (int)CalcBriroliaX(ha);
                for (int iva = 0; iva <= 90; iva += 10) //ivh is the integer part of h in degree, limitation in angle < 90
                {
                    var va = Helper.ToRadian(iva);
                    var sigmaa = Math.Asin(Math.Sin(va) * Math.Cos(ha));
                    // Shifting by S lets CalcBriroliaY's +S undo it, so each row sits at sin(va).
                    var py = (int)CalcBriroliaY(va - S, S);
                    imgData[px + py * width] = black;
                }
            }
            // Curves of constant va from 10° to 90°, each sampled at every degree of ha from -90
            // to 90, with partC pinned at 1 as in CalcHaVa.
            for (int iva = 10; iva <= 90; iva += 10)
            {
                var va = Helper.ToRadian(iva);
                for (int iha = -90; iha <= 90; iha++)
                {
                    var ha = Helper.ToRadian(iha);
                    var phia = Math.Abs(Math.Asin(Math.Sin(va) * Math.Sin(ha)));
                    var sigmaa = Math.Asin(Math.Cos(va) * Math.Sin(ha));
                    var partC = Math.Sin(phia) / Math.Cos(sigmaa);
                    if (partC > 1 - Entity.Tolerance && partC < 1 + Entity.Tolerance) { partC = 1; }
                    var partD = Math.Asin(partC) - S;

                    var px = (int)CalcBriroliaX(sigmaa);
                    var py = (int)CalcBriroliaY(partD, sigmaa);
                    imgData[px + py * width] = black;
                }
            }
        }

        #region Serialization
        public ObliqueUniform(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        #endregion

        public override LightVector CalcLuminance(LightVector skyelement)
        {
            if (skyelement.Z < 0)
            { return DrasaVan.DataAccessLayer.Framework.LightVector.Zero; }

            return new DrasaVan.DataAccessLayer.Framework.LightVector( this.ZenithRadiance);
        }


    }
}
