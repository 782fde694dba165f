/*
 * Lambertian reflection tinted by an image. The file named by TexturePath is decoded on the first
 * lookup into a grid of linear colours. GetReflectivity then picks the texel under the hit's UV to
 * scale Reflectivity. Brdf and SampleBrdf route through that lookup, and the base Diffuse sampler
 * chooses the directions.
 */
using System;
using System.Drawing;
using System.IO;
using ProtoBuf;
using static BridaNex.Helper;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// Lambertian reflector whose colour comes from an image: Reflectivity scales the texel at the
    /// hit's texture coordinate (u to the right, v up, both wrapped). Without a readable image the
    /// plain Reflectivity is used.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class DiffuseTexture : Diffuse
    {
        private const double InvPi = 1 / Math.PI;

        [ProtoMember(1)]
        public string TexturePath { get; set; }

        /// <summary>
        /// texels and loaded are not serialized members, so a deserialized instance reloads the
        /// image on first use.
        /// </summary>
        private LightVector[,] texels;
        private bool loaded;

        public DiffuseTexture() { }

        public DiffuseTexture(LightVector refl, string texturePath) : base(refl)
        {
            TexturePath = texturePath;
        }

        private void Load()
        {
            lock (this)
            {
                // Checked again under the lock, so threads that raced past the unlocked check in
                // GetReflectivity load the image only once.
                if (loaded) return;
                try
                {
                    if (!string.IsNullOrWhiteSpace(TexturePath) && File.Exists(TexturePath))
                    {
                        using (var bmp = new Bitmap(TexturePath))
                        {
                            var t = new LightVector[bmp.Width, bmp.Height];
                            for (int x = 0; x < bmp.Width; x++)
                                for (int y = 0; y < bmp.Height; y++)
                                {
                                    Color c = bmp.GetPixel(x, y);
                                    // Each 8-bit channel is scaled to 0–1 and raised to
                                    // ImageFilm.GAMMA_DECODE to get linear values.
                                    t[x, y] = new LightVector(Math.Pow(c.R / 255d, ImageFilm.GAMMA_DECODE), Math.Pow(c.G / 255d, ImageFilm.GAMMA_DECODE), Math.Pow(c.B / 255d, ImageFilm.GAMMA_DECODE));
                                }
                            texels = t;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "Cannot read texture " + TexturePath);
                }
                // Set even after an error, so a missing or unreadable file is not retried and
                // Reflectivity alone is used.
                loaded = true;
            }
        }

        public override LightVector GetReflectivity(LightVector uv)
        {
            if (!loaded) Load();
            if (texels == null) return Reflectivity;
            int w = texels.GetLength(0), h = texels.GetLength(1);
            // The fractional part wraps UVs into [0, 1). For 100×50 texels, uv (1.25, 0.1) gives u
            // 0.25, so x is 25, and v 0.1, so y is 0.9·50 = 45; v is flipped because image rows
            // run top-down, and Min clamps the v = 0 case to the last row.
            double u = uv.X - Math.Floor(uv.X), v = uv.Y - Math.Floor(uv.Y);
            int x = Math.Min(w - 1, (int)(u * w));
            int y = Math.Min(h - 1, (int)((1 - v) * h));
            return Reflectivity * texels[x, y];
        }

        public override LightVector Brdf(ISect isect, LightVector woW)
        {
            // A hit without UVs uses (0, 0), which maps to the bottom-left texel.
            var uv = isect is ISectUV ? ((ISectUV)isect).UVHit : LightVector.Zero;
            return GetReflectivity(uv) * InvPi;
        }

        public override LightVector SampleBrdf(ISect isect, Random rand, out LightVector woW, out double pdfDir, out double cosWo, out BSDFTypes bsdfType)
        {
            // The base Diffuse sampler fills the direction, pdf, cosine and type; only its
            // returned value is replaced with the textured one.
            base.SampleBrdf(isect, rand, out woW, out pdfDir, out cosWo, out bsdfType);
            return Brdf(isect, woW);
        }

        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            if (lineTokens.Length < currentToken + 4)
                throw new IndexOutOfRangeException("Cannot parse material: DiffuseTexture.");
            var refl = LightVector.Parse(lineTokens, ref currentToken);
            // The path may hold spaces: the rest of the tokens, in quotes.
            var path = string.Join(" ", lineTokens, currentToken, lineTokens.Length - currentToken).Trim().Trim('"');
            // Moving currentToken to the end marks the whole rest of the line as consumed.
            currentToken = lineTokens.Length;
            return new DiffuseTexture(refl, path);
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            var name = ar[currentToken];
            // A local copy is parsed, so the caller's currentToken does not move.
            int token = currentToken + 1;
            var texture = (DiffuseTexture)Parse(ar, ref token);
            return new MaterialParameters() { Name = name, Reflectance = texture.Reflectivity, TexturePath = texture.TexturePath };
        }

        public override string ToString()
        {
            return string.Format("DiffuseTexture {0} \"{1}\"", Reflectivity, TexturePath);
        }
    }
}
