/*
 * Loads the plug-in once into the in-memory host, then runs macros against the shared active
 * document and picks out the objects each command tagged by kind.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeltaTra.Tests
{
    /// <summary>Joins the real plug-in as the stand-in host does, once, with APPDATA in a temporary folder.</summary>
    internal static class Host
    {
        /// <summary>
        /// A new folder name each run, so files written under APPDATA never carry over between
        /// runs.
        /// </summary>
        internal static readonly string AppData = Path.Combine(Path.GetTempPath(), "weltatra-tests-" + Guid.NewGuid().ToString("N"));

        static Host()
        {
            // Set before the plug-in loads, so anything OnLoad reads from APPDATA sees the
            // temporary folder.
            Environment.SetEnvironmentVariable("APPDATA", AppData);
            PlugIn.Load(typeof(CfPlugin).Assembly);
        }

        internal static RhinoDoc Doc => RhinoDoc.ActiveDoc;

        /// <summary>Runs a macro on an empty document unless keep is set; gives the last command's result and what it printed.</summary>
        internal static Result Run(string macro, out string output, bool keep = false)
        {
            if (!keep) Doc.Clear();
            TextWriter console = Console.Out;
            var captured = new StringWriter();
            // RhinoApp writes through Console, so this captures command output; the finally
            // restores it even when a command throws.
            Console.SetOut(captured);
            try
            {
                RhinoApp.RunScript(macro, true);
            }
            finally
            {
                Console.SetOut(console);
            }
            output = captured.ToString();
            // Only set when a command runs, so a macro of unknown names returns the previous
            // result.
            return Command.LastCommandResult;
        }

        internal static Result Run(string macro, bool keep = false) => Run(macro, out _, keep);

        /// <summary>
        /// Matches the "weltatra.kind" user text, not RhinoObject.Kind.
        /// </summary>
        internal static RhinoObject[] Parts(string kind) =>
            Doc.Objects.Where(o => o.UserText.TryGetValue("weltatra.kind", out string k) && k == kind).ToArray();

        internal static RhinoObject[] Solids(string kind) => Parts(kind).Where(o => o.Kind == "solid").ToArray();

        /// <summary>
        /// Throws when fewer than index + 1 parts exist.
        /// </summary>
        internal static Guid Id(string kind, int index = 0) => Parts(kind)[index].Id;

        internal static string Params(string kind, int index = 0) => Parts(kind)[index].UserText["weltatra.params"];
    }
}
