using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using System;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    /// <summary>
    /// The advice panel of the main window: the advisor's active and ignored advices, each with its
    /// action, ignore and snooze buttons.
    /// </summary>
    class AdvisorViewModel : Screen
    {
        public AdvisorViewModel(Advisor Advisor)
        {
            this.Advisor = Advisor;
        }

        public Advisor Advisor
        {
            get { return Advisor_; }
            private set
            {
                if (Object.Equals(Advisor_, value))
                    return;
                Advisor_ = value;
                NotifyOfPropertyChange(nameof(Advisor));
            }
        }
        private Advisor Advisor_;
    }
}
