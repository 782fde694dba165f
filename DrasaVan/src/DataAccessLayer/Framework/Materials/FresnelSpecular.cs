/*
 * Delta dielectric material that, when sampled, picks either mirror reflection or refraction,
 * choosing reflection with the Fresnel coefficient as its probability. Brdf and Pdf return zero
 * for every direction pair, so light comes only from SampleBrdf. When the incoming direction lies
 * below the local surface, the eta pair is swapped and the colour is attenuated by Transmittence
 * raised to the hit distance. ToRadString writes a Radiance dielectric, and ParseParams reads a
 * name, three transmittance values and an index.
 */
using System;
using System.Text;
using ProtoBuf;
using BridaNex;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// AsReferenceDefault makes protobuf-net serialize instances of this type by reference.
    /// </summary>
    [ProtoContract(AsReferenceDefault=true)]
    public class FresnelSpecular : Material
    {
        [ProtoMember(1)]
        public double rIndex;     // index of refraction
        [ProtoMember(2)]
        public LightVector Transmittence;     // index of transmittence

        public FresnelSpecular()
        {
            // These flags feed Material.BSDFType, so a compound that holds this material reports
            // reflection, transmission and specular.
            BSDFType = Helper.BSDFTypes.BSDF_REFLECTION | Helper.BSDFTypes.BSDF_TRANSMISSION | Helper.BSDFTypes.BSDF_SPECULAR;
        }
        public FresnelSpecular(LightVector reflectance, LightVector transmission, double rindex)
        {
            rIndex = rindex;
            Reflectivity = reflectance;
            Transmittence = transmission;
            BSDFType = Helper.BSDFTypes.BSDF_REFLECTION | Helper.BSDFTypes.BSDF_TRANSMISSION | Helper.BSDFTypes.BSDF_SPECULAR;
        }
        /// <summary>
        /// The lobe is a delta, so Material.SampleDeltaBrdf can drive it with a fixed random value
        /// to force one branch.
        /// </summary>
        public override bool IsDelta()
        {
            return true;
        }

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            return Brdf(-isect.Ray.Dir, woW, isect.Normal);
        }

        /// <summary>
        /// A specular lobe has zero density for arbitrary direction pairs, so evaluation always
        /// yields zero.
        /// </summary>
        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            return LightVector.Zero;
        }

        /// <summary>
        /// Works in a local frame built from the normal, the tangent at the hit and bitan = normal
        /// × tangent, with local Z along the normal. In that frame a mirror reflection only negates
        /// X and Y. etaI = 1 on the outside and etaT = rIndex on the inside.
        /// </summary>
        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out Helper.BSDFTypes bsdfType)
        {
            double etaI = 1d;
            double etaT = rIndex;

            LightVector refractionRay = LightVector.Zero;
            woW = refractionRay;
            cosWo = 0.0;

            LightVector normal = isect.Normal;
            LightVector tan = isect.Thing.TangentAt(isect.Position);
            tan.Normalize();
            LightVector bitan = normal.Cross(tan);

            LightVector wo = -isect.Ray.Dir.ToLocal(tan, bitan, normal, refractionRay);
            LightVector refractDir = refractionRay;
            LightVector reflectedWo = new LightVector(-wo.X, -wo.Y, wo.Z);
            double fresnelCoef = Fresnel.Evaluate(etaI, etaT, MaterialHelper.CosTheta.Invoke(wo));
            pdfDir = fresnelCoef;

            LightVector transmittence = LightVector.One;

            double reflection_eta = etaI;
            double refraction_eta = etaT;

            LightVector n = new LightVector(0, 0, 1);

            // A negative local cosine means the ray arrives from inside. The etas are swapped, n
            // is flipped, and each channel is attenuated per unit distance; for example a channel
            // of 0.9 at Dist 2 gives 0.81.
            if (MaterialHelper.CosTheta.Invoke(wo) < 0)
            {
                reflection_eta = etaT;
                refraction_eta = etaI;
                n = -n;
                transmittence.X = Math.Pow(Transmittence.X, isect.Dist);
                transmittence.Y = Math.Pow(Transmittence.Y, isect.Dist);
                transmittence.Z = Math.Pow(Transmittence.Z, isect.Dist);
            }

            // total internal reflection
            if (!MaterialHelper.Refract(wo, n, reflection_eta / refraction_eta, out refractDir))
                pdfDir = 1.0;

            // Randomly choose between reflection and transmission
            if (rand.NextDouble() < pdfDir)
            {
                // Reflection is taken when rand < pdfDir. Under total internal reflection pdfDir
                // is 1, and NextDouble is below 1, so this branch is always taken. Dividing by the
                // cosine gives R·F/|cos|; for example F = 0.04 returns Reflectivity·0.04/cos.
                woW = reflectedWo.ToWorld(tan, bitan, normal, refractionRay);
                cosWo = MaterialHelper.AbsCosTheta.Invoke(reflectedWo);
                bsdfType = Helper.BSDFTypes.BSDF_SPECULAR | Helper.BSDFTypes.BSDF_REFLECTION;
                return Reflectivity * (fresnelCoef / cosWo);
            }
            else
            {
                // The transmission branch reports probability 1 − F, so with F = 0.04 the pdf is
                // 0.96.
                woW = refractDir.ToWorld(tan, bitan, normal, refractionRay);
                cosWo = MaterialHelper.AbsCosTheta.Invoke(refractDir);

                pdfDir = 1.0 - fresnelCoef;

                bsdfType = Helper.BSDFTypes.BSDF_SPECULAR | Helper.BSDFTypes.BSDF_TRANSMISSION;

                // Inside hits use the distance-attenuated colour; outside hits use the raw
                // Transmittence.
                if (MaterialHelper.CosTheta.Invoke(wo) < 0)
                    return transmittence * ((1.0 - fresnelCoef) / cosWo);

                return Transmittence * ((1.0 - fresnelCoef) / cosWo);
            }
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            return 0.0;
        }

        /// <summary>
        /// Emits a dielectric primitive with no string or integer arguments and five declared real
        /// arguments: the Reflectivity text, rIndex to six decimals, then 0.
        /// </summary>
        public override string ToRadString(string id)
        {
            StringBuilder radString = new StringBuilder();

            radString.AppendLine("void dielectric " + id);
            radString.AppendLine("0");
            radString.AppendLine("0");
            radString.AppendLine(string.Format("5 {0} {1:F6} 0", Reflectivity.ToString(), rIndex));
            return radString.ToString();
        }

        public override string ToString()
        {
            return string.Format("FresnelSpecular {0} {1:F6} {2}", Reflectivity.ToString(), rIndex, Transmittence);
        }

        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            if ((lineTokens.Length < (currentToken + 4)))
            {
                throw new IndexOutOfRangeException("Cannot parse material: Dielectric.");
            }

            LightVector.Parse(lineTokens, ref currentToken);
            double.Parse(lineTokens[currentToken++]);
            throw new Exception();
        }

        /// <summary>
        /// Reads a name followed by three transmittance components and an index, which needs five
        /// tokens from currentToken. For example, name, 0.9, 0.9, 0.9, 1.52 gives index 1.52.
        /// currentToken itself is not advanced.
        /// </summary>
        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            if ((ar.Length < (currentToken + 5)))
            {
                throw new IndexOutOfRangeException("Cannot parse material: Dielectric.");
            }
            MaterialParameters fparams = new MaterialParameters() { Name = ar[currentToken] };
            fparams.Transmittance.X = double.Parse(ar[1 + currentToken]);
            fparams.Transmittance.Y = double.Parse(ar[2 + currentToken]);
            fparams.Transmittance.Z = double.Parse(ar[3 + currentToken]);
            fparams.RefractiveIndex = double.Parse(ar[4 + currentToken]);
            return fparams;
        }
    }
}
