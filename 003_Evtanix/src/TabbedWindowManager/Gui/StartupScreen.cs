namespace Evtanix.TabbedWindowManager.Gui
{
    /// <summary>Screen that the daemon asks for with -s.</summary>
    public enum StartupScreen
    {
        Configuration,
        License,
        TrialOver,
        Welcome,
        About,
    }
}
