/*
 * Checks that columns, beams, slabs and roofs are placed from their default sizes and rebuilt by
 * their edit commands. Each expected corner is worked out from those defaults and from the edit
 * arguments.
 */
using System.Linq;
using Rhino.Commands;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    public class StructureTests
    {
        [Fact]
        public void ColumnDrawCentresOneColumnOnEachPointAndEditResizes()
        {
            Assert.Equal(Result.Success, Run("_CFColumnDraw 0,0 1000,1000 _Enter"));
            Assert.Equal(2, Solids("column").Length);
            // A default 400 × 400 column centred on 1000,1000 spans 800 to 1200 each way.
            Assert.Equal("800,800,0 1200,800,0 1200,1200,0 800,1200,0 800,800,0", string.Join(" ", Solids("column")[1].Points));
            // Width 600, then _Enter to keep depth 400, then height 3500 moves the first column's
            // corner to −300, −200.
            Assert.Equal(Result.Success, Run($"_CFColumnEdit {Id("column")} 600 _Enter 3500", keep: true));
            Assert.Contains(Solids("column"), s => s.Points[0].X == -300 && s.Points[0].Y == -200 && s.Vector.Z == 3500);
        }

        [Fact]
        public void BeamHangsFromItsTopAndEditMovesIt()
        {
            Assert.Equal(Result.Success, Run("_CFBeamDraw 0,0 6000,0"));
            var beam = Solids("beam").Single();
            // The beam is 200 wide about the line. A top at 3000 less its 500 depth puts the
            // underside at 2500.
            Assert.Equal("0,100,2500 6000,100,2500 6000,-100,2500 0,-100,2500 0,100,2500", string.Join(" ", beam.Points));
            Assert.Equal(500, beam.Vector.Z);
            // _Enter keeps the width, and a depth of 600 under a 4000 top gives 3400.
            Assert.Equal(Result.Success, Run($"_CFBeamEdit {beam.Id} _Enter 600 4000", keep: true));
            Assert.Equal(3400, Solids("beam").Single().Points[0].Z);
        }

        [Fact]
        public void SlabNeedsThreePointsAndHangsFromItsTop()
        {
            Assert.Equal(Result.Cancel, Run("_CFSlabDraw 0,0 4000,0 _Enter", out string output));
            Assert.Contains("至少需要 3 个点", output);
            Assert.Equal(Result.Success, Run("_CFSlabDraw 0,0 4000,0 4000,5000 _Enter"));
            // With its top at 0, the default 120 thickness puts the underside at −120.
            Assert.Equal(-120, Solids("slab").Single().Points[0].Z);
            // Thickness 200 under a 3000 top leaves the underside at 2800.
            Assert.Equal(Result.Success, Run($"_CFSlabEdit {Id("slab")} 200 3000", keep: true));
            Assert.Equal(2800, Solids("slab").Single().Points[0].Z);
            Assert.Equal(200, Solids("slab").Single().Vector.Z);
        }

        [Fact]
        public void RoofRidgeRunsAlongTheLongerSideAtHalfTheSpanTimesTheSlope()
        {
            Assert.Equal(Result.Success, Run("_CFRoofDraw 0,0 4000,10000"));
            var roof = Solids("roof").Single();
            // The 10000 side is longer than the 4000 side, so the ridge runs along Y.
            Assert.Equal(new Rhino.Geometry.Point3d(0, 10000, 0), roof.Vector);
            // The ridge height is the 3000 eaves plus half the 4000 span times tan 30°.
            Assert.Equal(3000 + 2000 * System.Math.Tan(System.Math.PI / 6), roof.Points.Max(p => p.Z), 6);
            Assert.Equal(Result.Success, Run($"_CFRoofEdit {roof.Id} 45 2000", keep: true));
            // At 45° with eaves at 2000, the ridge is 2000 + 2000 × tan 45° = 4000.
            Assert.Equal(4000, Solids("roof").Single().Points.Max(p => p.Z), 6);
        }
    }
}
