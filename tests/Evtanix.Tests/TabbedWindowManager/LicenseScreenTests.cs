using System;
using System.IO;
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

        // The user's licence file holds a licence in date that no key of the program signed.
        [Fact]
        public void AboutShowsNoLicenceWithoutAValidFile()
        {
            string file = AppUtils.GetAppDataPath(true) + "TidyTabs.cle";
            Assert.True(Keys.Sign(new License { [License.KEY_ID] = "1", [License.KEY_TYPE] = License.VALUE_TYPE_USER }).Save(file));
            try
            {
                var about = new AboutViewModel();
                Assert.False(about.Licensed);
                Assert.Null(about.LicenseInfo);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The daemon reads the exit code: the chosen mode from the welcome screen, 1 for Buy and
        // 0 for Continue from the trial-over screen.
        [Fact]
        public void WelcomeAndTrialOverScreensSetTheExitCodeTheDaemonReads()
        {
            int exitCode = Environment.ExitCode;
            try
            {
                var welcome = new WelcomeViewModel();
                Assert.False(welcome.CanContinue);
                foreach (var (mode, code) in new[] { (FeatureMode.BASIC, 1), (FeatureMode.TRIAL, 2) })
                {
                    welcome.Choice = mode;
                    welcome.Continue();
                    Assert.Equal(code, Environment.ExitCode);
                }

                var trialOver = new TrialOverViewModel();
                trialOver.Buy();
                Assert.Equal(1, Environment.ExitCode);
                trialOver.Continue();
                Assert.Equal(0, Environment.ExitCode);
            }
            finally
            {
                Environment.ExitCode = exitCode;
            }
        }
    }
}
