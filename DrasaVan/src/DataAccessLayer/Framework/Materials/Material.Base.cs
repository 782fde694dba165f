/*
 * Abstract base for all materials, which also acts as a layered compound when Materials has
 * elements. In that case BSDFType, Brdf, SampleBrdf and Pdf combine the child materials; with no
 * children they return the stored flags or zero. Leaf materials override these methods.
 * SampleDeltaBrdf forces a delta material's reflection or transmission branch through a fixed
 * random value. MaterialEqualityComparer compares materials by their ToString text.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// Each ProtoInclude number identifies a subclass on the wire, so these numbers must stay
    /// unique and unchanged for already written data to read back.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(111, typeof(Diffuse))]
    [ProtoInclude(112, typeof(Mirror))]
    [ProtoInclude(113, typeof(FresnelSpecular))]
    [ProtoInclude(118, typeof(ThinGlass))]
    [ProtoInclude(121, typeof(Metal))]
    [ProtoInclude(122, typeof(MicrofacetReflection))]
    [ProtoInclude(123, typeof(MicrofacetTransmission))]
    [ProtoInclude(124, typeof(DiffuseTransmission))]
    [ProtoInclude(125, typeof(Translucent))]
    [ProtoInclude(126, typeof(Dielectric))]
    [ProtoInclude(133, typeof(TransTree))]
    [ProtoInclude(134, typeof(Plastic))]
    [ProtoInclude(135, typeof(FresnelBlend))]
    [ProtoInclude(136, typeof(WardBRDF))]
    public abstract class Material //generic material
    {
        [ProtoMember(1)]
        public LightVector Reflectivity { get; set; } //reflectivity
        [ProtoMember(2)]
        public LightVector Emission { get; set; } // emission
        /// <summary>
        /// When non-empty, this array turns the material into a compound, and its children take
        /// over evaluation and sampling.
        /// </summary>
        [ProtoMember(4)]
        public Material[] Materials;// to weight between them (simulate layered materials) else use null and create a multilayerd material with list of materials

        protected Helper.BSDFTypes bsdfType;
        /// <summary>
        /// For a compound, the getter recomputes the OR of all children's flags on every read,
        /// recursing through nested compounds. It also overwrites the stored field, so a value set
        /// here has no effect while children exist. For example, children flagged REFLECTION|GLOSSY
        /// and TRANSMISSION|GLOSSY yield REFLECTION|TRANSMISSION|GLOSSY.
        /// </summary>
        public Helper.BSDFTypes BSDFType
        {
            get
            {
                //check with compound materials types
                if (Materials.HasNoElement())
                    return bsdfType;

                bsdfType = Helper.BSDFTypes.BSDF_NONE;
                for (int i = 0; i < Materials.Length; i++)
                {
                    bsdfType |= Materials[i].BSDFType;
                }
                return bsdfType;
            }
            set { bsdfType = value; }
        }//bsdf tpe

        //base functions
        public virtual bool IsDelta() { return false; }
        public virtual bool CanCauseGlare() { return false; }
        public virtual LightVector GetReflectivity(LightVector uv) { return Reflectivity; }
        /// <summary>
        /// The case counts as reflection when wi and wo lie on the same side of n (the product of
        /// their dot products is positive). Only children flagged for that case are summed. For
        /// example, wi·n = 0.5 and wo·n = −0.3 select the transmission children only; a product of
        /// exactly zero also counts as transmission.
        /// </summary>
        public virtual LightVector Brdf(LightVector wiW, LightVector woW, LightVector n)
        {
            //check with compound materials
            if (Materials.HasNoElement())
                return LightVector.Zero;

            bool reflect = ((wiW.Dot(n) * woW.Dot(n)) > 0.0);
            LightVector f = LightVector.Zero;
            for (int i = 0; i < Materials.Length; i++)
            {
                if (reflect && (Materials[i].BSDFType & Helper.BSDFTypes.BSDF_REFLECTION) != 0 ||
                   (!reflect && (Materials[i].BSDFType & Helper.BSDFTypes.BSDF_TRANSMISSION) != 0))
                    f += Materials[i].Brdf(wiW, woW, n); // get bsdf function  - f = function(incoming light from light sources, outgoing incoming light, normal)
            }
            return f;
        }
        /// <summary>
        /// The incoming direction is the reversed ray direction.
        /// </summary>
        public virtual LightVector Brdf(ISect isect, LightVector woW) { return Brdf(-isect.Ray.Dir, woW, isect.Normal); }
        /// <summary>
        /// The fixed value 0.0 or 1.0 is set just before each call because the child sampler reads
        /// it through RandomFake.Random. A test such as rand &lt; p then takes the reflection
        /// branch with 0.0 whenever p &gt; 0, and fails with 1.0 whenever p ≤ 1. pdfDir is then
        /// reset to 1 because the branch was chosen deterministically.
        /// </summary>
        public virtual LightVector SampleDeltaBrdf(ISect isect, Helper.BSDFTypes bsdfType, out LightVector woW, out double pdfDir, out double cosWo)
        {
            cosWo = 0;
            Helper.BSDFTypes sampeledType;

            LightVector lightInfo = LightVector.Zero;
            if ((bsdfType & Helper.BSDFTypes.BSDF_REFLECTION) != 0)
            {
                RandomFake.RandomResult = 0.0;
                lightInfo = SampleBrdf(isect, RandomFake.Random, out woW, out pdfDir, out cosWo, out sampeledType);
            }
            else
            {
                RandomFake.RandomResult = 1.0;
                lightInfo = SampleBrdf(isect, RandomFake.Random, out woW, out pdfDir, out cosWo, out sampeledType);
            }
            pdfDir = 1.0;
            return lightInfo;
        }
        /// <summary>
        /// Picks one child uniformly: rv = floor(u·w), clamped to w − 1. For example, w = 3 and u =
        /// 0.7 pick child 2. A zero pdf from the child returns zero light.
        /// </summary>
        public virtual LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out Helper.BSDFTypes bsdfType)
        {
            cosWo = 0.0;
            pdfDir = 0.0;
            bsdfType = Helper.BSDFTypes.BSDF_DIFFUSE;
            woW = LightVector.Zero;

            //check for null materials
            if (Materials.HasNoElement())
                return LightVector.Zero;

            //weigh the material        
            int w = Materials.Length;

            //choose a material randomly
            int rv = (int)(rand.NextDouble() * w);
            int comp = Math.Min(rv, w - 1);

            //Get BRDF function of this material
            Material bsdf = Materials[comp];
            LightVector lgh = bsdf.SampleBrdf(isect, rand, out woW, out pdfDir, out cosWo, out bsdfType);
            if (pdfDir == 0.0)
                return LightVector.Zero;
            LightVector sampledDir = LightVector.Zero;
            LightVector wi = -isect.Ray.Dir;
            LightVector n = isect.Normal;
            // For glossy transmission, the child's direction is kept in sampledDir, while woW is
            // replaced by the reflection of its reverse about n and cosWo is recomputed from it.
            // The later evaluation uses sampledDir for this case.
            bool specular = (bsdfType & Helper.BSDFTypes.BSDF_GLOSSY) != 0 && (bsdfType & Helper.BSDFTypes.BSDF_TRANSMISSION) != 0;
            if (specular)
            {
                sampledDir = woW;
                woW = MaterialHelper.Reflect.Invoke(woW * -1.0, n);
                cosWo = Math.Abs(woW.Dot(n));
            }
            // For non-specular samples from several children, the pdf becomes the average over all
            // children: the chosen child's sampled pdf plus the others' Pdf values, divided by w.
            // For example, 0.3 and 0.5 average to 0.4.
            if ((bsdfType & Helper.BSDFTypes.BSDF_SPECULAR) == 0 && w > 1)
            {
                for (int i = 0; i < w; ++i)
                    if (Materials[i] != bsdf)
                        pdfDir += Materials[i].Pdf(wi, woW, n);
                if (w > 1) pdfDir /= w;
            }

            // evaluate the BRDF over all matching materials
            if ((bsdfType & Helper.BSDFTypes.BSDF_SPECULAR) == 0 && w > 1)
            {
                // The sampled value is replaced by the average Brdf of the children that match the
                // reflect or transmit case. m counts those children, and the division happens only
                // when more than one matched.
                bool reflect = (wi.Dot(n) * woW.Dot(n)) > 0.0;
                lgh = LightVector.Zero;
                int m = 0;
                for (int i = 0; i < w; ++i)
                    if (reflect && (Materials[i].BSDFType & Helper.BSDFTypes.BSDF_REFLECTION) != 0 ||
                       (!reflect && (Materials[i].BSDFType & Helper.BSDFTypes.BSDF_TRANSMISSION) != 0))
                    {
                        lgh += Materials[i].Brdf(isect, specular ? sampledDir : woW); // get bsdf function for this type
                        ++m;
                    }
                if (m > 1)
                    lgh /= m;
            }
            return lgh;
        }

        /// <summary>
        /// Plain average of the children's densities; a material without children has density zero.
        /// </summary>
        public virtual double Pdf(LightVector wiW, LightVector woW, LightVector n)
        {
            if (Materials.HasNoElement())
                return 0.0;

            double pdfd = 0.0;
            for (int i = 0; i < Materials.Length; i++)
            {
                pdfd += Materials[i].Pdf(wiW, woW, n);
            }
            return pdfd / Materials.Length;
        }

        /// <summary>
        /// Maps u1 and u2 in [0,1) to a point on the unit disk (angle 2π·u1, radius √u2), then
        /// lifts it to the hemisphere with z = √(1 − u2). For example, u1 = 0.25 and u2 = 0.36 give
        /// 0.6·(n × tan) + 0.8·n. The result is unit length only if n is unit and tan is
        /// perpendicular to n.
        /// </summary>
        public static LightVector CosWeightedHemisphereSampling(LightVector n, LightVector tan, double u1, double u2)
        {
            double r = 2 * Math.PI * u1;
            double rs = Math.Sqrt(u2);

            double x = Math.Cos(r) * rs;
            double y = Math.Sin(r) * rs;
            double z = Math.Sqrt(1.0 - u2);

            tan.Normalize();
            return tan * x + n.Cross(tan) * y + n * z;
        }
        //RAD
        public virtual string ToRadString(string id) { return string.Empty; }

        /// <summary>
        /// Defaults that parse nothing; subclasses that support a text format override them.
        /// </summary>
        public virtual Material Parse(string[] lineTokens, ref int currentToken) { return null; }
        public virtual Material ParseRad(string[] lineTokens, ref int currentToken) { return null; }
        public virtual MaterialParameters ParseParams(string[] materialstr, ref int currentToken) { return null; }
    }

    /// <summary>
    /// Treats two materials as equal by their ToString text. Two leaves compare their own text. Two
    /// compounds compare their children's text pairwise in order and must have the same count. A
    /// leaf never equals a compound.
    /// </summary>
    public class MaterialEqualityComparer : IEqualityComparer<Material>
    {
        public bool Equals(Material x, Material y)
        {
            if (x.Materials == null && y.Materials == null)
                return x.ToString().Equals(y.ToString());
            if (x.Materials == null || y.Materials == null)
                return false;
            if (x.Materials.Length != y.Materials.Length)
                return false;
            bool res = true;
            for (int i = 0; i < x.Materials.Length; i++)
            {
                res &= x.Materials[i].ToString().Equals(y.Materials[i].ToString());
            }
            return res;
        }

        /// <summary>
        /// A leaf hashes its ToString text, matching the leaf case of Equals.
        /// </summary>
        public int GetHashCode(Material obj)
        {
            if (obj.Materials == null)
                return obj.ToString().GetHashCode();
            string s = string.Empty;
            foreach (var item in obj.Materials)
            {
                string.Join("", item.ToString().GetHashCode());
            }

            return s.GetHashCode();
        }
    }
}
