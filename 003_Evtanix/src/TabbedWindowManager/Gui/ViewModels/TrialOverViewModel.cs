using Caliburn.Micro;
using Evtanix.TabbedWindowManager.Gui.Types;
using System;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    class TrialOverViewModel : Screen
    {
        public TrialOverViewModel()
        {
            DisplayName = Strings.TrialOver.WindowTitle;
        }

        public string AppName
        {
            get { return "TidyTabs"; }
        }

        /// <summary>
        /// Close with the continue exit code.
        /// </summary>
        public void Continue()
        {
            // The chosen State becomes the process exit code, so whatever reads it can tell
            // Continue from BuyAndQuit.
            System.Environment.ExitCode = (int)State.Continue;
            TryCloseAsync(null);
        }

        /// <summary>
        /// Close with the buy-and-quit exit code.
        /// </summary>
        public void Buy()
        {
            System.Environment.ExitCode = (int)State.BuyAndQuit;
            TryCloseAsync(null);
        }
    }
}
