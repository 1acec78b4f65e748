/*
 * Checks axes, walls drawn along paths or grids, openings, outlines and joins. Wall corners are
 * worked from the default 200 thickness and 3000 height, and stored paths and opening positions
 * are read from each part's params text.
 */
using System.Linq;
using Rhino.Commands;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    public class WallTests
    {
        [Fact]
        public void AxisDrawLabelsWithTheNextNumberAndEditRelabels()
        {
            Assert.Equal(Result.Success, Run("_CFAxisDraw 0,0 0,9000 _Enter _CFAxisDraw 6000,0 6000,9000 _Enter"));
            // Each new axis takes the next number.
            Assert.Equal(new[] { "1", "2" }, Doc.Objects.Where(o => o.Kind == "text").Select(o => o.Text));
            Assert.Equal(Result.Success, Run($"_CFAxisEdit {Id("axis")} A", keep: true));
            Assert.Contains(Doc.Objects, o => o.Kind == "text" && o.Text == "A");
            // Each axis is a line plus its label.
            Assert.Equal(2, Parts("axis").Length / 2);
        }

        [Fact]
        public void WallDrawCentresEachSegmentOnThePathWithMitredCorners()
        {
            Assert.Equal(Result.Success, Run("_CFWallDraw 0,0 5000,0 5000,4000 _Enter"));
            var solids = Solids("wall");
            // There is one solid per path segment.
            Assert.Equal(2, solids.Length);
            // Faces 100 either side of the path; the inner corner is 100 short, the outer 100 long.
            Assert.Equal("0,100,0 4900,100,0 5100,-100,0 0,-100,0 0,100,0", string.Join(" ", solids[0].Points));
            // The default height is 3000.
            Assert.Equal(3000, solids[0].Vector.Z);

            // A single point is not a path, so the command cancels and nothing is drawn.
            Assert.Equal(Result.Cancel, Run("_CFWallDraw 0,0 _Enter", out string output));
            Assert.Contains("至少需要 2 个点", output);
            Assert.Empty(Parts("wall"));
        }
    

        [Fact]
        public void WallFromGridPutsOneWallOnEachAxis()
        {
            Run("_CFAxisDraw 0,0 0,9000 _Enter _CFAxisDraw 6000,0 6000,9000 _Enter");
            // Only the axis lines are picked, not their labels.
            var axes = Doc.Objects.Where(o => o.Kind == "line").Select(o => o.Id).ToArray();
            Assert.Equal(Result.Success, Run($"_CFWallFromGrid {axes[0]} {axes[1]} _Enter", keep: true));
            Assert.Equal(2, Solids("wall").Length);
            // The last wall's path is the second axis.
            Assert.Contains("[[6000.0, 0.0, 0.0], [6000.0, 9000.0, 0.0]]", Params("wall", Parts("wall").Length - 1));
        }

        [Fact]
        public void OpeningCutsTheWallAndWallEditKeepsIt()
        {
            Run("_CFWallDraw 0,0 5000,0 _Enter");
            // The pick at 2000 centres a 1000-wide, 2100-high opening, spanning 1500 to 2500.
            Assert.Equal(Result.Success, Run($"_CFOpeningDraw {Id("wall")} 2000,50", keep: true));
            var solids = Solids("wall");
            Assert.Equal(3, solids.Length); // left, right and the part above the 2100 high opening
            Assert.Equal(1000, solids.Single(s => s.Points[0].X == 2500).Points[0].X - solids.Single(s => s.Points[1].X == 1500).Points[1].X);
            // Above the opening, 3000 − 2100 = 900 of wall remains.
            Assert.Contains(solids, s => s.Points[0].Z == 2100 && s.Vector.Z == 900);

            // Thickness 300 with _Enter rebuilds the wall with its opening intact and faces at
            // ±150.
            Assert.Equal(Result.Success, Run($"_CFWallEdit {Id("wall")} 300 _Enter", keep: true));
            Assert.Equal(3, Solids("wall").Length);
            Assert.Contains(Solids("wall"), s => s.Points[0].Y == 150);
            Assert.Contains("\"thickness\": 300.0", Params("wall"));
        }

        [Fact]
        public void WallOutlineIsTheClosedFootprint()
        {
            Run("_CFWallDraw 0,0 5000,0 _Enter");
            Assert.Equal(Result.Success, Run($"_CFWallOutline {Id("wall")} _Enter", keep: true));
            // The outline is the same ±100 rectangle, closed back on its first corner.
            Assert.Equal("0,100,0 5000,100,0 5000,-100,0 0,-100,0 0,100,0", string.Join(" ", Doc.Objects.Single(o => o.Kind == "polyline").Points));
        }

        [Fact]
        public void WallJoinMergesTouchingWallsKeepingOpeningsAndRefusesApartOnes()
        {
            // The second wall runs from 4000,3000 down to 4000,0, so the two meet at 4000,0.
            Run("_CFWallDraw 0,0 4000,0 _Enter _CFWallDraw 4000,3000 4000,0 _Enter");
            Run($"_CFOpeningDraw {Solids("wall").Last().Id} 4000,2000", keep: true);
            Assert.Equal(Result.Success, Run($"_CFWallJoin {Id("wall")} {Solids("wall").Last().Id}", keep: true));
            Assert.Single(Parts("wall").Select(o => o.UserText["weltatra.id"]).Distinct());
            Assert.Contains("[[0.0, 0.0, 0.0], [4000.0, 0.0, 0.0], [4000.0, 3000.0, 0.0]]", Params("wall"));
            // The second wall is reversed to run on from 4000,0, so its opening, 2000 up that leg,
            // sits 4000 + 2000 = 6000 along the joined path.
            Assert.Contains("\"at\": 6000.0", Params("wall"));

            // Parallel walls 500 apart share no endpoint.
            Run("_CFWallDraw 0,0 1000,0 _Enter _CFWallDraw 0,500 1000,500 _Enter");
            Assert.Equal(Result.Cancel, Run($"_CFWallJoin {Id("wall")} {Solids("wall").Last().Id}", out string output, keep: true));
            Assert.Contains("没有公共端点", output);
            // Both walls are left as they were.
            Assert.Equal(2, Solids("wall").Length);
        }
    }
}
