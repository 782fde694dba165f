/*
 * Evaluates and samples a Ward-style glossy reflection lobe, which Metal and Plastic use as their
 * highlight. Brdf and Pdf convert world directions into a local frame around the normal and call
 * fr and PdfReflection. SampleBrdf builds its frame from the surface tangent and draws a
 * half-vector whose spread depends on the roughness. It reflects the outgoing direction about that
 * half-vector and returns the value, density and cosine of the new direction. Reflectivity sets
 * the lobe colour. Specularity decides the Fresnel branch and the value returned in the degenerate
 * case.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using MathNet.Numerics;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /* pbrt - Physically based rendering.
     *
     * Implementation is taken from PBRT, which is itself based on Notes about Microfacets and Torrance-Sparrow.
     */

    [ProtoContract(AsReferenceDefault = true)]
    public class WardBRDF : Material
    {
        [ProtoMember(1)] private double nu; //m_roughness_x
        [ProtoMember(2)] private double nv; //m_roughness_y
        [ProtoMember(3)] public double Specularity;

        private MicrofacetDistribution distribution = new MicrofacetDistribution();

        public WardBRDF()
        {
            BSDFType = Helper.BSDFTypes.GlossyReflection;
        }

        /// <summary>
        /// Leaves Specularity at 0, which rules out fr's Fresnel branch and makes fr return zero
        /// when wi and wo are exact opposites.
        /// </summary>
        public WardBRDF(LightVector reflectivity, double roughu, double roughv)
        {
            Reflectivity = reflectivity;
            nu = roughu;
            nv = roughv;
            BSDFType = Helper.BSDFTypes.GlossyReflection;
        }
        
        public WardBRDF(LightVector reflectivity, double specularity, double roughu, double roughv)
        {
            Reflectivity = reflectivity;
            Specularity = specularity;
            nu = roughu;
            nv = roughv;
            BSDFType = Helper.BSDFTypes.GlossyReflection;
        }

        public override bool IsDelta() => false;

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            LightVector wi = -isect.Ray.Dir;
            LightVector n = isect.Normal;
            LightVector.CreateAxis(n, out LightVector s, out LightVector t);
            LightVector wo = woW.ToLocal(s, t, n, LightVector.Zero);
            LightVector tempWi = wi.ToLocal(s, t, n, LightVector.Zero);
            // cosWo is measured in world space and is used only by the Fresnel branch in fr.
            double cosWo = System.Math.Abs(woW.Dot(n));
            return fr(tempWi, wo, cosWo);
        }

        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector.CreateAxis(n, out LightVector s, out LightVector t);
            LightVector wo = woW.ToLocal(s, t, n, LightVector.Zero);
            LightVector wi = wiW.ToLocal(s, t, n, LightVector.Zero);
            double cosWo = System.Math.Abs(woW.Dot(n));
            return fr(wi, wo, cosWo);
        }

        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW,
            out double pdfDir, out double cosWo, out Helper.BSDFTypes bsdfType)
        {
            bsdfType = BSDFType;
            LightVector zero = LightVector.Zero;
            woW = zero;
            pdfDir = 0.0;
            cosWo = 0.0;
            
            LightVector n = isect.Normal;
            // The normal is turned to face the incoming ray, so woL.Z is not negative.
            if (isect.Ray.Dir.Dot(n) > 0.0) n *= -1.0;

            LightVector dpds = isect.Thing.TangentAt(isect.Position);
            dpds.Normalize();
            LightVector dpdt = n.Cross(dpds);
            LightVector woL = -isect.Ray.Dir.ToLocal(dpds, dpdt, n, zero);
            // A grazing direction yields zero colour and zero density.
            if (woL.Z == 0.0) return LightVector.Zero;

            LightVector wiL;
            double u1 = rand.NextDouble();
            double u2 = rand.NextDouble();

            // Draws the half-vector's polar angle from the roughness. For example, nu = 0.1 and u1
            // = e^-1 give tan θ = 0.1, so θ ≈ 0.0997 rad. The azimuth is uniform, taken from u2.
            double t = Math.Atan(nu * Math.Sqrt(-Math.Log(u1)));
            double p = 2 * Math.PI * u2;

            LightVector wh = MaterialHelper.SphericalDirection.Invoke(Math.Sin(t), Math.Cos(t), p);

            // The half-vector is turned into woL's hemisphere before woL is reflected about it. A
            // reflection that still crosses the surface is rejected.
            wiL = !MaterialHelper.SameHemisphere.Invoke(woL, wh) ? -wh : wh;
            wiL = MaterialHelper.Reflect.Invoke(woL, wiL);
            if (!MaterialHelper.SameHemisphere.Invoke(woL, wiL)) return LightVector.Zero;
               
            pdfDir = PdfReflection(woL, wiL);

            woW = wiL.ToWorld(dpds, dpdt, n, zero);
            cosWo = System.Math.Abs(woW.Dot(n));
            
            return fr(woL, wiL, cosWo);
        }

        public LightVector fr(LightVector wo, LightVector wi, double cosWo)
        {
            LightVector whSum = wi + wo;
            
            // If wi and wo are exact opposites the half-vector is undefined, and the plain product
            // Reflectivity × Specularity is returned.
            if (whSum.X == 0.0 && whSum.Y == 0.0 && whSum.Z == 0.0)
                return Reflectivity * Specularity;

            whSum.Normalize();

            double nuSquared = nu * nu;

            // Computes exp(−tan²θh / nu²) / (4π nu² · wi.Z · wo.Z). The sum below, divided by
            // whSum.Z², is tan²θh / nu².
            double firstFunc = 1.0 / (4 * System.Math.PI * nuSquared * wi.Z * wo.Z);
            double dunno = (whSum.X / nu) * (whSum.X / nu) + (whSum.Y / nu) * (whSum.Y / nu);
            double secondFunc = -dunno / (whSum.Z * whSum.Z);

            double spec = firstFunc * System.Math.Exp(secondFunc);

            LightVector resp = LightVector.Zero;
            // Values at or below 1e-10 are returned as zero.
            if (spec > 1e-10)
            {
                // Near-mirror lobes with Specularity above Fresnel.FRESTHRESH use Schlick Fresnel
                // of the world-space cosine instead of the flat colour. This includes the 0.0001
                // roughness that Metal and Plastic substitute for zero.
                if (nu <= 1e-4 && this.Specularity > Fresnel.FRESTHRESH)
                    resp = Fresnel.Schlick1(this.Reflectivity, cosWo) * spec;
                else
                    resp = this.Reflectivity * spec;
            }
            return resp;

        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector.CreateAxis(n, out LightVector s, out LightVector t);
            LightVector wo = woW.ToLocal(s, t, n, LightVector.Zero);
            LightVector wi = wiW.ToLocal(s, t, n, LightVector.Zero);
            return PdfReflection(wi, wo);
        }

        /// <summary>
        /// Gives the density of a sampled direction. It is the half-vector density
        /// exp(−tan²θh/nu²)/(π nu² cos³θh) divided by 4(wh·wi), which converts from half-vector to
        /// reflected direction. Directions across the surface get zero density.
        /// </summary>
        private double PdfReflection(LightVector wo, LightVector wi)
        {
            if (!MaterialHelper.SameHemisphere.Invoke(wo, wi)) return 0.0;

            LightVector wh = wo + wi;
            wh.Normalize();

            double secondFunc = 1 / (4 * Math.PI * nu * nu * wh.Dot(wi) * Math.Pow(wh.Z, 3));
            double deunno = ((wh.X / nu) * (wh.X / nu) + (wh.Y / nu) * (wh.Y / nu));
            double powpow = -deunno / (wh.Z * wh.Z);

            return secondFunc * Math.Exp(powpow);
        }
    }
}
