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
        public ConverterTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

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

        [Fact]
        public void ConvertModel_TheSurroundingGroupsTextTrianglesAreMergedIntoTheProposedModel()
        {
            // SELLARIOConvert writes every group's triangles as text (Assets/<GROUP>.rad) and hands the
            // groups to ConvertModel with the grid creator (ConverterClient.ConvertModelGroups).
            string dir = Path.Combine(Path.GetTempPath(), "DrasaVanTests-" + System.Guid.NewGuid());
            var proposed = new ModelDetails(dir, GROUPS.PROPOSED) { DetectCubeSize = true };
            var surrounding = new ModelDetails(dir, GROUPS.SURROUNDING);
            Directory.CreateDirectory(proposed.AssetDir);
            File.WriteAllLines(proposed.AssetFilePath, new[] { "0 0 0 1 0 0 0 1 1 0 1 Diffuse 0.5 0.5 0.5" });
            File.WriteAllLines(surrounding.AssetFilePath, new[] { "10 10 0 11 10 0 10 11 2 0 2 Diffuse 0.2 0.2 0.2" });
            var groups = new System.Collections.Generic.Dictionary<GROUPS, ModelDetails> { { GROUPS.PROPOSED, proposed }, { GROUPS.SURROUNDING, surrounding } };

            bool converted = new DrasaVan.Converter.Converter().ConvertModel(new System.Collections.Generic.List<IAcceleraterCreater> { new GridAcceleraterCreater() }, groups);
            Directory.Delete(dir, true);

            Assert.True(converted);
            Assert.Equal(11, proposed.BoundingBox.TopRight.X, 2);
        }

        [Fact]
        public void ConvertModel_AFlatModelsAutomaticGridSpreadsItsCellsOverItsPlane()
        {
            // A flat site (a 100 m ground of two triangles) converted with automatic cell size, then loaded for a
            // calculation: 70 cells per triangle over the plane, enlarged fourfold, give 3 x 3 cells one cell thick.
            string dir = Path.Combine(Path.GetTempPath(), "DrasaVanTests-" + System.Guid.NewGuid());
            var proposed = new ModelDetails(dir, GROUPS.PROPOSED) { DetectCubeSize = true };
            Directory.CreateDirectory(proposed.AssetDir);
            File.WriteAllLines(proposed.AssetFilePath, new[] { "0 0 0 100 0 0 100 100 0 0 1 Diffuse 0.5 0.5 0.5", "0 0 0 100 100 0 0 100 0 0 1 Diffuse 0.5 0.5 0.5" });
            var groups = new System.Collections.Generic.Dictionary<GROUPS, ModelDetails> { { GROUPS.PROPOSED, proposed } };

            Assert.True(new DrasaVan.Converter.Converter().ConvertModel(new System.Collections.Generic.List<IAcceleraterCreater> { new GridAcceleraterCreater() }, groups));
            var grid = (DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure.Grid)new DrasaVan.BusinessLayer.Calculation.AccelerateBll().LoadScene(proposed, false);
            Directory.Delete(dir, true);
            Assert.Equal((3, 3, 1), (grid.ResolutionX, grid.ResolutionY, grid.ResolutionZ));
        }

        [Fact]
        public void ConvertModel_ACancelledGridConversionReachesTheCallerAsACancellation()
        {
            // The calculation dialog's Cancel Conversion (CalculationAssetVM.CancelConversion) sets Abort on the
            // creators ConverterClient.ConvertModelGroups registered; the dialog skips saving the groups' model
            // details (their conversion date) only when an OperationCanceledException comes back.
            string dir = Path.Combine(Path.GetTempPath(), "DrasaVanTests-" + System.Guid.NewGuid());
            var proposed = new ModelDetails(dir, GROUPS.PROPOSED) { DetectCubeSize = true };
            Directory.CreateDirectory(proposed.AssetDir);
            File.WriteAllLines(proposed.AssetFilePath, new[] { "0 0 0 1 0 0 0 1 1 0 1 Diffuse 0.5 0.5 0.5" });
            var groups = new System.Collections.Generic.Dictionary<GROUPS, ModelDetails> { { GROUPS.PROPOSED, proposed } };
            var creators = new System.Collections.Generic.List<IAcceleraterCreater> { new GridAcceleraterCreater() };
            var converter = new DrasaVan.Converter.Converter();
            converter.SetCancelConversionToken(creators);
            converter.RequestConversionCancellation();

            try { Assert.Throws<System.OperationCanceledException>(() => converter.ConvertModel(creators, groups)); }
            finally { Directory.Delete(dir, true); }
        }
    }
}
