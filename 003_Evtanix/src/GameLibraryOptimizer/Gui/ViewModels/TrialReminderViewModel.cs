/*
 * Trial reminder screen offering the same Buy and Activate actions as the trial-over screen, plus
 * Continue, which closes without changing the licence. Activate opens the shared licence-entry
 * dialog. Only when that dialog returns true does it build a SignedLicense from the entered key,
 * assign it to the licence manager and close.
 */
using System.Windows;
using System.Diagnostics;
using Evtanix.CryptoLicense;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Screen = Caliburn.Micro.Screen;
using Caliburn.Micro;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class TrialReminderViewModel : Screen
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


        public TrialReminderViewModel(LicenseManager LicenseManager, IWindowManager WindowManager, LicenseEntryViewModel LicenseEntryViewModel)
        {
            this.LicenseManager = LicenseManager;
            this._windowManager = WindowManager;
            this._licenseEntryViewModel = LicenseEntryViewModel;
        }
        public void Buy()
        {
            // UseShellExecute lets the address open in the system's default handler instead of
            // being run as an executable.
            Process.Start(new ProcessStartInfo(BuildEnv.BUY_URL) { UseShellExecute = true });
        }
        public void Activate()
        {
            var result = this._windowManager.ShowDialog(_licenseEntryViewModel);
            if (result == true)
            {
                LicenseManager.SignedLicense = new SignedLicense(_licenseEntryViewModel.LicenseKey);
                TryCloseAsync();
            }
        }
        public void Continue()
        {
            TryCloseAsync();
        }
    }
}
