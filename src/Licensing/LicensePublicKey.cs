/*
 * Supplies the embedded RSA public key and the key identifier that LicenseManager passes to
 * LicenseFile.Verify whenever a license file is checked.
 */
using System;
using System.Security.Cryptography;

namespace WeltaTra.Licensing
{
    internal static class LicensePublicKey
    {
        /// <summary>
        /// Passed alongside the key to LicenseFile.Verify on every license check.
        /// </summary>
        internal const string KeyId = "CFA-2026-01";

        // Public verification key only.
        private const string ModulusBase64 = "qz+aE8Nf+U3Mtnl72Ar2Z5+gCl6fkzQQfLJ9gvqctzuuhYdTBIC9sw1M6q6ECMO4YNedtYP7bk7p+yPI+6U8NDUXx/2B8Al8fx/VC/a55hhwrDI/LzFSr35R/YeT4lNz5hctvudh1kkF15a8/TzP3FVps706ufIZuecOO5BcMcCWpbJIF1Za3y2VxZjhDfqxjccNQcwvpUVh+giSFOoUK2hutZe6vn5AcHuFsRWcV8OQyJSkG3kAJeNYONSJZjEqYgrhiItpUFnRdtxnFGudNQAyh7gTLoCy/eyjBtcmESDKdLsWhk1/2PXUNah9TxZpnxQrkESf0ZHvEcD/l3zKL+7rpwSNuwrTf2HOQJX6+IXczw4EhacIoMBGWAMRWgRFN1nG2WPSKoQCjZbHmEJXr4yair36hwVwvynulHRSzu0L1CstG06EhGCtYS7szGkTgjFSkQMSIsXdoDamhCBJc0ie1+zLwMBn4qIWf6yU/W46l1AdWXPzIhNPzFy/kfjB";
        private const string ExponentBase64 = "AQAB";

        /// <summary>
        /// Decodes the base64 strings on every access, so each caller receives its own new byte
        /// arrays.
        /// </summary>
        internal static RSAParameters Parameters
        {
            get
            {
                return new RSAParameters
                {
                    Modulus = Convert.FromBase64String(ModulusBase64),
                    Exponent = Convert.FromBase64String(ExponentBase64)
                };
            }
        }
    }
}
