using System;
using System.Text;
using ProtoBuf;
using static BridaNex.Helper;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// Lambertian transmitter: light passing through is scattered evenly over the hemisphere on
    /// the far side, with Reflectivity holding the transmitted colour. Used as a lobe of the
    /// layered Translucent material.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class DiffuseTransmission : Material
    {
        private const double InvPi = 1 / Math.PI;

        public DiffuseTransmission()
        {
            BSDFType = BSDFTypes.BSDF_DIFFUSE | BSDFTypes.BSDF_TRANSMISSION;
        }

        public DiffuseTransmission(LightVector transmittance) : this()
        {
            Reflectivity = transmittance;
        }

        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            // Only directions on opposite sides of the surface carry light.
            if (wiW.Dot(n) * woW.Dot(n) > 0) return LightVector.Zero;
            return Reflectivity * InvPi;
        }

        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out BSDFTypes bsdfType)
        {
            LightVector n = isect.Normal;
            LightVector x = isect.Thing.TangentAt(isect.Position);
            x.Normalize();
            bsdfType = BSDFTypes.BSDF_DIFFUSE | BSDFTypes.BSDF_TRANSMISSION;

            // The normal is turned to the far side of the incoming ray, so the sample leaves
            // through the surface.
            if (isect.Ray.Dir.Dot(n) < 0) n *= -1;

            woW = CosWeightedHemisphereSampling(n, x, rand.NextDouble(), rand.NextDouble());
            cosWo = woW.Dot(n);
            pdfDir = Math.Max(0, cosWo) * InvPi;
            return Reflectivity * InvPi;
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            if (wiW.Dot(n) * woW.Dot(n) > 0) return 0;
            return Math.Abs(woW.Dot(n)) * InvPi;
        }

        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            if (lineTokens.Length < currentToken + 3)
                throw new IndexOutOfRangeException("Cannot parse material: DiffuseTransmission.");
            return new DiffuseTransmission(LightVector.Parse(lineTokens, ref currentToken));
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            if (ar.Length < currentToken + 4)
                throw new IndexOutOfRangeException("Cannot parse material: DiffuseTransmission.");
            var materialParams = new MaterialParameters() { Name = ar[currentToken] };
            materialParams.Transmittance = new LightVector(double.Parse(ar[currentToken + 1]), double.Parse(ar[currentToken + 2]), double.Parse(ar[currentToken + 3]));
            return materialParams;
        }

        public override string ToString()
        {
            return string.Format("DiffuseTransmission {0}", Reflectivity);
        }
    }
}
