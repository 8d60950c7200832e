using EvsaNia.Contacts;
using EvsaNia.Sockets;
using EvsaNia.SqliteHelpers;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using wy.malTask.Client;

namespace EvsaNia.Conference
{
    /// <summary>
    /// Chat window of an instant-messaging group (GroupTab): history from ConferenceChatTab, text
    /// sent over the push channel, the member list and member editing.
    /// </summary>
    public partial class GroupWindow : Window
    {
        private const string TAG = "[CYLANEX]GroupWindow";
        private const int QUERY_COUNT = 20;

        private string mUserId;
        private string mGroupId;
        private ObservableCollection<ConferenceChatBean> mChatList = new ObservableCollection<ConferenceChatBean>();

        public GroupWindow(string userId, string groupId, bool isCreate)
        {
            InitializeComponent();
            mUserId = userId;
            mGroupId = groupId;
            GroupChatContentListBox.ItemsSource = mChatList;
            updateGroupInfo();
            loadChat(QUERY_COUNT);
        }

        public string getGroupId()
        {
            return mGroupId;
        }

        private void updateGroupInfo()
        {
            GroupBean group = GroupDAO.getGroupByGroupId(mUserId, mGroupId);
            if (group == null)
            {
                return;
            }
            Title = group.name;
            MemberListBox.ItemsSource = splitIds(group.members).Select(id => nameOf(mUserId, id)).ToList();
        }

        private void loadChat(int count)
        {
            ConferenceDAO.getGroupContentDataTable(ref mChatList, mUserId, mGroupId, count);
            foreach (ConferenceChatBean bean in mChatList)
            {
                formatNotify(mUserId, bean);
            }
            scrollToEnd();
        }

        private void scrollToEnd()
        {
            if (mChatList.Count > 0)
            {
                GroupChatContentListBox.ScrollIntoView(mChatList[mChatList.Count - 1]);
            }
        }

        internal static List<string> splitIds(string ids)
        {
            return string.IsNullOrEmpty(ids) ? new List<string>() : ids.Split(',').Where(id => id.Length > 0).ToList();
        }

        internal static string nameOf(string userId, string id)
        {
            CompanyUser user = ContactsDAO.getCompanyUserByUserId(userId, id);
            return user == null || string.IsNullOrEmpty(user.display_name) ? id : user.display_name;
        }

        /// <summary>
        /// Turns a grey notice line (member invited, member left, group renamed) into its text.
        /// </summary>
        internal static void formatNotify(string userId, ConferenceChatBean bean)
        {
            if (bean.chat_state != SQLiteHelperUtils.ConferenceChatTable.STATE_NOTIFY)
            {
                return;
            }
            string from = string.Join(", ", splitIds(bean.from_user_id).Select(id => nameOf(userId, id)));
            string to = string.Join(", ", splitIds(bean.to_user_id).Select(id => nameOf(userId, id)));
            string key = bean.notify_type == SQLiteHelperUtils.ConferenceChatTable.NOTIFY_TYPE_INVITE_JOIN ? "group_notify_invite"
                : bean.notify_type == SQLiteHelperUtils.ConferenceChatTable.NOTIFY_TYPE_EXIT ? "group_notify_exit" : "group_notify_name";
            string format = Application.Current.TryFindResource(key) as string ?? "{0} {1}";
            bean.chat_content = string.Format(format, from, bean.notify_type == SQLiteHelperUtils.ConferenceChatTable.NOTIFY_TYPE_GROUP_NAME ? bean.display_name : to);
            bean.display_name = "";
        }

        /// <summary>
        /// Applies the members chosen in the edit screen: ids that are new are added, current
        /// members that are no longer chosen are removed.
        /// </summary>
        public void addGroupMember(List<string> memberIds)
        {
            GroupBean group = GroupDAO.getGroupByGroupId(mUserId, mGroupId);
            if (group == null || memberIds == null)
            {
                return;
            }
            List<string> current = splitIds(group.members);
            List<string> added = memberIds.Where(id => !current.Contains(id)).ToList();
            List<string> removed = current.Where(id => !memberIds.Contains(id) && id != mUserId).ToList();
            ThreadPool.QueueUserWorkItem(o =>
            {
                if (added.Count > 0)
                {
                    WebSocketsAPI.modifyGroupBygroup_id(mUserId, mGroupId, GroupJSONUtil.createActionMemberJSON(GroupJSONUtil.GROUP_ADD, added));
                }
                if (removed.Count > 0)
                {
                    WebSocketsAPI.modifyGroupBygroup_id(mUserId, mGroupId, GroupJSONUtil.createActionMemberJSON(GroupJSONUtil.GROUP_DELETE, removed));
                }
                Dispatcher.BeginInvoke((Action)updateGroupInfo);
            });
        }

        public void receiveNewGroupChat(long chatLocalId)
        {
            updateMessageNotify(1, chatLocalId);
        }

        /// <summary>
        /// control_type 1 adds the stored line with this id; any other value reloads the list, which
        /// picks up changed lines and notices. Member changes refresh the member list too.
        /// </summary>
        public void updateMessageNotify(int controlType, long chatLocalId)
        {
            ConferenceChatBean bean = ConferenceDAO.getConferenceChatBychat_local_id(mUserId, chatLocalId);
            if (controlType == 1 && bean != null && bean.chat_state != SQLiteHelperUtils.ConferenceChatTable.STATE_NOTIFY)
            {
                mChatList.Add(bean);
                scrollToEnd();
            }
            else
            {
                updateGroupInfo();
                loadChat(mChatList.Count + 1);
            }
            if (IsActive)
            {
                ConferenceDAO.updateUnreadConferenceGroupChatAsRead(mUserId, mGroupId);
            }
            else
            {
                this.FlashWindow(3);
            }
        }

        public void receiveNewGroupNotify()
        {
            updateGroupInfo();
        }

        public void removeGroupMemberNotify()
        {
            MessageBoxUI.Show(TryFindResource("group_removed") as string);
            Close();
        }

        public void deleteGroupNotify()
        {
            MessageBoxUI.Show(TryFindResource("group_dissolved") as string);
            Close();
        }

        private void EditMembersButton_Click(object sender, RoutedEventArgs e)
        {
            CreateNewConfOrGroupChatScreen screen = new CreateNewConfOrGroupChatScreen(mUserId, true, true, mGroupId);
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
            ConferenceAPI.sendToGroup(mUserId, mGroupId, true, Messages.MessageType.MSG_TYPE_TEXT, content,
                () => Dispatcher.BeginInvoke((Action)(() => loadChat(mChatList.Count))));
            loadChat(mChatList.Count + 1);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            ConferenceDAO.updateUnreadConferenceGroupChatAsRead(mUserId, mGroupId);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CylanexConfig.removeGroupWindow(mGroupId);
        }
    }
}
