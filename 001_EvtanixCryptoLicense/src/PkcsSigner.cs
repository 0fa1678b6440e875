/*
 * Signs license text with RSA and SHA-1. It appends the signature to the UTF-8 message bytes,
 * encodes the result in Base64 and prefixes it with the PKCS type letter.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Evtanix.CryptoLicense
{
    public class PkcsSigner : Signer
    {
        private const LicenseType m_licenseType = LicenseType.PKCS;
        
        /// <param name="PrivateKey">Private key for signing</param>
        public PkcsSigner(PrivateKey PrivateKey)
            : base(PrivateKey)
        {
        }

        /// <summary>
        /// Signs a message
        /// </summary>
        /// <returns>Signed message</returns>
        public override String Sign(String Message)
        {
            try
            {
                var array = Encoding.UTF8.GetBytes(Message);
                // The signature follows the message, so a verifier can split them by the key's
                // size in bytes.
                var sign = array.Concat(m_key.Key.SignData(array, new SHA1CryptoServiceProvider())).ToArray();
                // "A" is the character form of LicenseType.PKCS, which SignedLicense.LicenseType
                // reads back.
                return "A" + Convert.ToBase64String(sign);
            }
            catch
            {
                return null;
            }
        }
    }
}
