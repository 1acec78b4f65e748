/*
 * Exercises the licence gate with a test clock, a licensing folder per test and, where needed, a
 * freshly generated RSA key put in place of the built-in public key. The constructor clears the
 * document and points LicenseManager at the folder and a start time. Dispose resets the hooks so
 * later tests meet the gate in its normal state. Each test moves the clock with SetTestNowForTests
 * and reads GetStatus, ImportLicense results or command results.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Rhino.Commands;
using WeltaTra.Licensing;
using Xunit;
using static WeltaTra.Tests.Host;

namespace WeltaTra.Tests
{
    /// <summary>The licence gate through the code's own test hooks, each test in a licensing folder of its own.</summary>
    public class LicenceTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps each test's trial and licence files apart.
        /// </summary>
        private readonly string m_root = Path.Combine(AppData, "licensing-" + Guid.NewGuid().ToString("N"));

        public LicenceTests()
        {
            Doc.Clear();
            LicenseManager.ConfigureForTests(m_root, "2026-03-01T12:00:00Z");
        }

        public void Dispose() => LicenseManager.ResetForTests();

        [Fact]
        public void FreshMachineIsInTrialAndExpiredTrialRefusesCommandsAndOpensRegister()
        {
            Assert.Equal("trial", LicenseManager.GetStatus().State);
            Assert.Equal(Result.Success, Run("_CFWallDraw 0,0 1000,0 _Enter"));

            // The trial began at 2026-03-01T12:00:00Z, so its 7 days end at 2026-03-08T12:00:00Z.
            // One second later, it has expired.
            LicenseManager.SetTestNowForTests("2026-03-08T12:00:01Z");
            // Open forms are closed first so that the register window found below can only be the
            // one opened by the refused command.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close();
            Assert.Equal(Result.Cancel, Run("_CFWallDraw 0,0 1000,0 _Enter", out string output));
            Assert.Contains("7 天试用期已于 2026-03-08T12:00:00Z 结束", output);
            Assert.Empty(Parts("wall"));
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Text == "WeltaTra 授权");
            // Help still runs after the trial has ended.
            Assert.Equal(Result.Success, Run("_CFHelp"));
        }

        [Fact]
        public void ClockRolledBackPausesTheTrial()
        {
            // Moving the clock forward first sets the latest time seen.
            LicenseManager.SetTestNowForTests("2026-03-02T12:00:00Z");
            Assert.Equal("trial", LicenseManager.GetStatus().State);
            // Four minutes back is still accepted. Five minutes and one second back counts as a
            // rolled-back clock, which also refuses commands.
            LicenseManager.SetTestNowForTests("2026-03-02T11:56:00Z");
            Assert.Equal("trial", LicenseManager.GetStatus().State);
            LicenseManager.SetTestNowForTests("2026-03-02T11:54:59Z");
            Assert.Equal("rollback", LicenseManager.GetStatus().State);
            Assert.Equal(Result.Cancel, Run("_CFLayerStd"));
        }

        [Fact]
        public void UnreadableTrialIsAnErrorAndIsNotReset()
        {
            // The first status call creates trial.bin, which is then overwritten with three bytes
            // that cannot be read.
            LicenseManager.GetStatus();
            string trial = Path.Combine(m_root, "trial.bin");
            File.WriteAllBytes(trial, new byte[] { 1, 2, 3 });
            LicenseStatus status = LicenseManager.GetStatus();
            Assert.Equal("error", status.State);
            Assert.False(status.Allowed);
            // The damaged file is left as it was, so damage never restarts the trial.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(trial));
        }

        [Fact]
        public void ImportRefusesMissingOversizedAndBadlySignedFilesLeavingTheState()
        {
            string code = LicenseManager.GetStatus().MachineCode;
            string big = Path.Combine(m_root, "big.cfalic"), forged = Path.Combine(m_root, "forged.cfalic");
            // 65537 characters is one past 65536, which is over the import size limit.
            File.WriteAllText(big, new string('A', 65537));
            RSAParameters other;
            // This licence names this machine but is signed by a key other than the built-in one,
            // so it must fail the signature check.
            using (var rsa = new RSACryptoServiceProvider(2048)) other = rsa.ExportParameters(true);
            File.WriteAllText(forged, LicenseFile.Create("L-1", LicensePublicKey.KeyId, code, DateTime.UtcNow, other));

            Assert.Contains("不存在", LicenseManager.ImportLicense(Path.Combine(m_root, "none.cfalic")).Message);
            Assert.Contains("过大", LicenseManager.ImportLicense(big).Message);
            LicenseImportResult result = LicenseManager.ImportLicense(forged);
            Assert.False(result.Success);
            Assert.Contains("签名校验失败", result.Message);
            Assert.Equal("trial", result.Status.State);
            // A refused import writes no licence file.
            Assert.False(File.Exists(Path.Combine(m_root, "license.cfalic")));
        }

        [Fact]
        public void LicenceSignedForThisMachineImportsAndOneForAnotherIsRefused()
        {
            RSAParameters key;
            using (var rsa = new RSACryptoServiceProvider(2048)) key = rsa.ExportParameters(true);
            // The generated key replaces the public key, so licences signed with its private half
            // verify.
            LicenseManager.SetTestPublicKeyForTests(key.Modulus, key.Exponent);
            string code = LicenseManager.GetStatus().MachineCode;
            string mine = Path.Combine(m_root, "mine.cfalic"), theirs = Path.Combine(m_root, "theirs.cfalic");
            File.WriteAllText(mine, LicenseFile.Create("L-2", LicensePublicKey.KeyId, code, DateTime.UtcNow, key));
            // This licence has a valid signature but names a machine code other than this one.
            File.WriteAllText(theirs, LicenseFile.Create("L-3", LicensePublicKey.KeyId, "CFA1-00000000-00000000-00000000-00000000", DateTime.UtcNow, key));

            LicenseImportResult refused = LicenseManager.ImportLicense(theirs);
            Assert.Contains("机器码不匹配", refused.Message);
            Assert.Equal("trial", refused.Status.State);

            Assert.True(LicenseManager.ImportLicense(mine).Success);
            // Nearly a year past the trial's end, the imported licence still allows commands.
            LicenseManager.SetTestNowForTests("2027-01-01T00:00:00Z");
            Assert.Equal("licensed", LicenseManager.GetStatus().State);
            Assert.Equal(Result.Success, Run("_CFLayerStd"));
        }
    }
}
