/*
 * Describes a plastic material as an optional diffuse or textured base plus an uncoloured Ward
 * highlight whose strength is the specularity. The constructor builds these lobes into Materials.
 * The parse methods read values from token lists or Radiance-style definitions and rebuild the
 * material through the constructor, and ToRadString writes a Radiance plastic definition. It
 * differs from Metal in two ways: the highlight is a grey of the specularity rather than a tint of
 * the reflectivity, and a texture path alone is enough to add the base lobe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    [ProtoContract(AsReferenceDefault = true)]
    public class Plastic : Material
    {
        [ProtoMember(1)] public double Roughness;
        [ProtoMember(2)] public double Specularity;

        public Plastic()
        {
            BSDFType = Helper.BSDFTypes.GlossyReflection;
        }

        public Plastic(LightVector diffuseRefl, double specular, double rough, string texpath = "")
        {
            Reflectivity = diffuseRefl;
            Roughness = rough;
            Specularity = specular;

            // Zero roughness is raised to 0.0001 because WardBRDF divides by its roughness.
            if (Roughness == 0) Roughness = 0.0001;

            var surfaces = new List<Material>();
            // A texture path adds the base lobe even when reflectivity is zero. The base colour is
            // still reduced by 1 − specularity; for example, (0.6, 0.6, 0.6) with specularity 0.05
            // becomes (0.57, 0.57, 0.57).
            if (!diffuseRefl.IsZero() || !string.IsNullOrWhiteSpace(texpath))
            {
                var oneSpecVec = LightVector.One - new LightVector(Specularity);
                diffuseRefl *= oneSpecVec;
                if (!string.IsNullOrWhiteSpace(texpath))
                {
                    surfaces.Add(new DiffuseTexture(diffuseRefl, texpath));
                }
                else
                {
                    surfaces.Add(new Diffuse(diffuseRefl));
                }
            }

            if (Specularity > 0)
            {
                // The highlight colour is a uniform grey equal to the specularity, so a
                // specularity of 0.05 gives (0.05, 0.05, 0.05).
                surfaces.Add(new WardBRDF(new LightVector(Specularity), Specularity, Roughness, Roughness));
            }
            
            this.Materials = surfaces.ToArray();

            BSDFType = Helper.BSDFTypes.GlossyReflection;

        }

        public override bool CanCauseGlare()
        {
            return Specularity > 0;
        }
        
        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            // Reads the colour through LightVector.Parse, then specularity and roughness, and
            // leaves currentToken just after them.
            if (lineTokens.Length < currentToken + 5)
            {
                throw new IndexOutOfRangeException("Cannot parse material: Plastic.");
            }

            Reflectivity = LightVector.Parse(lineTokens, ref currentToken);
            Specularity = double.Parse(lineTokens[currentToken++]);
            Roughness = double.Parse(lineTokens[currentToken++]);

            // No texture path is passed here, so a parsed Plastic always gets a plain Diffuse
            // base.
            return new Plastic(this.Reflectivity, this.Specularity, this.Roughness);
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            // Reads the name and values by offset from currentToken without advancing it. Only
            // RoughnessU receives the roughness.
            if (ar.Length < currentToken + 5)
            {
                throw new IndexOutOfRangeException("Cannot parse material: Plastic.");
            }

            var p = new MaterialParameters()
            {
                Name = ar[currentToken],
                Reflectance =
                {
                    X = double.Parse(ar[1 + currentToken]),
                    Y = double.Parse(ar[2 + currentToken]),
                    Z = double.Parse(ar[3 + currentToken])
                },
                Specularity = double.Parse(ar[4 + currentToken]),
                RoughnessU = double.Parse(ar[5 + currentToken])
            };
            return p;
        }

        public override string ToString()
        {
            return $"Plastic {this.Reflectivity} {this.Specularity:F6} {this.Roughness:F6}";
        }

        public override string ToRadString(string id)
        {
            var str = new StringBuilder();
            str.AppendLine("void plastic " + id);
            str.AppendLine("0");
            str.AppendLine("0");

            // The two 0 lines are the empty string and integer argument lists, and the 5 counts
            // the real arguments that follow.
            str.AppendLine(string.Format("5 {0} {1:F6} {2:F6}", this.Reflectivity, this.Specularity, this.Roughness));
            return str.ToString();
        }

        public override Material ParseRad(string[] lineTokens, ref int currentToken)
        {
            //guid matName positionInFile
            /*
            yellow
            0
            0
            5 0.369492 0.299552 0.103349 0.03 0.05
            16308.5/32.1, -22744.6/-23.2, 387.6/0.1
            guid matName positionInFile
            13924.2/-76.1, -9081.11/-47.8, 5.52056/0
            6048/-126, -26901/-50, 765/0
            blue cup 
            0
            0
            5 0.143975 0.209428 0.278279 0.04 0.09
            17218/-38.5, -23161.4/-17.4, -94.6856/0
            */
            currentToken = currentToken + 3; //skip reporting. Not needed for metal or plastic
            var line = lineTokens[currentToken];
            // Collapses repeated spaces so that each value becomes one token after the split.
            line = String.Join(" ", line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
            var tok = line.Split(' ');

            var cnt = int.Parse(tok[0]);
            // Values the count leaves out keep this instance's current settings. The example line
            // gives reflectivity (0.369492, 0.299552, 0.103349), specularity 0.03 and roughness
            // 0.05.
            if (cnt >= 3)
            {
                Reflectivity = new LightVector(double.Parse(tok[1]), double.Parse(tok[2]), double.Parse(tok[3]));
            }

            if (cnt >= 4)
            {
                Specularity = double.Parse(tok[4]);
            }

            if (cnt >= 5)
            {
                Roughness = double.Parse(tok[5]);
            }

            // Always builds an untextured Plastic, and currentToken stays on the argument line.
            return new Plastic(this.Reflectivity, this.Specularity, this.Roughness);
        }
    }
}
