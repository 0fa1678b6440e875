namespace Evtanix.TabbedWindowManager.Gui
{
    /// <summary>Verdict of the licence entry screen on the key as typed.</summary>
    public enum LicenseValidity
    {
        Undefined,
        Valid,
        Invalid,
        Expired,
        NotYetActive,
        Revoked,
        VersionNotSupported,
        InvalidBindingKey,
    }
}
