using System.Windows;

namespace Evtanix.TabbedWindowManager
{
    /// <summary>
    /// The program's start: its resources create the GuiBootstrapper, which opens the screen that
    /// the daemon asks for.
    /// </summary>
    public partial class App : Application
    {
    }
}
