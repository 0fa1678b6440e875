/*
 * Backs the dialog shown when the trial has ended, titled from a resource string. The user's
 * answer leaves the dialog only as the process exit code: 0 for Continue and 1 for Buy.
 */
using System;
using Caliburn.Micro;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.PInvoke;
using Evtanix.TabbedWindowManager.Gui.Strings;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    internal class TrialOverViewModel : Screen
    {
        //--------------------------------------------------------------------------

        public TrialOverViewModel()
            : base()
        {
            DisplayName = TrialOver.WindowTitle;
        }
        
        //--------------------------------------------------------------------------

        public void Continue()
        {
            // TryClose carries no result, so the exit code is the only record of the choice.
            Environment.ExitCode = 0;
            TryClose();
        }

        public void Buy()
        {
            Environment.ExitCode = 1;
            TryClose();
        }
    }
}
