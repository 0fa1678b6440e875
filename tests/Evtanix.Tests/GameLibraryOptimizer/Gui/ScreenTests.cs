/*
 * Drives the licence screens' view models with a window manager that answers dialogs on demand and
 * a licence manager built by SteamFixture. It checks what the entry screen reports for a refused
 * or an empty key. It also checks that the welcome, trial-over and trial-reminder screens store a
 * key only when the entry dialog is accepted.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui.Strings;
using Evtanix.GameLibraryOptimizer;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Evtanix.GameLibraryOptimizer.Gui.ViewModels;
using Evtanix.Tests.CryptoLicense;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer.Gui
{
    /// <summary>
    /// The licence screens, through their view models: the keys are signed by the tests' own key,
    /// which the program does not know, so every licence here is refused.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>Answers each dialog as the test says, and keeps what it was asked to show.</summary>
        private sealed class AnsweringWindowManager : IWindowManager
        {
            public bool? Answer;
            public readonly List<object> Shown = new List<object>();

            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                // Each model shown is kept, so the test can count how often the entry screen was
                // opened.
                Shown.Add(rootModel);
                return Answer;
            }

            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                Shown.Add(rootModel);
            }
        }

        private static string ForeignKey()
        {
            // A user licence with a full name, formatted as a user would paste it.
            return Keys.Sign(new License { [License.KEY_TYPE] = License.VALUE_TYPE_USER, [License.KEY_FULLNAME] = "Ada" }).FormatedString;
        }

        [Fact]
        public void LicenceEntryRefusesALicenceSignedByAnotherKeyAndAsksAgainForAnEmptyKey()
        {
            var entry = new LicenseEntryViewModel();
            var changes = new List<string>();
            entry.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            // Setting the key validates it at once, and the change of CanContinue is announced to
            // the view.
            entry.LicenseKey = ForeignKey();
            Assert.Equal(LicenseValidity.Invalid, entry.Validity);
            Assert.Equal(CryptoLicenseCsGui.IDS_INVALID_KEY_SHORT, entry.MessageShort);
            Assert.Contains(BuildEnv.SUPPORT_EMAIL, entry.MessageLong);
            Assert.True(string.IsNullOrEmpty(entry.LicenseInfo));
            Assert.False(entry.CanContinue);
            Assert.Contains(nameof(entry.CanContinue), changes);

            // An empty key is not judged invalid: it is Undefined, and the screen asks for a key.
            entry.LicenseKey = "";
            Assert.Equal(LicenseValidity.Undefined, entry.Validity);
            Assert.Equal(CryptoLicenseCsGui.IDS_ENTER_KEY_SHORT, entry.MessageShort);
            Assert.False(entry.CanContinue);
        }

        [Fact]
        public void LicenceScreensTakeTheKeyOnlyFromAnAcceptedEntryAndTheLicenceCheckStillDecides()
        {
            var manager = SteamFixture.MakeLicenseManager();
            var entry = new LicenseEntryViewModel { LicenseKey = ForeignKey() };
            var windows = new AnsweringWindowManager();
            var welcome = new WelcomeViewModel(windows, entry, manager);
            // Until a choice is made, the welcome screen cannot continue.
            Assert.False(welcome.CanContinue);
            welcome.Choice = LicenseChoice.Register;
            // The exit code is kept and put back at the end, so a screen that sets it does not
            // leak it into the test run.
            int exitCode = Environment.ExitCode;

            foreach (var screen in new Action[] { welcome.Continue, new TrialOverViewModel(manager, windows, entry).Activate, new TrialReminderViewModel(manager, windows, entry).Activate })
            {
                manager.SignedLicense = null;
                // A refused dialog must leave the manager without a signed licence.
                windows.Answer = false;
                screen();
                Assert.Null(manager.SignedLicense);

                windows.Answer = true;
                screen();
                // An accepted dialog stores the entry's key as is; the licence check still refuses
                // it, so the program is neither licensed nor on trial.
                Assert.Equal(new SignedLicense(entry.LicenseKey).String, manager.SignedLicense.String);
                Assert.False(manager.IsLicensed);
                Assert.False(manager.IsTrial);
            }
            // Three screens, each showing the entry twice: six.
            Assert.Equal(6, windows.Shown.FindAll(x => x == entry).Count);
            Environment.ExitCode = exitCode;
        }
    }
}
