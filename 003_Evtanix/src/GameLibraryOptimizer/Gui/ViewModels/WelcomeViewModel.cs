using System;
using Caliburn.Micro;
using Evtanix.CryptoLicense;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Screen = Caliburn.Micro.Screen;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{

    /// <summary>
    /// Asks for a licence choice: register a key or begin a trial. Continue stays disabled until a
    /// choice other than Undefined is made.
    /// </summary>
    class WelcomeViewModel : Screen
    {
        LicenseChoice choice = LicenseChoice.Undefined;

        public LicenseChoice Choice
        {
            get { return choice; }
            set
            {
                if (choice == value)
                    return;
                choice = value;

                // CanContinue is derived from Choice, so its change is raised here for
                // Caliburn.Micro to re-check the Continue guard.
                NotifyOfPropertyChange("CanContinue");
                NotifyOfPropertyChange("Choice");
            }
        }

        IWindowManager _windowManager;
        LicenseEntryViewModel _licenseEntryViewModel;
        LicenseManager _licenseManager;

        public WelcomeViewModel(IWindowManager WindowManager, LicenseEntryViewModel LicenseEntryViewModel, LicenseManager LicenseManager)
        {
            _windowManager = WindowManager;
            _licenseEntryViewModel = LicenseEntryViewModel;
            _licenseManager = LicenseManager;
        }

        public bool CanContinue { get { return Choice != LicenseChoice.Undefined; } }

        public void Continue()
        {
            // The exit code is set before the outcome is known. A cancelled key entry still leaves
            // the Register value in it, and whatever reads the code depends on the LicenseChoice
            // numbers.
            Environment.ExitCode = (int)Choice;
            switch (Choice)
            {
                case LicenseChoice.Register:
                    var result = _windowManager.ShowDialog(_licenseEntryViewModel);
                    // On a cancelled key entry the screen stays open so a different choice can be
                    // made.
                    if (result == true)
                    {
                        _licenseManager.SignedLicense = new SignedLicense(_licenseEntryViewModel.LicenseKey);
                        TryCloseAsync(true);
                    }
                    break;
                case LicenseChoice.BeginTrial:
                    _licenseManager.GetTrialLicense();
                    TryCloseAsync(true);
                    break;
                // Undefined is normally blocked by the CanContinue guard. Any other value does nothing
                // and leaves the screen open.
                default:
                    break;
            }
        }
    }
}
