/*
 * Ties a mouse hook, a keyboard hook or both to one call and forwards what they capture to the
 * peer. The constructor finds the call's video window among the applications listed for the given
 * handle. It builds the hooks chosen by hookType against that window and subscribes to their
 * events. Start and Stop then act only on the hooks that exist. Each captured event is copied into
 * a bean, turned into JSON by DataJSONUtils and sent through PJSIPFunc for mcall_id.
 */
namespace EvsaNia.MouseKey
{
    using EvsaNia.PJSIP;
    using EvsaNia.Utils;
    using System;
    using System.Collections.Generic;

    public class MouseAndKeyboardHook
    {
        /// <summary>
        /// Selects the hooks: 0 builds both, 1 builds mouse only, 2 builds keyboard only; any other
        /// value builds none, and Start and Stop then do nothing.
        /// </summary>
        public const int MKHOOK_TYPE = 0;
        public const int MHOOK_TYPE = 1;
        public const int KHOOK_TYPE = 2;

        private KeyboardHook keyboardhook;
        private MouseHook mousehook;
        /// <summary>
        /// Set once by the constructor; every mouse or keyboard message is sent for this call id.
        /// </summary>
        public int mcall_id = -1;

        public MouseAndKeyboardHook(int call_id,int hookType, IntPtr handle)
        {
            mcall_id = call_id;
            IntPtr mForegroundWindow = IntPtr.Zero;
            // The hooks compare the foreground window against this handle, so they report only
            // while the video window is in front.
            mForegroundWindow = getWindowHandle(handle);
            if (hookType == MKHOOK_TYPE)
            {
                keyboardhook = new KeyboardHook(mForegroundWindow);
                mousehook = new MouseHook(mForegroundWindow);
                mousehook.MouseEventHandler += new MouseHook.MousEvent(mouseHook_MouseEvent);
                keyboardhook.KeyEventHandler += new KeyboardHook.KeyEvent(keyboardhook_KeyboardEvent);
            }
            else if (hookType == MHOOK_TYPE)
            {
                mousehook = new MouseHook(mForegroundWindow);
                mousehook.MouseEventHandler += new MouseHook.MousEvent(mouseHook_MouseEvent);
            }
            else if (hookType == KHOOK_TYPE)
            {
                keyboardhook = new KeyboardHook(mForegroundWindow);
                keyboardhook.KeyEventHandler += new KeyboardHook.KeyEvent(keyboardhook_KeyboardEvent);
            }
        }

        /// <summary>
        /// Returns the handle of the first listed application whose title exactly equals
        /// PJSIPFunc.CALL_VIDEO_WINDOW, or IntPtr.Zero when none matches.
        /// </summary>
        private IntPtr getWindowHandle(IntPtr handle)
        {
            List<AppInfo> lstAppInfos = SystemInfoUtils.findAllApps(handle);
            for(int i = 0; i < lstAppInfos.Count; i++)
            {
                if (lstAppInfos[i].title == PJSIPFunc.CALL_VIDEO_WINDOW)
                    return lstAppInfos[i].handle;
            }
            return  IntPtr.Zero;
        }

        private void mouseHook_MouseEvent(int buttonType, int eventType, int width, int height, int x, int y, int dwData)
        {
            MouseDateBean mouseDateBean = new MouseDateBean();
            mouseDateBean.button_type = buttonType;
            mouseDateBean.event_type = eventType;
            mouseDateBean.width = width;
            mouseDateBean.height = height;
            mouseDateBean.pos_x = x;
            mouseDateBean.pos_y = y;
            mouseDateBean.dw_data = dwData;
            // A null or empty result means building the JSON failed, and the event is dropped
            // without sending.
            string mouseDataStr = DataJSONUtils.createMouseDataJson(mouseDateBean);
            if (string.IsNullOrEmpty(mouseDataStr))
                return;
            //向对端发送鼠标操作信息
            PJSIPFunc.send_mouse_data(mcall_id, mouseDataStr.Length, mouseDataStr);
        }

        private void keyboardhook_KeyboardEvent(int code, int keyeventType)
        {
            KeyboardDataBean keyboardDataBean = new KeyboardDataBean();
            keyboardDataBean.keyevent_type = keyeventType;
            keyboardDataBean.key_code = code;
            // Empty or null text again means the event is dropped rather than sent.
            string keyboardDataStr = DataJSONUtils.createKeyboardDataJson(keyboardDataBean);
            if (string.IsNullOrEmpty(keyboardDataStr))
                return;
            //向对端发送键盘操作信息
            PJSIPFunc.send_keyboard_data(mcall_id, keyboardDataStr.Length, keyboardDataStr);
        }

        /// <summary>
        /// Only hooks built by the constructor are started; the null checks cover the single-hook
        /// modes.
        /// </summary>
        public void Start()
        {
            if (mousehook != null)
                mousehook.Start();
            if (keyboardhook != null)
                keyboardhook.Start();
        }

        /// <summary>
        /// Stop mirrors Start, so a keyboard-only instance never touches a mouse hook.
        /// </summary>
        public void Stop()
        {
            if (mousehook != null)
                mousehook.Stop();
            if (keyboardhook != null)
                keyboardhook.Stop();
        }
    }
}
