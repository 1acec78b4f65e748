// Stand-in for Rhino: the host program. Loads the plug-in assembly named on its command line,
// raises Idle, then runs each typed line as a macro; List prints the document, Exit ends.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.PlugIns;

/// <summary>
/// A background thread queues console lines, and ReadInput takes them in 20 ms waits, so the main
/// loop and command prompts share one input stream; once input ends, ReadInput returns null and the
/// loop stops as Exit does.
/// </summary>
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string typed;
            while ((typed = Console.ReadLine()) != null) lines.Add(typed);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // Window messages are pumped while waiting for input, so the panels stay usable.
        RhinoApp.ReadInput = () =>
        {
            string typed;
            while (!lines.TryTake(out typed, 20))
            {
                if (lines.IsCompleted) return null;
                Application.DoEvents();
            }
            return typed;
        };

        PlugIn.Load(Assembly.LoadFrom(Path.GetFullPath(args[0])));
        RhinoApp.RaiseIdle();
        string line;
        while ((line = RhinoApp.ReadInput()) != null && line.Trim() != "Exit")
        {
            if (line.Trim() == "List") List(RhinoDoc.ActiveDoc);
            else RhinoApp.RunScript(line, true);
        }
    }

    private static void List(RhinoDoc doc)
    {
        foreach (var layer in doc.Layers)
            Console.WriteLine("layer {0} colour {1},{2},{3} {4}{5}", layer.Name, layer.Color.R, layer.Color.G, layer.Color.B,
                layer.Visible ? "visible" : "hidden", layer.Name == doc.CurrentLayer ? " current" : "");
        foreach (var obj in doc.Objects)
        {
            Console.WriteLine("object {0} {1} layer {2} points {3}{4}{5}", obj.Id, obj.Kind, obj.Layer,
                string.Join(" ", obj.Points), obj.Kind == "surface" || obj.Kind == "solid" ? " vector " + obj.Vector : "",
                obj.Text != null ? " text \"" + obj.Text + "\"" : "");
            if (!obj.Color.IsEmpty || obj.MaterialIndex >= 0)
                Console.WriteLine("  colour {0},{1},{2} material {3}", obj.Color.R, obj.Color.G, obj.Color.B,
                    obj.MaterialIndex >= 0 ? doc.Materials[obj.MaterialIndex] : "");
            foreach (var pair in obj.UserText.OrderBy(p => p.Key))
                Console.WriteLine("  {0} = {1}", pair.Key, pair.Value);
        }
    }
}
