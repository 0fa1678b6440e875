/*
 * Values equal the ASCII codes of 'A' and 'B', the signed text's first character.
 */
namespace Evtanix.CryptoLicense
{
    public enum LicenseType : int { PKCS = 0x41, PSSR = 0x42 }
}
