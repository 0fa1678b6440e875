/*
 * Lets the user pick a FeatureMode on the welcome screen and returns it as the process exit code,
 * the enum's numeric value, when Continue closes the screen. Continue is guarded by CanContinue,
 * which is false while the choice is Unlicensed.
 */
using System;
using Caliburn.Micro;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.PInvoke;
using Evtanix.TabbedWindowManager.Gui.Strings;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    internal class WelcomeViewModel : Screen
    {
        //--------------------------------------------------------------------------

        public FeatureMode Choice
        {
            get { return m_Choice; }
            set
            {
                if (m_Choice == value)
                    return;

                m_Choice = value;
                // CanContinue is derived from Choice, so every change of Choice raises it as well,
                // which keeps the Continue button in step with the selection.
                NotifyOfPropertyChange(() => CanContinue);
                NotifyOfPropertyChange(() => Choice);
            }
        }
        private FeatureMode m_Choice;

        //-------------------------------------------------

        public bool CanContinue
        {
            get { return Choice != FeatureMode.Unlicensed; }
        }

        //-------------------------------------------------

        public void Continue()
        {
            Environment.ExitCode = (int)Choice;
            TryClose();
        }

        //--------------------------------------------------------------------------
    }
}
