/*
 * Checks plug-in start-up: the embedded Python runtime is extracted under the host's AppData, and
 * the standard-layer command runs through it. Re-initialising extracts again only when the .stamp
 * file no longer matches. The private static s_initialized flag is cleared through reflection so
 * that Initialize runs a second time in the same process.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Xunit;

namespace WeltaTra.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void LoadExtractsThePythonOnceAndDispatchRunsLayerStd()
        {
            // The output is passed as the failure message so a failed load shows its reason.
            Result result = Host.Run("_CFLayerStd", out string output);
            Assert.True(result == Result.Success, output);
            Assert.Contains("已创建 14 个标准图层", output);
            // A repeat run creates nothing but restores this layer's colour to 128 grey. The 14
            // standard layers plus the one already present make 15.
            Host.Doc.Layers.Single(l => l.Name == "墙").Color = System.Drawing.Color.Red;
            Host.Run("_CFLayerStd", out output, keep: true);
            Assert.Contains("已创建 0 个标准图层", output);
            Assert.Equal(15, Host.Doc.Layers.Count);
            Assert.Contains(Host.Doc.Layers, l => l.Name == "墙" && l.Color.R == 128);

            Assert.StartsWith(Host.AppData, CfPlugin.RuntimeRoot);
            Assert.True(File.Exists(Path.Combine(CfPlugin.RuntimeRoot, "weltatra", "boot", "bootstrap.py")));
            // A second Initialize with the same stamp keeps the folder; another stamp extracts it anew.
            string marker = Path.Combine(CfPlugin.RuntimeRoot, "marker"), stamp = Path.Combine(CfPlugin.RuntimeRoot, ".stamp");
            FieldInfo initialized = typeof(CfPlugin).GetField("s_initialized", BindingFlags.NonPublic | BindingFlags.Static);
            // The marker file shows whether the runtime folder was wiped between the two
            // Initialize calls.
            File.WriteAllText(marker, "x");
            initialized.SetValue(null, false);
            CfPlugin.Initialize();
            Assert.True(File.Exists(marker));
            // A stamp that no longer matches forces a fresh extraction, which removes the marker
            // and writes the current stamp. The command still works afterwards.
            File.WriteAllText(stamp, "older build");
            initialized.SetValue(null, false);
            CfPlugin.Initialize();
            Assert.False(File.Exists(marker));
            Assert.NotEqual("older build", File.ReadAllText(stamp));
            Assert.Equal(Result.Success, Host.Run("_CFLayerStd"));
        }
    }
}
