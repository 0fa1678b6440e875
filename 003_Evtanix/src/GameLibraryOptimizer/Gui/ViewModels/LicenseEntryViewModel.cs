/*
 * Runs a product activation dialog. Each distinct license key that is entered is checked by a
 * verifier built from a public key in the resources. The resulting validity selects the short and
 * long status messages, and a verified license also yields a readable summary. The order of steps
 * matters: the LicenseKey setter calls CheckLicenseKey, which assigns License before Validity; the
 * Validity setter then runs UpdateFields, which reads License dates for the expired and
 * not-yet-active cases. Continue is enabled only for a valid license and closes the dialog with a
 * true result. Each activation clears the key.
 */
using Caliburn.Micro;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui;
using Evtanix.CryptoLicense.Gui.Strings;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Evtanix.GameLibraryOptimizer.Gui.Properties;
using System;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class LicenseEntryViewModel : Screen
    {
        public override string DisplayName
        {
            get { return DisplayName_; }
            set
            {
                if (String.Equals(DisplayName_, value))
                    return;
                DisplayName_ = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }
        /// <summary>
        /// DisplayName is overridden with its own backing field so the window title starts as
        /// "Product Activation".
        /// </summary>
        private string DisplayName_ = "Product Activation";

        public string MessageShort
        {
            get { return m_messageShort; }
            private set
            {
                if (String.Equals(m_messageShort, value))
                    return;
                m_messageShort = value;
                NotifyOfPropertyChange(nameof(MessageShort));
            }
        }
        private string m_messageShort;

        public string MessageLong
        {
            get { return m_messageLong; }
            private set
            {
                if (String.Equals(m_messageLong, value))
                    return;
                m_messageLong = value;
                NotifyOfPropertyChange(nameof(MessageLong));
            }
        }
        private string m_messageLong;

        public string LicenseInfo
        {
            get { return m_licenseInfo; }
            private set
            {
                if (String.Equals(m_licenseInfo, value))
                    return;
                m_licenseInfo = value;
                NotifyOfPropertyChange(nameof(LicenseInfo));
            }
        }
        private string m_licenseInfo;

        public string BuyLink
        {
            get { return m_buyLink; }
            private set
            {
                if (String.Equals(m_buyLink, value))
                    return;
                m_buyLink = value;
                NotifyOfPropertyChange(nameof(BuyLink));
            }
        }
        /// <summary>
        /// Formatted once from the resource template with the product name; nothing in this class
        /// changes it later.
        /// </summary>
        private string m_buyLink = string.Format(CryptoLicenseCsGui.IDS_BUY_NOW, BuildEnv.PRODUCT_NAME);

        public string BuyUrl
        {
            get { return m_buyUrl; }
            private set
            {
                if (String.Equals(m_buyUrl, value))
                    return;
                m_buyUrl = value;
                NotifyOfPropertyChange(nameof(BuyUrl));
            }
        }
        private string m_buyUrl = BuildEnv.BUY_URL;

        public LicenseValidity Validity
        {
            get { return m_validity; }
            private set
            {
                // UpdateFields runs only when the validity actually changes. The starting value
                // never passes through here, so the constructor calls UpdateFields itself.
                if (m_validity == value)
                    return;
                m_validity = value;
                // Raised so that Caliburn re-checks the Continue guard whenever the validity
                // changes.
                NotifyOfPropertyChange(nameof(CanContinue));
                NotifyOfPropertyChange(nameof(Validity));
                UpdateFields();
            }
        }
        private LicenseValidity m_validity;

        public string LicenseKey
        {
            get { return m_licenseKey; }

            set
            {
                if (String.Equals(m_licenseKey, value))
                    return;
                m_licenseKey = value;
                NotifyOfPropertyChange(nameof(LicenseKey));
                // Verification runs on every distinct value, so typing a key one character at a
                // time checks each partial string.
                CheckLicenseKey();
            }
        }
        private string m_licenseKey;

        /// <summary>
        /// The License setter also refreshes LicenseInfo: a null license clears the summary, and
        /// any other license is formatted by CryptoLicenseUtils.
        /// </summary>
        private License License
        {
            get { return m_license; }
            set
            {
                if (Object.Equals(m_license, value))
                    return;
                m_license = value;
                NotifyOfPropertyChange(nameof(License));

                if (m_license == null)
                    LicenseInfo = "";
                else
                    LicenseInfo = CryptoLicenseUtils.FormatLicenseInfo(License);
            }
        }
        private License m_license;

        /// <summary>
        /// One verifier is created per view model from the public key stored in the resources and
        /// is reused for every check.
        /// </summary>
        private LicenseVerifier m_licenseVerifier = new LicenseVerifier(new PublicKey(Resources.PublicKey));

        /// <summary>
        /// m_validity starts at its enum default, which the setter never receives, so the messages
        /// for that state are filled in here.
        /// </summary>
        public LicenseEntryViewModel()
        {
            UpdateFields();
        }

        public bool CanContinue => Validity == LicenseValidity.Valid;

        public void Continue()
        {
            // Closes with a true dialog result, which the caller of the window manager can read as
            // a confirmed activation.
            TryCloseAsync(true);
        }

        private void UpdateFields()
        {
            // The default case covers Undefined and any value not listed, and shows the enter-key
            // prompt. The Expired and NotYetActive cases read License, which CheckLicenseKey has
            // already assigned because it sets License before Validity.
            switch (m_validity)
            {
                case LicenseValidity.Valid:
                    MessageShort = CryptoLicenseCsGui.IDS_VALID_KEY_SHORT;
                    MessageLong = string.Format(CryptoLicenseCsGui.IDS_VALID_KEY_LONG, BuildEnv.PRODUCT_NAME);
                    break;

                case LicenseValidity.Invalid:
                    MessageShort = CryptoLicenseCsGui.IDS_INVALID_KEY_SHORT;
                    MessageLong = CryptoLicenseCsGui.IDS_INVALID_KEY_LONG + "\n" + string.Format(CryptoLicenseCsGui.IDS_NEED_ASSISTANCE, BuildEnv.SUPPORT_EMAIL);
                    break;

                case LicenseValidity.Expired:
                    MessageShort = CryptoLicenseCsGui.IDS_LICENSE_EXPIRED_SHORT;
                    // Dates are converted to local time and shown in the current culture's long
                    // date format.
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
                    MessageLong = string.Format(CryptoLicenseCsGui.IDS_INVALID_VERSION_LONG, BuildEnv.PRODUCT_NAME);
                    break;

                case LicenseValidity.InvalidBindingKey:
                    MessageShort = CryptoLicenseCsGui.IDS_INVALID_BINDING_SHORT;
                    MessageLong = CryptoLicenseCsGui.IDS_INVALID_BINDING_LONG + "\n" + string.Format(CryptoLicenseCsGui.IDS_NEED_ASSISTANCE, BuildEnv.SUPPORT_EMAIL);
                    break;

                default:
                    MessageShort = CryptoLicenseCsGui.IDS_ENTER_KEY_SHORT;
                    MessageLong = CryptoLicenseCsGui.IDS_ENTER_KEY_LONG + "\n" + string.Format(CryptoLicenseCsGui.IDS_NEED_ASSISTANCE, BuildEnv.SUPPORT_EMAIL);
                    break;
            }
        }

        private void CheckLicenseKey()
        {
            // A null or empty key resets to Undefined and clears the license. Undefined falls to
            // the default case, which does not read License, so clearing it second is harmless.
            if (String.IsNullOrEmpty(m_licenseKey))
            {
                Validity = LicenseValidity.Undefined;
                License = null;
                return;
            }

            // A null result from the verifier is treated as an invalid key. License keeps that
            // null, so the summary is cleared as well.
            License = m_licenseVerifier.Verify(new SignedLicense(m_licenseKey, false));
            if (License == null)
            {
                Validity = LicenseValidity.Invalid;
                return;
            }

            // Only a verified license reaches this point, and AppUtils.GetValidity then decides
            // its final state.
            Validity = AppUtils.GetValidity(License);
        }

        protected override System.Threading.Tasks.Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Setting the key to null does nothing when it is already null, so on the first
            // activation the messages set by the constructor stay in place.
            LicenseKey = null;
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
