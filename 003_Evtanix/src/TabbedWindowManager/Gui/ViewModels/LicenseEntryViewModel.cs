/*
 * View model for a license-entry dialog that checks a typed key and saves it once it is valid.
 * Setting LicenseKey runs CheckLicenseKey, which verifies the key's signature and then checks its
 * dates, version and user binding. The outcome is assigned to Validity, whose setter refreshes the
 * message texts through UpdateFields and raises CanContinue. Continue writes the key to a per-user
 * or a common data file, sets the exit code and closes the screen. A named mutex taken in the
 * constructor lets only one instance exist at a time, across processes as well.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui;
using Evtanix.CryptoLicense.Gui.Strings;
using Evtanix.TabbedWindowManager.Gui.Views;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    class LicenseEntryViewModel : Screen
    {
        public string MessageShort
        {
            get { return m_messageShort; }
            private set
            {
                if (string.Equals(m_messageShort, value, StringComparison.Ordinal))
                    return;
                m_messageShort = value;
                NotifyOfPropertyChange(() => MessageShort);
            }
        }

        public string MessageLong
        {
            get { return m_messageLong; }
            private set
            {
                if (string.Equals(m_messageLong, value, StringComparison.Ordinal))
                    return;
                m_messageLong = value;
                NotifyOfPropertyChange(() => MessageLong);
            }
        }

        public string LicenseInfo
        {
            get { return m_licenseInfo; }
            private set
            {
                if (string.Equals(m_licenseInfo, value, StringComparison.Ordinal))
                    return;
                m_licenseInfo = value;
                NotifyOfPropertyChange(() => LicenseInfo);
            }
        }

        public string BuyLink
        {
            get { return m_buyLink; }
            private set
            {
                if (string.Equals(m_buyLink, value, StringComparison.Ordinal))
                    return;
                m_buyLink = value;
                NotifyOfPropertyChange(() => BuyLink);
            }
        }

        public string BuyUrl
        {
            get { return m_buyUrl; }
            private set
            {
                if (string.Equals(m_buyUrl, value, StringComparison.Ordinal))
                    return;
                m_buyUrl = value;
                NotifyOfPropertyChange(() => BuyUrl);
            }
        }

        public LicenseValidity Validity
        {
            get { return m_validity; }
            private set
            {
                if (m_validity == value)
                    return;
                m_validity = value;
                // CanContinue is derived from Validity and has no setter of its own, so its change
                // must be raised here.
                NotifyOfPropertyChange(() => CanContinue);
                NotifyOfPropertyChange(() => Validity);
                // UpdateFields reads License for the Expired and NotYetActive texts, so License
                // must be assigned before Validity.
                UpdateFields();
            }
        }

        public string LicenseKey
        {
            // The getter is private and the setter public, so the view can write the key but not
            // read it back.
            private get { return m_licenseKey; }
            set
            {
                if (string.Equals(m_licenseKey, value, StringComparison.Ordinal))
                    return;
                m_licenseKey = value;
                NotifyOfPropertyChange(() => LicenseKey);

                // Each distinct new key runs the full check; assigning the same text again is
                // ignored by the early return.
                CheckLicenseKey();
            }
        }

        private License License
        {
            get { return m_license; }
            set
            {
                if (m_license == value)
                    return;
                m_license = value;
                NotifyOfPropertyChange(() => License);

                // A null license clears the info text instead of formatting it.
                if (m_license == null)
                    LicenseInfo = "";
                else
                    LicenseInfo = CryptoLicenseUtils.FormatLicenseInfo(License);
            }
        }

        /// <summary>
        /// A named mutex, not owned at creation, so other processes that open the same name see who
        /// holds it.
        /// </summary>
        private readonly System.Threading.Mutex m_mutex = new System.Threading.Mutex(false, typeof (LicenseEntryViewModel).FullName + ".Mutex");
        private string m_messageShort;
        private string m_messageLong;
        private string m_licenseInfo;
        private string m_buyLink = string.Format(CryptoLicenseCsGui.IDS_BUY_NOW, "TidyTabs");
        private string m_buyUrl = "https://www.vendor.example/buy/tidytabs/standard-license";
        /// <summary>
        /// The verifier is built with two public keys taken from the resources.
        /// </summary>
        private readonly LicenseVerifier m_licenseVerifier =
            new LicenseVerifier(new List<PublicKey> {
                    new PublicKey(Properties.Resources.PublicKey),
                    new PublicKey(Properties.Resources.PublicKey2)
                });
        private LicenseValidity m_validity;
        private string m_licenseKey;
        private License m_license;

        public LicenseEntryViewModel()
        {
            // WaitOne(0) does not block; it returns false when the mutex is already held, and a
            // second instance then throws.
            if (!m_mutex.WaitOne(0))
                throw new Exception("An instance of " + GetType().FullName + " already exists in the system");

            DisplayName = Strings.LicenseEntry.WindowTitle;
            // The Validity setter has not run yet, so the message texts are filled here from the
            // field's initial value.
            UpdateFields();
        }

        /// <summary>
        /// The mutex handle is closed only when this object is finalized, so the name stays held
        /// until then.
        /// </summary>
        ~LicenseEntryViewModel()
        {
            m_mutex.Dispose();
        }

        /// <summary>
        /// Under Caliburn.Micro's naming convention, this property enables or disables the Continue
        /// action.
        /// </summary>
        public bool CanContinue { get { return Validity == LicenseValidity.Valid; } }

        public void Continue()
        {
            //save license key
            var dataOwnerPath = AppUtils.GetAppDataPath(true) + "TidyTabs.cle";
            var dataCommonPath = AppUtils.GetCommonAppDataPath(true) + "TidyTabs.cle";
            // License is non-null whenever Validity is Valid, because Valid is set only after
            // Verify returns a license.
            var licenseType     = License["T"];
            // A type field of "T" or "U" selects the per-user data path; any other value,
            // including an unmatched one, selects the common path.
            var licensePath = (licenseType == "T" || licenseType == "U") ? dataOwnerPath : dataCommonPath;
            // The raw key text is parsed again and saved, not the verified License object.
            new SignedLicense(m_licenseKey, false).Save(licensePath);
            // Only this path sets the exit code to 1, so it tells a saved key apart from other
            // ways the dialog closes.
            Environment.ExitCode = 1;
            TryCloseAsync();
        }

        private void UpdateFields()
        {
            // The switch reads the field directly, so calling this from the constructor works
            // before Validity has ever been set.
            switch (m_validity)
            {
                case LicenseValidity.Valid:
                    MessageShort = CryptoLicenseCsGui.IDS_VALID_KEY_SHORT;
                    MessageLong = string.Format(CryptoLicenseCsGui.IDS_VALID_KEY_LONG, "TidyTabs");
                    break;

                case LicenseValidity.Invalid:
                    MessageShort = CryptoLicenseCsGui.IDS_INVALID_KEY_SHORT;
                    MessageLong = CryptoLicenseCsGui.IDS_INVALID_KEY_LONG + "\n" +
                                  string.Format(CryptoLicenseCsGui.IDS_NEED_ASSISTANCE, "support@vendor.example");
                    break;

                case LicenseValidity.Expired:
                    MessageShort = CryptoLicenseCsGui.IDS_LICENSE_EXPIRED_SHORT;
                    // Expired is set only after Verify returns a license, so License is non-null
                    // here.
                    MessageLong = string.Format(CryptoLicenseCsGui.IDS_LICENSE_EXPIRED_LONG, License.ValidityEnd.ToLocalTime().ToLongDateString());
                    break;

                case LicenseValidity.NotYetActive:
                    MessageShort = CryptoLicenseCsGui.IDS_LICENSE_NOT_ACTIVE_SHORT;
                    MessageLong = string.Format(CryptoLicenseCsGui.IDS_LICENSE_NOT_ACTIVE_LONG, License.ValidityStart.ToLocalTime().ToLongDateString());
                    break;

                case LicenseValidity.Revoked:
                    MessageShort = CryptoLicenseCsGui.IDS_REVOKED_KEY_SHORT;
                    MessageLong = CryptoLicenseCsGui.IDS_REVOKED_KEY_LONG;
                    break;

                case LicenseValidity.VersionNotSupported:
                    MessageShort = CryptoLicenseCsGui.IDS_INVALID_VERSION_SHORT;
                    MessageLong = string.Format(CryptoLicenseCsGui.IDS_INVALID_VERSION_LONG, "TidyTabs");
                    break;

                case LicenseValidity.InvalidBindingKey:
                    MessageShort = CryptoLicenseCsGui.IDS_INVALID_BINDING_SHORT;
                    MessageLong = CryptoLicenseCsGui.IDS_INVALID_BINDING_LONG + "\n" +
                                  string.Format(CryptoLicenseCsGui.IDS_NEED_ASSISTANCE, "support@vendor.example");
                    break;

                // Undefined, and any value not listed above, shows the prompt to enter a key.
                default:
                    MessageShort = CryptoLicenseCsGui.IDS_ENTER_KEY_SHORT;
                    MessageLong = CryptoLicenseCsGui.IDS_ENTER_KEY_LONG + "\n" +
                                  string.Format(CryptoLicenseCsGui.IDS_NEED_ASSISTANCE, "support@vendor.example");
                    break;
            }
        }

        private void CheckLicenseKey()
        {
            // Is the license key empty?

            if (m_licenseKey == "")
            {
                // Validity is set before License is cleared; Undefined falls to the default case,
                // which never reads License.
                Validity = LicenseValidity.Undefined;
                License = null;
                return;
            }

            // Is the license key properly signed?

            var signedLicense = new SignedLicense(m_licenseKey, false);

            // On a failed verification this assigns null, which also clears LicenseInfo through
            // the License setter.
            License = m_licenseVerifier.Verify(signedLicense);

            if (License == null)
            {
                Validity = LicenseValidity.Invalid;
                return;
            }

            // Is the license still valid?

            var dateCheckResult    = License.CheckDateValidity(DateTime.Now);
            var versionCheckResult = License.CheckVersionValidity("1.22.2");

            // The checks run in a fixed order and the first failure wins. For example, a key that
            // is past its end date and was also issued for another version reports Expired,
            // because a positive date result is tested before the version.
            if (dateCheckResult < 0)
                Validity = LicenseValidity.NotYetActive;

            else if (dateCheckResult > 0)
                Validity = LicenseValidity.Expired;

            else if (versionCheckResult != 0)
                Validity = LicenseValidity.VersionNotSupported;

            else if (!License.CheckBindingValidity(AppUtils.GetUserId()))
                Validity = LicenseValidity.InvalidBindingKey;

            else
                Validity = LicenseValidity.Valid;
        }
    }
}
