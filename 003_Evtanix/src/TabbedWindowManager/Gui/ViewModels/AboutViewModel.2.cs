/*
 * Backs the about dialog. It lets only one copy stay open at a time by holding a named mutex, and
 * it shows license details only when a signed license file verifies and passes its date and
 * version checks. The constructor takes the mutex without waiting and throws if another thread or
 * process holds it. OnDeactivate releases the mutex when the screen closes. Licensed and
 * LicenseInfo raise change notifications only when their values really change.
 */
using System;
using System.Threading;
using Caliburn.Micro;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.PInvoke;
using Evtanix.TabbedWindowManager.Gui.Strings;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    internal class AboutViewModel : Screen
    {
        //--------------------------------------------------------------------------

        public bool Licensed
        {
            get
            {
                return m_Licensed;
            }
            private set
            {
                // Unchanged values return early, so bindings are not refreshed for nothing.
                if (m_Licensed == value)
                    return;

                m_Licensed = value;
                NotifyOfPropertyChange(() => Licensed);
            }
        }

        //-------------------------------------------------

        public string LicenseInfo
        {
            get
            {
                return m_LicenseInfo;
            }
            private set
            {
                // Ordinal comparison means identical text raises no notification, while a change
                // in letter case does.
                if (string.Equals(m_LicenseInfo, value, StringComparison.Ordinal))
                    return;

                m_LicenseInfo = value;
                NotifyOfPropertyChange(() => LicenseInfo);
            }
        }

        //--------------------------------------------------------------------------

        public AboutViewModel()
        {
            // is another instance already running?
            bool hasMutex = m_mutex.WaitOne(0);
            // WaitOne(0) returns at once; false means the mutex has another owner.
            if (!hasMutex)
            { 
                // Another instance has already signalled that it launched the about screen
                throw new Exception("An instance of " + this.GetType().FullName + " already exists in the system");
            }

            // A missing or unreadable license file, or a failed verification, ends in the empty
            // catch. Licensed then stays false and LicenseInfo stays null.
            try
            { 
                LicenseVerifier verifier = new LicenseVerifier(new PublicKey(Properties.Resources.PublicKey));
                var license = verifier.Verify(new SignedLicense(AppUtils.GetCommonAppDataPath(false) + @"TidyTabs.cle", true));
                // All three conditions must hold: a null license, a date outside its validity or a
                // version that fails the check each leave the unlicensed defaults.
                if (license != null && license.CheckDateValidity(DateTime.Now) == ValidityCheckResult.Valid && license.CheckVersionValidity("1.18.2") == ValidityCheckResult.Valid)
                {

                    LicenseInfo = CryptoLicenseUtils.FormatLicenseInfo(license);
                    Licensed = true;
                }

            }
            catch { }
        }

        //--------------------------------------------------------------------------

        public void Ok()
        {
            TryClose();
        }

        /// <summary>
        /// Only a real close gives up the mutex; a deactivation that keeps the screen alive keeps
        /// ownership.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            // A closed about box lets another one open.
            if (close)
                m_mutex.ReleaseMutex();
        }

        //-------------------------------------------------------------------

        #region Fields

        private bool m_Licensed = false;
        private string m_LicenseInfo;

        // resource to prevent that we launch more than instance of about being displayed
        Mutex m_mutex = new Mutex(false, typeof(AboutViewModel).FullName + ".Mutex");

        #endregion Fields

        //-------------------------------------------------------------------
    }
}
