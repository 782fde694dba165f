/*
 * Applies extended Reinhard tone mapping. GlobalToneMapping stores the largest pixel luminance in
 * Whitepoint, and LocalToneMapping depends on that value, so the global pass has to run first.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    public class TonemapReinhard : TonemapOperators
    {
        private LightVector change_luminance(LightVector c_in, double l_out)
        {
            double l_in = c_in.Dot(RGB_LUMINANCE); 
            // Rescales the colour to the new luminance; a black input gives 0/0 and NaN
            // components.
            return c_in * (l_out / l_in);
        }

        public override double CalcWhitePoint(Pixel<LightVector>[,] pixels, double divider)
        {
            Whitepoint = double.MinValue;

            foreach (var pixel in pixels)
            {
                double luminance = (double) pixel.radiance.Dot(RGB_LUMINANCE);
                if (luminance > Whitepoint)
                {
                    Whitepoint = luminance;
                }
            }

            return Whitepoint;
        }

        public override double GlobalToneMapping(Pixel<LightVector>[,] pixels, double divider)
        {
            CalcWhitePoint(pixels, divider);
            return 1.000000;
        }

        public override LightVector LocalToneMapping(LightVector v)
        {
            double luminance = (double)v.Dot(TonemapOperators.RGB_LUMINANCE);

            // L(1+L/W²)/(1+L) maps the white point to 1: with W = 4 and L = 4, the result is
            // 4·1.25/5 = 1.
            double l_new = luminance * (1.0 + luminance/(Whitepoint*Whitepoint)) / (1.0 + luminance);

            return change_luminance(v, l_new);
        }
    }
}
