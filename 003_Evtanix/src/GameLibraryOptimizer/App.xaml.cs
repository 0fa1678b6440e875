using System.Windows;

namespace Evtanix.GameLibraryOptimizer
{
    /// <summary>
    /// The program's start: its resources create the GuiBootstrapper, which checks the licence and
    /// opens the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
