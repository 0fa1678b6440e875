using System;
using System.Collections.Generic;
using System.IO;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Verifies and reads a signed license
    /// </summary>
    public class LicenseVerifier
    {
        private List<PublicKey> m_keys = new List<PublicKey>();

        /// <param name="PublicKey">Public key to verify the signatures</param>
        public LicenseVerifier(PublicKey PublicKey)
        {
            m_keys.Add(PublicKey);
        }

        public LicenseVerifier(IEnumerable<PublicKey> PublicKeys)
        {
            m_keys.AddRange(PublicKeys);
        }

        /// <summary>
        /// Verifies and reads a signed license
        /// </summary>
        public License Verify(SignedLicense SignedLicense)
        {
            // Keys are tried in order and the first that verifies wins. A failed check returns
            // null, new License(null) throws, and the catch moves on to the next key. Returns null
            // if no key verifies.
            foreach (var publicKey in m_keys)
            {
                try
                {
                    var verifier = VerifierFactory.Create(publicKey, SignedLicense.LicenseType);
                    return new License(verifier.Verify(SignedLicense.String));
                }
                catch { }
            }
            return null;
        }
    }
}
