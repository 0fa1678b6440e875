using System;
using System.Security.Cryptography;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Represents a base verifier
    /// </summary>
    public abstract class Verifier
    {
        /// <summary>
        /// Subclasses verify with m_key.Key.
        /// </summary>
        protected PublicKey m_key;

        /// <param name="PublicKey">Public key used to verify the signature</param>
        public Verifier(PublicKey PublicKey)
        {
            m_key = PublicKey;
        }

        /// <summary>
        /// Verifies the signature
        /// </summary>
        /// <returns>Verified message</returns>
        public abstract String Verify(String Signature);
    }

    /// <summary>
    /// Maps a LicenseType to its verifier. PSSR throws NotImplementedException, and any other value
    /// throws ArgumentException. LicenseVerifier catches both and tries the next key.
    /// </summary>
    internal static class VerifierFactory
    {
        public static Verifier Create(PublicKey PublicKey, LicenseType LicenseType)
        {
            switch (LicenseType)
            {
                case LicenseType.PKCS:
                    return new PkcsVerifier(PublicKey);
                case LicenseType.PSSR:
                    throw new NotImplementedException("Unsupported license type");
                default:
                    throw new ArgumentException("Unknown license type");
            }
        }
    }
}
