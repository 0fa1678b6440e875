using System.IO;
using System.Security.Cryptography;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Represents a private key
    /// </summary>
    public class PrivateKey
    {
        private const int KEY_SIZE = 3072;
        
        private RSACryptoServiceProvider m_key;

        public RSACryptoServiceProvider Key
        {
            get
            {
                return m_key;
            }
        }

        /// <summary>
        /// Creates a new private key
        /// </summary>
        public PrivateKey()
        {
            // Generates a 3072-bit key. With PersistKeyInCsp false, the key is not kept in the CSP
            // key container.
            m_key = new RSACryptoServiceProvider(KEY_SIZE);
            m_key.PersistKeyInCsp = false;
        }

        /// <summary>
        /// Loads a private key
        /// </summary>
        /// <param name="File">File containing the private key</param>
        public PrivateKey(string File)
        {
            if (!Load(File))
                throw new IOException("Invalid key file");
        }

        /// <summary>
        /// Loads a private key
        /// </summary>
        private bool Load(string File)
        {
            // File read errors propagate as their own exceptions rather than as the "Invalid key
            // file" IOException.
            var data = System.IO.File.ReadAllBytes(File);
            m_key = DerCodec.DecodePrivateKeyInfo(data);
            // The decoder returns null on any parse failure, and the key must not be PublicOnly,
            // or it could not sign.
            return m_key != null && !m_key.PublicOnly;
        }
    }
}
