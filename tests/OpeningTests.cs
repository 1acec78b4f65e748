/*
 * Checks that doors, windows and their curve- and distance-driven variants cut openings in a
 * 5000-long wall along X and follow their edits. The wall pieces left around an opening are told
 * apart by base height and corner coordinates.
 */
using System.Linq;
using Rhino.Commands;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    public class OpeningTests
    {
        /// <summary>
        /// For floor-level pieces [0,1550] and [2450,5000], the smallest second-corner X is 1550
        /// and the largest first-corner X is 2450: the two edges of the gap.
        /// </summary>
        private static double[] Gap() => new[] { Solids("wall").Where(s => s.Points[0].Z == 0).Select(s => s.Points[1].X).Min(),
                                                 Solids("wall").Where(s => s.Points[0].Z == 0).Select(s => s.Points[0].X).Max() };

        [Fact]
        public void DoorDrawCutsItsOpeningAndDoorEditMovesItWithTheLeaf()
        {
            Run("_CFWallDraw 0,0 5000,0 _Enter");
            // The pick at Y 80 lies off the wall, yet the 900-wide door is centred at X 2000 on
            // it, giving 1550 to 2450.
            Assert.Equal(Result.Success, Run($"_CFDoorDraw {Id("wall")} 2000,80", keep: true));
            Assert.Equal(new[] { 1550.0, 2450 }, Gap());
            // The door solid is 50 thick, centred on the wall line.
            Assert.Equal("1550,25,0 2450,25,0 2450,-25,0 1550,-25,0 1550,25,0", string.Join(" ", Solids("door").Single().Points));
            Assert.Equal(2100, Solids("door").Single().Vector.Z);

            // Width 1200 widens the gap to 2000 ± 600, and height 2400 raises the wall piece above
            // it to 2400.
            Assert.Equal(Result.Success, Run($"_CFDoorEdit {Id("door")} 1200 2400", keep: true));
            Assert.Equal(new[] { 1400.0, 2600 }, Gap());
            Assert.Equal(2400, Solids("door").Single().Vector.Z);
            Assert.Contains(Solids("wall"), s => s.Points[0].Z == 2400);
        }

        [Fact]
        public void WindowDrawLeavesWallBelowAndAboveAndWindowEditFollows()
        {
            Run("_CFWallDraw 0,0 5000,0 _Enter");
            Assert.Equal(Result.Success, Run($"_CFWindowDraw {Id("wall")} 2000,0", keep: true));
            // A window centred at 2000 and starting at 1250 is 1500 wide. The wall below it, 900
            // high, is the sill, and the wall above starts at 2400.
            Assert.Contains(Solids("wall"), s => s.Points[0].X == 1250 && s.Vector.Z == 900);
            Assert.Contains(Solids("wall"), s => s.Points[0].X == 1250 && s.Points[0].Z == 2400);
            Assert.Equal(900, Solids("window").Single().Points[0].Z);

            // Width 1000 moves the left edge to 1500, and the last value, 600, lowers both the
            // wall below and the pane.
            Assert.Equal(Result.Success, Run($"_CFWindowEdit {Id("window")} 1000 _Enter 600", keep: true));
            Assert.Contains(Solids("wall"), s => s.Points[0].X == 1500 && s.Vector.Z == 600);
            Assert.Equal(600, Solids("window").Single().Points[0].Z);
        }

        [Fact]
        public void DoorAndWindowCurvesTakeTheCurvesExtentAlongTheWallAndUp()
        {
            // The reference lines lie diagonally in a plane beside the wall. Their X gives the
            // span along the wall and their Z the heights.
            Run("_CFWallDraw 0,0 5000,0 _Enter _CFRefLine 1000,-100,0 2000,-100,2100 _Enter _CFRefLine 3000,-100,900 4500,-100,2100 _Enter");
            var curves = Parts("refline");
            Assert.Equal(Result.Success, Run($"_CFDoorCurve {Id("wall")} {curves[0].Id}", keep: true));
            Assert.Equal("1000,25,0 2000,25,0 2000,-25,0 1000,-25,0 1000,25,0", string.Join(" ", Solids("door").Single().Points));
            Assert.Equal(Result.Success, Run($"_CFWindowCurve {Id("wall")} {curves[1].Id}", keep: true));
            var pane = Solids("window").Single();
            // The window curve runs from X 3000, Z 900 to Z 2100, giving a sill of 900 and a
            // height of 2100 − 900 = 1200.
            Assert.Equal(new[] { 3000.0, 900, 1200 }, new[] { pane.Points[0].X, pane.Points[0].Z, pane.Vector.Z });
            // A wall is not a usable curve, so the command cancels.
            Assert.Equal(Result.Cancel, Run($"_CFDoorCurve {Id("wall")} {Id("wall")}", keep: true));
        }

        [Fact]
        public void PrecisionWindowSitsAtTheTypedDistanceAndRefusesOneBeyondTheWall()
        {
            Run("_CFWallDraw 0,0 5000,0 _Enter");
            // The arguments are distance, width, height and sill, giving 1000 to 2200 along the
            // wall and 800 to 1800 up.
            Assert.Equal(Result.Success, Run($"_CFPrecisionWindow {Id("wall")} 1000 1200 1000 800", keep: true));
            var pane = Solids("window").Single();
            Assert.Equal(new[] { 1000.0, 2200, 800, 1000 }, new[] { pane.Points[0].X, pane.Points[1].X, pane.Points[0].Z, pane.Vector.Z });
            // 6000 lies past the end of the 5000 wall.
            Assert.Equal(Result.Cancel, Run($"_CFPrecisionWindow {Id("wall")} 6000", out string output, keep: true));
            Assert.Contains("超出墙长", output);
        }
    }
}
