/*
 * Checks loading RSA keys from DER files and that the two halves of a newly made key match. It
 * also checks that files or bytes holding no usable key are refused.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Evtanix.CryptoLicense;
using Xunit;

namespace Evtanix.Tests.CryptoLicense
{
    public class KeyTests
    {
        [Fact]
        public void KeysLoadedFromPkcs8AndX509FilesSignAndVerifyTogether()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            using (var rsa = RSA.Create(2048))
            {
                // The private key is written as PKCS#8 and the public key as SubjectPublicKeyInfo.
                // These are the two file formats the key classes read here.
                File.WriteAllBytes(Path.Combine(dir, "private.der"), rsa.ExportPkcs8PrivateKey());
                File.WriteAllBytes(Path.Combine(dir, "public.der"), rsa.ExportSubjectPublicKeyInfo());
            }

            var privateKey = new PrivateKey(Path.Combine(dir, "private.der"));
            var publicKey = new PublicKey(Path.Combine(dir, "public.der"));
            // PublicOnly being false shows that the private parameters were loaded, not only the
            // public half.
            Assert.False(privateKey.Key.PublicOnly);
            Assert.Equal(2048, publicKey.Key.KeySize);

            var license = new License { [License.KEY_ID] = "42" };
            var verified = new LicenseVerifier(publicKey).Verify(new LicenseSigner(privateKey).Sign(license));
            Assert.Equal("42", verified[License.KEY_ID]);
        }

        [Fact]
        public void NewKeyAndItsPublicHalfMatch()
        {
            // A key made without a file is 3072 bits. Equal moduli show that the public key was
            // taken from that private key.
            Assert.Equal(3072, Keys.Private.Key.KeySize);
            Assert.Equal(Keys.Private.Key.ExportParameters(false).Modulus, Keys.Public.Key.ExportParameters(false).Modulus);
        }

        [Fact]
        public void FilesThatHoldNoKeyAreRefused()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 0x30, 0x03, 0x02, 0x01, 0x00 });
            // Files that hold no key raise IOException. A bare PKCS#1 public key passed as bytes
            // raises ArgumentException instead.
            Assert.Throws<IOException>(() => new PrivateKey(file));
            Assert.Throws<IOException>(() => new PublicKey(file));
            Assert.Throws<ArgumentException>(() => new PublicKey(Keys.Private.Key.ExportRSAPublicKey()));
        }
    }
}
