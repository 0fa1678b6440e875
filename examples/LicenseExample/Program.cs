// Example of the two licence libraries:
//   sign <file> KEY=VALUE...  makes a key pair, signs a licence of the given fields, saves it to <file>
//                             (its public key to <file>.pub), then verifies the file as "verify" does
//   verify <file>             verifies <file> with <file>.pub and prints the licence information
using System;
using System.IO;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui;

if (args.Length >= 2 && args[0] == "sign")
{
    var license = new License();
    foreach (var field in args[2..])
    {
        var pair = field.Split('=', 2);
        license[pair[0]] = pair[1];
    }
    license.Creation = DateTime.UtcNow;

    var privateKey = new PrivateKey();
    File.WriteAllBytes(args[1] + ".pub", privateKey.Key.ExportSubjectPublicKeyInfo());
    new LicenseSigner(privateKey).Sign(license).Save(args[1]);
    Console.WriteLine("Signed " + args[1]);
}
else if (args.Length != 2 || args[0] != "verify")
{
    Console.Error.WriteLine("usage: LicenseExample sign <file> KEY=VALUE... | verify <file>");
    return 2;
}

var verified = new LicenseVerifier(new PublicKey(args[1] + ".pub")).Verify(new SignedLicense(args[1], FromFile: true));
if (verified == null)
{
    Console.WriteLine("Invalid licence: " + args[1]);
    return 1;
}
Console.WriteLine(CryptoLicenseUtils.FormatLicenseInfo(verified));
return 0;
