using Evtanix.CryptoLicense;

namespace Evtanix.Tests.CryptoLicense
{
    /// <summary>Key pairs made once for the whole test run (3072-bit keys are slow to make).</summary>
    public static class Keys
    {
        public static readonly PrivateKey Private = new PrivateKey();
        public static readonly PublicKey Public = new PublicKey(Private);
        public static readonly PrivateKey ForeignPrivate = new PrivateKey();
        public static readonly PublicKey Foreign = new PublicKey(ForeignPrivate);

        public static SignedLicense Sign(License license, PrivateKey key = null)
        {
            return new LicenseSigner(key ?? Private).Sign(license);
        }
    }
}
