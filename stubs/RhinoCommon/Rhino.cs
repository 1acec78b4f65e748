// Stand-in for Rhino (RhinoCommon), the CAD host that is not rebuilt here: only the members that
// WeltaTra and its Python call, over a plain in-memory document.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.###},{1:0.###},{2:0.###}", X, Y, Z);
    }
}

namespace Rhino.DocObjects
{
    /// <summary>Kind is line, polyline, text, surface (Points is the profile, Vector the straight
    /// path), solid (a capped surface) or clippingplane.</summary>
    public class RhinoObject
    {
        public Guid Id = Guid.NewGuid();
        public string Kind, Layer, Text;
        public int MaterialIndex = -1;
        public List<Geometry.Point3d> Points = new List<Geometry.Point3d>();
        public Geometry.Point3d Vector;
        public Color Color = Color.Empty;
        public Dictionary<string, string> UserText = new Dictionary<string, string>();
    }

    public class Layer
    {
        public string Name;
        public Color Color = Color.Black;
        public bool Visible = true;
    }
}

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        public List<RhinoObject> Objects = new List<RhinoObject>();
        public List<Layer> Layers = new List<Layer> { new Layer { Name = "Default" } };
        public List<string> Materials = new List<string>();
        public string CurrentLayer = "Default";

        /// <summary>Empties the document, for a new run or test.</summary>
        public void Clear()
        {
            Objects.Clear();
            Layers.Clear();
            Layers.Add(new Layer { Name = "Default" });
            Materials.Clear();
            CurrentLayer = "Default";
        }
    }

    public static class RhinoApp
    {
        public static event EventHandler Idle;
        /// <summary>Where prompts read further lines when the macro is used up; null gives none.</summary>
        public static Func<string> ReadInput;
        private static readonly List<string> s_pending = new List<string>();

        public static void WriteLine(string message) => Console.WriteLine(message);
        public static void Write(string message) => Console.Write(message);
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>Runs the commands of a macro; the words after each command answer its prompts.</summary>
        public static bool RunScript(string script, bool echo)
        {
            s_pending.InsertRange(0, Tokens(script));
            bool ok = true;
            while (s_pending.Count > 0)
            {
                string name = s_pending[0].TrimStart('_', '-');
                s_pending.RemoveAt(0);
                if (name.Length == 0) continue;
                Command cmd;
                if (!Command.Registered.TryGetValue(name, out cmd))
                {
                    WriteLine("未知命令: " + name);
                    ok = false;
                    continue;
                }
                Command.LastCommandResult = cmd.Execute(RhinoDoc.ActiveDoc);
            }
            return ok;
        }

        /// <summary>The next answer to a prompt: the rest of the macro, then further input lines;
        /// an empty line is one empty answer, null means no input is left.</summary>
        public static string NextInput()
        {
            if (s_pending.Count == 0)
            {
                string line = ReadInput?.Invoke();
                if (line == null) return null;
                List<string> words = Tokens(line);
                s_pending.AddRange(words.Count == 0 ? new List<string> { "" } : words);
            }
            string word = s_pending[0];
            s_pending.RemoveAt(0);
            return word;
        }

        /// <summary>Splits on white space; "double quotes" keep a word with spaces together.</summary>
        private static List<string> Tokens(string text)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in text ?? "")
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }
    }
}

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime { Disabled, AtStartup, WhenNeeded }
    public enum LoadReturnCode { Success, ErrorShowDialog, ErrorNoDialog }

    public abstract class PlugIn
    {
        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        /// <summary>Joins a plug-in as Rhino does: constructs its plug-in class, calls OnLoad and
        /// registers each of its commands by EnglishName. Assemblies already loaded are found by name.</summary>
        public static PlugIn Load(Assembly asm)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name == new AssemblyName(e.Name).Name);
            PlugIn plugIn = (PlugIn)Activator.CreateInstance(asm.GetTypes().First(t => t.IsSubclassOf(typeof(PlugIn))));
            string error = null;
            if (plugIn.OnLoad(ref error) != LoadReturnCode.Success) RhinoApp.WriteLine(error);
            foreach (Type t in asm.GetTypes().Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract))
            {
                Command cmd = (Command)Activator.CreateInstance(t);
                Command.Registered[cmd.EnglishName] = cmd;
            }
            return plugIn;
        }
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }
    public enum RunMode { Interactive, Scripted }

    public abstract class Command
    {
        public static readonly Dictionary<string, Command> Registered = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        public static Result LastCommandResult { get; internal set; }
        public abstract string EnglishName { get; }
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
        internal Result Execute(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
    }
}

namespace Rhino.Runtime
{
    /// <summary>Runs scripts on IronPython, one engine for the whole run so modules load once.</summary>
    public class PythonScript
    {
        private static Microsoft.Scripting.Hosting.ScriptEngine s_engine;
        private Microsoft.Scripting.Hosting.ScriptScope m_scope;

        public object ScriptContextDoc { get; set; }

        public static PythonScript Create()
        {
            if (s_engine == null)
            {
                s_engine = IronPython.Hosting.Python.CreateEngine();
                s_engine.SetSearchPaths(new[] { Path.Combine(Path.GetDirectoryName(new Uri(typeof(PythonScript).Assembly.CodeBase).LocalPath), "python") });
                // As in Rhino, RhinoCommon and System.Drawing are referenced without clr.AddReference.
                s_engine.Runtime.LoadAssembly(typeof(RhinoDoc).Assembly);
                s_engine.Runtime.LoadAssembly(typeof(Color).Assembly);
                // Python's print goes where RhinoApp.Write goes.
                s_engine.Execute("import sys, Rhino\nclass _Out(object):\n    def write(self, s): Rhino.RhinoApp.Write(s)\n    def flush(self): pass\nsys.stdout = _Out()\n");
            }
            return new PythonScript { m_scope = s_engine.CreateScope() };
        }

        public bool ExecuteScript(string script)
        {
            try
            {
                s_engine.Execute(script, m_scope);
                return true;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(s_engine.GetService<Microsoft.Scripting.Hosting.ExceptionOperations>().FormatException(ex));
                return false;
            }
        }
    }
}
