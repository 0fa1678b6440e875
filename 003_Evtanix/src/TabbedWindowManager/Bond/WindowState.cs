namespace Evtanix.TabbedWindowManager.Bond
{
    /// <summary>State in which a group's window is placed.</summary>
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized,
    }
}
