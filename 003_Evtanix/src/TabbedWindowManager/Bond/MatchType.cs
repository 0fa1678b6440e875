namespace Evtanix.TabbedWindowManager.Bond
{
    /// <summary>How a rule's field is compared with a window's.</summary>
    public enum MatchType
    {
        Equals,
        MatchesRegex,
        DoesNotMatchRegex,
    }
}
