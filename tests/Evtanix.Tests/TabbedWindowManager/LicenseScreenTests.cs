using System;
using System.Reflection;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui.Strings;
using Evtanix.Tests.CryptoLicense;
using Evtanix.TabbedWindowManager.Gui;
using Evtanix.TabbedWindowManager.Gui.ViewModels;
using Xunit;

namespace Evtanix.Tests.TabbedWindowManager
{
    public class LicenseScreenTests
    {
        private static string Signed(DateTime end, PrivateKey key)
        {
            var license = new License { [License.KEY_ID] = "1", [License.KEY_TYPE] = License.VALUE_TYPE_USER, ValidityEnd = end };
            return Keys.Sign(license, key).FormatedString;
        }

        // One instance: the screen holds a named mutex for its life, so a second one is refused.
        [Fact]
        public void LicenseEntryRefusesEmptyForeignAndExpiredKeys()
        {
            var screen = new LicenseEntryViewModel();

            screen.LicenseKey = "";
            Assert.Equal(LicenseValidity.Undefined, screen.Validity);
            Assert.Equal(CryptoLicenseCsGui.IDS_ENTER_KEY_SHORT, screen.MessageShort);

            // A licence that no key of the program signed.
            screen.LicenseKey = Signed(DateTime.UtcNow.AddYears(1), Keys.ForeignPrivate);
            Assert.Equal(LicenseValidity.Invalid, screen.Validity);
            Assert.False(screen.CanContinue);

            // An expired licence, verified with the test's own key put in place of the program's.
            typeof(LicenseEntryViewModel).GetField("m_licenseVerifier", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(screen, new LicenseVerifier(Keys.Public));
            var end = DateTime.UtcNow.AddDays(-2);
            screen.LicenseKey = Signed(end, Keys.Private);
            Assert.Equal(LicenseValidity.Expired, screen.Validity);
            Assert.False(screen.CanContinue);
            Assert.Equal(CryptoLicenseCsGui.IDS_LICENSE_EXPIRED_SHORT, screen.MessageShort);
            Assert.Contains(end.ToLocalTime().ToLongDateString(), screen.MessageLong);
        }

        [Fact]
        public void AboutShowsNoLicenceWithoutAValidFile()
        {
            var about = new AboutViewModel();
            Assert.False(about.Licensed);
            Assert.Null(about.LicenseInfo);
        }
    }
}
