using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using EvsaNia.Call;
using EvsaNia.PJSIP;
using EvsaNia.Settings;
using EvsaNia.Sockets;
using EvsaNia.Utils;
using EvsaNia.Widgets;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// Meeting window. The host's computer takes the participants' meeting calls (one row each of
    /// CylanexConfig's meeting call list); a guest has one call, to the host. The member list comes from
    /// the meeting's join info. Closing it hangs up every meeting call and, for the host, stops the meeting.
    /// </summary>
    public partial class MeetingCallScreen : Window, MeetingItem.MeetingClickListener
    {
        private const string TAG = "[CYLANEX]MeetingCallScreen:";
        // in the order of the resolution settings
        private static readonly string[] RESOLUTIONS = { MeetingAPI.MEETING_HOST_RESOLUTION_QVGA, MeetingAPI.MEETING_HOST_RESOLUTION_VGA,
            MeetingAPI.MEETING_HOST_RESOLUTION_720P, MeetingAPI.MEETING_HOST_RESOLUTION_1080P };

        private string mUserId;
        private string mMeetingKey;
        private string mGroupUUID;
        private string mHostNumber;
        private bool mIsHost;
        private bool mHasVideo;
        private bool mTemporary;
        private int mUnreadCount;
        private DrawWindow mDrawWindow;
        private MeetingGroupChatWindow mGroupChatWindow;

        public MeetingCallScreen(string meetingkey, bool isHost, bool hasvideo, string displayName)
            : this(meetingkey, isHost, -1, hasvideo, false, displayName, "")
        {
        }

        public MeetingCallScreen(string meetingkey, bool isHost, int callId, bool hasvideo, bool temporary, string displayName, string groupUUID)
        {
            InitializeComponent();
            CylanexConstants.showLog(TAG, "meetingkey=" + meetingkey + ", host=" + isHost + ", call_id=" + callId + ", video=" + hasvideo + ", temporary=" + temporary);
            mUserId = CylanexConfig.getCurrentUserId();
            mMeetingKey = meetingkey;
            mIsHost = isHost;
            mHasVideo = hasvideo;
            mTemporary = temporary;
            mGroupUUID = groupUUID;
            mHostNumber = isHost ? mUserId : "";

            CylanexConfig.setInMeetingKey(meetingkey);
            CylanexConfig.closeMeetingInviteScreen(meetingkey);
            if (isHost)
            {
                MeetingBean bean = new MeetingBean();
                bean.in_meeting_type = 2;
                bean.meeting_key = meetingkey;
                bean.display_name = displayName;
                MeetingDAO.addMeetingItem(mUserId, bean);
            }

            Title = meetingkey;
            MeetingKeyTextBlock.Text = meetingkey;
            DrawButton.Visibility = hasvideo ? Visibility.Visible : Visibility.Collapsed;
            resetMeetingCallView();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SystemSleepUtils.PreventSleep(true);
            string server = CylanexConfig.getDomainBean().new_php_restapi;
            Action work = () =>
            {
                if (mIsHost && !startMeeting(server))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBoxUI.Show(TryFindResource("meeting_start_failed") as string, MessageBoxCaption.Warning);
                        Close();
                    }));
                    return;
                }
                loadMembers(server);
            };
            work.BeginInvoke(null, null);
        }

        /// <summary>
        /// A meeting already started (on another device, or before a restart) is joined as it is;
        /// otherwise a chat group is made for it and the meeting is started with it.
        /// </summary>
        private bool startMeeting(string server)
        {
            if (MeetingAPI.getMeetingStatus(server, mMeetingKey) == MeetingAPI.MEETING_START) return true;

            GroupBean group = WebSocketsAPI.AddGroup(GroupJSONUtil.createAddGroupJSON(mMeetingKey, new List<string> { mUserId }));
            string groupUUID = group != null ? group.uuid : "";
            CallSettingBean setting = CallSettingsDAO.getCallSettingBean(mUserId);
            int index = setting != null ? Math.Max(0, Math.Min(setting.video_resolution, RESOLUTIONS.Length - 1)) : 1;
            mGroupUUID = groupUUID;
            int code = MeetingAPI.startMeeting(server, mMeetingKey, RESOLUTIONS[index], mHasVideo, groupUUID);
            CylanexConstants.showLog(TAG, "startMeeting code=" + code);
            return code == MeetingAPI.MEETING_START_SUCCEED;
        }

        private void loadMembers(string server)
        {
            MeetingMembersBean members = MeetingAPI.getJoinMeetingInfo(server, mMeetingKey);
            if (members == null) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                mHostNumber = members.origin_host;
                if (String.IsNullOrEmpty(mGroupUUID)) mGroupUUID = members.group_uuid;
                MemberListBox.ItemsSource = members.participants;
            }));
        }

        private void resetMeetingCallView()
        {
            CallListPanel.Children.Clear();
            List<MeetingCallInfo> list = CylanexConfig.getMeetingCallInfoList();
            if (list == null) return;
            foreach (MeetingCallInfo info in list)
            {
                CallListPanel.Children.Add(new MeetingItem(this, info, this));
            }
        }

        /// <summary>
        /// A participant's call to the host: answered while the meeting has room, refused beyond it.
        /// </summary>
        public void inComingMeetingCall(MeetingCallInfo info)
        {
            CylanexConstants.showLog(TAG, "inComingMeetingCall call_id=" + info.call_id + ", from=" + info.opposite_user_id);
            if (CylanexConfig.getMeetingCallCount() > MeetingAPI.MEETING_MEMBER_LIMIT)
            {
                PriorityQueue.push(new PJSIPMsg(info.call_id, (int)CallControlCmdType.CONTROL_CMD_TYPE_CALL_END));
                CylanexConfig.RemoveMeetingCallInfo(info.call_id);
                return;
            }
            PJSIPMsg msg = new PJSIPMsg(info.call_id, (int)CallControlCmdType.CONTROL_CMD_TYPE_ANSWER);
            msg.response_code = 0;
            msg.has_video = mHasVideo;
            PriorityQueue.push(msg);
            resetMeetingCallView();
        }

        public void updateMeetingCallState(int callId, string state, string sipCallId)
        {
            CylanexConstants.showLog(TAG, "updateMeetingCallState call_id=" + callId + ", state=" + state);
            MeetingCallInfo info = CylanexConfig.getMeetingCallInfo(callId);
            if (info == null) return;
            info.sip_call_id = sipCallId;
            string server = CylanexConfig.getDomainBean().new_php_restapi;
            if (state.Equals(CallState.CALL_STATE_CONFIRMED) && info.start_time == 0)
            {
                CylanexConfig.setMeetingCallStartTimeByCallId(callId, DateTime.Now.ToFileTime());
                if (!mIsHost) return;
                string groupUUID = mGroupUUID;
                Action join = () =>
                {
                    MeetingAPI.updateJoinMeetingInfo(server, mMeetingKey, MeetingAPI.OPERATE_JOIN, info.opposite_user_id);
                    if (!String.IsNullOrEmpty(groupUUID))
                        WebSocketsAPI.modifyGroupBygroup_id(mUserId, groupUUID, GroupJSONUtil.createActionMemberJSON(GroupJSONUtil.GROUP_ADD, new List<string> { info.opposite_user_id }));
                    loadMembers(server);
                };
                join.BeginInvoke(null, null);
            }
            else if (state.Equals(CallState.CALL_STATE_DISCONNECTED))
            {
                CylanexConfig.RemoveMeetingCallInfo(callId);
                if (!mIsHost && CylanexConfig.getMeetingCallCount() == 0)
                {
                    Close();
                    return;
                }
                resetMeetingCallView();
                if (mIsHost && info.start_time > 0)
                {
                    Action leave = () =>
                    {
                        MeetingAPI.updateJoinMeetingInfo(server, mMeetingKey, MeetingAPI.OPERATE_LEAVE, info.opposite_user_id);
                        loadMembers(server);
                    };
                    leave.BeginInvoke(null, null);
                }
            }
        }

        public void hangupMeetingCallByCallId(int callId, long startTime)
        {
            CylanexConstants.showLog(TAG, "hangup call_id=" + callId + ", start_time=" + startTime);
            if (CylanexConfig.getMeetingCallInfo(callId) == null) return;
            PriorityQueue.push(new PJSIPMsg(callId, (int)CallControlCmdType.CONTROL_CMD_TYPE_CALL_END));
        }

        public void hangupMeetingCall(MeetingCallScreen screen, int call_id, long start_time)
        {
            hangupMeetingCallByCallId(call_id, start_time);
        }

        public string getGroupUUID()
        {
            return mGroupUUID;
        }

        /// <summary>
        /// The whiteboard lies over the meeting video, so a video meeting opens it when someone draws.
        /// </summary>
        public DrawWindow getDrawWindow(string userId)
        {
            if (mDrawWindow == null && mHasVideo && !String.IsNullOrEmpty(mGroupUUID))
            {
                CylanexConstants.showLog(TAG, "getDrawWindow opened for " + userId);
                mDrawWindow = new DrawWindow(mGroupUUID, mUserId, mHostNumber);
                mDrawWindow.Closed += (s, e) => mDrawWindow = null;
                mDrawWindow.Show();
            }
            return mDrawWindow;
        }

        public MeetingGroupChatWindow getGroupChatWindow()
        {
            return mGroupChatWindow;
        }

        /// <summary>
        /// Called after each chat line of the meeting: with the chat window open it is read there,
        /// otherwise it counts as unread on the chat button.
        /// </summary>
        public void initGroupChatUnReadCount()
        {
            mUnreadCount = mGroupChatWindow != null ? 0 : mUnreadCount + 1;
            UnreadCountTextBlock.Text = mUnreadCount.ToString();
            UnreadCountView.Visibility = mUnreadCount > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void InviteButton_Click(object sender, RoutedEventArgs e)
        {
            new InviteWindow(mMeetingKey).Show();
        }

        private void GroupChatButton_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(mGroupUUID)) return;
            if (mGroupChatWindow == null)
            {
                mGroupChatWindow = new MeetingGroupChatWindow(mUserId, mGroupUUID);
                mGroupChatWindow.Closed += (s, args) => mGroupChatWindow = null;
                mGroupChatWindow.Show();
            }
            mGroupChatWindow.Activate();
            initGroupChatUnReadCount();
        }

        private void DrawButton_Click(object sender, RoutedEventArgs e)
        {
            DrawWindow drawWindow = getDrawWindow(mUserId);
            if (drawWindow != null) drawWindow.Show();
        }

        private void HangupButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CylanexConstants.showLog(TAG, "Window_Closing...");
            if (CylanexConfig.mMeetingCallScreen == this)
            {
                CylanexConfig.hangupAllMeetingCall();
                CylanexConfig.clearMeetingCallInfo();
                CylanexConfig.initInMeetingKey();
                CylanexConfig.mMeetingCallScreen = null;
            }
            if (mIsHost)
            {
                string server = CylanexConfig.getDomainBean().new_php_restapi;
                string groupUUID = mGroupUUID;
                Action stop = () =>
                {
                    MeetingAPI.stopMeeting(server, mMeetingKey);
                    if (!String.IsNullOrEmpty(groupUUID)) WebSocketsAPI.DeleteGroupByGroup_id(groupUUID);
                };
                stop.BeginInvoke(null, null);
            }
            if (mDrawWindow != null) mDrawWindow.Close();
            if (mGroupChatWindow != null) mGroupChatWindow.Close();
            SystemSleepUtils.RestoreSleep();
            if (mTemporary)
            {
                TemporaryJoinMeeting.ExitTempMeeting();
                TemporaryJoinMeeting.closeTempMeeting();
            }
        }
    }
}
