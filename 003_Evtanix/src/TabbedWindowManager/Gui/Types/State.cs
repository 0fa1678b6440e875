namespace Evtanix.TabbedWindowManager.Gui.Types
{
    /// <summary>Exit code of the trial-over screen.</summary>
    public enum State
    {
        Continue = 0,
        BuyAndQuit = 1,
    }
}
