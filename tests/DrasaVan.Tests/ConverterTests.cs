using System.IO;
using DrasaVan.Converter;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using Xunit;
using GROUPS = BridaNex.Helper.GROUPS;

namespace DrasaVan.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void TriangleFile_EveryTriangleOfAWindowStaysAnOpeningWithItsWindowId()
        {
            // SELLARIOConvert writes each triangle as: vertices, entity count, layer id, material string,
            // tag (AcadTriangulateDal); a window's two triangles share the layer id and its "window" material.
            var md = new ModelDetails(Path.Combine(Path.GetTempPath(), "DrasaVanTests-" + System.Guid.NewGuid()), GROUPS.PROPOSED);
            Directory.CreateDirectory(md.AssetDir);
            string glass = new ThinGlass(0.6, 1.52) + " window";
            File.WriteAllLines(md.AssetFilePath, new[]
            {
                $"0 0 0 1 0 0 1 0 1 0 300001 {glass} B1_Ground_W1",
                $"0 0 0 1 0 1 0 0 1 0 300001 {glass} B1_Ground_W1",
            });
            var tris = new GridAcceleraterCreater().ParseTriangles(md);
            Directory.Delete(md.BriroliaDir, true);

            Assert.Equal(2, tris.Count);
            Assert.All(tris, t => Assert.Equal((EntityTypes.WINDOW, "B1_Ground_W1"), (t.EntityType, t.Tag)));
        }

        [Fact]
        public void TriangleFile_AnImagesTrianglesKeepTheirUVsAndTexture()
        {
            // AcadTriangulateDal writes a raster image's two triangles as: vertices, entity count, "UV" and
            // the UV vertices, layer id, material string (a DiffuseTexture with its image path).
            var md = new ModelDetails(Path.Combine(Path.GetTempPath(), "DrasaVanTests-" + System.Guid.NewGuid()), GROUPS.PROPOSED);
            Directory.CreateDirectory(md.AssetDir);
            string texture = new DiffuseTexture(new LightVector(0.5), "C:\\Site Plans\\plan.png").ToString();
            File.WriteAllLines(md.AssetFilePath, new[]
            {
                $"0 0 0 1 1 0 0 1 0 3 UV 0 0 0 1 1 0 0 1 0 12 {texture}",
                $"0 0 0 1 0 0 1 1 0 3 UV 0 0 0 1 0 0 1 1 0 12 {texture}",
            });
            var tris = new GridAcceleraterCreater().ParseTriangles(md);
            Directory.Delete(md.BriroliaDir, true);

            Assert.Equal(2, tris.Count);
            Assert.All(tris, t => Assert.IsType<LightTriangleUV>(t));
            Assert.Equal("C:\\Site Plans\\plan.png", ((DiffuseTexture)tris[0].Mesh.Materials[12]).TexturePath);
        }
    }
}
