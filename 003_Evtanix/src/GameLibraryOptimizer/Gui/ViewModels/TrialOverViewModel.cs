/*
 * Screen shown when the trial has ended. Buy opens the purchase address in the system's default
 * handler. Activate runs the shared licence-entry dialog and, on success, installs the entered key
 * as the signed licence and closes. No method here closes the screen without a confirmed
 * activation.
 */
using System.Windows;
using System.Diagnostics;
using Evtanix.CryptoLicense;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Caliburn.Micro;
using Screen = Caliburn.Micro.Screen;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class TrialOverViewModel : Screen
    {
        LicenseEntryViewModel _licenseEntryViewModel;
        IWindowManager _windowManager;

        public LicenseManager LicenseManager
        {
            get { return licenseManager; }
            private set
            {
                if (Equals(licenseManager, value))
                    return;
                licenseManager = value;
                NotifyOfPropertyChange("LicenseManager");
            }
        }
        private LicenseManager licenseManager;


        public TrialOverViewModel(LicenseManager LicenseManager, IWindowManager WindowManager, LicenseEntryViewModel LicenseEntryViewModel)
        {
            this.LicenseManager = LicenseManager;
            this._windowManager = WindowManager;
            this._licenseEntryViewModel = LicenseEntryViewModel;
        }

        public void Buy()
        {
            Process.Start(new ProcessStartInfo(BuildEnv.BUY_URL) { UseShellExecute = true });
        }
        public void Activate()
        {
            // The same LicenseEntryViewModel instance is shown and then read, so LicenseKey holds
            // what was just entered. A false or null result leaves this screen open.
            var result = this._windowManager.ShowDialog(_licenseEntryViewModel);
            if (result == true)
            {
                LicenseManager.SignedLicense = new SignedLicense(_licenseEntryViewModel.LicenseKey);
                TryCloseAsync();
            }
        }
    }
}
