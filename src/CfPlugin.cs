/*
 * Extracts Python sources embedded as manifest resources into a per-version folder under the
 * user's application data, and runs named commands through them inside Rhino. Initialize does the
 * extraction once per process under a lock. It is reached from OnLoad and again lazily through
 * RuntimeRoot, so a failed first attempt is retried on the next command. RunCore first checks the
 * license unless the command name is exempt. It then builds a short bootstrap script that puts the
 * extracted root on sys.path and calls bootstrap.run with the name. ExecPython runs that script
 * through Rhino's PythonScript, or falls back to an IronPython engine found by reflection. The
 * script reports an integer result through an AppDomain data slot, which is mapped to a Rhino
 * Result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime;

using WeltaTra.Licensing;

namespace WeltaTra
{
    /// <summary>
    /// WeltaTra 单插件入口。
    ///
    /// 设计：插件 .rhp 只承载一个 .NET 程序集 + 嵌入的 Python 源码。
    /// OnLoad 时把嵌入的 Python 解压到运行目录, 运行命令时通过 PythonScript
    /// 引导运行时加载目标界面/命令。
    /// </summary>
    public class CfPlugin : PlugIn
    {
        /// <summary>
        /// The constructor sets this, so it holds the most recently constructed plugin object. The
        /// static helpers below never read it.
        /// </summary>
        public static CfPlugin Instance { get; private set; }

        /// <summary>
        /// Written only inside the lock in Initialize, and set only after extraction finishes. An
        /// exception part way through leaves it false, so the next RuntimeRoot access tries again.
        /// </summary>
        private static bool s_initialized;
        private static string s_runtimeRoot; // 解压出的 Python 源码根目录（作为 sys.path）
        private static readonly object s_lock = new object();

        public CfPlugin()
        {
            Instance = this;
        }

        public override PlugInLoadTime LoadTime
        {
            // Loading at startup makes OnLoad run when Rhino starts, so the toolbar opens without
            // any command being typed.
            get { return PlugInLoadTime.AtStartup; }
        }

        /// <summary>
        /// Always returns Success, even when initialization throws. Rhino therefore keeps the
        /// plugin loaded, and failures only appear on the command line.
        /// </summary>
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            try
            {
                Initialize();
                try
                {
                    // The returned status is discarded here; only an exception is reported.
                    // RunCore asks for the status again before each gated command.
                    LicenseManager.GetStatus();
                }
                catch (Exception ex)
                {
                    RhinoApp.WriteLine("[WeltaTra] 授权状态初始化失败: " + ex.Message);
                }
                // Opening the toolbar is deferred to Rhino's next Idle event instead of running
                // Python inside OnLoad.
                RhinoApp.Idle += OnStartupIdle;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("[WeltaTra] 初始化失败: " + ex.Message);
            }
            return LoadReturnCode.Success;
        }

        private static void OnStartupIdle(object sender, EventArgs e)
        {
            // Unsubscribing before the work makes the handler run once, even if
            // ShowToolbarCollapsed throws.
            RhinoApp.Idle -= OnStartupIdle;
            try
            {
                ShowToolbarCollapsed();
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("[WeltaTra] 自动打开工具面板失败: " + ex.Message);
            }
        }

        /// <summary>把嵌入的 Python 源码解压到运行目录（指纹不变时不重复清理）。</summary>
        public static void Initialize()
        {
            // Concurrent first callers extract only once. After a successful run, every later call
            // returns at the early exit.
            lock (s_lock)
            {
                if (s_initialized)
                {
                    return;
                }

                Assembly asm = typeof(CfPlugin).Assembly;
                // Each assembly version gets its own folder under runtime, so two installed
                // versions never share extracted files.
                string verTag = asm.GetName().Version.ToString();
                // The stamp includes the assembly file's write time, so a rebuild that keeps the
                // same version still wipes the folder.
                string stamp = GetStamp(asm);

                // APPDATA is preferred. The SpecialFolder lookup is used only when the variable is
                // unset or empty.
                string appData = Environment.GetEnvironmentVariable("APPDATA");
                if (string.IsNullOrEmpty(appData))
                {
                    appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }

                string runtimeRoot = Path.Combine(
                    Path.Combine(Path.Combine(appData, "WeltaTra"), "runtime"),
                    verTag);
                string stampFile = Path.Combine(runtimeRoot, ".stamp");

                // 指纹不一致则清理旧目录, 强制重新解压
                bool needReset = !File.Exists(stampFile);
                // A stamp file that exists but cannot be read is treated the same as a mismatch.
                if (!needReset)
                {
                    try
                    {
                        needReset = File.ReadAllText(stampFile) != stamp;
                    }
                    catch { needReset = true; }
                }
                // A failed delete is only logged. Extraction then overwrites files in place, and
                // files no longer among the resources stay in the folder.
                if (needReset && Directory.Exists(runtimeRoot))
                {
                    try
                    {
                        Directory.Delete(runtimeRoot, true);
                    }
                    catch (Exception ex)
                    {
                        RhinoApp.WriteLine("[WeltaTra] 清理旧运行目录失败: " + ex.Message);
                    }
                }

                // CreateDirectory does nothing when the folder already exists, which is the case
                // whenever no reset happened.
                Directory.CreateDirectory(runtimeRoot);

                // Extraction runs on every first Initialize in a process, even when the stamp
                // matches. The stamp only decides whether the folder is wiped first.
                int extracted = 0;
                foreach (string name in asm.GetManifestResourceNames())
                {
                    // Only resources named "weltatra\..." (any case) are extracted, keeping that
                    // prefix. For example, "weltatra\boot\bootstrap.py" becomes
                    // <root>\weltatra\boot\bootstrap.py, which is why <root> itself goes on
                    // sys.path.
                    if (name.IndexOf("weltatra\\", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        continue;
                    }
                    // Backslashes in the resource name become the platform separator, so each
                    // segment of the name becomes a directory level.
                    string dest = Path.Combine(
                        runtimeRoot,
                        name.Replace('\\', Path.DirectorySeparatorChar));
                    using (Stream src = asm.GetManifestResourceStream(name))
                    {
                        // A resource with no stream is skipped and does not count toward
                        // extracted.
                        if (src == null)
                        {
                            continue;
                        }
                        // Nested resource names need their parent folders created before
                        // File.Create, which truncates any existing file.
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        using (FileStream dst = File.Create(dest))
                        {
                            src.CopyTo(dst);
                        }
                    }
                    extracted++;
                }

                try
                {
                    // A failed stamp write is ignored. The next process then finds a missing or
                    // stale stamp and wipes the folder again.
                    File.WriteAllText(stampFile, stamp);
                }
                catch { }

                // The root is published even when nothing was extracted. RunCore then proceeds,
                // and the failure surfaces when Python tries to import the bootstrap module.
                s_runtimeRoot = runtimeRoot;
                s_initialized = true;

                if (extracted == 0)
                {
                    RhinoApp.WriteLine("[WeltaTra] 警告: 未找到嵌入的 Python 源码, 插件无法工作");
                }
            }
        }

        // 构建指纹: 程序集版本号 + '|' + 文件修改时间; 取不到文件时间时只用版本号。
        private static string GetStamp(Assembly asm)
        {
            try
            {
                string ver = asm.GetName().Version?.ToString();
                long ticks = File.GetLastWriteTimeUtc(asm.Location).Ticks;
                return ver + "|" + ticks;
            }
            catch
            {
                return asm.GetName().Version.ToString();
            }
        }

        /// <summary>嵌入的 Python 源码解压后的根目录（已加入 sys.path）。</summary>
        public static string RuntimeRoot
        {
            get
            {
                // Each access goes through Initialize and its lock. After the first success, this
                // is only the early return.
                Initialize();
                return s_runtimeRoot;
            }
        }

        /// <summary>
        /// 运行一个 Python 命令/界面。
        ///
        /// 成功/失败经 AppDomain 数据槽传回, 不依赖宿主返回类型。
        /// </summary>
        public static Result Run(string name)
        {
            // A plain run leaves the toolbar's collapsed setting untouched.
            return RunCore(name, false);
        }

        /// <summary>
        /// 以折叠状态显示工具面板。
        /// </summary>
        public static Result ShowToolbarCollapsed()
        {
            // The only caller that passes collapseToolbar true; it runs the CFToolbar command.
            return RunCore("CFToolbar", true);
        }

        private static Result RunCore(string name, bool collapseToolbar)
        {
            return RunCore(name, collapseToolbar, false);
        }
        /// <summary>
        /// These four exact, case-sensitive names skip the license gate, so the toolbar, help,
        /// settings and registration stay usable without a license.
        /// </summary>
        private static bool IsAlwaysAllowed(string name)
        {
            return name == "CFToolbar" || name == "CFHelp" || name == "CFSettings" || name == "CFRegister";
        }
        private static Result RunCore(string name, bool collapseToolbar, bool bypassLicense)
        {
            // The RuntimeRoot getter calls Initialize, and an exception from it is not caught
            // here; it propagates to the caller of Run.
            string root = RuntimeRoot;
            if (string.IsNullOrEmpty(root))
            {
                RhinoApp.WriteLine("[WeltaTra] 运行目录不可用");
                return Result.Failure;
            }

            if (!bypassLicense && !IsAlwaysAllowed(name))
            {
                LicenseStatus status = null;
                string statusError = "授权状态不可用";
                try
                {
                    // A null status throws when its Message is read on the next line. That null is
                    // then handled like any other exception: its message is printed, and the
                    // command is blocked because status stays null.
                    status = LicenseManager.GetStatus();
                    statusError = status.Message;
                }
                catch (Exception ex)
                {
                    statusError = ex.Message;
                }
                if (status == null || !status.Allowed)
                {
                    RhinoApp.WriteLine("[WeltaTra] " + statusError);
                    // Passing bypassLicense true opens registration without entering this gate
                    // again, so there is no recursion. Its own result is ignored, and the blocked
                    // command reports Cancel.
                    RunCore("CFRegister", false, true);
                    return Result.Cancel;
                }
            }

            // The config call is placed after the bootstrap import and before bootstrap.run, so
            // the collapsed flag is set before the command starts.
            string toolbarPrefix = collapseToolbar
                ? "from weltatra.core import config\nconfig.set(\"panel_collapsed\", True)\n"
                : "";

            // The root is embedded as a raw string so Windows backslashes stay literal. The
            // command name sits in an ordinary quoted literal and is escaped. Inserting at index 0
            // makes the extracted package win over any other weltatra on sys.path.
            string code =
              "import sys\n" +
              "_root = r\"" + root + "\"\n" +
              "if _root not in sys.path:\n" +
              "    sys.path.insert(0, _root)\n" +
              "from weltatra.boot import bootstrap\n" +
              toolbarPrefix +
              "bootstrap.run(\"" + EscapePythonString(name) + "\")\n";

            // 引导脚本通过 AppDomain.SetData(key, val) 返回整数结果码。
            AppDomain.CurrentDomain.SetData(ResultKey, null);
            // The return value of ExecPython is used only when the script left no integer in the
            // slot.
            int pyExit = ExecPython(code);
            // The slot is cleared again after reading, so a later run that never sets it cannot
            // pick up this run's value.
            object raw = AppDomain.CurrentDomain.GetData(ResultKey);
            AppDomain.CurrentDomain.SetData(ResultKey, null);

            // Only a boxed Int32 counts as a script result; any other value falls back to the
            // ExecPython code. Example: a script that sets 2 gives Cancel. No value with
            // ExecPython returning -1 gives 1, which means Failure. No value with 0 gives Success.
            int exitCode = raw is int ? (int)raw : (pyExit != 0 ? 1 : 0);
            if (exitCode == 0) return Result.Success;
            if (exitCode == 2) return Result.Cancel;
            return Result.Failure;
        }

        private static string EscapePythonString(string value)
        {
            // Backslashes are doubled first, so the backslashes added by the later replacements
            // are not doubled again. Example: a"b becomes a\"b. A null name becomes an empty
            // string.
            return (value ?? "")
                .Replace("\\", "\\\\")
                .Replace("\"", "\\\"")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n");
        }

        /// <summary>
        /// Must match the key the Python bootstrap passes to AppDomain.SetData.
        /// </summary>
        private const string ResultKey = "weltatra.result";

        /// <summary>
        /// 通过 Rhino 內建 PythonScript 执行 Python；不可用时回退到 IronPython 运行时。
        /// </summary>
        private static int ExecPython(string code)
        {
            // 空输入直接返回失败。
            if (string.IsNullOrEmpty(code)) return -1;

            // 1) Rhino 内置 PythonScript（按当前标准方法调用）
            try
            {
                // PythonScript is resolved by reflection, by name, and not through the
                // compile-time reference.
                Type psType = FindLoadedType("Rhino.Runtime.PythonScript", "RhinoCommon");
                if (psType != null)
                {
                    // Only a public static Create with no parameters is accepted. If it is missing
                    // or returns null, control falls through to IronPython without a message.
                    MethodInfo createMethod = psType.GetMethod(
                        "Create",
                        BindingFlags.Public | BindingFlags.Static,
                        null,
                        Type.EmptyTypes,
                        null);
                    object ps = createMethod != null ? createMethod.Invoke(null, null) : null;
                    if (ps != null)
                    {
                        try
                        {
                            // The active document is handed to the script context when the
                            // property exists. Any failure is ignored, and the script still runs.
                            PropertyInfo docProp = ps.GetType().GetProperty("ScriptContextDoc");
                            if (docProp != null)
                            {
                                docProp.SetValue(ps, RhinoDoc.ActiveDoc, null);
                            }
                        }
                        catch { }
                        // Without an ExecuteScript(string) overload, this path silently falls
                        // through to the IronPython fallback.
                        MethodInfo executeScript = ps.GetType().GetMethod("ExecuteScript", new Type[] { typeof(string) });
                        if (executeScript != null)
                        {
                            // Any return value other than a bool false, including null, counts as
                            // success.
                            object rv = executeScript.Invoke(ps, new object[] { code });
                            // ExecuteScript 返回 false 表示执行失败(异常已在宿主端输出)。
                            if (rv is bool && !(bool)rv)
                            {
                                RhinoApp.WriteLine("[WeltaTra] 脚本执行失败, 详见上方错误输出");
                                return -1;
                            }
                            return 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 把异常显式回报到 Rhino, 然后走回退。
                RhinoApp.WriteLine("[WeltaTra] PythonScript 执行异常: " + RealMessage(ex));
            }

            // 2) 回退: IronPython（动态、避开宿主强类型解析）
            try
            {
                Assembly ipyAsm = null;
                // An already-loaded assembly is preferred: the first whose name starts with
                // IronPython, in any case, and does not contain Test.
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string n = asm.GetName().Name;
                    if (n != null && n.StartsWith("IronPython", StringComparison.OrdinalIgnoreCase)
                        && n.IndexOf("Test", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        ipyAsm = asm;
                        break;
                    }
                }
                if (ipyAsm == null)
                {
                    // Candidate paths are tried in order, and the first file that exists is
                    // loaded. Later candidates are not tried, even if that load yields an unusable
                    // assembly.
                    foreach (string path in IronPythonCandidates())
                    {
                        if (File.Exists(path))
                        {
                            ipyAsm = Assembly.LoadFrom(path);
                            break;
                        }
                    }
                }
                if (ipyAsm == null)
                {
                    RhinoApp.WriteLine("[WeltaTra] 未找到 IronPython 运行时, 无法执行命令");
                    return -1;
                }

                // Each missing piece of the hosting API returns -1 without logging.
                Type pythonType = ipyAsm.GetType("IronPython.Hosting.Python");
                if (pythonType == null) return -1;
                MethodInfo createEngine = pythonType.GetMethod(
                    "CreateEngine", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (createEngine == null) return -1;
                object engine = createEngine.Invoke(null, null);
                if (engine == null) return -1;

                // 按名查找 CreateScriptSourceFromString(string, SourceCodeKind)，避免类型绑定冲突
                MethodInfo createSource = null;
                Type kindType = null;
                // The method is matched by name and shape, with a string first and one more
                // parameter. That second parameter's type is taken as the enum used for the kind,
                // so no scripting types are referenced at compile time.
                foreach (MethodInfo mi in engine.GetType().GetMethods())
                {
                    if (mi.Name != "CreateScriptSourceFromString") continue;
                    ParameterInfo[] pi = mi.GetParameters();
                    if (pi.Length == 2 && pi[0].ParameterType == typeof(string))
                    {
                        createSource = mi;
                        kindType = pi[1].ParameterType;
                        break;
                    }
                }
                if (createSource == null) return -1;

                // The Statements member of that enum is looked up by name. Enum.Parse throws if it
                // is absent, and the outer catch handles that.
                object src = createSource.Invoke(engine, new object[] { code, Enum.Parse(kindType, "Statements") });
                MethodInfo execMethod = null;
                // A parameterless Execute is used and its return value is discarded. Success here
                // only means no exception was thrown.
                foreach (MethodInfo mi in src.GetType().GetMethods())
                {
                    if (mi.Name == "Execute" && mi.GetParameters().Length == 0)
                    {
                        execMethod = mi;
                        break;
                    }
                }
                if (execMethod == null) return -1;
                execMethod.Invoke(src, null);
                return 0;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("[WeltaTra] IronPython 执行失败: " + RealMessage(ex));
                return -1;
            }
        }

        /// <summary>
        /// The search goes up the plugin's directory and its ancestors, at most six levels, each
        /// with System\IronPython.dll appended, followed by the fixed install paths. Example: a
        /// plugin in D:\a\b gives D:\a\b\System\IronPython.dll, then D:\a\System\IronPython.dll,
        /// then D:\System\IronPython.dll, and the loop stops when Parent is null.
        /// </summary>
        private static string[] IronPythonCandidates()
        {
            string dllDir = null;
            try
            {
                dllDir = Path.GetDirectoryName(typeof(CfPlugin).Assembly.Location);
            }
            catch { }

            string[] fallback = new string[]
            {
                @"C:\Program Files\McNeel\Rhino 8\System\IronPython.dll",
                @"C:\Program Files\McNeel\Rhino 7\System\IronPython.dll",
                @"C:\Program Files (x86)\McNeel\Rhino 7\System\IronPython.dll",
                @"C:\Program Files\McNeel\Rhino 6\System\IronPython.dll",
                @"C:\Program Files (x86)\McNeel\Rhino 6\System\IronPython.dll",
            };

            // When the plugin location cannot be resolved, only the fixed install paths are
            // searched.
            if (string.IsNullOrEmpty(dllDir))
            {
                return fallback;
            }

            List<string> results = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(dllDir);
            for (int i = 0; dir != null && i < 6; i++, dir = dir.Parent)
            {
                results.Add(Path.Combine(Path.Combine(dir.FullName, "System"), "IronPython.dll"));
            }
            results.AddRange(fallback);
            return results.ToArray();
        }

        /// <summary>
        /// Reflection Invoke wraps script errors in TargetInvocationException, so the innermost
        /// exception carries the useful message.
        /// </summary>
        private static string RealMessage(Exception ex)
        {
            while (ex.InnerException != null) ex = ex.InnerException;
            return ex.Message;
        }

        // 按 fullName + 程序集名 查找类型: 先用 Type.GetType 解析,
        // 失败时再遍历已加载程序集按名匹配。
        private static Type FindLoadedType(string fullName, string asmName)
        {
            // Tries the assembly-qualified name first. If that fails, it scans loaded assemblies
            // whose simple name matches exactly.
            Type t = Type.GetType(fullName + ", " + asmName);
            if (t != null)
            {
                return t;
            }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.GetName().Name == asmName)
                {
                    t = asm.GetType(fullName);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }
}
