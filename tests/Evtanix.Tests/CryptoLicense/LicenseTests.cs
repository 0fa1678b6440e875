/*
 * Checks License, a keyed set of string values, and SignedLicense with its signer and verifier.
 * The tests cover the text and file forms, signing and verifying, and the date, version and
 * binding checks. Keys supplies the shared key pairs. Sample builds the same small license on
 * every call, so a result can be compared with a fresh copy. WriteTemp puts text into a temporary
 * file.
 */
using System;
using System.IO;
using Evtanix.CryptoLicense;
using Xunit;

namespace Evtanix.Tests.CryptoLicense
{
    public class LicenseTests
    {
        private static License Sample()
        {
            return new License
            {
                [License.KEY_ID] = "7",
                [License.KEY_TYPE] = License.VALUE_TYPE_USER,
                [License.KEY_FULLNAME] = "Ada Lovelace",
            };
        }

        [Fact]
        public void SignedLicenseIsFormattedSavedLoadedAndVerified()
        {
            var signed = Keys.Sign(Sample());
            // Signing without naming a type gives the PKCS type.
            Assert.Equal(LicenseType.PKCS, signed.LicenseType);

            // The formatted text sits between begin and end lines, and no line is longer than 64
            // characters.
            var lines = signed.FormatedString.Split('\n');
            Assert.Equal("----- BEGIN LICENSE KEY -----", lines[0]);
            Assert.Equal("----- END LICENSE KEY -----", lines[lines.Length - 1]);
            Assert.All(lines, line => Assert.True(line.Length <= 64));

            var file = Path.GetTempFileName();
            Assert.True(signed.Save(file));
            // Read back from the saved file, the signed license keeps its text exactly.
            var loaded = new SignedLicense(file, FromFile: true);
            Assert.Equal(signed.String, loaded.String);

            // Pasted text keeps its line breaks and Windows line ends: they are ignored.
            var pasted = new SignedLicense(signed.FormatedString.Replace("\n", "\r\n  "));
            var license = new LicenseVerifier(Keys.Public).Verify(pasted);
            // The verified content equals a fresh sample, so nothing was lost in signing and
            // parsing.
            Assert.Equal(Sample(), license);
            // A path under a file cannot exist. The SignedLicense constructor throws IOException
            // for it, whereas License.Load below only returns false.
            Assert.Throws<IOException>(() => new SignedLicense(Path.Combine(file, "missing"), true));
        }

        [Fact]
        public void VerifierTriesEachKeyInTurn()
        {
            var signed = Keys.Sign(Sample());
            // The foreign key comes first and fails, so success shows that the verifier goes on to
            // the next key.
            var verifier = new LicenseVerifier(new[] { Keys.Foreign, Keys.Public });
            Assert.Equal("7", verifier.Verify(signed)[License.KEY_ID]);
        }

        [Fact]
        public void TamperedAndUnknownSignaturesAreRefused()
        {
            var signed = Keys.Sign(Sample());
            var verifier = new LicenseVerifier(Keys.Public);

            // One character changed in the signed text.
            var text = signed.String.ToCharArray();
            // The character at index 10 is replaced by a different letter, whatever it was.
            // Verification then returns null rather than throwing.
            text[10] = text[10] == 'A' ? 'B' : 'A';
            Assert.Null(verifier.Verify(new SignedLicense(new string(text))));

            // "B" is the known but unsupported type, "Z" an unknown one.
            Assert.Null(verifier.Verify(new SignedLicense("B" + signed.String.Substring(1))));
            Assert.Null(verifier.Verify(new SignedLicense("Z" + signed.String.Substring(1))));
            // Signing with an unknown type throws ArgumentException, while verifying one only
            // returns null.
            Assert.Throws<ArgumentException>(() => new LicenseSigner(Keys.Private).Sign(Sample(), (LicenseType)'Z'));
        }

        [Fact]
        public void TextIsParsedAndWrittenAsKeyValueLines()
        {
            // Keys and values alternate line by line. Both \r\n and \n are read, and String writes
            // the text back with \n only.
            var license = new License("ID\r\n1\r\nT\r\nC\nNB\n5");
            Assert.Equal("5", license[License.KEY_NUMBER]);
            Assert.Equal("ID\n1\nT\nC\nNB\n5", license.String);

            var file = Path.GetTempFileName();
            Assert.True(license.Save(file));
            var loaded = new License();
            Assert.True(loaded.Load(file));
            Assert.Equal(license, loaded);
            Assert.False(loaded.Load(Path.Combine(file, "missing")));
        }

        [Theory]
        [InlineData("ID")]
        [InlineData("ID\n1\nT\n")]
        public void TextWithoutValueForItsLastKeyIsInvalid(string text)
        {
            // Assert.Throws needs the exact type, so the constructor throws a plain Exception.
            // Load reports the same text as false instead.
            Assert.Throws<Exception>(() => new License(text));
            Assert.False(new License().Load(WriteTemp(text)));
        }

        [Fact]
        public void DatesAreStoredAsSecondsSinceEpoch()
        {
            var license = new License();
            // Unset dates read as the widest range: MinValue for creation and start, MaxValue for
            // the end.
            Assert.Equal(DateTime.MinValue, license.Creation);
            Assert.Equal(DateTime.MinValue, license.ValidityStart);
            Assert.Equal(DateTime.MaxValue, license.ValidityEnd);

            license.Creation = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);
            license.ValidityStart = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            license.ValidityEnd = new DateTime(2030, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            // One day after the epoch is stored as 86400 seconds. Reading the text back gives the
            // same UTC times.
            Assert.Equal("86400", license[License.KEY_CREATION]);
            var read = new License(license.String);
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), read.Creation);
            Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), read.ValidityStart);
            Assert.Equal(new DateTime(2030, 1, 1, 12, 0, 0, DateTimeKind.Utc), read.ValidityEnd);

            // Setting a date back to its unset value removes its key rather than storing it.
            license.ValidityEnd = DateTime.MaxValue;
            license.Creation = DateTime.MinValue;
            license.ValidityStart = DateTime.MinValue;
            Assert.False(license.ContainsKey(License.KEY_END));
            Assert.False(license.ContainsKey(License.KEY_CREATION));
            Assert.False(license.ContainsKey(License.KEY_START));
        }

        [Fact]
        public void DateValidityIsInclusiveOfBothEnds()
        {
            var license = new License
            {
                ValidityStart = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                ValidityEnd = new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            };
            // CheckDateValidity gives -1 before the start, 0 within the range and 1 after the end.
            // One second past either edge changes the result, and a license without dates gives 0
            // for now.
            Assert.Equal(-1, license.CheckDateValidity(new DateTime(2019, 12, 31, 23, 59, 59, DateTimeKind.Utc)));
            Assert.Equal(0, license.CheckDateValidity(license.ValidityStart));
            Assert.Equal(0, license.CheckDateValidity(license.ValidityEnd));
            Assert.Equal(1, license.CheckDateValidity(license.ValidityEnd.AddSeconds(1)));
            Assert.Equal(0, new License().CheckDateValidity(DateTime.UtcNow));
        }

        [Fact]
        public void VersionRangeIncludesStartAndExcludesEnd()
        {
            var license = new License { [License.KEY_VERSION_START] = "1.2", [License.KEY_VERSION_END] = "2" };
            // Versions compare part by part as numbers, so 1.10 comes after 1.2 because 10 > 2.
            // 1.2.0 is in range from the start 1.2. The end is excluded, so 2.0.0 and 3.0.1 fall
            // outside, and a license with no range accepts 99.
            Assert.Equal(-1, license.CheckVersionValidity("1.1.9"));
            Assert.Equal(0, license.CheckVersionValidity("1.2.0"));
            Assert.Equal(0, license.CheckVersionValidity("1.10"));
            Assert.Equal(1, license.CheckVersionValidity("2.0.0"));
            Assert.Equal(0, new License().CheckVersionValidity("99"));
            Assert.Equal(1, new License { [License.KEY_VERSION_END] = "3" }.CheckVersionValidity("3.0.1"));
        }

        [Fact]
        public void BindingKeyMustMatchWhenPresent()
        {
            var license = new License { [License.KEY_BINDING_KEY] = "user+1" };
            // The binding key must match exactly. A license without one accepts any value.
            Assert.True(license.CheckBindingValidity("user+1"));
            Assert.False(license.CheckBindingValidity("user+2"));
            Assert.True(new License().CheckBindingValidity("anyone"));
        }

        private static string WriteTemp(string text)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }
    }
}
