namespace Evtanix.TabbedWindowManager.Gui.PInvoke
{
    internal static class Constants
    {
        /// <summary>
        /// Broadcast to every top-level window (the daemon's included) once the settings file is
        /// written. A registered message, as a broadcast needs, under a name this program and the
        /// daemon share.
        /// </summary>
        public static readonly uint WM_CONF_UPDATED = User32.RegisterWindowMessage("TidyTabs.WM_CONF_UPDATED");
    }
}
