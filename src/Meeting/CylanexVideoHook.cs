/*
 * Watches the messages sent to one native video window and hands its move, resize, minimize,
 * maximize, restore-query and close notifications to six assigned delegates. The constructor sets
 * the hook type to WH_CALLWNDPROC and captures the target window handle. HookCallbackProcedure,
 * overriding GlobalHook's callback, decodes each message's CWPSTRUCT, ignores other windows, and
 * dispatches on the message id. Every message, matched or not, is passed on to the next hook.
 */
using EvsaNia.MouseKey;
using System;
using System.Runtime.InteropServices;

namespace EvsaNia.Meeting
{
    class CylanexVideoHook : GlobalHook
    {
        /// <summary>
        /// Each delegate is invoked directly with no null check, so all six must be assigned before
        /// messages for the video window start arriving.
        /// </summary>
        public MoveEvent MoveEventHandler;
        public SizeEvent SizeEventHandler;
        public MinimizedEvent MinimizedEventHandler;
        public MaximizedEvent MaximizedEventHandler;
        public QueryOpenEvent QueryOpenEventHandler;
        public CloseEvent CloseEventHandler;

        /// <summary>
        /// Taken once in the constructor; messages are matched only against this handle, so a
        /// window created later under a different handle is not followed.
        /// </summary>
        IntPtr destHwnd = IntPtr.Zero;

        public CylanexVideoHook()
        {
            _hookType = WH_CALLWNDPROC;
            destHwnd = PJSIPFunc.get_video_windows_hwnd();
        }

        protected override int HookCallbackProcedure(int nCode, int wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                // With WH_CALLWNDPROC, lParam points to a CWPSTRUCT describing the message about
                // to reach the window procedure; it is copied into a managed struct before it is
                // read.
                CWPSTRUCT m = (CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPSTRUCT));
                if (destHwnd == m.hwnd)
                {
                    switch (m.message)
                    {
                        case WM_MOVE:
                            {
                                long lp = m.lParam.ToInt64();
                                // x is the low word and y the high word, each cast to short so
                                // positions left of or above the origin stay negative; for example
                                // lParam 0xFFF60064 gives x 100 and y -10.
                                MoveEventHandler(unchecked((short)(lp & 0xFFFF)), unchecked((short)((lp >> 16) & 0xFFFF)));
                            }
                            break;
                        case WM_SIZE:
                            {
                                int type = m.wParam.ToInt32();
                                // wParam gives the kind of resize; only SIZE_RESTORED passes on
                                // the new client width and height, taken from lParam the same way
                                // as WM_MOVE, and kinds other than the three checked here are
                                // ignored.
                                if (type == SIZE_RESTORED)
                                {
                                    long lp = m.lParam.ToInt64();
                                    SizeEventHandler(unchecked((short)(lp & 0xFFFF)), unchecked((short)((lp >> 16) & 0xFFFF)));
                                }
                                else if (type == SIZE_MINIMIZED)
                                {
                                    MinimizedEventHandler();
                                }
                                else if (type == SIZE_MAXIMIZED)
                                {
                                    MaximizedEventHandler();
                                }
                            }
                            break;
                        // WM_QUERYOPEN is sent when a minimized window is about to be restored;
                        // the delegate returns nothing, so it cannot block the restore.
                        case WM_QUERYOPEN:
                            QueryOpenEventHandler();
                            break;
                        case WM_CLOSE:
                            CloseEventHandler();
                            break;
                    }
                }
            }
            // Runs for every message, including nCode below zero and other windows, so later hooks
            // in the chain keep receiving them; their result becomes this hook's result.
            return CallNextHookEx(_handleToHook, nCode, wParam, lParam);
        }

        #region Define Event
        /// <summary>
        /// 窗口Close事件定义  
        /// </summary>
        public delegate void CloseEvent();

        /// <summary>
        /// 窗口Maximized事件定义  
        /// </summary>
        public delegate void MaximizedEvent();

        /// <summary>
        /// 窗口Minimized事件定义  
        /// </summary>
        public delegate void MinimizedEvent();

        /// <summary>
        /// 窗口Move事件定义  
        /// </summary>
        /// <param name="x">传入X坐标</param> 
        /// <param name="y">传入Y坐标</param>  
        public delegate void MoveEvent(short x, short y);

        /// <summary>
        /// 窗口QueryOpen事件定义  
        /// </summary>
        public delegate void QueryOpenEvent();

        /// <summary>
        /// 窗口Size事件定义  
        /// </summary>
        /// <param name="w">传入宽度</param> 
        /// <param name="h">传入高度</param>  
        public delegate void SizeEvent(short w, short h);

        #endregion
    }
}
