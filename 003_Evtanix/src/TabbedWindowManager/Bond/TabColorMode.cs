namespace Evtanix.TabbedWindowManager.Bond
{
    /// <summary>Colour of the tab strip (Configurator.TabColorMode* strings).</summary>
    public enum TabColorMode
    {
        None,
        Application,
        Theme,
        Custom,
    }
}
