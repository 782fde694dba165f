/*
 * Models a glossy surface that mixes a diffuse base with a microfacet specular coat, weighted by a
 * Schlick Fresnel term, in the form of PBRT's FresnelBlend. Brdf and Pdf move world directions
 * into a local frame around the normal and pass them to fr and PdfReflection. SampleBrdf builds
 * its own frame from the surface tangent and picks the diffuse or specular lobe with equal
 * probability. It returns the value, density and cosine for the chosen direction. When the hit
 * carries UV coordinates, the diffuse colour comes from the wrapped Diffuse material instead of
 * the constant Reflectivity.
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
    public class FresnelBlend : Material
    {
        [ProtoMember(1)] private double nu; //m_roughness_x
        [ProtoMember(2)] private double nv; //m_roughness_y
        [ProtoMember(3)] private LightVector specularity; // previously m_Rs
        [ProtoMember(4)] private Diffuse diffuseMat;

        private MicrofacetDistribution distribution = new MicrofacetDistribution();

        /// <summary>
        /// This constructor leaves diffuseMat null, so a hit carrying UV data cannot be shaded
        /// until diffuseMat is set.
        /// </summary>
        public FresnelBlend()
        {
            BSDFType = Helper.BSDFTypes.GlossyReflection;
        }

        public FresnelBlend(Diffuse diffuseMaterial, LightVector specularity, double roughu, double roughv)
        {
            this.diffuseMat = diffuseMaterial;
            // Reflectivity copies the wrapped material's constant colour. It serves as the
            // fallback diffuse colour when a hit has no UV data.
            this.Reflectivity = this.diffuseMat.Reflectivity;
            nu = roughu;
            nv = roughv;
            this.specularity = specularity;
            BSDFType = Helper.BSDFTypes.GlossyReflection;
        }

        public override bool IsDelta() => false;

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            var diffuseRef = this.Reflectivity;
            // A UV hit takes its diffuse colour from diffuseMat at the hit's UV coordinates.
            if (isect is ISectUV)
            {
                diffuseRef = this.diffuseMat.GetReflectivity((isect as ISectUV).UVHit);
            }

            // The ray direction is reversed so that the incoming direction points away from the
            // surface, the same way wo does.
            LightVector wi = -isect.Ray.Dir;
            LightVector n = isect.Normal;
            LightVector.CreateAxis(n, out LightVector s, out LightVector t);
            LightVector wo = woW.ToLocal(s, t, n, LightVector.Zero);
            LightVector tempWi = wi.ToLocal(s, t, n, LightVector.Zero);
            return fr(tempWi, wo, diffuseRef);
        }

        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector.CreateAxis(n, out LightVector s, out LightVector t);
            LightVector wo = woW.ToLocal(s, t, n, LightVector.Zero);
            LightVector wi = wiW.ToLocal(s, t, n, LightVector.Zero);
            return fr(wi, wo, Reflectivity);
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
            // The normal is turned to face the incoming ray, which makes woL.Z non-negative for
            // any ray.
            if (isect.Ray.Dir.Dot(n) > 0.0) n *= -1.0;

            LightVector dpds = isect.Thing.TangentAt(isect.Position);
            dpds.Normalize();
            LightVector dpdt = n.Cross(dpds);
            LightVector woL = -isect.Ray.Dir.ToLocal(dpds, dpdt, n, zero);
            // A grazing direction has no defined lobe, so the method returns zero colour and zero
            // density.
            if (woL.Z == 0.0) return LightVector.Zero;

            LightVector wiL;
            double u1 = rand.NextDouble();
            double u2 = rand.NextDouble();
            // One random number chooses the lobe and is then stretched back to [0,1). For example,
            // u1 = 0.3 becomes 0.6 in the diffuse branch, and u1 = 0.8 becomes 0.6 in the specular
            // branch.
            if (u1 < 0.5)
            {
                u1 *= 2;
                wiL = Material.CosWeightedHemisphereSampling(new LightVector(0, 0, 1),
                    new LightVector(1, 0, 0), u1, u2);

                // This keeps the diffuse sample on the same side of the surface as woL.
                if (woL.Z < 0.0) wiL.Z *= -1;

                bsdfType = Helper.BSDFTypes.DiffuseReflection;
            }
            else
            {
                u1 = 2 * (u1 - 0.5);
                LightVector wh = distribution.Sample_wh(woL, nu, u1, u2);
                // woL is reflected about the sampled half-vector. A result that ends up on the far
                // side of the surface is rejected with zero density.
                wiL = MaterialHelper.Reflect.Invoke(woL, wh);
                if(!MaterialHelper.SameHemisphere.Invoke(woL, wiL)) return LightVector.Zero;
                bsdfType = this.BSDFType;
            }

            // The density covers both lobes, because either lobe could have produced wiL.
            pdfDir = PdfReflection(woL, wiL);

            woW = wiL.ToWorld(dpds, dpdt, n, zero);
            cosWo = System.Math.Abs(woW.Dot(n));

            var diffuseRef = this.Reflectivity;
            if (isect is ISectUV)
            {
                diffuseRef = this.diffuseMat.GetReflectivity((isect as ISectUV).UVHit);
            }

            return fr(woL, wiL, diffuseRef);
        }
        
        private double[] SampleH_FirstQuadrant(double u0, double u1)
        {
            var pohang = Math.Atan(Math.Sqrt((nu + 1) / (nv + 1)) * Math.Tan(Math.PI * u0 / 2.0));
            var cosphi = Math.Cos(pohang);
            var sinphi = Math.Sin(pohang);

            double cosTheta = Math.Pow(1 - u1, 1.0 / ((this.nu * cosphi * cosphi) + (this.nv * sinphi * sinphi) + 1));
            return new[] { pohang, cosTheta };
        }

        /// <summary>
        /// Works in the local frame, where Z is the normal and the Z component is the cosine to it.
        /// </summary>
        public LightVector fr(LightVector wo, LightVector wi, LightVector diffuseReflectivity)
        {
            LightVector whSum = wi + wo;

            // When wi and wo are exact opposites the half-vector is undefined, so no light is
            // returned.
            if (whSum.X == 0.0 && whSum.Y == 0.0 && whSum.Z == 0.0)
                return LightVector.Zero;

            whSum.Normalize();

            LightVector specularSchlick = Fresnel.Schlick1(this.specularity, wi.Dot(whSum));
            // The diffuse term uses the 28/(23π) constant and the two (1 − (1 − cosθ/2)^5)
            // falloffs. Multiplying by One minus the Fresnel term removes the share of light that
            // the specular coat already reflects.
            LightVector diffuse = diffuseReflectivity *
                      (28.0 / (23.0 * Math.PI)) *
                                  (LightVector.One - specularSchlick) *
                                  (1.0 - Math.Pow(1.0 - 0.5 * MaterialHelper.AbsCosTheta.Invoke(wi), 5.0)) *
                                  (1.0 - Math.Pow(1.0 - 0.5 * MaterialHelper.AbsCosTheta.Invoke(wo), 5.0));

            // The specular term takes the microfacet density D at the half-vector, scales it by
            // the Fresnel term, and divides by 4|wi·wh| times the larger of the two cosines.
            LightVector specular = specularSchlick *
                ((distribution.D(whSum, nu) /
                  (4.0 * Math.Abs(wi.Dot(whSum)) *
                   Math.Max(MaterialHelper.AbsCosTheta.Invoke(wi), MaterialHelper.AbsCosTheta.Invoke(wo)))));

            return diffuse + specular;
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector.CreateAxis(n, out LightVector s, out LightVector t);
            LightVector wo = woW.ToLocal(s, t, n, LightVector.Zero);
            LightVector wi = wiW.ToLocal(s, t, n, LightVector.Zero);
            return PdfReflection(wi, wo);
        }

        /// <summary>
        /// Matches the 50/50 lobe choice in SampleBrdf. The result is half the cosine density
        /// |cosθi|/π plus half the half-vector density, which is turned into a direction density by
        /// dividing by 4(wo·wh). Directions on opposite sides of the surface get zero density.
        /// </summary>
        private double PdfReflection(LightVector wo, LightVector wi)
        {
            if (!MaterialHelper.SameHemisphere.Invoke(wo, wi)) return 0.0;
            LightVector wh = wo + wi;
            wh.Normalize();

            double pdfWh = distribution.pdf(wh, nu);

            double diffusePdf = pdfWh / (4.0 * wo.Dot(wh));
            double phFun = MaterialHelper.AbsCosTheta.Invoke(wi) * (1.0 / Math.PI);

            return 0.5 * System.Math.Abs(phFun + diffusePdf);
        }
    }
}
