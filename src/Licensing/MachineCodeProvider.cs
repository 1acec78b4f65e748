/*
 * Produces the machine code that binds licenses and the trial to this computer, caching it in
 * identity.json under the licensing root. When the Windows MachineGuid is readable, the code is a
 * hash of it, and the cache is rewritten whenever it differs. When it is not readable, a valid
 * cached code is reused; only if none exists is a code made from 32 random bytes and then cached.
 * Every code goes through MakeCode, so all codes share one format.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace WeltaTra.Licensing
{
    /// <summary>
    /// 机器码提供者：
    ///   - 优先由注册表 MachineGuid 经 SHA-256 生成机器码并缓存到 identity.json
    ///   - MachineGuid 缺失时沿用 identity.json 中缓存的机器码，否则由随机值生成并缓存
    /// </summary>
    internal static class MachineCodeProvider
    {
        internal static string GetMachineCode(string root)
        {
            // Creates the licensing root so the cache write below has a folder; this runs before
            // any other licensing file is touched in a status check.
            Directory.CreateDirectory(root);
            string cachePath = Path.Combine(root, "identity.json");

            string source;
            string identity = ReadMachineGuid();
            if (!string.IsNullOrEmpty(identity))
            {
                source = "machine_guid";
                string derived = MakeCode(identity);
                // A matching cache returns without writing. A missing or different cache,
                // including an earlier random code, is overwritten with the hash-based code, which
                // changes the machine code and makes a trial file recorded under the old code
                // unreadable.
                if (File.Exists(cachePath) && string.Equals(ReadCached(cachePath), derived, StringComparison.Ordinal))
                    return derived;
            }
            else
            {
                if (File.Exists(cachePath))
                {
                    string cached = ReadCached(cachePath);
                    // A cached code is reused only if LicenseFile accepts its form; otherwise a
                    // new random identity replaces it.
                    if (LicenseFile.IsValidMachineCode(cached))
                        return cached;
                }

                source = "random_fallback";
                byte[] random = new byte[32];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(random);
                }
                identity = Convert.ToBase64String(random);
            }

            string code = MakeCode(identity);
            // identity_source records which branch produced the code; ReadCached reads only
            // machine_code.
            string json = "{\"version\":1,\"machine_code\":\"" + code + "\",\"identity_source\":\"" + source + "\"}\n";
            AtomicWrite(cachePath, json);
            return code;
        }

        private static string ReadCached(string path)
        {
            try
            {
                // Extracts the machine_code value with a regular expression; any read failure or
                // missing field yields null, which counts as no cache.
                Match match = Regex.Match(File.ReadAllText(path, Encoding.UTF8), "\\\"machine_code\\\"\\s*:\\s*\\\"([^\\\"]+)\\\"");
                return match.Success ? LicenseFile.NormalizeMachineCode(match.Groups[1].Value) : null;
            }
            catch
            {
                return null;
            }
        }

        private static string ReadMachineGuid()
        {
            try
            {
                // The 64-bit registry view is opened explicitly so a 32-bit process reads the same
                // MachineGuid; trimming and upper-casing keep whitespace or case differences from
                // changing the code.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography", false))
                {
                    object value = key == null ? null : key.GetValue("MachineGuid");
                    return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the first 16 of the 32 SHA-256 bytes as 32 upper-case hex digits, in four groups
        /// of eight after a CFA1- prefix, giving a 40-character code.
        /// </summary>
        private static string MakeCode(string identity)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.ASCII.GetBytes(identity));
            }

            var sb = new StringBuilder(32);
            for (int i = 0; i < 16; i++)
                sb.Append(hash[i].ToString("X2", CultureInfo.InvariantCulture));
            string hex = sb.ToString();
            return "CFA1-" + hex.Substring(0, 8) + "-" + hex.Substring(8, 8) + "-" + hex.Substring(16, 8) + "-" + hex.Substring(24, 8);
        }

        /// <summary>
        /// Same temporary-file swap as in LicenseManager, writing UTF-8 without a byte-order mark.
        /// </summary>
        private static void AtomicWrite(string path, string content)
        {
            string temp = path + ".tmp-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(temp, content, new UTF8Encoding(false));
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
    }
}
