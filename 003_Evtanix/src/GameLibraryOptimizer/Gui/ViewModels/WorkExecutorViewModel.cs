/*
 * Wraps an IWorkExecutor so its view can bind to it. The executor is set once in the constructor,
 * and the private setter means nothing outside this class can replace it.
 */
using System.Windows;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Caliburn.Micro;
using Screen = Caliburn.Micro.Screen;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class WorkExecutorViewModel : Screen
    {
        public IWorkExecutor WorkExecutor
        {
            get { return workExecutor; }
            private set
            {
                if (Equals(workExecutor, value))
                    return;
                workExecutor = value;
                NotifyOfPropertyChange("WorkExecutor");
            }
        }
        private IWorkExecutor workExecutor;

        public WorkExecutorViewModel(IWorkExecutor WorkExecutor)
        {
            this.WorkExecutor = WorkExecutor;
        }
    }
}
