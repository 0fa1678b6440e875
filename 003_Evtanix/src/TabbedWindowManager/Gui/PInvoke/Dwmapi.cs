using System;
using System.Runtime.InteropServices;

namespace Evtanix.TabbedWindowManager.Gui.PInvoke
{
    internal static class Dwmapi
    {
        public enum DWMWINDOWATTRIBUTE
        {
            ExtendedFrameBounds = 9,
        }

        /// <summary>
        /// Returns an HRESULT, 0 on success; cbAttribute must be the size of a RECT, 16 bytes.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmGetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE dwAttribute, out User32.RECT pvAttribute, int cbAttribute);
    }
}
