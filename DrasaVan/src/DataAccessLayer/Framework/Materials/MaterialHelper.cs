using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// Reads and builds materials (by the class name that opens each material string, as written
    /// by Material.ToString) and holds the local shading-frame functions of the BSDFs, where z is
    /// the normal.
    /// </summary>
    public static class MaterialHelper
    {
        /// <summary>Category of layer materials that override single faces.</summary>
        public const string FaceOverrideCategoryName = "Face Override";

        public static Func<LightVector, double> CosTheta;
        public static Func<LightVector, double> Cos2Theta;
        public static Func<LightVector, double> AbsCosTheta;
        public static Func<LightVector, double> Sin2Theta;
        public static Func<LightVector, double> TanTheta;
        public static Func<LightVector, double> Tan2Theta;
        public static Func<LightVector, double> Cos2Phi;
        public static Func<LightVector, double> Sin2Phi;
        public static Func<LightVector, LightVector, bool> SameHemisphere;
        public static Func<LightVector, LightVector, LightVector> Reflect;
        public static Func<double, double, double, LightVector> SphericalDirection;

        private static readonly Dictionary<string, Type> materialTypes;

        static MaterialHelper()
        {
            materialTypes = typeof(Material).Assembly.GetTypes()
                .Where(t => typeof(Material).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .ToDictionary(t => t.Name, t => t, StringComparer.OrdinalIgnoreCase);
            InitFuncs();
        }

        public static void InitFuncs()
        {
            CosTheta = w => w.Z;
            Cos2Theta = w => w.Z * w.Z;
            AbsCosTheta = w => Math.Abs(w.Z);
            Sin2Theta = w => Math.Max(0.0, 1.0 - w.Z * w.Z);
            TanTheta = w => Math.Sqrt(Math.Max(0.0, 1.0 - w.Z * w.Z)) / w.Z;
            Tan2Theta = w => Math.Max(0.0, 1.0 - w.Z * w.Z) / (w.Z * w.Z);
            Cos2Phi = w =>
            {
                double s2 = Math.Max(0.0, 1.0 - w.Z * w.Z);
                return s2 == 0 ? 1.0 : Math.Min(1.0, w.X * w.X / s2);
            };
            Sin2Phi = w =>
            {
                double s2 = Math.Max(0.0, 1.0 - w.Z * w.Z);
                return s2 == 0 ? 0.0 : Math.Min(1.0, w.Y * w.Y / s2);
            };
            SameHemisphere = (a, b) => a.Z * b.Z > 0;
            Reflect = (wo, n) => -wo + n * (2 * wo.Dot(n));
            SphericalDirection = (sinTheta, cosTheta, phi) => new LightVector(sinTheta * Math.Cos(phi), sinTheta * Math.Sin(phi), cosTheta);
        }

        /// <summary>
        /// Refracts wi about n with the relative index eta (incident over transmitted); false on
        /// total internal reflection.
        /// </summary>
        public static bool Refract(LightVector wi, LightVector n, double eta, out LightVector wt)
        {
            double cosThetaI = n.Dot(wi);
            double sin2ThetaT = eta * eta * Math.Max(0.0, 1.0 - cosThetaI * cosThetaI);
            if (sin2ThetaT >= 1)
            {
                wt = LightVector.Zero;
                return false;
            }
            double cosThetaT = Math.Sqrt(1 - sin2ThetaT);
            wt = -wi * eta + n * (eta * cosThetaI - cosThetaT);
            return true;
        }

        private static Material NewMaterial(string typeName)
        {
            Type type;
            if (typeName == null || !materialTypes.TryGetValue(typeName.Trim(), out type))
                throw new ArgumentException("Unknown material: " + typeName);
            return (Material)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Reads one material starting at the token of its class name; currentToken ends past it.
        /// </summary>
        public static Material Parse(string[] lineTokens, ref int currentToken)
        {
            var material = NewMaterial(lineTokens[currentToken++]);
            return material.Parse(lineTokens, ref currentToken);
        }

        /// <summary>Reads the parameters of the material string whose class name is at currentToken.</summary>
        public static MaterialParameters ParseParams(string materialString, ref int currentToken)
        {
            var tokens = materialString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return NewMaterial(tokens[currentToken]).ParseParams(tokens, ref currentToken);
        }

        /// <summary>
        /// Reads a Radiance material whose header line ("void type name") is lines[currentToken];
        /// currentToken ends on the line of its real arguments.
        /// </summary>
        public static Material ParseRad(string[] lines, ref int currentToken, out string materialName)
        {
            materialName = null;
            var header = lines[currentToken].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (header.Length < 3)
                return null;
            materialName = header[2];

            Material material;
            switch (header[1].ToLowerInvariant())
            {
                case "plastic":
                    // Plastic without specularity is written for Diffuse.
                    var args = lines[currentToken + 3].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    material = args.Length > 4 && double.Parse(args[4]) > 0 ? (Material)new Plastic() : new Diffuse();
                    break;
                case "metal": material = new Metal(); break;
                case "mirror": material = new Mirror(); break;
                case "glass": material = new ThinGlass(); break;
                case "trans": material = new Translucent(); break;
                case "dielectric": material = new Dielectric(); break;
                default: return null;
            }
            return material.ParseRad(lines, ref currentToken);
        }

        /// <summary>Builds the material that the parameters' Name (a Material_Types name) describes.</summary>
        public static Material CreateMaterial(MaterialParameters p)
        {
            LightVector refl = p.Reflectance.X < 0 ? LightVector.One : p.Reflectance;
            LightVector trans = p.Transmittance.X < 0 ? LightVector.Zero : p.Transmittance;
            string name = p.Name ?? "";
            string key = name.ToUpperInvariant();
            if (key == "DIFFUSETEXTURE" || (key == "DIFFUSE" && !string.IsNullOrWhiteSpace(p.TexturePath)))
                return new DiffuseTexture(refl, p.TexturePath);

            Material material;
            // By the Material_Types name, read case-insensitively as MaterialParameters.Type does.
            switch (key)
            {
                case "DIFFUSE":
                    return new Diffuse(refl);
                case "MIRROR":
                    return new Mirror(refl);
                case "METAL":
                case "MATERIAL_METAL":
                    return new Metal(refl, p.Specularity, p.RoughnessU);
                case "PLASTIC":
                case "PLASTIC1":
                case "PLASTIC2":
                case "MATERIAL_PLASTIC":
                    return new Plastic(refl, p.Specularity, p.RoughnessU, p.TexturePath ?? "");
                case "GLASS":
                case "GLASS2":
                case "MATERIAL_WWR_THINGLASS":
                case "THINMATERIAL":
                case "WINDOW":
                    return new ThinGlass(trans.Y, p.RefractiveIndex);
                case "DIELECTRIC":
                    return new Dielectric(trans, refl, p.RefractiveIndex, p.RoughnessU);
                case "TRANSTREE":
                    return new TransTree(refl, trans.X);
                case "BSDFRADIANCE":
                case "BSDF_RADIANCE":
                    return new BSDFRadiance(p.Xmlfilename, p.Normal, p.Thickness);
                case "TRANSLUCENT":
                    // Parsed back from its text so the layered lobes are built.
                    material = new Translucent(refl, p.Specularity, p.RoughnessU, trans.X, p.TransmissionSpecularity);
                    int token = 0;
                    return Parse(material.ToString().Split(' '), ref token);
                default:
                    throw new ArgumentException("Cannot create material: " + name);
            }
        }
    }

    /// <summary>Fresnel reflectance terms.</summary>
    public static class Fresnel
    {
        /// <summary>Smallest specularity for which the specular (Fresnel) part is evaluated.</summary>
        public const double FRESTHRESH = 0.017999;

        /// <summary>
        /// Unpolarised reflectance of a dielectric boundary from index etaI to etaT for the
        /// incident cosine; a negative cosine means the ray comes from the etaT side.
        /// </summary>
        public static double Evaluate(double etaI, double etaT, double cosThetaI)
        {
            cosThetaI = Math.Max(-1.0, Math.Min(1.0, cosThetaI));
            if (cosThetaI < 0)
            {
                double t = etaI; etaI = etaT; etaT = t;
                cosThetaI = -cosThetaI;
            }
            double sinThetaI = Math.Sqrt(Math.Max(0.0, 1 - cosThetaI * cosThetaI));
            double sinThetaT = etaI / etaT * sinThetaI;
            if (sinThetaT >= 1) return 1.0;
            double cosThetaT = Math.Sqrt(Math.Max(0.0, 1 - sinThetaT * sinThetaT));
            double rParl = (etaT * cosThetaI - etaI * cosThetaT) / (etaT * cosThetaI + etaI * cosThetaT);
            double rPerp = (etaI * cosThetaI - etaT * cosThetaT) / (etaI * cosThetaI + etaT * cosThetaT);
            return (rParl * rParl + rPerp * rPerp) / 2.0;
        }

        /// <summary>Schlick's approximation from the normal-incidence reflectance r0.</summary>
        public static LightVector Schlick1(LightVector r0, double cosTheta)
        {
            double m = Math.Pow(1.0 - Math.Abs(cosTheta), 5.0);
            return r0 + (LightVector.One - r0) * m;
        }
    }
}
