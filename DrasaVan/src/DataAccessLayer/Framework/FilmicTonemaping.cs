/*
 * Maps each pixel through a fixed rational filmic curve, scaled so that the white point maps to
 * one; the global-stage methods return constants and keep no state.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    class FilmicTonemaping : TonemapOperators
    {
        public override double CalcWhitePoint(Pixel<LightVector>[,] pixels, double divider)
        {
            return -1;
        }

        public override double GlobalToneMapping(Pixel<LightVector>[,] pixels, double divider)
        {
            return 1;
        }

        LightVector uncharted2_tonemap_partial(LightVector x)
        {
            float A = 0.15f;
            float B = 0.50f;
            float C = 0.10f;
            float D = 0.20f;
            float E = 0.02f;
            float F = 0.30f;


            var cab = new LightVector(C * B);
            var de = new LightVector(D * E);
            var df = new LightVector(D * F);
            var b = new LightVector((double) B);
            var ef = new LightVector((double) (E / F));
            // Computes (x(Ax+CB)+DE)/(x(Ax+B)+DF) − E/F per channel; x = 0 gives DE/DF − E/F = 0,
            // so black stays black.
            var n = x * (x * A + cab) + de;
            var d = x * (x * A + b) + df;

            return new LightVector(n.X / d.X, n.Y / d.Y, n.Z / d.Z) - ef;
        }

        public override LightVector LocalToneMapping(LightVector pxl)
        {
            var ExposureBias = 1f;
            var T0 = uncharted2_tonemap_partial(pxl * ExposureBias);

            var W = new LightVector(11.2f);
            var T1 = uncharted2_tonemap_partial(W);
            // Dividing by the curve's value at 11.2 makes an input of 11.2 come out as exactly 1
            // in each channel.
            var WW = new LightVector(1 / T1.X, 1 / T1.Y, 1 / T1.Z);

            return T0 * WW;
        }
    }
}
