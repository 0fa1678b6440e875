using System;
using System.IO;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Signs a license
    /// </summary>
    public class LicenseSigner
    {
        private PrivateKey m_key;

        /// <param name="PrivateKey">Private key for signing</param>
        public LicenseSigner(PrivateKey PrivateKey)
        {
            m_key = PrivateKey;
        }

        /// <summary>
        /// Signs a license
        /// </summary>
        public SignedLicense Sign(License License, LicenseType LicenseType = LicenseType.PKCS)
        {
            // PkcsSigner returns null on failure, and SignedLicense's String setter throws on
            // null. So a signing failure surfaces here as an exception.
            return new SignedLicense(SignerFactory.Create(m_key, LicenseType).Sign(License.String));
        }
    }
}
