using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using EvsaNia.Contacts;
using EvsaNia.Meeting;
using EvsaNia.Messages;
using EvsaNia.MouseKey;
using EvsaNia.PJSIP;
using EvsaNia.SqliteHelpers;
using EvsaNia.Utils;
using EvsaNia.Widgets;

namespace EvsaNia.Call
{
    /// <summary>
    /// In-call window: one row per call of CylanexConfig's multi-call list with its state and duration.
    /// Closing it hangs up every call of the list.
    /// </summary>
    public partial class MultiCallScreen : Window, MeetingItem.MultiClickListener
    {
        private const string TAG = "[CYLANEX]MultiCallScreen:";

        private int mCallId = -1;
        private DispatcherTimer mCallTimer;
        private MonitorControlWindow mMonitorControlWindow;

        public MultiCallScreen(int call_id, string opposite_user_id, bool isIncoming, bool has_video, bool is_alarm)
        {
            InitializeComponent();
            CylanexConstants.showLog(TAG, "call_id=" + call_id + ", opposite=" + opposite_user_id + ", incoming=" + isIncoming + ", video=" + has_video + ", alarm=" + is_alarm);
            resetMultiCallView(call_id);
            mCallTimer = new DispatcherTimer();
            mCallTimer.Interval = TimeSpan.FromSeconds(1);
            mCallTimer.Tick += (s, e) => updateCallTime();
            mCallTimer.Start();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // top right, so that MonitorControlWindow opens right under it
            Top = 0;
            Left = SystemParameters.PrimaryScreenWidth - Width - 10;
            SystemSleepUtils.PreventSleep(true);
        }

        public void resetMultiCallView(int callId)
        {
            if (callId != mCallId) RecordToggleButton.IsChecked = false;
            mCallId = callId;
            CallListPanel.Children.Clear();
            List<MultiCallInfo> list = CylanexConfig.getMultiCallInfoList();
            if (list != null)
            {
                foreach (MultiCallInfo info in list)
                {
                    DockPanel row = new DockPanel();
                    TextBlock stateText = new TextBlock();
                    stateText.Tag = info;
                    stateText.VerticalAlignment = VerticalAlignment.Center;
                    DockPanel.SetDock(stateText, Dock.Right);
                    row.Children.Add(stateText);
                    row.Children.Add(new MeetingItem(this, info, this));
                    CallListPanel.Children.Add(row);
                }
            }
            Title = CylanexConfig.getAllMultiCallDisplayName();
            updateCallTime();
        }

        private void updateCallTime()
        {
            foreach (DockPanel row in CallListPanel.Children)
            {
                TextBlock stateText = (TextBlock)row.Children[0];
                MultiCallInfo info = (MultiCallInfo)stateText.Tag;
                stateText.Text = info.start_time > 0
                    ? SecondsConvertToString.ConvertToString((DateTime.Now.ToFileTime() - info.start_time) / 10000000)
                    : TryFindResource("connecting") as string;
            }
        }

        public void updateCallState(int callId, string state, string sipCallId)
        {
            CylanexConstants.showLog(TAG, "updateCallState callId=" + callId + ", state=" + state);
            MultiCallInfo info = CylanexConfig.getMultiCallInfoByCallId(callId);
            if (info == null) return;
            CylanexConfig.updateMultiCallInfoByCallId(callId, state, sipCallId);
            if (state.Equals(CallState.CALL_STATE_CONFIRMED))
            {
                if (info.start_time == 0) CylanexConfig.updateMultiCallInfoByCallId(callId, DateTime.Now.ToFileTime());
                if (info.is_remote_monitor && mMonitorControlWindow == null)
                {
                    mMonitorControlWindow = new MonitorControlWindow(Top + ActualHeight, info.opposite_user_id);
                    mMonitorControlWindow.Show();
                }
            }
            else if (state.Equals(CallState.CALL_STATE_DISCONNECTED))
            {
                CylanexConfig.removeMouseAndKeyboardHook(callId);
                CylanexConfig.removeCallInfoByCallId(callId);
                addMessageItem(CylanexConfig.getCurrentUserId(), info);
                if (info.is_remote_monitor) closeMonitorControlWindow();
                List<MultiCallInfo> list = CylanexConfig.getMultiCallInfoList();
                if (list == null || list.Count == 0)
                {
                    Close();
                    return;
                }
                resetMultiCallView(callId == mCallId ? list[0].call_id : mCallId);
            }
            updateCallTime();
        }

        public void hangupMuitiCallByCallId(int callId)
        {
            MultiCallInfo info = CylanexConfig.getMultiCallInfoByCallId(callId);
            if (info == null || info.is_finishCall) return;
            CylanexConstants.showLog(TAG, "hangup callId=" + callId);
            info.is_finishCall = true;
            PriorityQueue.push(new PJSIPMsg(callId, (int)CallControlCmdType.CONTROL_CMD_TYPE_CALL_END));
        }

        public void hangupMultiCall(MultiCallScreen screen, int call_id, long start_time)
        {
            hangupMuitiCallByCallId(call_id);
        }

        private void CallHangupButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RecordToggleButton_Click(object sender, RoutedEventArgs e)
        {
            MultiCallInfo info = CylanexConfig.getMultiCallInfoByCallId(mCallId);
            if (info == null || string.IsNullOrEmpty(info.sip_call_id))
            {
                RecordToggleButton.IsChecked = false;
                return;
            }
            bool start = RecordToggleButton.IsChecked == true;
            Func<string, string, bool> toggle = CallControlAPI.callToggle;
            toggle.BeginInvoke(info.sip_call_id,
                start ? CallControlAPI.CALL_TOGGLE_ACTION_RECORD_START : CallControlAPI.CALL_TOGGLE_ACTION_RECORD_STOP,
                asyncResult =>
                {
                    if (!toggle.EndInvoke(asyncResult))
                        Dispatcher.BeginInvoke(new Action(() => RecordToggleButton.IsChecked = !start));
                }, null);
        }

        /// <summary>
        /// The peer asks to take (value1 1) or to give back (0) control of this computer; the user decides.
        /// </summary>
        public void onRemoteControlReq_ACK(int callId, int value1, int value2)
        {
            CylanexConstants.showLog(TAG, "onRemoteControlReq_ACK callId=" + callId + ", " + value1 + ", " + value2);
            int accept = 1;
            if (value1 == 1)
            {
                MessageBoxResult result = MessageBoxUI.Show(TryFindResource("remote_control_request") as string, MessageBoxCaption.Notify, MessageBoxButton.OKCancel);
                accept = result == MessageBoxResult.OK ? 1 : 0;
            }
            PJSIPFunc.send_remote_control_response(callId, value1, accept);
        }

        /// <summary>
        /// The peer answered a control request: while it grants control, mouse and keyboard on its video go to it.
        /// </summary>
        public void onRemoteControlRsp_ACK(int callId, int value1, int value2)
        {
            CylanexConstants.showLog(TAG, "onRemoteControlRsp_ACK callId=" + callId + ", " + value1 + ", " + value2);
            CylanexConfig.removeMouseAndKeyboardHook(callId);
            if (value1 == 1 && value2 == 1)
            {
                MouseAndKeyboardHook hook = new MouseAndKeyboardHook(callId, MouseAndKeyboardHook.MKHOOK_TYPE, new WindowInteropHelper(this).Handle);
                hook.Start();
                CylanexConfig.addNewMouseAndKeyboardHook(hook);
            }
        }

        /// <summary>
        /// The call history row of an ended call: incoming or outgoing, voice or video, with its duration.
        /// </summary>
        internal static void addMessageItem(string userId, MultiCallInfo info)
        {
            MessageBean messageItem = new MessageBean();
            messageItem.message_state = info.isIncoming ? SQLiteHelperUtils.MessageTable.STATE_RECEIVED : SQLiteHelperUtils.MessageTable.STATE_SENT;
            messageItem.message_type = info.isIncoming ? (info.has_video ? MessageType.MSG_VIDEO_CALL_IN : MessageType.MSG_VOICE_CALL_IN)
                : (info.has_video ? MessageType.MSG_VIDEO_CALL_OUT : MessageType.MSG_VOICE_CALL_OUT);
            CompanyUser user = ContactsDAO.getCompanyUserByUserId(userId, info.opposite_user_id);
            messageItem.opposite_user_id = info.opposite_user_id;
            messageItem.opposite_user_name = user != null ? user.display_name : info.opposite_user_id;
            messageItem.opposite_head_image = user != null ? user.head_image : "";
            messageItem.attach_name = "";
            messageItem.has_read = 1;
            messageItem.has_video = info.has_video ? 1 : 0;
            messageItem.create_time = MessageUtils.getNetDatetime();
            messageItem.message_content = SecondsConvertToString.ConvertToString(info.start_time > 0 ? (messageItem.create_time - info.start_time) / 10000000 : 0);
            messageItem.message_id = messageItem.create_time.ToString();
            MessageDAO.addMessageItem(userId, messageItem);
        }

        private void closeMonitorControlWindow()
        {
            if (mMonitorControlWindow == null) return;
            mMonitorControlWindow.Close();
            mMonitorControlWindow = null;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CylanexConstants.showLog(TAG, "Window_Closing...");
            mCallTimer.Stop();
            List<MultiCallInfo> list = CylanexConfig.getMultiCallInfoList();
            if (list != null)
            {
                foreach (MultiCallInfo info in list)
                {
                    hangupMuitiCallByCallId(info.call_id);
                    CylanexConfig.removeMouseAndKeyboardHook(info.call_id);
                    addMessageItem(CylanexConfig.getCurrentUserId(), info);
                }
            }
            CylanexConfig.clearMultiCallInfo();
            closeMonitorControlWindow();
            SystemSleepUtils.RestoreSleep();
            CylanexConfig.mMultiCallScreen = null;
        }
    }
}
