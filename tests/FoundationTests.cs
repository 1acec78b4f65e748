using System.IO;
using System.Linq;
using Rhino.Commands;
using Xunit;

namespace WeltaTra.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void LoadExtractsThePythonOnceAndDispatchRunsLayerStd()
        {
            Result result = Host.Run("_CFLayerStd", out string output);
            Assert.True(result == Result.Success, output);
            Assert.Contains("已创建 14 个标准图层", output);
            Host.Doc.Layers.Single(l => l.Name == "墙").Color = System.Drawing.Color.Red;
            Host.Run("_CFLayerStd", out output, keep: true);
            Assert.Contains("已创建 0 个标准图层", output);
            Assert.Equal(15, Host.Doc.Layers.Count);
            Assert.Contains(Host.Doc.Layers, l => l.Name == "墙" && l.Color.R == 128);

            Assert.StartsWith(Host.AppData, CfPlugin.RuntimeRoot);
            Assert.True(File.Exists(Path.Combine(CfPlugin.RuntimeRoot, "weltatra", "boot", "bootstrap.py")));
            Assert.True(File.Exists(Path.Combine(CfPlugin.RuntimeRoot, ".stamp")));
            File.WriteAllText(Path.Combine(CfPlugin.RuntimeRoot, "marker"), "x");
            CfPlugin.Initialize();
            Assert.True(File.Exists(Path.Combine(CfPlugin.RuntimeRoot, "marker")));
        }
    }
}
