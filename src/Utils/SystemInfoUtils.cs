using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace EvsaNia.Utils
{
    public class AppInfo
    {
        public IntPtr handle { get; set; }
        public string title { get; set; }
    }

    public static class SystemInfoUtils
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// The visible top-level windows that have a title, other than the one given.
        /// </summary>
        public static List<AppInfo> findAllApps(IntPtr handle)
        {
            List<AppInfo> apps = new List<AppInfo>();
            EnumWindows((hWnd, lParam) =>
            {
                StringBuilder title = new StringBuilder(256);
                if (hWnd != handle && IsWindowVisible(hWnd) && GetWindowText(hWnd, title, title.Capacity) > 0)
                {
                    apps.Add(new AppInfo { handle = hWnd, title = title.ToString() });
                }
                return true;
            }, IntPtr.Zero);
            return apps;
        }
    }
}
