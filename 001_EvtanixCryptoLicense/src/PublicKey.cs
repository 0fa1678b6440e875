using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Represents a public key
    /// </summary>
    public class PublicKey
    {
        private RSACryptoServiceProvider m_key;

        public RSACryptoServiceProvider Key
        {
            get
            {
                return m_key;
            }
        }

        /// <summary>
        /// Loads a public key
        /// </summary>
        /// <param name="Data">Raw data containing the public key</param>
        public PublicKey(byte[] Data)
        {
            if (!Load(Data))
                throw new ArgumentException("Invalid key");
        }

        /// <summary>
        /// Loads a public key
        /// </summary>
        /// <param name="File">File containing the public key</param>
        public PublicKey(string File)
        {
            if (!Load(File))
                throw new IOException("Invalid key file");
        }

        /// <summary>
        /// Extracts public key from a private key
        /// </summary>
        public PublicKey(PrivateKey PrivateKey)
        {
            // With false, only the modulus and exponent are exported, so the new provider never
            // holds the private parts.
            var xml = PrivateKey.Key.ToXmlString(false);
            // The provider is created at the source key's size, and FromXmlString then replaces
            // its key.
            m_key = new RSACryptoServiceProvider(PrivateKey.Key.KeySize);
            m_key.FromXmlString(xml);
        }

        /// <summary>
        /// Loads a public key
        /// </summary>
        private bool Load(byte[] Data)
        {
            // Expects DER-encoded SubjectPublicKeyInfo bytes. PEM text fails the first tag check,
            // and the decoder returns null on any mismatch.
            m_key = DerCodec.DecodeX509PublicKey(Data);
            return m_key != null;
        }

        /// <summary>
        /// Loads a public key
        /// </summary>
        private bool Load(string File)
        {
            // File read errors propagate instead of returning false.
            var data = System.IO.File.ReadAllBytes(File);
            return Load(data);
        }
    }
}
