// Stands in for the outside library wy.malTask.Client (not available here): flashing a window's
// taskbar entry and telling whether a window is shown as a dialog.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace wy.malTask.Client
{
    public static class WindowBlinker
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        private static void flash(Window window, uint flags, uint count)
        {
            FLASHWINFO info = new FLASHWINFO();
            info.cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO));
            info.hwnd = new WindowInteropHelper(window).Handle;
            info.dwFlags = flags;
            info.uCount = count;
            FlashWindowEx(ref info);
        }

        /// <summary>Flashes until the window comes to the foreground.</summary>
        public static void Blink(Window window)
        {
            flash(window, FLASHW_ALL | FLASHW_TIMERNOFG, uint.MaxValue);
        }

        public static void FlashWindow(this Window window, uint count)
        {
            flash(window, FLASHW_ALL, count);
        }

        public static bool IsModal(this Window window)
        {
            return (bool)typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }
    }
}
