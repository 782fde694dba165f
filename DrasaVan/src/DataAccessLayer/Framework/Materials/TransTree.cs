/*
 * Models a thin translucent surface such as foliage. Light is either reflected diffusely with
 * colour Reflectivity or passes straight through, scaled by the single Transmittance value.
 * SampleBrdf chooses between these two events at random, in proportion to 1 − Transmittance and
 * Transmittance, and reports the density of the event it chose. The material is flagged as a delta
 * material and its Pdf is zero, so a caller that asks for a density by direction gets nothing
 * back. AnnualTree derives from this class and fills the same fields from a seasonal choice.
 * Equality and hashing compare the type name, transmittance and reflectivity.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(10, typeof(AnnualTree))]
    public class TransTree : Material
    {
        [ProtoMember(1)] public double Transmittance;

        public TransTree()
        {
            BSDFType = Helper.BSDFTypes.Material;
        }

        public TransTree(LightVector reflection, double transmission)
        {
            Reflectivity = reflection;
            Transmittance = transmission;
            BSDFType = Helper.BSDFTypes.Material;
        }

        public override bool IsDelta() => true;

        /// <summary>
        /// Returns the Color of the surface for a given incoming and a given outgoing direction.
        /// </summary>
        /// <param name="wiW">The incomming vector.</param>
        /// <param name="woW">The outgoing vector.</param>
        /// <param name="n">The normal of the surface.</param>
        /// <returns></returns>
        public override LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            // The result is non-zero only when the two directions lie on opposite sides of the
            // surface plane. Brdf(isect) passes the ray direction, which points into the surface,
            // so a direction reflected back toward the viewer passes this test.
            if (wiW.Dot(n) * woW.Dot(n) < 0.0)
                return Reflectivity * (1.0 / Math.PI);
            else
                return LightVector.Zero;
        }

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            return this.Brdf(isect.Ray.Dir, woW, isect.Normal);
        }

        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW,
            out double pdfDir, out double cosWo, out Helper.BSDFTypes bsdfType)
        {
            cosWo = 0.0;
            pdfDir = 0.0;
            woW = LightVector.Zero;
            LightVector n = isect.Normal;
            // The normal is turned to face the incoming ray, so reflected samples go back to the
            // side the ray came from.
            if (isect.Ray.Dir.Dot(n) > 0.0) n *= -1.0;
            LightVector f;
            // This is the probability of reflecting. For example, a Transmittance of 0.3 reflects
            // with probability 0.7 and transmits with probability 0.3.
            double p = 1.0 - this.Transmittance;
            double pdfRefl = 0;
            double pdfTrans = 0;
            if (rand.NextDouble() < p)
            {
                bsdfType = Helper.BSDFTypes.DiffuseReflection;
                //Get tangent vector from the Thing object
                LightVector dpds = isect.Thing.TangentAt(isect.Position);
                dpds.Normalize();
                // Samples cosine-weighted about the turned normal; pdfRefl holds the matching
                // density, cos/π.
                woW = Material.CosWeightedHemisphereSampling(n, dpds, rand.NextDouble(), rand.NextDouble());
                cosWo = woW.Dot(n);
                pdfRefl = Math.Max(0, cosWo) * (1.0 / Math.PI);
                f = Reflectivity * (1.0 / Math.PI);

            }
            else
            {
                bsdfType = Helper.BSDFTypes.DiffuseTransmission;
                // Transmission keeps the ray direction unchanged, with no diffusion.
                woW = isect.Ray.Dir;
                cosWo = Math.Abs(isect.Ray.Dir.Dot(n));
                pdfTrans = 1.0;
                // Dividing by cosWo makes f times cosWo equal Transmittance.
                f = new LightVector(this.Transmittance / cosWo);

            }

            // Only one of the two densities is non-zero in any call, so this equals the chosen
            // branch's density times its probability. For example, the transmission branch with
            // Transmittance 0.3 gives 0.3.
            pdfDir = p * pdfRefl + (1.0 - p) * pdfTrans;

            return f;
        }

        public override double Pdf(LightVector wiW, LightVector woW, LightVector n) 
            => 0.0;

        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            // Needs a reflectivity and a transmittance from currentToken. Unlike Metal and
            // Plastic, it returns this instance.
            if (lineTokens.Length < currentToken + 4)
            {
                throw new IndexOutOfRangeException("Cannot parse material: TransTree.");
            }

            Reflectivity = LightVector.Parse(lineTokens, ref currentToken);
            Transmittance = double.Parse(lineTokens[currentToken++]);

            return this;
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            if (ar.Length < currentToken + 4)
            {
                throw new IndexOutOfRangeException("Cannot parse material: TransTree.");
            }

            var materialPar = new MaterialParameters();
            materialPar.Name = ar[currentToken];
            materialPar.Reflectance.X = double.Parse(ar[1 + currentToken]);
            materialPar.Reflectance.Y = double.Parse(ar[2 + currentToken]);
            materialPar.Reflectance.Z = double.Parse(ar[3 + currentToken]);
            // The single transmittance value is copied to all three channels.
            materialPar.Transmittance.X = 
                materialPar.Transmittance.Y = 
                materialPar.Transmittance.Z = double.Parse(ar[4 + currentToken]);
            return materialPar;
        }

        public override string ToString()
        {
            return $"TransTree {this.Reflectivity} {this.Transmittance:F6}";
        }

        public override string ToRadString(string id)
        {
            // Radiance export sets specularity, roughness and edge to zero, leaving only
            // reflectance and transmittance.
            double specularity_ = 0.0;
            double roughness_ = 0.0;
            double edge_ = 0.0;
            RadianceTransMaterial transMaterial =
                           new RadianceTransMaterial(this.Reflectivity, specularity_, roughness_, edge_, this.Transmittance);
            return transMaterial.ToString(id);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var m = obj as TransTree;
            if (m == null) return false;
            // Because type names are compared, an AnnualTree never equals a plain TransTree with
            // the same values. Two AnnualTrees are equal whenever their selected-season values
            // match, whatever their other seasonal material holds.
            return (this.GetType().Name == m.GetType().Name)
                && (this.Transmittance == m.Transmittance)
                && (this.Reflectivity == m.Reflectivity);
        }

        public override int GetHashCode()
        {
            // Overflow is fine, just wrap
            unchecked
            {
                // Hashes the same three values that Equals compares, so equal objects share a
                // hash.
                int hash = 17;
                hash = hash * 31 + this.GetType().Name.GetHashCode();
                hash = hash * 31 + this.Transmittance.GetHashCode();
                hash = hash * 31 + this.Reflectivity.GetHashCode();
                return hash;
            }
        }


    }


}
