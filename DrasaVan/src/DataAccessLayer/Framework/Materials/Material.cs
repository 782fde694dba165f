/*
 * Defines surface materials for a ray tracer. Each material evaluates its value for a pair of
 * directions (Brdf), picks an outgoing direction at a hit along with that direction's density and
 * cosine (SampleBrdf), and reports the density of a given pair (Pdf). The glossy reflection and
 * transmission materials share a MicrofacetDistribution that supplies the distribution term D, the
 * masking term G and half-vector sampling, all in a local frame whose Z axis is the surface
 * normal. ThinGlass, Mirror and Diffuse also read and write a token format and a Radiance-style
 * block of lines. RandomFake makes a sampling call deterministic, and LayerMaterialInfo pairs a
 * layer material with its names.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using BridaNex;
using ProtoBuf;
using static BridaNex.Helper;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    #region MaterialTypeNameHandler

    /// <summary>
    /// Random subclass whose NextDouble returns the shared RandomResult and ignores any generator
    /// state. Passing it to a SampleBrdf method fixes every sample; for example, with RandomResult
    /// 0, ThinGlass.SampleBrdf takes the reflection branch whenever R is above 0.
    /// </summary>
    internal class RandomFake : Random
    {
        /// <summary>
        /// Static, so it is shared by every RandomFake and setting it changes the output of all
        /// instances at once. It returns 0 until it is assigned.
        /// </summary>
        public static double RandomResult = 0;

        private static RandomFake random;
        /// <summary>
        /// Creates one instance on first read and returns that same object on every later read.
        /// </summary>
        public static RandomFake Random
        {
            get
            {
                if (random == null)
                {
                    random = new RandomFake();
                }
                return random;
            }
        }

        /// <summary>
        /// Only NextDouble is overridden, so other Random members still use the base generator.
        /// </summary>
        public override double NextDouble()
        {
            return RandomResult;
        }
    }

    public class LayerMaterialInfo
    {
        public string LayerName { get; set; }
        public string MaterialName { get; set; }
        public string MaterialString { get; set; }
        public string Category { get; set; }
        public LayerMaterial LayerMaterial { get; set; }

        public LayerMaterialInfo(LayerMaterial layerMaterial, string layerName, string materialName, string materialString)
        {
            LayerMaterial = layerMaterial;
            LayerName = layerName;
            MaterialName = materialName;
            MaterialString = materialString;
            // Category is copied once from the passed material. A null layerMaterial therefore
            // throws NullReferenceException, and later reassignments of layerMaterial.Category are
            // not reflected here.
            Category = layerMaterial.Category;
        }
    }
    #endregion

    /// <summary>
    /// Holds no state. Each method takes the roughness as a parameter, and each direction is read
    /// in the local frame where Z is the surface normal.
    /// </summary>
    public class MicrofacetDistribution
    {
        public MicrofacetDistribution()
        {

        }

        /// <summary>
        /// Computes exp(-Tan2Theta/α²) divided by π·α²·Cos2Theta², so α² is a divisor. This is why
        /// both microfacet materials replace a roughness of 0 with 0.0001.
        /// </summary>
        public double D(LightVector wh, double alpha_u)
        {
            // see http://www.pbr-book.org/3ed-2018/Reflection_Models/Specular_Reflection_and_Transmission.html#eq:specular-bsdf
            double Theta = MaterialHelper.Tan2Theta(wh);
            // An infinite Tan2Theta is mapped straight to 0, because exp would give 0 while the
            // cosine divisor can be 0, which would produce NaN.
            if (double.IsInfinity(Theta))
                return 0;

            double Cos2Theta = MaterialHelper.Cos2Theta(wh) * MaterialHelper.Cos2Theta(wh); // pow(Cos2Theta(wh), 2)

            double alpha2 = alpha_u * alpha_u; // pow(alpha, 2)

            return Math.Exp(-Theta / alpha2) / (Math.PI * alpha2 * Cos2Theta);

        }


        //http://www.pbr-book.org/3ed-2018/Reflection_Models/Microfacet_Models.html#eq:beckmann-lambda
        public double Lambda(LightVector w, double alphax)
        {
            double tanTheta = Math.Abs(MaterialHelper.TanTheta(w));
            if (double.IsInfinity(tanTheta)) return 0;

            // Both azimuth terms are weighted by the same alphax, so the azimuth enters only
            // through the sum of Cos2Phi and Sin2Phi.
            double alpha = Math.Sqrt(MaterialHelper.Cos2Phi(w) * alphax * alphax + MaterialHelper.Sin2Phi(w) * alphax * alphax);
            // here we use a approsimation for exp then erf
            // a = 1/(alpha TanTheta)
            double a = 1 / (alpha * tanTheta);

            // Beyond a = 1.6 the rational approximation is cut to 0. For example, alpha 0.3 with
            // tanTheta 1 gives a ≈ 3.33 and Lambda 0. Alpha 0.5 with tanTheta 2 gives a = 1 and
            // Lambda = (1 − 1.259 + 0.396)/(3.535 + 2.181) ≈ 0.024.
            if (a >= 1.6)
                return 0;
            return (1 - 1.259 * a + 0.396 * a * a) / (3.535 * a + 2.181 * a * a);
        }

        //http://www.pbr-book.org/3ed-2018/Reflection_Models/Microfacet_Models.html#MicrofacetDistribution::G
        public double G(LightVector wo, LightVector wi, double alphax)
        {
            // When both Lambdas are 0 this is 1, and it falls toward 0 as either Lambda grows.
            return 1 / (1 + Lambda(wo, alphax) + Lambda(wi, alphax));
        }

        //http://www.pbr-book.org/3ed-2018/Reflection_Models/Microfacet_Models.html#MicrofacetDistribution::Sample_wh
        public LightVector Sample_wh(LightVector wo, double alphax, double u1, double u2)
        {
            // Inverts the distribution: tan²θ = −α²·ln(1−u1) and φ = 2π·u2. For example, α 0.5 and
            // u1 0.5 give ln 0.5 ≈ −0.693, tan²θ ≈ 0.173 and cosθ = 1/sqrt(1.173) ≈ 0.923.
            double tanTheta2;
            double phi;

            double logsample = Math.Log(1 - u1);
            // If u1 equals 1, the log is −∞. It is clamped to 0, which gives tan²θ 0, the
            // direction straight along the normal.
            if (double.IsInfinity(logsample))
                logsample = 0;
            tanTheta2 = -alphax * alphax * logsample;
            phi = u2 * 2 * Math.PI;

            double cosTheta = 1 / Math.Sqrt(1 + tanTheta2);
            double sinTheta = Math.Sqrt(Math.Max(0, 1 - cosTheta * cosTheta));
            LightVector wh = MaterialHelper.SphericalDirection(sinTheta, cosTheta, phi);
            // Flips wh into wo's hemisphere so that mirroring or refracting wo about it starts
            // from the side wo came from.
            if (!MaterialHelper.SameHemisphere(wo, wh)) wh = -wh;
            return wh;
        }

        /// <summary>
        /// This is a density of half vectors, D·|cosθh|. Each material converts it to a density of
        /// the outgoing direction with its own Jacobian.
        /// </summary>
        public double pdf(LightVector wh, double alpha)
        {
            return D(wh, alpha) * MaterialHelper.AbsCosTheta(wh);
        }
    }

    /// <summary>
    /// Glossy reflection from a rough surface: D and G come from the shared distribution, and the
    /// Fresnel term runs from index 1.0 to rindex2.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class MicrofacetReflection : Material
    {
        /// <summary>
        /// The only field of this class that carries a ProtoMember attribute.
        /// </summary>
        [ProtoMember(1)]
        double alphax;

        /// <summary>
        /// Used as the second medium in Fresnel.Evaluate. The default 1.0001 applies when the
        /// parameterless constructor is used.
        /// </summary>
        public double rindex2 = 1.0001;


        MicrofacetDistribution distribution = new MicrofacetDistribution();

        public MicrofacetReflection()
        {
            BSDFType = BSDFTypes.BSDF_GLOSSY | BSDFTypes.BSDF_REFLECTION;
        }

        public MicrofacetReflection(LightVector reflectance, double roughness, double rindex)
        {
            Reflectivity = reflectance;
            // A roughness of 0 becomes 0.0001 because D divides by alphax squared.
            alphax = roughness == 0 ? 0.0001 : roughness;
            rindex2 = rindex;
            BSDFType = BSDFTypes.BSDF_GLOSSY | BSDFTypes.BSDF_REFLECTION;
        }

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            // Reverses the ray direction so both arguments point away from the surface.
            return Brdf(-isect.Ray.Dir, woW, isect.Normal);
        }

        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector X, Z;
            // Uses a CreateAxis frame around n, whereas SampleBrdf builds its frame from the
            // shape's tangent.
            LightVector.CreateAxis(n, out X, out Z);
            LightVector wo = woW.ToLocal(X, Z, n, LightVector.Zero);
            LightVector wi = wiW.ToLocal(X, Z, n, LightVector.Zero);

            return fr(wi, wo);
        }

        /// <summary>
        /// Moves the viewing direction into a tangent frame, samples a half vector, mirrors wo
        /// about it, and returns the BRDF value together with that direction's density. Every
        /// failed sample returns zero, with pdfDir and cosWo left at 0 and woW zero.
        /// </summary>
        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out BSDFTypes bsdfType)
        {
            bsdfType = BSDFType;

            // Also serves as the origin passed to ToLocal and ToWorld, so directions are
            // transformed without an offset.
            LightVector brdVal = new LightVector(0);
            woW = brdVal;
            pdfDir = 0;
            cosWo = 0;

            LightVector n = isect.Normal;
            LightVector X = isect.Thing.TangentAt(isect.Position);
            X.Normalize();
            LightVector Z = n.Cross(X);
            // wo points from the hit back toward the ray origin.
            LightVector wo = -isect.Ray.Dir.ToLocal(X, Z, n, brdVal);

            // A local Z of 0 means wo lies in the tangent plane, so the frame gives no side to
            // reflect toward.
            if (wo.Z == 0)
            {
                // can't reflect ray 
                return new LightVector(0);
            }

            LightVector wh = distribution.Sample_wh(wo, alphax, rand.NextDouble(), rand.NextDouble());

            LightVector wi = MaterialHelper.Reflect(wo, wh);
            // Half vectors far from the normal can send the mirrored direction to the other side
            // of the surface. Such samples return zero.
            if (!MaterialHelper.SameHemisphere(wo, wi)) return new LightVector(0);


            // compute pdf
            pdfDir = PdfReflection(wo, wi);

            // we know wi,n => calc wi,x,z => wi world

            woW = wi.ToWorld(X, Z, n, brdVal);

            // Measured against the world normal. The absolute value keeps the cosine positive
            // whichever way n faces.
            cosWo = Math.Abs(woW.Dot(n));

            // fr is symmetric in its arguments here: the half vector, both cosines and G do not
            // depend on order, and wi·wh equals wo·wh for a mirrored pair. So (wo, wi) matches
            // Brdf's (wi, wo).
            brdVal = fr(wo, wi);

            return brdVal;
        }

        /// <summary>
        /// Computes Reflectivity·D·G·F / (4·cosθi·cosθo) with the half vector of the two
        /// directions.
        /// </summary>
        LightVector fr(LightVector wo, LightVector wi)
        {
            double cosThetaO = MaterialHelper.AbsCosTheta(wo);
            double cosThetaI = MaterialHelper.AbsCosTheta(wi);

            LightVector wh = wi + wo;

            // A grazing direction would make the divisor 0, and opposite directions make the sum
            // zero, so both cases return black before Normalize.
            if (cosThetaI == 0 || cosThetaO == 0) return new LightVector(0);
            if (wh.X == 0 && wh.Y == 0 && wh.Z == 0) return new LightVector(0);

            wh.Normalize();

            // Fresnel from index 1.0 into rindex2 at the cosine between wi and the half vector.
            double F = Fresnel.Evaluate(1.0, rindex2, wi.Dot(wh));

            return (Reflectivity * distribution.D(wh, alphax) * distribution.G(wo, wi, alphax) * F /
                (4 * cosThetaI * cosThetaO));
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector wiX, wiZ;
            LightVector.CreateAxis(n, out wiX, out wiZ);
            LightVector wo = woW.ToLocal(wiX, wiZ, n, new LightVector(0));
            LightVector wi = wiW.ToLocal(wiX, wiZ, n, new LightVector(0));

            // Passes (wi, wo) into PdfReflection's (wo, wi) parameters. Its half-vector sum does
            // not depend on order, but the final divisor uses its first argument.
            return PdfReflection(wi, wo);
        }

        double PdfReflection(LightVector wo, LightVector wi)
        {
            if (!MaterialHelper.SameHemisphere(wo, wi)) return 0;
            LightVector wh = wo + wi;
            wh.Normalize();
            // Dividing by 4·(wo·wh), the Jacobian of mirroring about wh, turns the half-vector
            // density into a direction density. For example, D·|cosθh| of 2 with wo·wh of 0.5
            // gives 1.
            return distribution.D(wh, alphax) * MaterialHelper.AbsCosTheta(wh) / (4 * wo.Dot(wh));
        }
    }

    /// <summary>
    /// Glossy transmission through a rough interface between rindex1 and rindex2. Pairs on the same
    /// side return zero, so no reflection is produced.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class MicrofacetTransmission : Material
    {
        [ProtoMember(1)]
        double alphax;

        /// <summary>
        /// Fixed at 1, with no ProtoMember attribute and no setter, so only rindex2 can be changed.
        /// </summary>
        double rindex1 = 1;
        public double rindex2 = 1.0001;

        MicrofacetDistribution distribution = new MicrofacetDistribution();

        public MicrofacetTransmission()
        {
            BSDFType = BSDFTypes.BSDF_GLOSSY | BSDFTypes.BSDF_TRANSMISSION;
        }

        public MicrofacetTransmission(LightVector reflectance, double roughness, double rindex)
        {
            Reflectivity = reflectance;
            // As in MicrofacetReflection, a roughness of 0 is replaced to keep D finite.
            alphax = roughness == 0 ? 0.0001 : roughness;
            rindex2 = rindex;
            BSDFType = BSDFTypes.BSDF_GLOSSY | BSDFTypes.BSDF_TRANSMISSION;
        }

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            return Brdf(-isect.Ray.Dir, woW, isect.Normal);
        }

        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector X, Z;
            LightVector.CreateAxis(n, out X, out Z);
            LightVector wo = woW.ToLocal(X, Z, n, LightVector.Zero);
            LightVector wi = wiW.ToLocal(X, Z, n, LightVector.Zero);

            return ft(wi, wo);
        }

        /// <summary>
        /// Uses the same tangent frame as the reflection sampler but refracts wo through the
        /// sampled half vector instead of mirroring it.
        /// </summary>
        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out BSDFTypes bsdfType)
        {
            bsdfType = BSDFType;

            LightVector brdVal = new LightVector(0);
            woW = brdVal;
            pdfDir = 0;
            cosWo = 0;

            LightVector n = isect.Normal;
            LightVector X = isect.Thing.TangentAt(isect.Position);
            X.Normalize();
            LightVector Z = n.Cross(X);
            LightVector wo = -isect.Ray.Dir.ToLocal(X, Z, n, brdVal);
            LightVector wi = new LightVector(0);
            if (wo.Z == 0)
            {
                // can't reflect ray 
                return new LightVector(0);
            }

            // The relative index for Refract is rindex1/rindex2 when wo is on the normal side and
            // the inverse otherwise. For example, rindex2 1.5 gives 0.667 on the normal side and
            // 1.5 on the other.
            double etaScale = MaterialHelper.CosTheta(wo) > 0 ? (rindex1 / rindex2) : (rindex2 / rindex1);

            LightVector wh = distribution.Sample_wh(wo, alphax, rand.NextDouble(), rand.NextDouble());

            // When Refract returns false, there is no transmitted direction for this half vector,
            // so the sample returns zero with pdfDir 0.
            if (!MaterialHelper.Refract(wo, wh, etaScale, out wi))
            {
                return new LightVector(0);
            }

            // compute pdf
            pdfDir = PdfTransmission(wo, wi);

            // we know wi,n => calc wi,x,z => wi world

            woW = wi.ToWorld(X, Z, n, brdVal);

            cosWo = Math.Abs(woW.Dot(n));

            // Unlike the ratio used for sampling, ft takes eta as rindex2/rindex1 on the normal
            // side, the inverse of etaScale.
            brdVal = ft(wo, wi);

            return brdVal;
        }

        /// <summary>
        /// Builds the generalized half vector wo + η·wi and weights the microfacet terms by (1 −
        /// F), the part Fresnel does not reflect.
        /// </summary>
        LightVector ft(LightVector wo, LightVector wi)
        {
            if (MaterialHelper.SameHemisphere(wo, wi)) return new LightVector(0); // transmission only
            double cosThetaO = MaterialHelper.CosTheta(wo);
            double cosThetaI = MaterialHelper.CosTheta(wi);

            // Either cosine at 0 would zero the divisor below.
            if (cosThetaI == 0 || cosThetaO == 0) return new LightVector(0);

            double eta = MaterialHelper.CosTheta(wo) > 0 ? (rindex2 / rindex1) : (rindex1 / rindex2);
            // For example, wo = (0,0,1) entering index 1.5 with wi = (0,0,−1) gives (0,0,1) +
            // 1.5·(0,0,−1) = (0,0,−0.5). After Normalize and the flip to +Z this is (0,0,1).
            LightVector wh = wo + wi * eta;
            wh.Normalize();
            if (wh.Z < 0) wh = -wh;

            // F takes its cosine from wo·wh, while the ratio of the two indices enters only
            // through eta.
            double F = Fresnel.Evaluate(rindex1, rindex2, wo.Dot(wh));

            // The square of this sum is the divisor of the refraction Jacobian, the same
            // expression PdfTransmission uses.
            double denominator = wo.Dot(wh) + eta * wi.Dot(wh);

            return Reflectivity * (1 - F) * Math.Abs(distribution.D(wh, alphax) * distribution.G(wo, wi, alphax) * eta * eta
                * Math.Abs(wi.Dot(wh)) * Math.Abs(wo.Dot(wh)) / (cosThetaI * cosThetaO * denominator * denominator));
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            LightVector wiX, wiZ;
            LightVector.CreateAxis(n, out wiX, out wiZ);
            LightVector wo = woW.ToLocal(wiX, wiZ, n, LightVector.Zero);
            LightVector wi = wiW.ToLocal(wiX, wiZ, n, LightVector.Zero);

            return PdfTransmission(wi, wo);
        }

        /// <summary>
        /// Multiplies D·|cosθh| by dwh/dwi = η²·|wi·wh| / (wo·wh + η·wi·wh)², with no flip of wh.
        /// For example, wo = (0,0,1), wi = (0,0,−1) and η 1.5 give wh = (0,0,−1) and a sum of −1 +
        /// 1.5 = 0.5, so dwhdwi = 2.25/0.25 = 9.
        /// </summary>
        double PdfTransmission(LightVector wo, LightVector wi)
        {
            if (MaterialHelper.SameHemisphere(wo, wi)) return 0;
            double etaScale = MaterialHelper.CosTheta(wo) > 0 ? (rindex2 / rindex1) : (rindex1 / rindex2);

            LightVector wh = wo + wi * etaScale;
            wh.Normalize();

            double denominator = wo.Dot(wh) + etaScale * wi.Dot(wh);
            double dwhdwi = Math.Abs(((etaScale * etaScale) * wi.Dot(wh)) / (denominator * denominator));

            return distribution.D(wh, alphax) * MaterialHelper.AbsCosTheta(wh) * dwhdwi;
        }
    }

    /// <summary>
    /// To be used in combination with a diffuse if two-sided material
    /// e.g. Material reflectance = new DiffuseTransmit(new Vector(1,1,1) * 0.75f), new ThinGlass(0.75, 1.3);
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(155, typeof(BSDFRadiance))]
    public class ThinGlass : Material
    {
        /// <summary>
        /// The normal-incidence transmittance passed to the constructor or recomputed by ParseRad.
        /// ToString writes this value, while ToRadString writes Reflectivity instead.
        /// </summary>
        [ProtoMember(2)]
        public double NormalTransmittance { get; set; }

        [ProtoMember(1)]
        public double rIndex;

        public ThinGlass()
        {
            BSDFType = BSDFTypes.BSDF_SPECULAR | BSDFTypes.BSDF_REFLECTION | BSDFTypes.BSDF_TRANSMISSION;
        }

        public ThinGlass(double transmittance, double rindex)
        {
            rIndex = rindex;
            NormalTransmittance = transmittance;

            // Reflectivity holds the transmissivity derived from the normal transmittance, not a
            // reflectance. SampleBrdf reads its X channel.
            Reflectivity = CalcTransmissivity(transmittance, rindex);
            BSDFType = BSDFTypes.BSDF_SPECULAR | BSDFTypes.BSDF_REFLECTION | BSDFTypes.BSDF_TRANSMISSION;
        }

        /// <summary>
        /// Returns true: directions come only from SampleBrdf, and Brdf and Pdf return 0 for any
        /// given pair.
        /// </summary>
        public override bool IsDelta()
        {
            return true;
        }

        public override bool CanCauseGlare()
        {
            return true;
        }

        #region Calcs
        ///<summary>Returns the transmissivity for front and back reflections. In other words, it accounts for the surface absorption on
        ///the two-way passage with transmission through the medium. It uses a relative diffuse transmittance.
        ///http://www.radiance-online.org/community/workshops/2011-berkeley/presentations/day%204/Switzerland-TypesOfSurfaces.pdf
        ///</summary>
        public static LightVector CalcTransmissivity(double transmittance, double rIndex)
        {
            // a = ((1-rindex)/(1+rindex))**2                 # Reflectivity of a single surface
            double a = (1 - rIndex) / (1 + rIndex);
            // For example, rIndex 1.52 gives a = (0.52/2.52)² ≈ 0.0426.
            a *= a;

            Func<double, double> sq = x => x * x;

            // Solves for the transmissivity that yields the given normal transmittance. With a ≈
            // 0.0426 and transmittance 0.88, the numerator ≈ 0.91971 − 0.91665 ≈ 0.00306 and the
            // denominator ≈ 0.00319, giving about 0.959.
            var numerator = Math.Sqrt(sq(sq(1 - a)) + 4 * sq(a * transmittance)) - sq(1 - a);
            // A transmittance of 0, or an rIndex of 1 (which makes a zero), makes this divisor 0.
            var denominator = 2 * sq(a) * transmittance;
            // The result is limited to the range 0 to 0.98 and copied into all three channels.
            var val = Helper.Clamp(numerator / denominator, 0, 0.98);
            return new LightVector(val);
        }

        /// <summary>
        /// This method calculates an approximation to normalTransmittance. The approximation is very good for low reflectivity.
        /// This value is used when configuring the Radiance Thinglass material to mimic a 'real ground glass' or sheet rock, a relative diffuse transmittance, at different materials.
        /// </summary>
        /// <param name="rIndex">Refractive index of the surface.</param>
        /// <param name="transmissivity">The transmissivity of the thin glass.</param>
        /// <returns>The calculated value for Normal Transmittance.</returns>
        public static double CalcNormalTransmitance(double transmissivity, double rIndex)
        {
            // Inverse of CalcTransmissivity: τ(1−ρ)² / (1 − ρ²τ²). Abs flips the sign of the
            // divisor, which is negative while ρ²τ² is below 1. For example, τ 0.959 with rIndex
            // 1.52 gives 0.8788 / 0.9983 ≈ 0.880, recovering the 0.88 traced above.
            double tau = transmissivity;
            double rho = (1 - rIndex) / (1 + rIndex);
            rho *= rho;
            double rho2 = (1 - rho) * (1 - rho);
            double rho3 = rho * rho;

            return Math.Abs((tau * rho2) / ((rho3 * tau * tau) - 1));
        }

        /// <summary>
        /// This method calculates reflectance based on the absence of diffuse transmittance.
        /// </summary>
        /// <param name="rindex">Refractive index of the surface.</param>
        /// <param name="transmittance">Transmittance of the diffuse surface. This value can be calculated 
        /// using the method CalcNormalTransmitance.</param>
        /// <returns>The calculated value for reflectance.</returns>
        public static double CalcReflectance(double rindex, double transmittance)
        {
            // Uses the Fresnel value at cosine 1 (normal incidence) and squares the one-pass
            // transmissivity for the trip there and back. The final fraction sums the repeated
            // internal reflections.
            double Rho0 = Fresnel.Evaluate(1, rindex, 1);
            // All three channels are equal, so the Y channel stands for the whole vector.
            double Tau = CalcTransmissivity(transmittance, rindex).Y;
            Tau *= Tau;
            return Rho0 * (1 + Tau * ((1 - Rho0) * (1 - Rho0)) / (1 - Rho0 * Rho0 * Tau));
        }

        public static double CalcReflectance(double rindex, double transmittance, double angleOfIncidence)
        {
            // angleOfIncidence is in degrees and is converted to radians before taking the cosine.
            double Rho0 = Fresnel.Evaluate(1, rindex, Math.Cos(Helper.ToRadian(angleOfIncidence)));
            double Tau = CalcTransmissivity(transmittance, rindex).Y;
            Tau *= Tau;
            return Rho0 * (1 + Tau * ((1 - Rho0) * (1 - Rho0)) / (1 - Rho0 * Rho0 * Tau));
        }
        #endregion
        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            // Returns 0 for any given pair because this is a delta material.
            return new LightVector(0);
        }

        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out BSDFTypes bsdfType)
        {
            cosWo = 0;
            woW = new LightVector(0);

            LightVector n = isect.Normal;
            // Not reversed, so the transmitted branch continues along the same direction.
            LightVector wi = isect.Ray.Dir;
            double cosTheta_i = Math.Abs(wi.Dot(n));

            // cos theta in the transmitted medium, from Snell's law
            double cosTheta_t = Math.Sqrt(1 - (1 / (rIndex * rIndex)) + ((cosTheta_i * cosTheta_i) / (rIndex * rIndex)));
            // reflectivity is per surface, so we take the reflectivity (sqrt) root 
            // to account for number of surfaces, and then square back
            double sqRoot = Math.Pow(Reflectivity.X, 1d / cosTheta_t);

            // These are the two polarization reflectances at the air–glass interface.
            double r1 = (rIndex * cosTheta_i - cosTheta_t) / (rIndex * cosTheta_i + cosTheta_t);
            double r2 = (cosTheta_i - rIndex * cosTheta_t) / (cosTheta_i + rIndex * cosTheta_t);
            r1 *= r1;
            r2 *= r2;

            // R is the mean of the two. At normal incidence with rIndex 1.52, both are
            // (0.52/2.52)² ≈ 0.0426, so about 4% of samples reflect.
            double R = (r1 + r2) * .5;

            // Picks reflection with probability R, otherwise transmission. pdfDir carries the
            // probability of the branch taken.
            if (rand.NextDouble() < R)
            {
                // Squared here because light reflected back has crossed the pane twice.
                sqRoot *= sqRoot;

                var reflectance = 0.5 * r1 * (1f + sqRoot * (1 - r1) * (1 - r1) / (1 - r1 * r1 * sqRoot))
                    + 0.5 * r2 * (1f + sqRoot * (1 - r2) * (1 - r2) / (1 - r2 * r2 * sqRoot));

                // The normal is oriented against the ray before reflecting.
                woW = -wi.Reflect((wi.Dot(n) > 0) ? -n : n);
                cosWo = cosTheta_i;
                pdfDir = R;
                bsdfType = BSDFTypes.BSDF_SPECULAR | BSDFTypes.BSDF_REFLECTION;
                // Reflectance is divided by cosWo, so the returned value times cosWo equals the
                // reflectance.
                return new LightVector(reflectance / cosWo);
            }
            else
            {
                var transmittance = .5 * (1f - r1) * (1f - r1) * sqRoot / (1f - r1 * r1 * sqRoot * sqRoot)
                    + .5 * (1f - r2) * (1f - r2) * sqRoot / (1f - r2 * r2 * sqRoot * sqRoot);

                // The pane is thin, so the ray continues in its own direction and no sideways
                // offset is applied.
                woW = wi;
                cosWo = cosTheta_i;
                pdfDir = 1 - R;
                bsdfType = BSDFTypes.BSDF_SPECULAR | BSDFTypes.BSDF_TRANSMISSION;
                return new LightVector(transmittance / cosWo);
            }
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            return 0;
        }

        #region IO
        public override Material Parse
            (string[] lineTokens, ref int currentToken)
        {
            // Needs two tokens from currentToken, read as normal transmittance then refractive
            // index. currentToken is left just past them.
            if (lineTokens.Length < currentToken + 2)
                throw new IndexOutOfRangeException("Cannot parse material: ThinGlass.");

            double normalTrans = double.Parse(lineTokens[currentToken++]);
            double infrarefindex = double.Parse(lineTokens[currentToken++]);

            return new ThinGlass(normalTrans, infrarefindex);
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            // Reads the name, transmittance and index at fixed offsets without advancing
            // currentToken. Reflectance is then derived from the other two.
            if (ar.Length < currentToken + 3)
                throw new IndexOutOfRangeException("Cannot parse material: ThinGlass.");

            var materialParams = new MaterialParameters();

            materialParams.Name = ar[currentToken];
            materialParams.Transmittance = new LightVector(double.Parse(ar[currentToken + 1]));
            materialParams.RefractiveIndex = double.Parse(ar[currentToken + 2]);

            materialParams.Reflectance = new LightVector(CalcReflectance(materialParams.RefractiveIndex, materialParams.Transmittance.Y));

            return materialParams;
        }

        public override String ToString()
        {
            return String.Format("ThinGlass {0:F6} {1:F6}", NormalTransmittance, rIndex);
        }

        /// <summary>
        /// The count 4 covers the three Reflectivity channels plus rIndex, the layout ParseRad
        /// reads back.
        /// </summary>
        public override string ToRadString(string id)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("void glass " + id);
            sb.AppendLine("0");
            sb.AppendLine("0");
            sb.AppendLine(string.Format("4 {0} {1:F6}", Reflectivity, rIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Overwrites this instance and returns it. It expects the numeric line three tokens past
        /// currentToken, and currentToken is left pointing at that line.
        /// </summary>
        public override Material ParseRad(string[] lineTokens, ref int currentToken)
        {
            // skip name
            currentToken += 3;

            string lineTemp = lineTokens[currentToken];
            // Collapses runs of spaces so that Split(' ') yields no empty entries.
            lineTemp = String.Join(" ", lineTemp.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
            var ar = lineTemp.Split(' ');

            var count = int.Parse(ar[0]);

            if (count >= 3)
                Reflectivity = new LightVector(double.Parse(ar[1]), double.Parse(ar[2]), double.Parse(ar[3]));

            // Used when the line carries fewer than four values.
            rIndex = 1.53;
            if (count >= 4)
                rIndex = double.Parse(ar[4]);

            // Recomputes NormalTransmittance from the read transmissivity, so a
            // ToRadString/ParseRad round trip approximately restores it.
            NormalTransmittance = CalcNormalTransmitance(Reflectivity.X, rIndex);

            return this;
        }
        #endregion
    }

    /// <summary>
    /// A perfect specular reflector scaled by Reflectivity, with only one outgoing direction per
    /// hit.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class Mirror : Material
    {
        public Mirror()
        {
            BSDFType = BSDFTypes.BSDF_SPECULAR | BSDFTypes.BSDF_REFLECTION;
        }

        public Mirror(LightVector reflectivity)
        {
            Reflectivity = reflectivity;
            BSDFType = BSDFTypes.BSDF_SPECULAR | BSDFTypes.BSDF_REFLECTION;
        }

        public override bool IsDelta()
        {
            return true;
        }

        public override bool CanCauseGlare()
        {
            return true;
        }

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            return Brdf(-isect.Ray.Dir, woW, isect.Normal);
        }

        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            return new LightVector(0);
        }

        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector wo, out double pdfDir, out double cosWo, out BSDFTypes bsdfType)
        {
            LightVector n = isect.Normal;
            double cos = isect.Ray.Dir.Dot(n);
            // Flips the normal so it faces the incoming ray.
            if (cos > 0) n *= -1;
            bsdfType = BSDFTypes.BSDF_SPECULAR | BSDFTypes.BSDF_REFLECTION;
            wo = -isect.Ray.Dir.Reflect(n);
            cosWo = Math.Abs(cos);
            // The density is 1 because only one direction is possible.
            pdfDir = 1;

            // A grazing ray gives cosWo 0 and therefore a division by zero. Otherwise the result
            // times cosWo equals Reflectivity.
            return Reflectivity / cosWo;
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            return 0;
        }

        #region IO
        public override Material Parse
            (string[] lineTokens, ref int currentToken)
        {
            // Needs three channel tokens. currentToken is passed by reference to
            // LightVector.Parse.
            if (lineTokens.Length < currentToken + 3)
                throw new IndexOutOfRangeException("Cannot parse material: Mirror.");

            return new Mirror(LightVector.Parse(lineTokens, ref currentToken));
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            //  mirror name Rreflectance
            if (ar.Length < currentToken + 4)
                throw new IndexOutOfRangeException("Cannot parse material: Mirror.");

            // Reads the name and three channels at fixed offsets, leaving currentToken unchanged.
            var materialParams = new MaterialParameters() { Name = ar[currentToken] };

            materialParams.Reflectance.X = double.Parse(ar[currentToken + 1]);
            materialParams.Reflectance.Y = double.Parse(ar[currentToken + 2]);
            materialParams.Reflectance.Z = double.Parse(ar[currentToken + 3]);

            return materialParams;
        }

        public override String ToString()
        {
            return String.Format("Mirror {0}", Reflectivity.ToString());
        }

        public override string ToRadString(string id)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("void mirror " + id);
            sb.AppendLine("0");
            sb.AppendLine("0");
            // The count 3 is followed by the three Reflectivity values.
            sb.AppendLine("3 " + Reflectivity.ToString());

            return sb.ToString();
        }

        public override Material ParseRad(string[] lineTokens, ref int currentToken)
        {
            // skip name
            currentToken += 3;

            string lineTemp = lineTokens[currentToken];
            lineTemp = String.Join(" ", lineTemp.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
            var ar = lineTemp.Split(' ');

            // When the line carries fewer than three values, Reflectivity keeps its previous
            // value.
            if (int.Parse(ar[0]) >= 3)
                Reflectivity = new LightVector(double.Parse(ar[1]), double.Parse(ar[2]), double.Parse(ar[3]));

            return this;
        }

        #endregion
    }

    /// <summary>
    /// Lambertian reflector whose value is Reflectivity/π regardless of the two directions.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(132, typeof(DiffuseTexture))]
    public class Diffuse : Material
    {
        private const double InvPi = 1 / Math.PI;

        public Diffuse()
        {
            BSDFType = BSDFTypes.BSDF_DIFFUSE | BSDFTypes.BSDF_REFLECTION;
        }

        public Diffuse(LightVector refl)
        {
            Reflectivity = refl;
            BSDFType = BSDFTypes.BSDF_DIFFUSE | BSDFTypes.BSDF_REFLECTION;
        }

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            return Reflectivity * InvPi;
        }

        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            return Reflectivity * InvPi;
        }

        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out BSDFTypes bsdfType)
        {
            // on brdf's we sample shading normal
            cosWo = 0;
            pdfDir = 0;
            woW = new LightVector(0);

            LightVector n = isect.Normal;
            LightVector x = isect.Thing.TangentAt(isect.Position);
            x.Normalize();

            bsdfType = BSDFTypes.BSDF_DIFFUSE | BSDFTypes.BSDF_REFLECTION;

            // Flips the normal to the side the ray arrives from, so sampled directions leave on
            // that side.
            if (isect.Ray.Dir.Dot(n) > 0) n *= -1;

            // Draws a cosine-weighted direction around n, using x as the tangent.
            woW = CosWeightedHemisphereSampling(n, x, rand.NextDouble(), rand.NextDouble());
            cosWo = woW.Dot(n);
            // The cosine-weighted density is cos/π, clamped at 0 for a direction that ends up
            // below n.
            pdfDir = Math.Max(0, cosWo) * InvPi;
            return Reflectivity * InvPi;
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            // Returns 0 when the two directions are on opposite sides or either lies in the
            // surface plane, because the product is not positive.
            if (!(wiW.Dot(n) * woW.Dot(n) > 0)) return 0;
            return Math.Abs(woW.Dot(n)) * InvPi;
        }

        public override Material Parse
            (string[] lineTokens, ref int currentToken)
        {
            if (lineTokens.Length < currentToken + 3)
                throw new IndexOutOfRangeException("Cannot parse material: Diffuse.");

            // Consumes three tokens and advances currentToken past them.
            return new Diffuse(new LightVector(
                double.Parse(lineTokens[currentToken++]),
                double.Parse(lineTokens[currentToken++]),
                double.Parse(lineTokens[currentToken++])));
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            // diffuse name Rreflectance
            if (ar.Length < currentToken + 4)
                throw new IndexOutOfRangeException("Cannot parse material: Diffuse.");

            // Reads the name and three channels at fixed offsets, leaving currentToken unchanged.
            var materialParams = new MaterialParameters() { Name = ar[currentToken] };

            materialParams.Reflectance.X = double.Parse(ar[currentToken + 1]);
            materialParams.Reflectance.Y = double.Parse(ar[currentToken + 2]);
            materialParams.Reflectance.Z = double.Parse(ar[currentToken + 3]);

            return materialParams;
        }

        public override String ToString()
        {
            return string.Format("Diffuse {0}", Reflectivity);
        }

        public override string ToRadString(string id)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("void plastic " + id);
            sb.AppendLine("0");
            sb.AppendLine("0");
            // Written as plastic with the two trailing values 0, which ParseRad ignores because it
            // reads only the first three.
            sb.AppendLine("5 " + Reflectivity.ToString() + " 0 0");

            return sb.ToString();
        }

        public override Material ParseRad(string[] lineTokens, ref int currentToken)
        {
            // skip name
            currentToken += 3;

            string lineTemp = lineTokens[currentToken];
            lineTemp = String.Join(" ", lineTemp.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
            var ar = lineTemp.Split(' ');

            // When the line carries fewer than three values, Reflectivity keeps its previous
            // value.
            if (int.Parse(ar[0]) >= 3)
                Reflectivity = new LightVector(double.Parse(ar[1]), double.Parse(ar[2]), double.Parse(ar[3]));

            return this;
        }
    }
}
