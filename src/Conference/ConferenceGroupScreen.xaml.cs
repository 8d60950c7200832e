using EvsaNia.Messages;
using EvsaNia.PJSIP;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using wy.malTask.Client;
using MemberTab = EvsaNia.SqliteHelpers.SQLiteHelperUtils.ConferenceMemberTable;

namespace EvsaNia.Conference
{
    /// <summary>
    /// Window of a dial-in conference or a conference-style group chat: chat history and sending,
    /// the member list, and joining or leaving the conference call.
    /// </summary>
    public partial class ConferenceGroupScreen : Window
    {
        private const string TAG = "[CYLANEX]ConferenceGroupScreen";
        private const int QUERY_COUNT = 20;

        private string mUserId;
        private string mGroupUUID;
        private bool mIsGroupChat;
        private bool mIsAcceptInvite;
        private int mConferenceCallId = -1;
        private ConferenceBean mConference;
        private ObservableCollection<ConferenceChatBean> mChatList = new ObservableCollection<ConferenceChatBean>();

        public ConferenceGroupScreen(string userId, string groupUUID, bool isGroupChat, bool isAcceptInvite)
        {
            InitializeComponent();
            mUserId = userId;
            mGroupUUID = groupUUID;
            mIsGroupChat = isGroupChat;
            mIsAcceptInvite = isAcceptInvite;
            CallPanel.Visibility = isGroupChat ? Visibility.Collapsed : Visibility.Visible;
            // The edit screen edits conferences only without the push channel.
            EditMembersButton.Visibility = CylanexConstants.OPEN_WEBSOCKET_LISTENER ? Visibility.Collapsed : Visibility.Visible;
            GroupChatContentListBox.ItemsSource = mChatList;
            updateConferenceView();
            loadChat(QUERY_COUNT);
        }

        public string getGroupUUID()
        {
            return mGroupUUID;
        }

        public int getConferenceCallId()
        {
            return mConferenceCallId;
        }

        public void setConferenceCallId(int callId)
        {
            mConferenceCallId = callId;
        }

        private void updateConferenceView()
        {
            mConference = ConferenceDAO.getConferenceByGroupUUID(mUserId, mGroupUUID);
            if (mConference != null)
            {
                Title = mConference.conf_name;
            }
            DataTable members = ConferenceDAO.getConferenceMemberTable(mUserId, mGroupUUID);
            if (members == null)
            {
                return;
            }
            members.Columns.Add("State_Text");
            foreach (DataRow row in members.Rows)
            {
                int state = row[MemberTab.STATE] == DBNull.Value ? 0 : Convert.ToInt32(row[MemberTab.STATE]);
                row["State_Text"] = mIsGroupChat ? "" : TryFindResource(state == MemberTab.STATE_ONLINE ? "conf_member_online"
                    : state == MemberTab.STATE_TEMPORARY_ONLINE ? "conf_member_temporary_online" : "conf_member_offline") as string;
            }
            MemberListBox.ItemsSource = members.DefaultView;
        }

        private void loadChat(int count)
        {
            ConferenceDAO.getGroupContentDataTable(ref mChatList, mUserId, mGroupUUID, count);
            if (mChatList.Count > 0)
            {
                GroupChatContentListBox.ScrollIntoView(mChatList[mChatList.Count - 1]);
            }
        }

        /// <summary>
        /// Fetches the conference and its members again on a worker thread and shows them.
        /// </summary>
        public void updateConferenceInfoAndMemberFromServer()
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                ConferenceAPI.syncConferenceGroupInfo(CylanexConfig.getDomainBean().php_restapi, CylanexConfig.getDomainBean().restapi,
                    CylanexConfig.getAccessToken(), mUserId, mGroupUUID, mIsGroupChat);
                Dispatcher.BeginInvoke((Action)updateConferenceView);
            });
        }

        /// <summary>
        /// A member joined or left this conference's call: the member states are fetched again.
        /// </summary>
        public void updateConferenceMemberList(ConferenceMemberAction action)
        {
            if (action == null || mConference == null || !string.Equals(action.server_conf_name, mConference.server_conf_name))
            {
                return;
            }
            if (action.action == ConferenceMemberAction.ADD_MEMBER || action.action == ConferenceMemberAction.DEL_MEMBER)
            {
                Dispatcher.BeginInvoke((Action)updateConferenceInfoAndMemberFromServer);
            }
        }

        public void receiveNewGroupChat()
        {
            loadChat(mChatList.Count + 1);
            if (IsActive)
            {
                ConferenceDAO.updateUnreadConferenceGroupChatAsRead(mUserId, mGroupUUID);
            }
            else
            {
                this.FlashWindow(3);
            }
        }

        /// <summary>
        /// Dials the conference bridge with the host or guest access code; the call id arrives
        /// through setConferenceCallId once the call is placed.
        /// </summary>
        private void startConferenceCall()
        {
            if (mConference == null || CylanexConfig.isInConferenceCall() || CylanexConfig.isInMeetingKey())
            {
                return;
            }
            bool isHost = mUserId.Equals(mConference.host_user_id);
            PJSIPMsg msg = new PJSIPMsg(PJSIPMsg.TYPE_JOIN_CONF);
            msg.call_number = mConference.dialin_number;
            msg.conf_number = isHost ? mConference.host_access : mConference.guest_access;
            msg.has_video = mConference.has_video;
            msg.group_uuid = mGroupUUID;
            msg.user_id = mUserId;
            msg.account_id = CylanexConfig.getAccountId();
            PriorityQueue.push(msg);
            if (isHost && !mIsAcceptInvite)
            {
                ConferenceAPI.sendToGroup(mUserId, mGroupUUID, false, MessageType.MSG_TYPE_CONF_INVITE,
                    ConferenceJSONUtils.createInviteJsonStr(mConference), null);
            }
            mIsAcceptInvite = false;
            CallStateTextBlock.Text = TryFindResource("connecting") as string;
        }

        public void startConnectingConference()
        {
            JoinButton.Visibility = Visibility.Collapsed;
            HangupButton.Visibility = Visibility.Visible;
            CallStateTextBlock.Text = TryFindResource("connecting") as string;
        }

        public void updateConferenceCallState(string state)
        {
            if ("confirmed".Equals(state))
            {
                CallStateTextBlock.Text = TryFindResource("conf_in_call") as string;
            }
            else if ("disconnected".Equals(state))
            {
                mConferenceCallId = -1;
                CylanexConfig.initInConferenceCallGroupUUID();
                JoinButton.Visibility = Visibility.Visible;
                HangupButton.Visibility = Visibility.Collapsed;
                CallStateTextBlock.Text = "";
            }
        }

        private void hangup()
        {
            if (mConferenceCallId >= 0)
            {
                PriorityQueue.push(new PJSIPMsg(mConferenceCallId, (int)CallControlCmdType.CONTROL_CMD_TYPE_CALL_END));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            updateConferenceInfoAndMemberFromServer();
            if (mIsAcceptInvite)
            {
                startConferenceCall();
            }
        }

        private void JoinButton_Click(object sender, RoutedEventArgs e)
        {
            startConferenceCall();
        }

        private void HangupButton_Click(object sender, RoutedEventArgs e)
        {
            hangup();
        }

        private void EditMembersButton_Click(object sender, RoutedEventArgs e)
        {
            CreateNewConfOrGroupChatScreen screen = new CreateNewConfOrGroupChatScreen(mUserId, mIsGroupChat, true, mGroupUUID);
            screen.Owner = this;
            screen.ShowDialog();
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            sendMessage();
        }

        private void SendMessageTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                sendMessage();
                e.Handled = true;
            }
        }

        private void sendMessage()
        {
            string content = SendMessageTextBox.Text;
            SendMessageTips.Visibility = string.IsNullOrEmpty(content) ? Visibility.Visible : Visibility.Collapsed;
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            SendMessageTextBox.Text = "";
            ConferenceAPI.sendToGroup(mUserId, mGroupUUID, mIsGroupChat, MessageType.MSG_TYPE_TEXT, content,
                () => Dispatcher.BeginInvoke((Action)(() => loadChat(mChatList.Count))));
            loadChat(mChatList.Count + 1);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            ConferenceDAO.updateUnreadConferenceGroupChatAsRead(mUserId, mGroupUUID);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (mGroupUUID.Equals(CylanexConfig.mInCallConferenceGroupUUID))
            {
                hangup();
                CylanexConfig.initInConferenceCallGroupUUID();
            }
            CylanexConfig.removeConferenceGroupWindow(mGroupUUID);
        }
    }
}
