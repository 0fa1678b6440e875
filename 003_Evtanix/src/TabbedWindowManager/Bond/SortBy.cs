namespace Evtanix.TabbedWindowManager.Bond
{
    /// <summary>Order of the tabs in a group (Configurator.HotKeySortBy* strings).</summary>
    public enum SortBy
    {
        Nothing,
        CreationTime,
        GroupingTime,
        ProcessName,
        Title,
        Filter,
    }
}
