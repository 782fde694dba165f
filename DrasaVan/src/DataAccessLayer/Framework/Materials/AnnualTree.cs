/*
 * Represents a tree whose surface switches between a summer and a winter TransTree. Both seasonal
 * materials are held, and a season string picks one of them. The chosen material's reflectivity
 * and transmittance are copied into the inherited TransTree fields, so the base class's shading
 * and sampling use the selected season. Parse fills both seasons from a token array and then makes
 * the choice. ParseParams runs Parse and reports the chosen season's values, and ToRadString hands
 * export to the chosen material. SetDefaultMaterial must run after both seasonal materials are
 * set, because it reads from the one it picks.
 */
using System;
using System.Xml.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    [ProtoContract(AsReferenceDefault = true)]
    public class AnnualTree : TransTree
    {
        [ProtoMember(1)] public TransTree SummerMaterial;
        [ProtoMember(2)] public TransTree WinterMaterial;        
        [ProtoMember(3)] public string DefaultMaterialSeason;

        /// <summary>
        /// This is not a ProtoMember, so deserialization leaves it unset. ToRadString therefore
        /// falls back to choosing by season when it is null.
        /// </summary>
        public TransTree DefaultMaterial;
        //only needed during input process
        public int SummerMaterialId;
        public int WinterMaterialId;

        public AnnualTree()
        {

        }
        /// <summary>
        /// Both seasons are assigned before SetDefaultMaterial is called, because that method reads
        /// the fields of whichever one it selects.
        /// </summary>
        public AnnualTree(string defaultMaterialSeason, int summerMaterialId, TransTree summerMaterial, int winterMaterialId, TransTree winterMaterial)
        {
            this.SummerMaterialId = summerMaterialId;
            this.WinterMaterialId = winterMaterialId;
            this.SummerMaterial = summerMaterial;
            this.WinterMaterial = winterMaterial;
            SetDefaultMaterial(defaultMaterialSeason);
        }

        public void SetDefaultMaterial(string defaultMaterialSeason)
        {
            this.DefaultMaterialSeason = defaultMaterialSeason;
            // Only the exact, case-sensitive string "Winter" selects winter. Any other value,
            // including null or "Summer", selects summer.
            if (DefaultMaterialSeason == "Winter")
            {
                DefaultMaterial = WinterMaterial;
            }
            else
            {
                DefaultMaterial = SummerMaterial;
            }

            // Copying these values into the inherited fields is what makes TransTree.Brdf and
            // SampleBrdf shade with the selected season.
            this.Reflectivity = DefaultMaterial.Reflectivity;
            this.Transmittance = DefaultMaterial.Transmittance;
        }

        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            // At least 11 tokens are required from currentToken onward. currentToken advances past
            // every token read, so the caller resumes after this material.
            if (lineTokens.Length < currentToken + 11)
            {
                throw new IndexOutOfRangeException("Cannot parse material: AnnualTree.");
            }

            DefaultMaterialSeason = lineTokens[currentToken++];

            SummerMaterialId = int.Parse(lineTokens[currentToken++]);
            currentToken++; //winter id
            LightVector sRef = LightVector.Parse(lineTokens, ref currentToken);
            double sTrans = double.Parse(lineTokens[currentToken++]);

            SummerMaterial = new TransTree(sRef, sTrans);

            WinterMaterialId = int.Parse(lineTokens[currentToken++]);
            currentToken++; //summer id
            LightVector wRef = LightVector.Parse(lineTokens, ref currentToken);
            double wTrans = double.Parse(lineTokens[currentToken++]);

            WinterMaterial = new TransTree(wRef, wTrans);
            // Returns this instance, already overwritten, rather than a new object.
            SetDefaultMaterial(DefaultMaterialSeason);
            return this;
        }

        public override string ToString()
        {
            return $"AnnualTree {DefaultMaterialSeason} {SummerMaterialId} {SummerMaterial.ToString()} {WinterMaterialId} {WinterMaterial.ToString()}";
        }

        public override string ToRadString(string id)
        {
            return (this.DefaultMaterial ?? (DefaultMaterialSeason == "Winter" ? WinterMaterial : SummerMaterial)).ToRadString(id);
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            int matStart = currentToken + 1; // +1 because defaultMaterialSeason comes before the materials
            // Parse advances matStart, which is a local copy, so currentToken itself stays on the
            // name token. Parse also replaces this instance's seasonal materials and default.
            Parse(ar, ref matStart);

            //first token exported is material name
            /*            MATERIAL
                                TransTree 
                                0 0.221245 0.201635 0.180083 0 
                                0.221245 0.201635 0.180083 0.399214
            */

            var materialPar = new MaterialParameters();
            materialPar.Name = ar[currentToken];
            materialPar.Reflectance.X = this.DefaultMaterial.Reflectivity.X;
            materialPar.Reflectance.Y = this.DefaultMaterial.Reflectivity.Y;
            materialPar.Reflectance.Z = this.DefaultMaterial.Reflectivity.Z;
            // The single transmittance value is repeated on all three channels.
            materialPar.Transmittance.X = materialPar.Transmittance.Y = materialPar.Transmittance.Z = this.DefaultMaterial.Transmittance;
            return materialPar;
        }
    }
}
