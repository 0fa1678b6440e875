/*
 * Checks the text that CryptoLicenseUtils.FormatLicenseInfo builds from a license. The text has an
 * owner block and a license block, joined by a blank line, and every line ends in \r\n. Each block
 * has a heading and one line per value that is present. A value the license lacks gets no line,
 * and a block with no lines gets no heading. The name line and the license type line can each be
 * built from more than one key.
 */
using System;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui;
using Xunit;

namespace Evtanix.Tests.CryptoLicense
{
    public class FormatLicenseInfoTests
    {
        [Fact]
        public void VerifiedLicenseIsShownWithOwnerAndLicenseBlocks()
        {
            var license = new License
            {
                [License.KEY_ID] = "12",
                [License.KEY_TYPE] = License.VALUE_TYPE_COMPUTER,
                [License.KEY_NUMBER] = "3",
                [License.KEY_FULLNAME] = "Ada Lovelace",
                [License.KEY_ORGANIZATION] = "Engines Ltd",
                [License.KEY_EMAIL] = "ada@example.org",
                [License.KEY_PHONE] = "555",
                [License.KEY_VERSION_START] = "2",
            };
            // Dates are set in UTC. The expected text passes them through ToLocalTime and
            // ToLongDateString, just as the output must, so the test holds in any time zone and
            // culture.
            license.Creation = new DateTime(2024, 3, 10, 0, 0, 0, DateTimeKind.Utc);
            license.ValidityStart = new DateTime(2025, 1, 20, 0, 0, 0, DateTimeKind.Utc);
            license.ValidityEnd = new DateTime(2030, 6, 1, 0, 0, 0, DateTimeKind.Utc);
            // The test formats the license that came back from signing and verifying, so it also
            // checks that every shown field survives that round trip.
            var verified = new LicenseVerifier(Keys.Public).Verify(Keys.Sign(license));

            // Only the version start is set, so the range is closed at the start and open to
            // infinity.
            var expected =
                "Owner information\r\nName: Ada Lovelace\r\nOrganization: Engines Ltd\r\nE-mail: ada@example.org\r\nPhone number: 555\r\n\r\n" +
                "License information\r\nLicense ID: 12\r\nLicense type: Computer license (3 seats)\r\n" +
                "Creation date: " + license.Creation.ToLocalTime().ToLongDateString() + "\r\n" +
                "Validity start: " + license.ValidityStart.ToLocalTime().ToLongDateString() + "\r\n" +
                "Validity end: " + license.ValidityEnd.ToLocalTime().ToLongDateString() + "\r\nVersion range: [2, +∞[";
            Assert.Equal(expected, CryptoLicenseUtils.FormatLicenseInfo(verified));
        }

        [Fact]
        public void FullNameTakesPrecedenceOverFirstAndLastName()
        {
            // When the full name is present, the first and last names are ignored. Without it,
            // they are joined by a space, and a last name alone is shown alone.
            var both = new License { ["N"] = "Full", ["FN"] = "First", ["LN"] = "Last" };
            Assert.Equal("Owner information\r\nName: Full", CryptoLicenseUtils.FormatLicenseInfo(both));
            Assert.Equal("Owner information\r\nName: First Last", CryptoLicenseUtils.FormatLicenseInfo(new License { ["FN"] = "First", ["LN"] = "Last" }));
            Assert.Equal("Owner information\r\nName: Last", CryptoLicenseUtils.FormatLicenseInfo(new License { ["LN"] = "Last" }));
        }

        /// <summary>
        /// User and floating types show a seat count, as the computer type does above. The user row
        /// sets no count and shows 1. Site, trial and enterprise licenses show no count.
        /// </summary>
        [Theory]
        [InlineData("U", null, "User license (1 seats)")]
        [InlineData("F", "25", "Floating license (25 seats)")]
        [InlineData("S", "25", "Site license")]
        [InlineData("T", null, "Trial license")]
        [InlineData("EN", null, "Enterprise license")]
        public void SeatCountIsShownForCountedTypesOnly(string type, string seats, string shown)
        {
            var license = new License { [License.KEY_TYPE] = type };
            if (seats != null)
                license[License.KEY_NUMBER] = seats;
            Assert.Equal("License information\r\nLicense type: " + shown, CryptoLicenseUtils.FormatLicenseInfo(license));
        }

        [Fact]
        public void UnknownTypeAndEmptyLicenseShowNoLine()
        {
            // An unknown type yields no line, so the whole text is empty. An end version alone
            // shows the start as 0. A seat count that is not a number throws FormatException
            // instead of being skipped.
            Assert.Equal("", CryptoLicenseUtils.FormatLicenseInfo(new License { [License.KEY_TYPE] = "X" }));
            Assert.Equal("License information\r\nVersion range: [0, 3[", CryptoLicenseUtils.FormatLicenseInfo(new License { ["VE"] = "3" }));
            Assert.Throws<FormatException>(() => CryptoLicenseUtils.FormatLicenseInfo(new License { ["T"] = "U", ["NB"] = "many" }));
        }
    }
}
