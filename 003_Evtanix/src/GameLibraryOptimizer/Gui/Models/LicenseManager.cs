/*
 * Decides whether the application is licensed and exposes the details as bindable properties. The
 * constructor first calls SteamLauncherApi.Authenticate. If no Steam launcher is found, it tries
 * the per-user license file and then the per-computer one; otherwise a successful Steam
 * authentication grants a license and a failure shows an error box. Assigning SignedLicense runs
 * ValidateSignedLicense, which clears every field, verifies the signature with the embedded public
 * key and copies values from the license keys; the setter saves the license when verification
 * succeeds. GetTrialLicense fetches a signed license over HTTP and goes through the same setter.
 */
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui;
using Evtanix.SteamLauncher;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class LicenseManager : INotifyPropertyChanged
    {
        public readonly string UserLicenseFilePath = AppUtils.GetAppDataPath(allUsers: true) + BuildEnv.LICENSE_FILE_NAME;
        public readonly string ComputerLicenseFilePath = AppUtils.GetCommonAppDataPath(allUsers: true) + BuildEnv.LICENSE_FILE_NAME;

        /// <summary>
        /// Checks signatures against the public key held in the application resources; a null
        /// result from Verify is treated as an invalid license.
        /// </summary>
        LicenseVerifier m_licenseVerifier = new LicenseVerifier(new PublicKey(Properties.Resources.PublicKey));
        bool _isSteamVersion;
        bool _isLicensed;
        bool _isTrial;
        int _trialDaysLeft;
        string _licenseType;
        int _licenseNumber;
        string _licenseId;
        string _licenseName;
        string _licenseEmail;
        string _licenseInfo;
        SignedLicense m_signedLicense;

        public event PropertyChangedEventHandler PropertyChanged;

        public LicenseManager()
        {
            var status = SteamLauncherApi.Authenticate();
            if (status == SteamLauncherApi.STEAM_LAUNCHER_NOT_FOUND)
            {
                // The user file is tried first and the loop returns on the first file that leaves
                // IsLicensed true, so a valid per-user license wins over the per-computer one.
                foreach (var licenseFile in new string[] { UserLicenseFilePath, ComputerLicenseFilePath })
                {
                    // Any exception from loading or validating a file is dropped, and the next
                    // path is tried.
                    try
                    {
                        SignedLicense = new SignedLicense(licenseFile, FromFile: true);
                    }
                    catch (Exception)
                    {
                    }
                    if (IsLicensed) return;
                }
            }
            else
            {
                IsSteamVersion = true;
                if (status == SteamLauncherApi.STEAM_AUTHENTICATION_SUCCESS)
                {
                    // Reset clears leftover details before the Steam license is described with
                    // fixed values.
                    Reset();
                    IsLicensed = true;
                    LicenseNumber = 1;
                    LicenseInfo = "Steam license";
                }
                else
                {
                    // Any status other than success or launcher-not-found ends here and leaves the
                    // manager unlicensed, while IsSteamVersion stays true.
                    MessageBox.Show(
                        $"Please check that the Steam client is running and that you own {BuildEnv.PRODUCT_NAME}.",
                        $"{BuildEnv.PRODUCT_NAME} could not connect to Steam",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                }
            }
        }

        public bool IsSteamVersion
        {
            get { return _isSteamVersion; }
            private set
            {
                if (_isSteamVersion == value) return;
                _isSteamVersion = value;
                OnPropertyChanged(nameof(IsSteamVersion));
            }
        }

        public bool IsLicensed
        {
            get { return _isLicensed; }
            private set
            {
                if (_isLicensed == value) return;
                _isLicensed = value;
                OnPropertyChanged(nameof(IsLicensed));
            }
        }

        public bool IsTrial
        {
            get { return _isTrial; }
            private set
            {
                if (_isTrial == value) return;
                _isTrial = value;
                OnPropertyChanged(nameof(IsTrial));
            }
        }

        public int TrialDaysLeft
        {
            get { return _trialDaysLeft; }
            private set
            {
                if (_trialDaysLeft == value) return;
                _trialDaysLeft = value;
                OnPropertyChanged(nameof(TrialDaysLeft));
            }
        }

        public string LicenseType
        {
            get { return _licenseType; }
            private set
            {
                if (string.Equals(_licenseType, value)) return;
                _licenseType = value;
                OnPropertyChanged(nameof(LicenseType));
            }
        }

        public int LicenseNumber
        {
            get { return _licenseNumber; }
            private set
            {
                if(_licenseNumber == value) return;
                _licenseNumber = value;
                OnPropertyChanged(nameof(LicenseNumber));
            }
        }

        public string LicenseId
        {
            get { return _licenseId; }
            private set
            {
                if (string.Equals(_licenseId, value)) return;
                _licenseId = value;
                OnPropertyChanged(nameof(LicenseId));
            }
        }

        public string LicenseName
        {
            get { return _licenseName; }
            private set
            {
                if (string.Equals(_licenseName, value)) return;
                _licenseName = value;
                OnPropertyChanged(nameof(LicenseName));
            }
        }

        public string LicenseEmail
        {
            get { return _licenseEmail; }
            private set
            {
                if (string.Equals(_licenseEmail, value)) return;
                _licenseEmail = value;
                OnPropertyChanged(nameof(LicenseEmail));
            }
        }

        public string LicenseInfo
        {
            get { return _licenseInfo; }
            private set
            {
                if (string.Equals(_licenseInfo, value)) return;
                _licenseInfo = value;
                OnPropertyChanged(nameof(LicenseInfo));
            }
        }

        void Reset()
        {
            IsLicensed = false;
            IsTrial = false;
            TrialDaysLeft = 0;
            LicenseType = null;
            LicenseNumber = 0;
            LicenseId = null;
            LicenseName = null;
            LicenseEmail = null;
            LicenseInfo = null;
        }

        public SignedLicense SignedLicense
        {
            get { return m_signedLicense; }
            set
            {
                // Assigning the same object again returns early, so it is neither revalidated nor
                // saved a second time.
                if (Equals(m_signedLicense, value)) return;
                m_signedLicense = value;
                OnPropertyChanged(nameof(SignedLicense));

                // Validation runs after the field is stored because it reads SignedLicense. A true
                // result only means the signature verified, so a license whose validity is not
                // Valid is still saved. Types T and U are saved to the user path; any other type
                // goes to the computer path.
                bool isValid = ValidateSignedLicense();
                if (isValid)
                    m_signedLicense.Save((LicenseType == "T" || LicenseType == "U") ? UserLicenseFilePath : ComputerLicenseFilePath);
            }
        }

        public bool ValidateSignedLicense()
        {
            // Resetting first ensures that details from an earlier license never survive a failed
            // or partial check.
            Reset();
            if (SignedLicense == null)
                return false;

            Evtanix.CryptoLicense.License license = m_licenseVerifier.Verify(SignedLicense);
            if (license == null)
                return false;

            // A valid license defaults LicenseNumber to 1, and NB overrides it when present;
            // int.Parse throws on a non-numeric NB, and the exception leaves this method.
            IsLicensed = AppUtils.GetValidity(license) == LicenseValidity.Valid;
            if (IsLicensed)
                LicenseNumber = 1;

            if (license.ContainsKey("T"))
                LicenseType = license["T"];
            if (license.ContainsKey("NB"))
                LicenseNumber = int.Parse(license["NB"]);
            // N takes precedence; otherwise FN and LN are joined with a space, and with neither
            // present the name stays null.
            if (license.ContainsKey("N"))
                LicenseName = license["N"];
            else if (license.ContainsKey("FN") && license.ContainsKey("LN"))
                LicenseName = license["FN"] + " " + license["LN"];
            if (license.ContainsKey("ID"))
                LicenseId = license["ID"];
            if (license.ContainsKey("M"))
                LicenseEmail = license["M"];
            LicenseInfo = CryptoLicenseUtils.FormatLicenseInfo(license);

            if (LicenseType == "T")
            {
                IsTrial = true;
                // The partial day counts: a ValidityEnd 2.5 days away gives Days 2, plus 1 makes
                // 3, and Math.Max keeps the result at 0 once the end is well past.
                TrialDaysLeft = Math.Max(0, (license.ValidityEnd - DateTime.Now).Days + 1);
            }

            return true;
        }

        public void GetTrialLicense()
        {
            // The plus sign is escaped as %2b so the server does not read it as a space in the
            // query string.
            string licenseUrl = $"{BuildEnv.TRIAL_LICENSE_SERVER_URL}?id={AppUtils.GetUserId().Replace("+", "%2b")}";
            // Setting the property validates the downloaded license and, if it verifies, saves it
            // just like a license loaded from a file.
            SignedLicense = new SignedLicense(HttpGet(licenseUrl), FromFile: false);
        }

        string HttpGet(string Uri)
        {
            // Sends a synchronous GET with the product name and version as the user agent and
            // decodes gzip or deflate responses; exceptions from GetResponse are not caught here.
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Uri);
            request.UserAgent = $"{BuildEnv.PRODUCT_NAME}/{BuildEnv.PRODUCT_VERSION_SHORT}";
            request.AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip;
            using (var response = (System.Net.HttpWebResponse)request.GetResponse())
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
