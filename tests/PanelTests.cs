/*
 * Opens each WinForms panel by running its command, finds it among Application.OpenForms by title
 * and drives it through controls looked up by Name. Toolbar state, settings and the material
 * library persist to config.json under the host's AppData, which tests read back or delete.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    /// <summary>Each panel through its command, found among the open windows and driven by its controls.</summary>
    public class PanelTests
    {
        private static readonly string Config = Path.Combine(AppData, "WeltaTra", "config.json");

        /// <summary>
        /// Single fails the test if the command opened no such window or more than one.
        /// </summary>
        private static Form Open(string macro, string title)
        {
            Assert.Equal(Result.Success, Run(macro, keep: true));
            return Application.OpenForms.Cast<Form>().Single(f => f.Text == "WeltaTra " + title);
        }

        /// <summary>
        /// Searches child controls at any depth, and the name must match exactly one.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void ToolbarOpensCollapsedAfterLoadAndItsButtonsRunCommands()
        {
            Doc.Clear();
            RhinoApp.RaiseIdle();
            Form toolbar = Application.OpenForms.Cast<Form>().Single(f => f.Text == "WeltaTra 工具");
            Assert.False(Find<Control>(toolbar, "commands").Visible);
            // Expanding the toolbar writes the collapsed flag as false to the config.
            Find<Button>(toolbar, "toggle").PerformClick();
            Assert.True(Find<Control>(toolbar, "commands").Visible);
            Assert.Contains("\"panel_collapsed\": false", File.ReadAllText(Config));
            // The rows hold 48 buttons in all, the same count as the registered commands checked
            // in the help panel.
            Assert.Equal(48, Find<Control>(toolbar, "commands").Controls.OfType<FlowLayoutPanel>().Sum(row => row.Controls.Count));
            Find<Button>(toolbar, "CFLayerStd").PerformClick();
            // The 14 standard layers plus the one present before make 15.
            Assert.Equal(15, Doc.Layers.Count);
        }

        [Fact]
        public void SettingsRefusesANonNumberAndSavesNumbers()
        {
            Form settings = Open("_CFSettings", "设置");
            Find<TextBox>(settings, "wall_thickness").Text = "厚";
            // A non-numeric field is reported in the status label, and no 250 is saved.
            Find<Button>(settings, "ok").PerformClick();
            Assert.Contains("墙厚 不是数字", Find<Label>(settings, "status").Text);
            Assert.False(File.Exists(Config) && File.ReadAllText(Config).Contains("\"wall_thickness\": 250.0"));

            Find<TextBox>(settings, "wall_thickness").Text = "250";
            Find<Button>(settings, "ok").PerformClick();
            Assert.Contains("\"wall_thickness\": 250.0", File.ReadAllText(Config));
            // Deleting the config keeps the saved thickness from reaching later tests.
            File.Delete(Config);
        }

        [Fact]
        public void RegisterShowsTheMachineCodeAndARefusedImportLeavesTheState()
        {
            Form register = Open("_CFRegister", "授权");
            Assert.True(Find<TextBox>(register, "machine").ReadOnly);
            Assert.StartsWith("CFA1-", Find<TextBox>(register, "machine").Text);
            string state = Find<Label>(register, "state").Text, bad = Path.Combine(AppData, "bad.cfalic");
            // The file holds only a first line, so its import must fail.
            File.WriteAllText(bad, "CFAL1\n");
            // The import button reads its path through ReadInput, so the hook answers with the bad
            // file. The finally block clears the hook even if the click throws.
            RhinoApp.ReadInput = () => bad;
            try
            {
                Find<Button>(register, "import").PerformClick();
            }
            finally
            {
                RhinoApp.ReadInput = null;
            }
            Assert.Contains("导入失败", Find<Label>(register, "message").Text);
            // A failed import leaves the licence state label unchanged.
            Assert.Equal(state, Find<Label>(register, "state").Text);
        }

        [Fact]
        public void HelpListsEveryCommandWithItsDescription()
        {
            string text = Find<TextBox>(Open("_CFHelp", "帮助"), "text").Text;
            // Each registered name followed by a space must appear, 48 in all.
            Assert.Equal(48, Command.Registered.Keys.Count(name => text.Contains(name + " ")));
            // Names are padded into a column before their descriptions.
            Assert.Contains("CFWallDraw         沿路径绘制墙", text);
        }

        [Fact]
        public void LayerManagerShowsAndHidesLayersAndSetsTheCurrentOne()
        {
            Run("_CFLayerStd");
            Form manager = Open("_CFLayerMgr", "图层");
            ListView layers = Find<ListView>(manager, "layers");
            Assert.Equal(15, layers.Items.Count);
            ListViewItem wall = layers.Items.Cast<ListViewItem>().Single(i => i.Text == "墙");
            Assert.Equal("128,128,128", wall.SubItems[1].Text);
            // Unchecking an item hides its layer at once.
            wall.Checked = false;
            Assert.False(Doc.Layers.Single(l => l.Name == "墙").Visible);
            wall.Selected = true;
            Find<Button>(manager, "current").PerformClick();
            Assert.Equal("墙", Doc.CurrentLayer);
        }

        [Fact]
        public void MaterialManagerAddsAndRemovesLibraryMaterialsForPaint()
        {
            Form manager = Open("_CFMaterialMgr", "材质");
            Find<TextBox>(manager, "name").Text = "石材";
            // 300 is out of range, so nothing is added and the status names the 0-255 range.
            Find<TextBox>(manager, "color").Text = "300,0,0";
            Find<Button>(manager, "add").PerformClick();
            Assert.Contains("0-255", Find<Label>(manager, "status").Text);
            Find<TextBox>(manager, "color").Text = "200,190,170";
            Find<Button>(manager, "add").PerformClick();
            Run("_CFColumnDraw 0,0 _Enter");
            // Paint can use the new material straight away, giving its green value of 190.
            Assert.Equal(Result.Success, Run($"_CFPaint {Id("column")} _Enter 石材", keep: true));
            Assert.Equal(190, Solids("column")[0].Color.G);

            ListBox list = Find<ListBox>(manager, "materials");
            list.SelectedIndex = list.Items.Cast<string>().ToList().FindIndex(s => s.StartsWith("石材"));
            Find<Button>(manager, "remove").PerformClick();
            Assert.DoesNotContain("石材", File.ReadAllText(Config));
            // Five entries remain once the added one is removed.
            Assert.Equal(5, list.Items.Count);
        }
    }
}
