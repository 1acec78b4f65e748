/*
 * Checks the document-level commands: the schedule CSV, labelled spaces, section planes, IFC
 * export and the info printout. Geometry is drawn by macros and read back from the host document,
 * and output files go under the host's AppData folder.
 */
using System.IO;
using System.Linq;
using Rhino.Commands;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    public class DocumentTests
    {
        private static string TempFile(string name) => Path.Combine(AppData, name);

        [Fact]
        public void ScheduleCountsAndMeasuresPerKindAndWritesTheCsv()
        {
            // The walls of 5000 and 3000 sum to 8 m, and the 4000 × 5000 slab covers 20 m².
            Run("_CFWallDraw 0,0 5000,0 _Enter _CFWallDraw 0,1000 3000,1000 _Enter _CFSlabDraw 0,0 4000,0 4000,5000 0,5000 _Enter");
            Run($"_CFDoorDraw {Id("wall")} 1000,0", keep: true);
            Run($"_CFDoorDraw {Id("wall")} 3000,0", keep: true);
            string csv = TempFile("schedule.csv");
            Assert.Equal(Result.Success, Run($"_CFSchedule {csv}", keep: true));
            var lines = File.ReadAllLines(csv);
            // The columns are name, count, length and area. A kind without a given measure leaves
            // that field empty.
            Assert.Contains("墙,2,8,", lines);
            Assert.Contains("楼板,1,,20", lines);
            Assert.Contains("门 900 x 2100,2,,", lines);

            File.Delete(csv);
            // With _Enter in place of a path, the schedule goes to the command output and no file
            // is written, which is why the deleted path stays absent.
            Assert.Equal(Result.Success, Run("_CFSchedule _Enter", out string output, keep: true));
            Assert.Contains("墙,2,8,", output);
            Assert.False(File.Exists(csv));
        }

        [Fact]
        public void SpaceIsLabelledWithItsNameAndArea()
        {
            // A 4000 × 5000 outline gives 20 m², labelled at its centre, 2000,2500.
            Assert.Equal(Result.Success, Run("_CFSpaceCreate 0,0 4000,0 4000,5000 0,5000 _Enter 客厅"));
            var label = Parts("space").Single(o => o.Kind == "text");
            Assert.Equal("客厅 20 m²", label.Text);
            Assert.Equal("2000,2500,0", label.Points[0].ToString());
            Assert.Equal("空间", label.Layer);
            // Two points enclose no area, so the command cancels.
            Assert.Equal(Result.Cancel, Run("_CFSpaceCreate 0,0 1,1 _Enter"));
        }

        [Fact]
        public void SectionIsAVerticalClippingPlaneThroughTheLine()
        {
            Assert.Equal(Result.Success, Run("_CFSection 0,-1000 0,6000"));
            var plane = Parts("section").Single(o => o.Kind == "clippingplane");
            // The plane stands on the picked line from 0 to 3000 high. Its corners run along the
            // line, then up, then back.
            Assert.Equal("0,-1000,0 0,6000,0 0,6000,3000 0,-1000,3000", string.Join(" ", plane.Points));
            Assert.Equal("剖面", plane.Layer);
            // Sections are numbered, and the first one is 1.
            Assert.Contains(Parts("section"), o => o.Text == "剖面 1");
        }

        [Fact]
        public void ExportIfcWritesEachElementAsItsEntityWithItsExtrusions()
        {
            Run("_CFWallDraw 0,0 5000,0 _Enter _CFWallDraw 0,2000 5000,2000 _Enter _CFColumnDraw 0,0 _Enter _CFAxisDraw 0,0 0,1000 _Enter");
            string ifc = TempFile("model.ifc");
            Assert.Equal(Result.Success, Run($"_CFExportIFC {ifc}", keep: true));
            string text = File.ReadAllText(ifc);
            Assert.StartsWith("ISO-10303-21;", text);
            Assert.Contains("FILE_SCHEMA(('IFC4'));", text);
            // Two walls and one column give three extrusions, each 3000 deep. The axis adds none.
            Assert.Equal(2, text.Split('\n').Count(l => l.Contains("=IFCWALL(")));
            Assert.Single(text.Split('\n'), l => l.Contains("=IFCCOLUMN("));
            Assert.Equal(3, text.Split('\n').Count(l => l.Contains("=IFCEXTRUDEDAREASOLID(") && l.EndsWith(",3000.);")));
            Assert.Contains("IFCBUILDINGSTOREY", text);
            // Without a path, the export cancels.
            Assert.Equal(Result.Cancel, Run("_CFExportIFC _Enter", keep: true));
        }

        [Fact]
        public void InfoPrintsKindIdParamsAndFigures()
        {
            Run("_CFWallDraw 0,0 5000,0 _Enter");
            Assert.Equal(Result.Success, Run($"_CFInfo {Id("wall")}", out string output, keep: true));
            // The header names the kind in both languages and the part's weltatra.id user text.
            Assert.Contains("墙 (wall) id " + Parts("wall")[0].UserText["weltatra.id"], output);
            Assert.Contains("\"thickness\": 200.0", output);
            // A wall 5000 long, 200 thick and 3000 high gives 5 × 0.2 × 3 = 3 m³.
            Assert.Contains("长度 5 m, 体积 3 m³", output);
            Run("_CFRefLine 0,0 1,0 _Enter", keep: true);
            // Clearing the user text removes what marks the reference line as a WeltaTra part, so
            // Info refuses it.
            Doc.Objects[0].UserText.Clear();
            Assert.Equal(Result.Cancel, Run($"_CFInfo {Doc.Objects[0].Id}", out output, keep: true));
            Assert.Contains("不是 WeltaTra 构件", output);
        }
    }
}
