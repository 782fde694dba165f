/*
 * Defines 2D filters that weight a sample by its x and y offset, and a factory that picks one by
 * mode. Width holds each filter's extent per axis and every Eval reads it; a mode not listed in
 * the switch makes GetInstace return null.
 */
using System;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    using BridaNex;

    public abstract class Filter
    {
        public LightVector Width;
        public abstract double Eval(double x, double y);

        public static Filter GetInstace(Helper.FilterMode mode, LightVector filterWidth, double alpha)
        {

            Filter f = null;
            switch (mode)
            {
                case Helper.FilterMode.Box:
                    // Box gets half the given width, while BoxBlur below keeps it whole.
                    f = new BoxFilter(filterWidth * 0.5);
                    break;
                case Helper.FilterMode.BoxBlur:
                    f = new BoxFilter(filterWidth);
                    break;
                case Helper.FilterMode.Triangle:
                    f = new TriangleFilter(filterWidth);
                    break;
                case Helper.FilterMode.Gaussian:
                    f = new GaussianFilter(filterWidth, alpha);
                    break;
                case Helper.FilterMode.Sinc:
                    f = new SincFilter(filterWidth, alpha);
                    break;
            }

            return f;
        }
    }

    internal class BoxFilter : Filter
    {

        public BoxFilter(LightVector radius)
        {
            this.Width = radius;
        }
        /// <summary>
        /// Every offset weighs the same, 1, however far out it lies.
        /// </summary>
        public override double Eval(double x, double y)
        {
            return 1;
        }
    }

    internal class TriangleFilter : Filter
    {
        public TriangleFilter(LightVector radius)
        {
            this.Width = radius;
        }
        public override double Eval(double x, double y)
        {
            // Unnormalized product of distances to each edge: Width (2, 2) gives 4 at the center
            // and 2 at x = 1, y = 0.
            return (Width.X - Math.Abs(x)) * (Width.Y - Math.Abs(y));
        }
    }

    internal class GaussianFilter : Filter
    {
        private double alpha;
        public GaussianFilter(LightVector radius, double alpha1 = 3.0d)
        {
            this.Width = radius;
            this.alpha = alpha1;
        }
        public override double Eval(double x, double y)
        {
            // Width / alpha is the standard deviation; with the default alpha 3 and a width of 3
            // it is 1, so x = 1, y = 0 weighs exp(-0.5), about 0.61.
            double wx = Width.X / alpha;
            double wy = Width.Y / alpha;

            // A zero offset returns 1 directly, which avoids 0 / 0 when a width is zero.
            double g = x == 0 ? 1 : Math.Exp(-(x * x) / (2 * wx * wx));
            g *= y == 0 ? 1 : Math.Exp(-(y * y) / (2 * wy * wy));

            return g;
        }
    }

    public class SincFilter : Filter
    {
        private double tau;
        private LightVector invWidth;
        public SincFilter(LightVector radius, double tau1)
        {
            this.Width = radius;
            this.invWidth = new LightVector(1/Width.X, 1/Width.Y ,0);
            this.tau = tau1;
        }

        double Sinc(double x){
            x = Math.Abs(x);
              // The cut below 1e-5 avoids dividing by zero at the center; offsets past the scaled
              // radius, where x exceeds 1, give 0.
              if (x < 1e-5) return 1;
              if (x > 1) return 0;
              x *= Math.PI;
              double sin_term = (Math.Sin(x) / (x));
              double tau_sin_term = Math.Sin(x * tau) / (x * tau);
              double windowed_sinc = sin_term * tau_sin_term;
              return windowed_sinc;
            }
        public override double Eval(double x, double y)
        {
            return Sinc(x * invWidth.X) * Sinc(y * invWidth.Y);
        }
    }
}
