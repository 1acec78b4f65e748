/*
 * Drives the railing, stair and curtain wall commands through macros and checks the solids they
 * leave. Each test then runs the kind's edit command on the same objects and checks the rebuilt
 * geometry against new sizes.
 */
using System.Linq;
using Rhino.Commands;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    public class CirculationTests
    {
        [Fact]
        public void RailingFollowsThePathAndEditResizes()
        {
            // Two path segments give two railing solids. The first corner sits 25 off the path,
            // half of a 50 width, as the edit to width 100 later moves it to 50.
            Assert.Equal(Result.Success, Run("_CFRailingDraw 0,0 3000,0 3000,2000 _Enter"));
            Assert.Equal(2, Solids("railing").Length);
            Assert.Equal(25, Solids("railing")[0].Points[0].Y);
            Assert.Equal(Result.Success, Run($"_CFRailingEdit {Id("railing")} 900 100", keep: true));
            // The edit arguments are height then width, so 900 becomes every solid's extrusion
            // height.
            Assert.All(Solids("railing"), s => Assert.Equal(900, s.Vector.Z));
            Assert.Equal(50, Solids("railing")[0].Points[0].Y);
        }

        [Fact]
        public void StairHasRoundedHeightOverRiserStepsEachHigherThanTheLast()
        {
            // A 5000 run with a 3000 height and a 150 riser gives 3000 / 150 = 20 steps, each 5000
            // / 20 = 250 deep. Step i rises 150 × (i + 1).
            Assert.Equal(Result.Success, Run("_CFStairDraw 0,0 5000,0"));
            var steps = Solids("stair");
            Assert.Equal(20, steps.Length);
            Assert.Equal(250, steps[1].Points[0].X);
            Assert.Equal(new[] { 150.0, 300, 3000 }, new[] { steps[0].Vector.Z, steps[1].Vector.Z, steps[19].Vector.Z });
            // Width 1000 puts the first corner 500 off the path.
            Assert.Equal(Result.Success, Run($"_CFStairEdit {steps[0].Id} 1000 2000", keep: true));
            Assert.Equal(13, Solids("stair").Length); // 2000 / 150 = 13.3
            Assert.Equal(500, Solids("stair")[0].Points[0].Y);
        }

        [Fact]
        public void CurtainWallHasMullionsAtBothEndsAndEverySpacing()
        {
            Assert.Equal(Result.Success, Run("_CFCurtainDraw 0,0 5000,0"));
            // The first solid is skipped because it is not a mullion. Adding 25 turns each
            // mullion's first corner into its centre.
            var mullions = Solids("curtain").Skip(1).Select(s => s.Points[0].X + 25).ToArray();
            // With spacing 1500, mullions stand at 0, 1500, 3000 and 4500. The end at 5000 adds
            // one more, though it is closer than a full spacing.
            Assert.Equal(new[] { 0.0, 1500, 3000, 4500, 5000 }, mullions);
            Assert.Equal(Result.Success, Run($"_CFCurtainEdit {Id("curtain")} 2800 2500", keep: true));
            // Height 2800 and spacing 2500 leave mullions at 0, 2500 and 5000. With the one other
            // solid, that makes four.
            Assert.Equal(4, Solids("curtain").Length);
            Assert.All(Solids("curtain"), s => Assert.Equal(2800, s.Vector.Z));
        }
    }
}
