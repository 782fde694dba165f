/*
 * Tone mapping for LightVector pixel grids. TonemapWard takes the log-average luminance as the
 * white point and derives one global scale factor from it. LocalToneMapping then multiplies each
 * pixel by that factor, so GlobalToneMapping must run first; until then the factor is 1.
 */
using System;
using static System.Math;
namespace DrasaVan.DataAccessLayer.Framework
{
    public abstract class TonemapOperators
    {
        public static double DISPLAY_LUMINANCE_MAX = 200;
        /// <summary>
        /// Rec. 709 luminance weights for red, green and blue.
        /// </summary>
        public static LightVector RGB_LUMINANCE = new LightVector(0.2126, 0.7152, 0.0722);
        public double Whitepoint;
        public abstract double GlobalToneMapping(Pixel<LightVector>[,] pixels, double divider);
        public abstract LightVector LocalToneMapping(LightVector pxl);
        public abstract double CalcWhitePoint(Pixel<LightVector>[,] pixels, double divider);
    }

    public class TonemapWard : TonemapOperators
    {
        double globaltm = 1;
        public override double CalcWhitePoint(Pixel<LightVector>[,] pixels, double divider)
        {
            var wp = 0.0001D;
            double cumLum = 0;
            foreach (var px in pixels)
            {
                double lum;
                var vect = px.radiance;
                lum = vect.Dot(RGB_LUMINANCE) * divider;
                // Luminance is floored at 0.0001 so black pixels do not produce log 0. Example:
                // two pixels of luminance 1 and 100 average a log of 1, giving a white point of
                // 10.
                cumLum += Log10(lum > 0.0001 ? lum : 0.0001);
            }
            wp = Pow(10.0, cumLum / pixels.Length);
            return Whitepoint = wp;
        }

        public override double GlobalToneMapping(Pixel<LightVector>[,] pixels, double divider)
        {
            CalcWhitePoint(pixels, divider);
            // When the white point equals DISPLAY_LUMINANCE_MAX × 0.25, here 50, numerator and
            // denominator match and the factor is 1/200 = 0.005.
            var num = 1.219 + Pow(DISPLAY_LUMINANCE_MAX * 0.25, 0.4);
            var denom = 1.219 + Pow(Whitepoint, 0.4);
            globaltm = Pow(num / denom, 2.5) / DISPLAY_LUMINANCE_MAX;
            return globaltm;
        }

        public override LightVector LocalToneMapping(LightVector v)
        {
            return v * globaltm;
        }
    }
}
