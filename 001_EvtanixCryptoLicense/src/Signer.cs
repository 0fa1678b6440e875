/*
 * Defines the base type for producing a signed string from a message with a private key. The
 * factory maps a LicenseType to an implementation.
 */
using System;
using System.Security.Cryptography;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Represents a base signer
    /// </summary>
    public abstract class Signer
    {
        protected PrivateKey m_key;

        /// <param name="PrivateKey">Private key for signing</param>
        public Signer(PrivateKey PrivateKey)
        {
            m_key = PrivateKey;
        }

        /// <summary>
        /// Signs a message
        /// </summary>
        /// <returns>Signed message</returns>
        public abstract String Sign(String Message);
    }

    internal static class SignerFactory
    {
        public static Signer Create(PrivateKey PrivateKey, LicenseType LicenseType)
        {
            // Only PKCS has a signer; PSSR and any other cast integer throw, so callers get an
            // exception rather than null.
            switch (LicenseType)
            {
                case LicenseType.PKCS:
                    return new PkcsSigner(PrivateKey);
                case LicenseType.PSSR:
                    throw new NotImplementedException("Unsupported license type");
                default:
                    throw new ArgumentException("Unknown license type");
            }
        }
    }
}
