using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EvsaNia.MouseKey
{
    /// <summary>
    /// Base of the Windows hooks: Start installs HookCallbackProcedure with SetWindowsHookEx for
    /// _hookType, Stop removes it. Low-level hooks are global; others watch the starting thread.
    /// </summary>
    public abstract class GlobalHook
    {
        protected delegate int HookProc(int nCode, int wParam, IntPtr lParam);

        public const int WH_CALLWNDPROC = 4;
        public const int WH_KEYBOARD_LL = 13;
        public const int WH_MOUSE_LL = 14;

        public const int WM_MOVE = 0x0003;
        public const int WM_SIZE = 0x0005;
        public const int WM_CLOSE = 0x0010;
        public const int WM_QUERYOPEN = 0x0013;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_RBUTTONDBLCLK = 0x0206;
        public const int WM_MBUTTONDOWN = 0x0207;
        public const int WM_MBUTTONUP = 0x0208;
        public const int WM_MBUTTONDBLCLK = 0x0209;
        public const int WM_MOUSEWHEEL = 0x020A;

        public const int SIZE_RESTORED = 0;
        public const int SIZE_MINIMIZED = 1;
        public const int SIZE_MAXIMIZED = 2;

        [StructLayout(LayoutKind.Sequential)]
        public struct CWPSTRUCT
        {
            public IntPtr lParam;
            public IntPtr wParam;
            public int message;
            public IntPtr hwnd;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public short x;
            public short y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public short w;
            public short h;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MousePoint
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class KeyboardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class MouseLLHookStruct
        {
            public MousePoint pt;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        protected int _hookType;
        protected IntPtr _handleToHook = IntPtr.Zero;
        // Held so the collector keeps the delegate alive while Windows calls it.
        private HookProc _hookCallback;

        protected abstract int HookCallbackProcedure(int nCode, int wParam, IntPtr lParam);

        public void Start()
        {
            if (_handleToHook != IntPtr.Zero || _hookType == 0)
            {
                return;
            }
            _hookCallback = new HookProc(HookCallbackProcedure);
            bool lowLevel = _hookType == WH_KEYBOARD_LL || _hookType == WH_MOUSE_LL;
            _handleToHook = SetWindowsHookEx(_hookType, _hookCallback,
                Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]), lowLevel ? 0 : AppDomain.GetCurrentThreadId());
        }

        public void Stop()
        {
            if (_handleToHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_handleToHook);
                _handleToHook = IntPtr.Zero;
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll")]
        protected static extern int CallNextHookEx(IntPtr idHook, int nCode, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        protected static extern short GetKeyState(int vKey);
    }
}
