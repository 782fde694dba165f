/*
 * Material described by Radiance "trans" parameters: colour, specularity, roughness, diffuse
 * transmittance and transmitted specularity. Parse reads the five values, derives Radiance's A1–A7
 * through RadianceTransMaterial, and rebuilds this instance as a layered compound of Ward specular
 * reflection, diffuse reflection, diffuse transmission and Ward specular transmission. ToRadString
 * recomputes the same A values to write a trans primitive, and ParseRad reads one back from a
 * Radiance argument line.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    public class Translucent : Material
    {
        [ProtoMember(1)]
        public double Specularity;
        [ProtoMember(2)]
        public double Roughness;
        [ProtoMember(3)]
        public double DiffuseTransmittance;
        [ProtoMember(4)]
        public double TransmittedSpecularity;

        public Translucent() { }
        public Translucent(LightVector refl, double specularity, double roughness, double diffuseTransmittance, double transmittedSpecularity)
        {
            Reflectivity = refl;
            Specularity = specularity;
            Roughness = roughness;
            DiffuseTransmittance = diffuseTransmittance;
            TransmittedSpecularity = transmittedSpecularity;
        }


        /// <summary>
        /// Reads the colour, specularity, roughness, diffuse transmittance and transmitted
        /// specularity in that order. This needs seven tokens from currentToken and advances
        /// currentToken by seven.
        /// </summary>
        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            if ((lineTokens.Length < (currentToken + 7)))
            {
                throw new IndexOutOfRangeException("Cannot parse material: Translucent.");
            }
            Reflectivity = new LightVector(double.Parse(lineTokens[currentToken++]), double.Parse(lineTokens[currentToken++]), double.Parse(lineTokens[currentToken++]));
            Specularity = double.Parse(lineTokens[currentToken++]);
            Roughness = double.Parse(lineTokens[currentToken++]);
            DiffuseTransmittance = double.Parse(lineTokens[currentToken++]);
            TransmittedSpecularity = double.Parse(lineTokens[currentToken++]);

            RadianceTransMaterial t = new RadianceTransMaterial(Reflectivity, Specularity, Roughness, DiffuseTransmittance, TransmittedSpecularity);

            //convert Trans Material To Layered materials
            List<Material> materials = new List<Material>();
            // The check is on the derived vector (A1, A2, A3). When it equals zero, Materials is
            // left as it was and no layers are built.
            if (t.Reflectivity != LightVector.Zero)
            {
                //Specular
                if (t.A4 > 0)
                {
                    // Specular reflection is a grey Ward lobe of strength A4. Roughness is held at
                    // 0.0001 or above so that the lobe's width is never zero.
                    LightVector specular = new LightVector(t.A4);
                    double righ = Math.Max(0.0001, t.A5);
                    WardBRDF ward = new WardBRDF(specular, righ, righ);
                    ward.BSDFType = Helper.BSDFTypes.BSDF_REFLECTION | Helper.BSDFTypes.BSDF_GLOSSY;
                    materials.Add(ward);
                }
                //Diffuse
                if (t.A6 < 1.0)
                {
                    // Share of diffuse reflection = colour·(1 − A4)·(1 − A6). For example, A = 1.0
                    // per channel, A4 = 0.1 and A6 = 0.5 give 0.45.
                    LightVector diffuse = t.Reflectivity * (1.0 - t.A4) * (1.0 - t.A6);
                    materials.Add(new Diffuse(diffuse));
                }

                //TransmittedDiffuse
                if (t.A7 < 1.0)
                {
                    // Share of diffuse transmission = colour·(1 − A4)·A6·(1 − A7). With the same
                    // values and A7 = 0.25 this gives 1.0·0.9·0.5·0.75 ≈ 0.34.
                    LightVector TransmittingDiffuse = t.Reflectivity * (1.0 - t.A4) * (t.A6) * (1.0 - t.A7);
                    materials.Add(new DiffuseTransmission(TransmittingDiffuse));
                }

                //TransmittedSpecular
                if (t.A7 > 0.0)
                {
                    // Transmitted specular takes the remaining A7 part of the transmitted light
                    // (about 0.11 in the same example). It is flagged as glossy transmission,
                    // which Material.SampleBrdf handles through its reflected-direction path.
                    LightVector TransmittingSpecular = t.Reflectivity * (1.0 - t.A4) * t.A6 * t.A7;
                    double righ = Math.Max(0.0001, t.A5);
                    WardBRDF TransmittingSpecularWard = new WardBRDF(TransmittingSpecular, righ, righ);
                    TransmittingSpecularWard.BSDFType = Helper.BSDFTypes.BSDF_TRANSMISSION | Helper.BSDFTypes.BSDF_GLOSSY;
                    materials.Add(TransmittingSpecularWard);
                }
                // Any earlier layers are replaced, and the method returns this same instance
                // rather than a new one.
                this.Materials = materials.ToArray();
            }
            return this;
        }

        /// <summary>
        /// Layout is a name, three reflectance values, specularity, roughness, one transmittance
        /// copied to all three channels, and transmitted specularity, which needs eight tokens.
        /// currentToken is not advanced.
        /// </summary>
        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            if ((ar.Length < (currentToken + 8)))
            {
                throw new IndexOutOfRangeException("Cannot parse material: Translucent.");
            }
            MaterialParameters tparams = new MaterialParameters() { Name = ar[currentToken] };
            tparams.Reflectance.X = double.Parse(ar[currentToken + 1]);
            tparams.Reflectance.Y = double.Parse(ar[currentToken + 2]);
            tparams.Reflectance.Z = double.Parse(ar[currentToken + 3]);
            tparams.Specularity = double.Parse(ar[currentToken + 4]);
            tparams.RoughnessU = double.Parse(ar[currentToken + 5]);
            tparams.Transmittance = new LightVector(double.Parse(ar[currentToken + 6]));
            tparams.TransmissionSpecularity = double.Parse(ar[currentToken + 7]);
            return tparams;
        }

        public override string ToString()
        {
            return string.Format("Translucent {0} {1:F6} {2:F6} {3:F6} {4:F6}", Reflectivity, Specularity, Roughness, DiffuseTransmittance, TransmittedSpecularity);
        }

        /// <summary>
        /// The A values are recomputed from the stored inputs on every call, so they follow any
        /// later change to those fields.
        /// </summary>
        public override string ToRadString(string id)
        {
            RadianceTransMaterial t = new RadianceTransMaterial(Reflectivity, Specularity, Roughness, DiffuseTransmittance, TransmittedSpecularity);
            return t.ToString(id);
        }

        /// <summary>
        /// Skips three tokens, then treats the next token as one whole argument line. Repeated
        /// spaces are collapsed before splitting, and the first number is the argument count. Each
        /// field is read only when the count covers it; for example "7 0.5 0.5 0.5 0 0 0.3 0.1"
        /// sets all five values. The values are also written into this instance before a new
        /// Translucent is returned.
        /// </summary>
        public override Material ParseRad(string[] lineTokens, ref int currentToken)
        {
            currentToken = currentToken + 3;
            string s = lineTokens[currentToken];
            s = string.Join(" ", s.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
            string[] tokens = s.Split(' ');
            int c = int.Parse(tokens[0]);
            if (c >= 3)
            {
                Reflectivity = new LightVector(double.Parse(tokens[1]), double.Parse(tokens[2]), double.Parse(tokens[3]));
            }
            if (c >= 4)
            {
                Specularity = double.Parse(tokens[4]);
            }
            if (c >= 5)
            {
                Roughness = double.Parse(tokens[5]);
            }
            if (c >= 6)
            {
                DiffuseTransmittance = double.Parse(tokens[6]);
            }
            if (c >= 7)
            {
                TransmittedSpecularity = double.Parse(tokens[7]);
            }
            return new Translucent(Reflectivity, Specularity, Roughness, DiffuseTransmittance, TransmittedSpecularity);
        }
    }

    /// <summary>
    /// Converts the five trans inputs into Radiance's seven real arguments. A1–A3 are scaled so
    /// that Translucent.Parse's (1 − A4)(1 − A6) factor gives back the input colour.
    /// </summary>
    public class RadianceTransMaterial
    {
        public double A1;
        public double A2;
        public double A3;
        public double A4;
        public double A5;
        public double A6;
        public double A7;

        public LightVector Reflectivity;

        private double ColorRed;
        private double ColorGreen;
        private double ColorBlue;

        private double ReflectedSpecularity;
        private double SurfaceRoughness;
        private double DiffuseTransmittance;
        private double TransmittedSpecularity;
        private double PhotophicAverage;

        public RadianceTransMaterial(LightVector reflectivity, double rs, double sr, double td, double ts)
        {
            ColorRed = reflectivity.X;
            ColorGreen = reflectivity.Y;
            ColorBlue = reflectivity.Z;
            ReflectedSpecularity = rs;
            SurfaceRoughness = sr;
            DiffuseTransmittance = td;
            TransmittedSpecularity = ts;
            // The weights sum to 1, so a grey colour of 0.5 averages to 0.5.
            PhotophicAverage = ColorRed * 0.265 + ColorGreen * 0.670 + ColorBlue * 0.065;
            // When both transmittances are zero, no light is transmitted and the specular share is zero.
            A7 = (DiffuseTransmittance + TransmittedSpecularity) == 0 ? 0.0 : TransmittedSpecularity / (DiffuseTransmittance + TransmittedSpecularity);
            // A6 is the transmitted fraction of all light; for example, an average of 0.5 with td
            // = 0.3 and ts = 0.1 gives 0.4/0.9 ≈ 0.444.
            A6 = (DiffuseTransmittance + TransmittedSpecularity) / (PhotophicAverage + DiffuseTransmittance + TransmittedSpecularity);
            A5 = SurfaceRoughness;
            A4 = ReflectedSpecularity;
            // Dividing by den undoes the factor Parse later applies. For example, colour 0.5, rs =
            // 0.1 and A6 = 0.444 give den ≈ 0.5 and A ≈ 1.0, so the diffuse layer comes back as
            // 0.5. When den is zero (rs = 1 or A6 = 1), A1–A3 take TransmittedSpecularity instead.
            double den = (1.0 - ReflectedSpecularity) * (1.0 - A6);
            A3 = den == 0 ? TransmittedSpecularity : ColorBlue / den;
            A2 = den == 0 ? TransmittedSpecularity : ColorGreen / den;
            A1 = den == 0 ? TransmittedSpecularity : ColorRed / den;

            // This is the derived (A1, A2, A3) vector, not the input colour; Parse tests it and
            // scales its layers by it.
            Reflectivity = new LightVector(A1, A2, A3);
        }

        /// <summary>
        /// Writes a trans primitive with no string or integer arguments and seven reals. A1–A3 and
        /// A6 are fixed to six decimals, while A4, A5 and A7 use default formatting.
        /// </summary>
        public string ToString(string id)
        {
            StringBuilder radString = new StringBuilder();

            radString.AppendLine("void trans " + id);
            radString.AppendLine("0");
            radString.AppendLine("0");
            radString.AppendLine(string.Format("7 {0:F6} {1:F6} {2:F6} {3} {4} {5:F6} {6}", A1, A2, A3, A4, A5, A6, A7));
            return radString.ToString();
        }
    }
}
