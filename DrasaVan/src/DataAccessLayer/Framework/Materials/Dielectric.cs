/*
 * Holds a glass-like material's parameters and builds the layers that scatter for it. When
 * roughness is 0 or below it uses a single FresnelSpecular layer; otherwise it uses a
 * MicrofacetReflection and MicrofacetTransmission pair. The base Material samples and evaluates
 * the material through that Materials array. The parse and format methods read and write the
 * native and Radiance text forms.
 */
using System;
using System.Text;
using ProtoBuf;
using static BridaNex.Helper;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// Glass-like boundary between air and a medium of index Eta. A smooth one (roughness 0)
    /// reflects or refracts specularly by the Fresnel term; a rough one is the layered pair of
    /// microfacet reflection and transmission.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class Dielectric : Material
    {
        [ProtoMember(1)]
        public LightVector Transmittance;
        [ProtoMember(2)]
        public double Eta = 1.52;
        [ProtoMember(3)]
        public double Roughness;

        public Dielectric()
        {
            // Without layers the base BSDFType getter returns this stored value; once Materials is
            // set, the getter rebuilds the type from the layers instead.
            BSDFType = BSDFTypes.BSDF_REFLECTION | BSDFTypes.BSDF_TRANSMISSION | BSDFTypes.BSDF_SPECULAR;
        }

        public Dielectric(LightVector transmittance, LightVector reflectance, double eta, double roughness)
        {
            Transmittance = transmittance;
            Reflectivity = reflectance;
            Eta = eta;
            Roughness = roughness;
            // A roughness of 0 or below gives the specular layer, matching IsDelta.
            if (roughness > 0)
                Materials = new Material[] { new MicrofacetReflection(reflectance, roughness, eta), new MicrofacetTransmission(transmittance, roughness, eta) };
            else
                Materials = new Material[] { new FresnelSpecular(reflectance, transmittance, eta) };
        }

        /// <summary>
        /// The microfacet layers do not store their index, so it is set again from Eta on load.
        /// </summary>
        [ProtoAfterDeserialization]
        void RestoreLayerEta()
        {
            // The default constructor never sets Materials, so it can be null after load; an empty
            // array stands in for the loop.
            foreach (var m in Materials ?? new Material[0])
            {
                if (m is MicrofacetReflection r) r.rindex2 = Eta;
                if (m is MicrofacetTransmission t) t.rindex2 = Eta;
            }
        }

        public override bool IsDelta()
        {
            return Roughness <= 0;
        }

        public override bool CanCauseGlare()
        {
            return true;
        }

        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            // Five tokens are required: the transmittance values, then eta and roughness.
            // Reflectance is not read and is fixed at LightVector.One.
            if (lineTokens.Length < currentToken + 5)
                throw new IndexOutOfRangeException("Cannot parse material: Dielectric.");
            LightVector trans = LightVector.Parse(lineTokens, ref currentToken);
            double eta = double.Parse(lineTokens[currentToken++]);
            double roughness = double.Parse(lineTokens[currentToken++]);
            return new Dielectric(trans, LightVector.One, eta, roughness);
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            // Reads by offset and leaves currentToken unchanged: name, three transmittance values,
            // index and roughness, so six tokens from currentToken.
            if (ar.Length < currentToken + 6)
                throw new IndexOutOfRangeException("Cannot parse material: Dielectric.");
            var p = new MaterialParameters() { Name = ar[currentToken] };
            p.Transmittance = new LightVector(double.Parse(ar[currentToken + 1]), double.Parse(ar[currentToken + 2]), double.Parse(ar[currentToken + 3]));
            p.RefractiveIndex = double.Parse(ar[currentToken + 4]);
            p.RoughnessU = p.RoughnessV = double.Parse(ar[currentToken + 5]);
            return p;
        }

        public override Material ParseRad(string[] lineTokens, ref int currentToken)
        {
            // The Radiance layout is type and name, then two zero-count lines, so the
            // real-argument line sits three tokens on; its first field is the argument count.
            currentToken += 3;
            var ar = lineTokens[currentToken].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var trans = int.Parse(ar[0]) >= 3 ? new LightVector(double.Parse(ar[1]), double.Parse(ar[2]), double.Parse(ar[3])) : LightVector.One;
            // With fewer than four real arguments eta falls back to 1.52, the field's own default;
            // Radiance input always builds a smooth dielectric.
            double eta = int.Parse(ar[0]) >= 4 ? double.Parse(ar[4]) : 1.52;
            return new Dielectric(trans, LightVector.One, eta, 0);
        }

        public override string ToRadString(string id)
        {
            var sb = new StringBuilder();
            sb.AppendLine("void dielectric " + id);
            sb.AppendLine("0");
            sb.AppendLine("0");
            // Roughness is not written, so reading this text back through ParseRad gives a smooth
            // dielectric; the trailing 0 fills the fifth real argument.
            sb.AppendLine(string.Format("5 {0} {1:F6} 0", Transmittance, Eta));
            return sb.ToString();
        }

        public override string ToString()
        {
            return string.Format("Dielectric {0} {1:F6} {2:F6}", Transmittance, Eta, Roughness);
        }
    }
}
