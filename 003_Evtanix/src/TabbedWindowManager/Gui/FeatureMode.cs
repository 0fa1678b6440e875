namespace Evtanix.TabbedWindowManager.Gui
{
    /// <summary>Edition the daemon runs (-f); the welcome screen returns the chosen one as exit code.</summary>
    public enum FeatureMode
    {
        NONE = 0,
        BASIC,
        TRIAL,
    }
}
