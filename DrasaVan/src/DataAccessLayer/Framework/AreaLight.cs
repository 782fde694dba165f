/*
 * Turns a shape with an emissive surface into a light that the renderer can sample. Points are
 * drawn on the shape with a constant area density, and outgoing directions are drawn
 * cosine-weighted about the surface normal. Le gives the radiance leaving a point: window lights
 * take their colour from the sky distribution and emit along the normal, while other area lights
 * use the material emission and emit against it.
 */
using System;
using ProtoBuf;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using static DrasaVan.BusinessLayer.DiagramType.SkyIlluminance;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// AreaLight is an area light, used for shading.
    /// It is the emission radiance of a primitive's surface,
    /// processed for shading.
    /// A primitive with an emissive shader that is applied to.
    /// an object others than Lights will automatically be
    /// registered as an AreaLight
    /// </summary>
    [ProtoContract]
    public class AreaLight : Light
    {
        public AreaLight()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="DrasaVan.DataAccessLayer.Framework.AreaLight"/> class.
        /// </summary>
        /// <param name="shape">Shape.</param>
        public AreaLight(DrasaVan.DataAccessLayer.Framework.LEntity shape)
        {
            this.Shape = shape;
        }

        public override double Pdf()
        {
            // This is a density per unit area and is paired with Sample below; a zero-area shape
            // gives positive infinity.
            return 1.0 / this.Shape.Area();
        }

        public override double PdfDirection(DrasaVan.DataAccessLayer.Framework.LightVector surfacepoint, DrasaVan.DataAccessLayer.Framework.LightVector wo)
        {
            // Cosine-weighted density |cos θ|/π, matching SampleDirection; the absolute value
            // makes it the same on either side of the normal.
            return Math.Abs(wo.Dot(this.NormalAt(surfacepoint))) / Math.PI;
        }

        public override LightVector SampleDirection(DrasaVan.DataAccessLayer.Framework.LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            var normal = this.NormalAt(surfacepoint);
            // Window lights sample the hemisphere behind the stored normal. The pdf below still
            // uses the unflipped normal, which gives the same value because of the absolute value.
            var WorldDirection = Material.CosWeightedHemisphereSampling(this.IsWindow ? -normal : normal, this.Shape.TangentAt (surfacepoint), u1, u2);
            pdf = Math.Abs(WorldDirection.Dot(normal)) / Math.PI;
            return WorldDirection;
        }

        public override LightVector Sample(LightVector hitpoint, double u1, double u2, out double pdf)
        {
            pdf = this.Pdf();
            return this.Shape.Sample(u1, u2);
        }

        public override LightVector SampleSphericalAngle(LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            double sphericalangle;
            // The cast requires the shape to be a LightTriangle; any other shape throws
            // InvalidCastException. A non-positive subtended angle yields pdf 0 instead of a
            // division by zero.
            DrasaVan.DataAccessLayer.Framework.LightVector sampledpoint = ((DrasaVan.DataAccessLayer.Framework.LightTriangle)this.Shape).Sample(surfacepoint, u1, u2, out sphericalangle);

            if (sphericalangle <= 0)
            {
                pdf = 0.0;
                return sampledpoint;
            }

            pdf = 1.0 / sphericalangle;
            return sampledpoint;
        }

        

        public override DrasaVan.DataAccessLayer.Framework.LightVector Le(DrasaVan.DataAccessLayer.Framework.LightVector surfacepoint, DrasaVan.DataAccessLayer.Framework.LightVector wo)
        {
            // For a window the colour is the sky luminance seen along wo, and emission needs wo·n
            // ≥ 0. Otherwise the sky term becomes one, Ln is negated and the material emission is
            // used, so emission needs wo·n ≤ 0. Example: wo·n = -0.5 gives zero for a window but
            // Emission for any other area light.
            LightVector skyColor = SkyDistribution.CalcLuminance(wo);

            double Ln = wo.Dot(this.NormalAt(surfacepoint));


            DrasaVan.DataAccessLayer.Framework.LightVector color = DrasaVan.DataAccessLayer.Framework.LightVector.One;

            if (!IsWindow)
            {
                skyColor = DrasaVan.DataAccessLayer.Framework.LightVector.One;
                Ln = -Ln;

                color = this.Shape.Material.Emission;
            }

            if (Ln < 0)
            {
                return DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
            }
            else
            {
                return color * skyColor;
            }            

        }

        public override bool IsDelta
        {
            get { return false; }
        }
    }
}
