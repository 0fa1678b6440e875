/*
 * Reverses PkcsSigner: it checks the type letter, decodes the Base64 and splits off the trailing
 * signature by key size. It verifies the signature over the leading bytes with SHA-1 and returns
 * them as UTF-8 text, or null on any failure.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Evtanix.CryptoLicense
{
    public class PkcsVerifier : Verifier
    {
        private const LicenseType m_licenseType = LicenseType.PKCS;

        /// <param name="PublicKey">Public key to verify the signature</param>
        public PkcsVerifier(PublicKey PublicKey)
            : base(PublicKey)
        {
        }

        /// <summary>
        /// Verifies a signed message
        /// </summary>
        /// <returns>Verified message or null</returns>
        public override String Verify(String SignedMessage)
        {
            try
            {
                // An empty string throws here, and the catch turns that into null.
                if (SignedMessage[0] != 'A')
                    return null;
                // The signature length equals the modulus size, so a 3072-bit key gives 384
                // signature bytes.
                int ss = m_key.Key.KeySize / 8;
                var array = Convert.FromBase64String(SignedMessage.Substring(1));
                var array1 = array.Take(array.Length - ss).ToArray();
                var array2 = array.Skip(array1.Length).ToArray();

                if (!m_key.Key.VerifyData(array1, new SHA1CryptoServiceProvider(), array2))
                    return null;

                // Only bytes covered by a valid signature are returned as text.
                return Encoding.UTF8.GetString(array1);
            }
            catch
            {
                return null;
            }
        }
    }
}
