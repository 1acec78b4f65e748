/*
 * Builds and checks a signed, plain-text license that ties a license id and a key id to one
 * machine code. Create normalizes and validates its inputs, serializes six fields in a fixed
 * order, signs the ASCII bytes with RSA over SHA-256, and wraps the Base64 payload and signature
 * in a three-line envelope. Verify undoes this strictly. It checks size and ASCII first, then the
 * exact envelope and field layout, field contents, a re-serialization round trip, the key id, the
 * signature and finally the machine code. The first check that fails sets error and returns false.
 * LicenseStatus and LicenseImportResult are read-only result objects whose setters are private.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace WeltaTra.Licensing
{
    internal static class LicenseFile
    {
        internal const string Product = "WeltaTra";
        internal const string LicenseType = "perpetual";
        /// <summary>
        /// Compared against the string's character count. Only ASCII envelopes pass the next check,
        /// so this matches the byte count.
        /// </summary>
        internal const int MaxBytes = 64 * 1024;

        /// <summary>
        /// Accepts "CFA1-" followed by four groups of eight uppercase hex digits, with dashes at
        /// positions 13, 22 and 31: 5 + 8 + 1 + 8 + 1 + 8 + 1 + 8 = 40 characters. Lowercase hex is
        /// rejected, so callers normalize first.
        /// </summary>
        internal static bool IsValidMachineCode(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length != 40 || !value.StartsWith("CFA1-", StringComparison.Ordinal))
            {
                return false;
            }
            for (int i = 5; i < value.Length; i++)
            {
                if (i == 13 || i == 22 || i == 31)
                {
                    if (value[i] != '-') return false;
                    continue;
                }
                if (!Uri.IsHexDigit(value[i]) || char.IsLower(value[i])) return false;
            }
            return true;
        }

        internal static string NormalizeMachineCode(string value)
        {
            // Trims the value and upper-cases it with the invariant culture; null or empty becomes
            // "". After this, a lowercase code can pass IsValidMachineCode.
            return string.IsNullOrEmpty(value) ? "" : value.Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Throws ArgumentException for a malformed machine code, license id or key id. A DateTime
        /// of Unspecified kind is treated as local time when converted to UTC.
        /// </summary>
        internal static string Create(
            string licenseId,
            string keyId,
            string machineCode,
            DateTime issuedUtc,
            RSAParameters privateKey)
        {
            machineCode = NormalizeMachineCode(machineCode);
            if (!IsValidMachineCode(machineCode)) throw new ArgumentException("机器码格式不正确", "machineCode");
            if (!IsValidToken(licenseId, 64)) throw new ArgumentException("授权编号格式不正确", "licenseId");
            if (!IsValidToken(keyId, 64)) throw new ArgumentException("公钥标识格式不正确", "keyId");

            string issued = FormatUtc(issuedUtc);
            string payload = CanonicalPayload(licenseId, keyId, machineCode, issued);
            byte[] signature;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(privateKey);
                // The exact ASCII bytes that are signed are the ones Base64-encoded below, so
                // Verify checks the signature against the same bytes.
                signature = rsa.SignData(Encoding.ASCII.GetBytes(payload), CryptoConfig.MapNameToOID("SHA256"));
            }
            // The trailing newline is required: Verify expects the fourth piece after splitting on
            // newlines to be empty.
            return "CFAL1\n" +
                   "payload=" + Convert.ToBase64String(Encoding.ASCII.GetBytes(payload)) + "\n" +
                   "signature=" + Convert.ToBase64String(signature) + "\n";
        }

        internal static bool Verify(
            string envelope,
            RSAParameters publicKey,
            string expectedKeyId,
            string expectedMachineCode,
            out Payload payload,
            out string error)
        {
            payload = null;
            error = null;
            try
            {
                if (envelope == null || envelope.Length > MaxBytes)
                {
                    error = "许可证为空或文件过大";
                    return false;
                }
                if (!IsAscii(envelope))
                {
                    error = "许可证包含非 ASCII 内容";
                    return false;
                }

                // Splits on LF only. CRLF text leaves "CFAL1\r" as the first line and is rejected,
                // and an extra trailing blank line gives five pieces and is rejected too.
                string[] lines = envelope.Split(new[] { '\n' });
                if (lines.Length != 4 || lines[0] != "CFAL1" || lines[3].Length != 0 ||
                    !lines[1].StartsWith("payload=", StringComparison.Ordinal) ||
                    !lines[2].StartsWith("signature=", StringComparison.Ordinal))
                {
                    error = "许可证外层格式不规范";
                    return false;
                }

                // 8 and 10 are the lengths of "payload=" and "signature=". ReadBase64 throws for
                // malformed text, and the outer catch turns that into an error.
                byte[] payloadBytes = ReadBase64(lines[1].Substring(8), "payload");
                byte[] signature = ReadBase64(lines[2].Substring(10), "signature");
                string canonical = Encoding.ASCII.GetString(payloadBytes);
                string[] bodyLines = canonical.Split(new[] { '\n' });
                // Six field lines plus the empty piece after the final newline.
                if (bodyLines.Length != 7 || bodyLines[6].Length != 0)
                {
                    error = "许可证内容格式不规范";
                    return false;
                }

                string[] names = new[] { "product", "license_id", "key_id", "machine_code", "license_type", "issued_utc" };
                var values = new Dictionary<string, string>();
                // Each line must start with its own field name at its own position, so a
                // duplicated or reordered field fails the prefix test.
                for (int i = 0; i < names.Length; i++)
                {
                    string prefix = names[i] + "=";
                    if (!bodyLines[i].StartsWith(prefix, StringComparison.Ordinal))
                    {
                        error = "许可证字段缺失、重复或顺序错误";
                        return false;
                    }
                    string value = bodyLines[i].Substring(prefix.Length);
                    if (value.Length == 0 || values.ContainsKey(names[i]))
                    {
                        error = "许可证字段为空或重复";
                        return false;
                    }
                    values.Add(names[i], value);
                }

                if (values["product"] != Product)
                {
                    error = "许可证不属于 WeltaTra";
                    return false;
                }
                if (values["license_type"] != LicenseType)
                {
                    error = "许可证类型不受支持";
                    return false;
                }
                if (!IsValidToken(values["license_id"], 64) ||
                    !IsValidToken(values["key_id"], 64) ||
                    !IsValidMachineCode(values["machine_code"]))
                {
                    error = "许可证字段内容不规范";
                    return false;
                }
                DateTime issuedUtcValue;
                // Parsing and then formatting again must give back the original text. Any value
                // that parses but is not written exactly as FormatUtc writes it is rejected.
                if (!TryParseUtc(values["issued_utc"], out issuedUtcValue) ||
                    FormatUtc(issuedUtcValue) != values["issued_utc"])
                {
                    error = "许可证签发时间不规范";
                    return false;
                }
                // Rebuilding the payload from the parsed values and comparing it proves the signed
                // bytes are exactly what Create would produce for them.
                if (CanonicalPayload(
                        values["license_id"],
                        values["key_id"],
                        values["machine_code"],
                        values["issued_utc"]) != canonical)
                {
                    error = "许可证不是规范序列化内容";
                    return false;
                }
                // Checked before the signature, so a license for another key version gets this
                // specific message rather than a signature failure.
                if (values["key_id"] != expectedKeyId)
                {
                    error = "许可证公钥版本不匹配";
                    return false;
                }

                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(publicKey);
                    if (!rsa.VerifyData(payloadBytes, CryptoConfig.MapNameToOID("SHA256"), signature))
                    {
                        error = "许可证签名校验失败";
                        return false;
                    }
                }

                // The expected code is normalized, but the license's own code must already be
                // uppercase, because IsValidMachineCode was applied to it above.
                if (values["machine_code"] != NormalizeMachineCode(expectedMachineCode))
                {
                    error = "许可证与本台电脑的机器码不匹配";
                    return false;
                }

                payload = new Payload
                {
                    LicenseId = values["license_id"],
                    KeyId = values["key_id"],
                    MachineCode = values["machine_code"],
                    IssuedUtc = values["issued_utc"]
                };
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as bad Base64 or unusable key parameters, becomes an error
                // message, and payload stays null.
                error = "许可证解析失败: " + ex.Message;
                payload = null;
                return false;
            }
        }

        private static byte[] ReadBase64(string value, string name)
        {
            // Requires non-empty text whose length is a multiple of four, with no whitespace,
            // which Convert.FromBase64String would otherwise skip over.
            if (value.Length == 0 || value.Length % 4 != 0 || value.IndexOfAny(new[] { '\r', '\n', ' ', '\t' }) >= 0)
            {
                throw new FormatException(name + " 不是规范 Base64");
            }
            return Convert.FromBase64String(value);
        }

        private static string CanonicalPayload(string licenseId, string keyId, string machineCode, string issuedUtc)
        {
            return "product=" + Product + "\n" +
                   "license_id=" + licenseId + "\n" +
                   "key_id=" + keyId + "\n" +
                   "machine_code=" + machineCode + "\n" +
                   "license_type=" + LicenseType + "\n" +
                   "issued_utc=" + issuedUtc + "\n";
        }

        private static bool IsValidToken(string value, int maxLength)
        {
            // A token is 1 to maxLength characters, each an ASCII letter, a digit, '-' or '_'.
            if (string.IsNullOrEmpty(value) || value.Length > maxLength) return false;
            foreach (char c in value)
            {
                bool safe = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') ||
                            c == '-' || c == '_';
                if (!safe) return false;
            }
            return true;
        }

        private static bool IsAscii(string value)
        {
            foreach (char c in value)
            {
                // Any char above 127 means the text is not ASCII.
                if (c > 127) return false;
            }
            return true;
        }

        internal static string FormatUtc(DateTime value)
        {
            // Fractional seconds are dropped, so a value formatted here parses and formats back to
            // identical text.
            return value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        internal static bool TryParseUtc(string value, out DateTime result)
        {
            // The literal Z in the pattern plus these styles yield a DateTime of Utc kind. Text
            // with offsets or fractional seconds does not parse.
            return DateTime.TryParseExact(
                value,
                "yyyy-MM-dd'T'HH:mm:ss'Z'",
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                out result);
        }

        /// <summary>
        /// Filled only after every check in Verify has passed.
        /// </summary>
        internal sealed class Payload
        {
            internal string LicenseId;
            internal string KeyId;
            internal string MachineCode;
            internal string IssuedUtc;
        }
    }

    /// <summary>
    /// Stable, sanitized authorization state. It deliberately excludes the raw
    /// hardware evidence and every local path.
    /// </summary>
    public sealed class LicenseStatus
    {
        public bool Allowed { get; private set; }
        public bool Licensed { get; private set; }
        public string State { get; private set; }
        public string Message { get; private set; }
        public string MachineCode { get; private set; }
        public string ExpiresUtc { get; private set; }
        public int RemainingDays { get; private set; }

        internal LicenseStatus(
            bool allowed,
            bool licensed,
            string state,
            string message,
            string machineCode,
            string expiresUtc,
            int remainingDays)
        {
            Allowed = allowed;
            Licensed = licensed;
            State = state;
            Message = message;
            MachineCode = machineCode;
            // A null expiry is stored as an empty string. Every other argument is kept exactly as
            // given.
            ExpiresUtc = expiresUtc ?? "";
            RemainingDays = remainingDays;
        }
    }

    public sealed class LicenseImportResult
    {
        public bool Success { get; private set; }
        public string Message { get; private set; }
        public LicenseStatus Status { get; private set; }

        /// <summary>
        /// The constructor is internal, so only this assembly creates results, and the values
        /// cannot change afterwards.
        /// </summary>
        internal LicenseImportResult(bool success, string message, LicenseStatus status)
        {
            Success = success;
            Message = message;
            Status = status;
        }
    }
}
