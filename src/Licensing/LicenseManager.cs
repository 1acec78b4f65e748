/*
 * Decides whether the program may run on this machine. A permanent license file bound to the local
 * machine code takes priority; without one, a seven-day trial is tracked in a DPAPI-encrypted
 * trial.bin under the licensing root. GetStatus and ImportLicense both take s_gate and route
 * through RuntimeUnlocked. RuntimeUnlocked gets the machine code from MachineCodeProvider, checks
 * license.cfalic, and then reads, creates or advances the trial state. Files are written through
 * AtomicWrite, which writes a temporary file first and then swaps it into place. The internal
 * ForTests methods override the root folder, clock and public key under the same lock, and
 * ResetForTests clears them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WeltaTra.Licensing
{
    /// <summary>
    /// 商业授权管理器：校验绑定本机机器码的永久许可证；没有许可证时按 7 天试用期放行，
    /// 试用状态以 DPAPI 加密保存在 trial.bin 中，并检测系统时间回拨。
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// Trial length used for both the expiry and the remaining-day arithmetic; the expired
        /// message text also contains a literal 7, so the two must change together.
        /// </summary>
        private const int TrialDurationDays = 7;
        /// <summary>
        /// Clock slack: the current time may fall up to five minutes behind the last recorded time
        /// before it counts as rollback, and TryReadTrial allows the same slack between first-run
        /// and last-seen times.
        /// </summary>
        private const double RollbackToleranceMinutes = 5.0;

        /// <summary>
        /// Serializes every status check, import and test override within the process, since a
        /// status check can write both trial.bin and identity.json.
        /// </summary>
        private static readonly object s_gate = new object();
        /// <summary>
        /// Extra DPAPI entropy for trial.bin; Protect and Unprotect must use the same bytes, and
        /// changing them makes every existing trial file unreadable, which yields an error status
        /// rather than a fresh trial.
        /// </summary>
        private static readonly byte[] s_entropy = Encoding.ASCII.GetBytes("WeltaTra.trial.v1");

        /// <summary>
        /// Test overrides, read and written only under s_gate; null or false means the real folder,
        /// clock and embedded key are used.
        /// </summary>
        private static string s_testRoot;
        private static DateTime? s_testNow;
        private static bool s_useTestPublicKey;
        private static RSAParameters s_testPublicKey;

        public static LicenseStatus GetStatus()
        {
            lock (s_gate)
            {
                return RuntimeUnlocked();
            }
        }

        /// <summary>
        /// Validates a license file against this machine before copying it into the licensing root,
        /// then re-checks the saved copy; failures return the status captured before the attempt,
        /// so the caller sees the unchanged state.
        /// </summary>
        public static LicenseImportResult ImportLicense(string path)
        {
            lock (s_gate)
            {
                LicenseStatus current = RuntimeUnlocked();
                try
                {
                    if (string.IsNullOrEmpty(path) || !File.Exists(path))
                        return new LicenseImportResult(false, "未选择许可证文件或文件不存在。", current);
                    // Files over 64 KiB are rejected before their content is read into memory.
                    if (new FileInfo(path).Length > 65536)
                        return new LicenseImportResult(false, "许可证文件过大，导入已取消。", current);

                    string root = Root;
                    string machine = MachineCodeProvider.GetMachineCode(root);
                    string content = File.ReadAllText(path, Encoding.ASCII);
                    // Verification happens before anything is written, so a file that fails leaves
                    // the existing license.cfalic untouched.
                    if (!LicenseFile.Verify(content, PublicKey, LicensePublicKey.KeyId, machine, out LicenseFile.Payload payload, out string err))
                        return new LicenseImportResult(false, "导入失败：" + err + "。已有许可证未被修改。", current);

                    string target = Path.Combine(root, "license.cfalic");
                    // The content is stored exactly as read, so the follow-up status check
                    // verifies the same text.
                    AtomicWrite(target, Encoding.ASCII.GetBytes(content));
                    // Re-reading through the normal status path confirms the stored copy verifies
                    // on its own.
                    LicenseStatus verified = RuntimeUnlocked();
                    if (!verified.Licensed)
                        return new LicenseImportResult(false, "许可证保存后复核失败，请重新导入或联系作者。", verified);
                    return new LicenseImportResult(true, "永久许可证导入成功，全部功能已解锁。请重新执行刚才的命令。", verified);
                }
                catch (Exception ex)
                {
                    return new LicenseImportResult(false, "导入失败：" + ex.Message + "。已有许可证未被修改。", current);
                }
            }
        }

        /// <summary>
        /// 检查授权状态：licensed / trial / expired / rollback / error。
        /// 有效的永久许可证优先；否则读取（或首次创建）试用状态。
        /// </summary>
        private static LicenseStatus RuntimeUnlocked()
        {
            string root = Root;
            string machine;
            try
            {
                // Without a machine code neither the license nor the trial can be checked, so this
                // failure ends the check with an error status.
                machine = MachineCodeProvider.GetMachineCode(root);
            }
            catch (Exception ex)
            {
                return new LicenseStatus(false, false, "error", "无法建立本机授权身份：" + ex.Message, string.Empty, string.Empty, -1);
            }

            string licensePath = Path.Combine(root, "license.cfalic");
            if (File.Exists(licensePath))
            {
                try
                {
                    // A license that fails verification, or throws while being read, does not end
                    // the check; control falls through to the trial.
                    if (LicenseFile.Verify(File.ReadAllText(licensePath, Encoding.ASCII), PublicKey, LicensePublicKey.KeyId, machine, out LicenseFile.Payload payload, out string err))
                        return new LicenseStatus(true, true, "licensed", "永久许可证已激活，可继续使用全部功能。", machine, string.Empty, -1);
                }
                catch
                {
                    // 许可证文件无法读取时按未授权处理，继续检查试用状态。
                }
            }

            string trialPath = Path.Combine(root, "trial.bin");
            DateTime now = UtcNow;
            // A missing trial.bin counts as first run: the trial starts now, with first-run and
            // last-seen both set to the current time.
            if (!File.Exists(trialPath))
            {
                try
                {
                    var fresh = new TrialState { MachineCode = machine, FirstRunUtc = now, LastSeenUtc = now };
                    WriteTrial(trialPath, fresh);
                    return TrialStatus(fresh, now);
                }
                catch (Exception ex)
                {
                    return new LicenseStatus(false, false, "error", "无法初始化试用状态：" + ex.Message, machine, string.Empty, -1);
                }
            }

            TrialState st;
            string readError;
            // An unreadable, altered or foreign trial file is reported as an error and is not
            // recreated, so the trial stays locked until a license is imported.
            if (!TryReadTrial(trialPath, machine, out st, out readError))
                return new LicenseStatus(false, false, "error", "试用状态无法读取：" + readError + "。不会自动重置试用；可导入永久许可证或联系作者。", machine, string.Empty, -1);

            // Expiry is tested before rollback, so once seven days have passed since first run the
            // result is expired whatever the clock did.
            DateTime expires = st.FirstRunUtc.AddDays(TrialDurationDays);
            if (now >= expires)
                return TrialStatus(st, now);

            // Example: last seen 10:00; a clock at 09:56 passes, while 09:54 is rollback. Inside
            // the five-minute slack nothing is written either, because the next branch needs now
            // to be later than last seen.
            if (now < st.LastSeenUtc.AddMinutes(-RollbackToleranceMinutes))
                return new LicenseStatus(false, false, "rollback", "检测到系统时间明显回拨，试用已暂停。恢复正确时间后可继续使用，或导入永久许可证。", machine, LicenseFile.FormatUtc(expires), RemainingDays(st, now));

            // Only a forward-moving clock advances LastSeenUtc, so the file keeps the latest time
            // ever seen and is not rewritten when the time has not moved.
            if (now > st.LastSeenUtc)
            {
                st.LastSeenUtc = now;
                try
                {
                    WriteTrial(trialPath, st);
                }
                catch (Exception ex)
                {
                    return new LicenseStatus(false, false, "error", "无法保存试用状态：" + ex.Message, machine, LicenseFile.FormatUtc(expires), RemainingDays(st, now));
                }
            }
            return TrialStatus(st, now);
        }

        /// <summary>
        /// Builds the expired or trial status from an in-memory state; a freshly created trial
        /// passes here with now equal to first run, so it always reports trial.
        /// </summary>
        private static LicenseStatus TrialStatus(TrialState trial, DateTime now)
        {
            DateTime expires = trial.FirstRunUtc.AddDays(TrialDurationDays);
            int remaining = RemainingDays(trial, now);
            if (now >= expires)
                return new LicenseStatus(false, false, "expired", "7 天试用期已于 " + LicenseFile.FormatUtc(expires) + " 结束。请复制机器码并联系作者获取永久许可证。", trial.MachineCode, LicenseFile.FormatUtc(expires), 0);
            return new LicenseStatus(true, false, "trial", "试用期剩余 " + remaining + " 天，到期时间：" + LicenseFile.FormatUtc(expires) + "。", trial.MachineCode, LicenseFile.FormatUtc(expires), remaining);
        }

        /// <summary>
        /// Rounds partial days up. With first run at day 0 00:00, a time of day 0 12:00 gives 6.5
        /// and returns 7, and day 6 23:00 gives about 0.04 and returns 1; at or after expiry it
        /// returns 0.
        /// </summary>
        private static int RemainingDays(TrialState trial, DateTime now)
        {
            double days = (trial.FirstRunUtc.AddDays(TrialDurationDays) - now).TotalDays;
            if (days <= 0) return 0;
            return Math.Max(1, (int)Math.Ceiling(days));
        }

        private static void WriteTrial(string path, TrialState state)
        {
            // Four key=value lines, each ending in a newline; TryReadTrial relies on this exact
            // layout, which splits into five parts with an empty last one.
            string text = "version=1\nmachine_code=" + state.MachineCode +
                          "\nfirst_run_utc=" + LicenseFile.FormatUtc(state.FirstRunUtc) +
                          "\nlast_seen_utc=" + LicenseFile.FormatUtc(state.LastSeenUtc) + "\n";
            // CurrentUser scope ties the file to the Windows user account, so another account
            // cannot decrypt it and gets an error status.
            byte[] protectedBytes = ProtectedData.Protect(Encoding.ASCII.GetBytes(text), s_entropy, DataProtectionScope.CurrentUser);
            AtomicWrite(path, protectedBytes);
        }

        private static bool TryReadTrial(string path, string expectedMachine, out TrialState state, out string error)
        {
            state = null;
            error = null;
            try
            {
                // Any decryption, read or parse exception is caught below and turned into the
                // error text.
                byte[] plain = ProtectedData.Unprotect(File.ReadAllBytes(path), s_entropy, DataProtectionScope.CurrentUser);
                string[] lines = Encoding.ASCII.GetString(plain).Split('\n');
                // The layout check is strict: an extra line, a missing trailing newline or
                // reordered keys all reject the file.
                if (lines.Length != 5 || lines[0] != "version=1" || lines[4].Length != 0 ||
                    !lines[1].StartsWith("machine_code=", StringComparison.Ordinal) ||
                    !lines[2].StartsWith("first_run_utc=", StringComparison.Ordinal) ||
                    !lines[3].StartsWith("last_seen_utc=", StringComparison.Ordinal))
                {
                    error = "文件内容不规范";
                    return false;
                }

                string machine = lines[1].Substring("machine_code=".Length);
                // A file written under a different machine code, for example after the cached
                // identity changes, is rejected rather than adopted.
                if (machine != expectedMachine)
                {
                    error = "机器身份不匹配";
                    return false;
                }

                DateTime firstRun, lastSeen;
                if (!LicenseFile.TryParseUtc(lines[2].Substring("first_run_utc=".Length), out firstRun) ||
                    !LicenseFile.TryParseUtc(lines[3].Substring("last_seen_utc=".Length), out lastSeen))
                {
                    error = "时间字段无效";
                    return false;
                }
                // Last seen may precede first run by at most the five-minute slack; for a first
                // run at 10:00, a last seen of 09:56 is accepted and 09:54 is rejected.
                if (lastSeen < firstRun.AddMinutes(-RollbackToleranceMinutes))
                {
                    error = "时间顺序无效";
                    return false;
                }

                state = new TrialState { MachineCode = machine, FirstRunUtc = firstRun, LastSeenUtc = lastSeen };
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private static string Root
        {
            get
            {
                // A non-empty test root wins; otherwise the folder is
                // %APPDATA%\WeltaTra\licensing, using the special-folder lookup when the
                // environment variable is empty.
                if (!string.IsNullOrEmpty(s_testRoot)) return s_testRoot;
                string b = Environment.GetEnvironmentVariable("APPDATA");
                if (string.IsNullOrEmpty(b)) b = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(Path.Combine(b, "WeltaTra"), "licensing");
            }
        }

        private static DateTime UtcNow => s_testNow ?? DateTime.UtcNow;
        /// <summary>
        /// The clock and the verification key both go through these properties, so the test
        /// overrides reach every check.
        /// </summary>
        private static RSAParameters PublicKey => s_useTestPublicKey ? s_testPublicKey : LicensePublicKey.Parameters;

        /// <summary>
        /// Creates the folder, writes to a uniquely named temporary file beside the target, then
        /// replaces or moves it into place; the finally block removes the temporary file if the
        /// swap did not consume it.
        /// </summary>
        private static void AtomicWrite(string path, byte[] bytes)
        {
            string directory = Path.GetDirectoryName(path);
            Directory.CreateDirectory(directory);
            string temp = path + ".tmp-" + Guid.NewGuid().ToString("N");
            File.WriteAllBytes(temp, bytes);
            try
            {
                if (File.Exists(path)) File.Replace(temp, path, null);
                else File.Move(temp, path);
            }
            finally
            {
                if (File.Exists(temp)) File.Delete(temp);
            }
        }

        internal static void ConfigureForTests(string root, string nowUtc)
        {
            lock (s_gate)
            {
                s_testRoot = root;
                DateTime parsed;
                // An unparseable time clears the clock override and falls back to the real clock
                // instead of throwing, unlike SetTestNowForTests.
                s_testNow = LicenseFile.TryParseUtc(nowUtc, out parsed) ? parsed : (DateTime?)null;
            }
        }

        internal static void SetTestNowForTests(string nowUtc)
        {
            lock (s_gate)
            {
                DateTime parsed;
                if (!LicenseFile.TryParseUtc(nowUtc, out parsed))
                    throw new ArgumentException("无效测试时间");
                s_testNow = parsed;
            }
        }

        /// <summary>
        /// Switches verification to the given modulus and exponent until ResetForTests is called.
        /// </summary>
        internal static void SetTestPublicKeyForTests(byte[] modulus, byte[] exponent)
        {
            lock (s_gate)
            {
                s_testPublicKey = new RSAParameters { Modulus = modulus, Exponent = exponent };
                s_useTestPublicKey = true;
            }
        }

        /// <summary>
        /// Restores the real folder, clock and embedded key.
        /// </summary>
        internal static void ResetForTests()
        {
            lock (s_gate)
            {
                s_testRoot = null;
                s_testNow = null;
                s_useTestPublicKey = false;
                s_testPublicKey = default(RSAParameters);
            }
        }

        /// <summary>
        /// Mutable trial record; RuntimeUnlocked updates LastSeenUtc in place before rewriting the
        /// file.
        /// </summary>
        private sealed class TrialState
        {
            internal string MachineCode;
            internal DateTime FirstRunUtc;
            internal DateTime LastSeenUtc;
        }
    }
}
