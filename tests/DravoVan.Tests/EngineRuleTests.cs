using System;
using System.Linq;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;

namespace DravoVan.Tests
{
    public class EngineRuleTests
    {
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void ReinhartSky_PatchOfEachPatchCentreIsThatPatch(int subdiv)
        {
            // The daylight coefficients are stored by GetPatchNo; the sky vectors by the same
            // numbering (144 s^2 sky patches plus the zenith after the ground patch 0).
            var sky = new ReinhartSky(subdiv);
            int last = 144 * subdiv * subdiv + 1;
            for (int p = 1; p <= last; p++)
                Assert.Equal(p, sky.GetPatchNo(sky.GetDirection(p, 0.5, 0.5)));
            Assert.Equal(last, sky.GetPatchNo(new LightVector(0, 0, 1)));
            // A direction below the horizon has no sky patch.
            Assert.Equal(-1, sky.GetPatchNo(new LightVector(0, 1, -0.5)));
            Assert.Equal(145, sky.GetTregSkyPatchNo(new LightVector(0, 0, 1)));
            Assert.Equal(1, sky.GetTregSkyPatchNo(new LightVector(0, 1, 0.01)));
        }

        [Fact]
        public void Sampler_StratifiesOneSamplePerCellAndRowColumn()
        {
            var s = new Sampler();
            var strat = s.Stratify(new Random(1), 16);
            Assert.Equal(16, strat.Select(p => (int)(p.X * 4) * 4 + (int)(p.Y * 4)).Distinct().Count());
            var rooks = s.NRooks(new Random(1), 8);
            Assert.Equal(8, rooks.Select(p => (int)(p.X * 8)).Distinct().Count());
            Assert.Equal(8, rooks.Select(p => (int)(p.Y * 8)).Distinct().Count());
            // Multiple importance sampling weights of two strategies sum to one.
            Assert.Equal(1, s.PowerHeuristic(1, 0.3, 1, 0.7) + s.PowerHeuristic(1, 0.7, 1, 0.3), 12);
        }
    }
}
