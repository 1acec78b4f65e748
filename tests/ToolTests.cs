/*
 * Checks the editing tools: painting from the material library, layer matching, reference lines,
 * move-array copies, edge moves, repair and purging empty layers. Results are read from object
 * colours, layers, points, labels, params and command output.
 */
using System.Linq;
using Rhino.Commands;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    public class ToolTests
    {
        [Fact]
        public void PaintGivesColourAndMaterialFromTheLibraryAndRefusesOthers()
        {
            Run("_CFColumnDraw 0,0 1000,0 _Enter");
            // Two columns are picked and _Enter ends the selection. 玻璃 then sets each to
            // 173,216,230 with that material.
            Assert.Equal(Result.Success, Run($"_CFPaint {Id("column")} {Id("column", 1)} _Enter 玻璃", keep: true));
            Assert.All(Solids("column"), s => Assert.Equal(new[] { 173, 216, 230 }, new int[] { s.Color.R, s.Color.G, s.Color.B }));
            Assert.Equal("玻璃", Doc.Materials[Solids("column")[1].MaterialIndex]);
            // A name that is not in the library cancels, and the output says so.
            Assert.Equal(Result.Cancel, Run($"_CFPaint {Id("column")} _Enter 石材", out string output, keep: true));
            Assert.Contains("材质库中没有 石材", output);
        }

        [Fact]
        public void LayerMatchMovesTargetsToTheSourceLayer()
        {
            Run("_CFWallDraw 0,0 1000,0 _Enter _CFColumnDraw 0,0 _Enter");
            Assert.Equal(Result.Success, Run($"_CFLayerMatch {Id("wall")} {Id("column")} _Enter", keep: true));
            // The column takes the layer of the wall picked first.
            Assert.Equal("墙", Solids("column").Single().Layer);
        }

        [Fact]
        public void RefLineIsOffsetToTheLeft()
        {
            // An offset of 100 to the left of a line running along +X lands at Y 100.
            Assert.Equal(Result.Success, Run("_CFRefLine 0,0 1000,0 100"));
            Assert.Equal("0,100,0 1000,100,0", string.Join(" ", Parts("refline").Single().Points));
            Assert.Equal("参考线", Parts("refline").Single().Layer);
        }

        [Fact]
        public void MoveArrayCopiesElementsUnderNewIdsWithTheirDoorsAndPlainObjects()
        {
            Run("_CFWallDraw 0,0 1000,0 _Enter");
            Run($"_CFDoorDraw {Id("wall")} 500,0", keep: true);
            Run($"_CFWallOutline {Id("wall")} _Enter", keep: true);
            var outline = Doc.Objects.Single(o => o.Kind == "polyline");
            // Moving from 0,0 to 0,1000 with count 2 leaves the originals and places copies 1000
            // and 2000 up Y, so the door corners sit at 25, 1025 and 2025.
            Assert.Equal(Result.Success, Run($"_CFMoveArray {Id("wall")} {Id("door")} {outline.Id} _Enter 0,0 0,1000 2", keep: true));
            Assert.Equal(3, Parts("wall").Select(o => o.UserText["weltatra.id"]).Distinct().Count());
            Assert.Equal(new[] { 25.0, 1025, 2025 }, Solids("door").Select(s => s.Points[0].Y));
            // The plain polyline is copied along with the parts.
            Assert.Equal(3, Doc.Objects.Count(o => o.Kind == "polyline"));

            // Thickening only the last copy to 400 moves its face to 2000 + 200, while the others
            // stay at 100 and 1100, so the copies are edited independently.
            Run($"_CFWallEdit {Solids("wall").Last().Id} 400 _Enter", keep: true);
            Assert.Equal(new[] { 100.0, 1100, 2200 }, Solids("wall").Select(s => s.Points[0].Y).Distinct().OrderBy(y => y));
            Run($"_CFDoorEdit {Solids("door").Last().Id} 600 _Enter", keep: true);
            // Likewise, only the last door narrows to 600.
            Assert.Equal(new[] { 900.0, 900, 600 }, Solids("door").Select(s => s.Points[1].X - s.Points[0].X));
        }

        [Fact]
        public void EdgeEditMovesTheNearestEdgeOutwardOrInward()
        {
            Run("_CFSlabDraw 0,0 4000,0 4000,5000 0,5000 _Enter");
            // The pick at 4100,2500 is nearest the edge at x = 4000, and +500 pushes it out to
            // 4500.
            Assert.Equal(Result.Success, Run($"_CFEdgeEdit {Id("slab")} 4100,2500 500", keep: true));
            Assert.Contains("[4500.0, 0.0, 0.0], [4500.0, 5000.0, 0.0]", Params("slab"));
            // The space is traced the other way round, and the second _Enter keeps its default
            // name.
            Run("_CFSpaceCreate 0,0 0,5000 4000,5000 4000,0 _Enter _Enter");
            // −1000 pulls the edge at y = 5000 in to 4000, leaving 4000 × 4000 = 16 m².
            Assert.Equal(Result.Success, Run($"_CFEdgeEdit {Id("space")} 2000,4900 -1000", keep: true));
            Assert.Contains(Parts("space"), o => o.Text == "房间 16 m²");
        }

        [Fact]
        public void RepairPutsPartsBackAndReportsUnreadableParams()
        {
            Run("_CFWallDraw 0,0 1000,0 _Enter _CFColumnDraw 0,0 _Enter");
            // Moving a wall piece off its layer and corrupting the column's params sets up one
            // part to rebuild and one unreadable part.
            Solids("wall")[0].Layer = "Default";
            Solids("column")[0].UserText["weltatra.params"] = "{broken";
            Assert.Equal(Result.Success, Run("_CFRepair", out string output, keep: true));
            Assert.Equal("墙", Solids("wall").Single().Layer);
            Assert.Contains("参数无法读取: " + Solids("column")[0].Id, output);
            Assert.Contains("已重建 1 个构件, 1 个对象参数无法读取", output);
        }

        [Fact]
        public void PurgeDeletesEmptyLayersButNotTheCurrentOne()
        {
            Run("_CFLayerStd _CFWallDraw 0,0 1000,0 _Enter");
            // The current layer is kept even though it is empty, and the wall keeps 墙 in use. The
            // other 13 of the 15 layers go, Default included.
            Doc.CurrentLayer = "轴网";
            Assert.Equal(Result.Success, Run("_CFPurge", out string output, keep: true));
            Assert.Contains("已删除 13 个空图层", output);
            Assert.Equal(new[] { "轴网", "墙" }, Doc.Layers.Select(l => l.Name));
        }
    }
}
