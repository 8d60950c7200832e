/*
 * Shows one group chat in a window. It has a list bound to an observable collection of chat rows,
 * a text box for typing, and buttons to send text or an image. Rows come from ConferenceDAO: first
 * QUERY_COUNT rows, then QUERY_COUNT more each time the list is scrolled to its top. Each outgoing
 * message is saved locally and added to the list. It is then sent by an asynchronous call to
 * ConferenceAPI.sendSocketMessageToGroup, whose completion is marshalled back to the dispatcher to
 * refresh that row from the store. Other code pushes add, update and remove events in through
 * updateGroupMessageList or updateMessageNotify, and dropping files opens a MessageFileSendWindow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

using System.IO;

using Microsoft.Win32;

using EvsaNia.Conference;
using EvsaNia.Widgets;

using EvsaNia.Utils;

using EvsaNia.domain;
using EvsaNia.user;

using EvsaNia.Messages;
using EvsaNia.http;

using wy.malTask.Client;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// MeetingGroupChatWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingGroupChatWindow : Window
    {
        /// <summary>
        /// Page size for loading history: the first query asks for 5 rows, and each scroll to the
        /// top asks for 5 more than are already shown.
        /// </summary>
        private const int QUERY_COUNT = 5;

        private String mUserId;
        private String mGroupUUID;
        private DomainBean mDomainBean;
        private UserInfo mUserInfo;

        /// <summary>
        /// Bound as the list box's ItemsSource in initView, so adding or removing items here
        /// changes what is on screen. Background senders reach it only through the Dispatcher, so
        /// it is changed on the UI thread.
        /// </summary>
        private ObservableCollection<ConferenceChatBean> mUpdateGroupMessageList;

        /// <summary>
        /// userid selects the local store and profile, and group_uuid is the group whose messages
        /// are loaded and to which messages are sent. The domain and user info read here are later
        /// combined into the sender's display name and avatar URL.
        /// </summary>
        public MeetingGroupChatWindow(String userid, String group_uuid)
        {       
            InitializeComponent();
            mUserId = userid;
            mGroupUUID = group_uuid;
            mDomainBean = DomainDAO.getDomainBean(mUserId);
            mUserInfo = UserDAO.getUserInfoByUserId(mUserId);
            mUpdateGroupMessageList = new ObservableCollection<ConferenceChatBean>();

            initView();
        }

        /// <summary>
        /// The collection must be bound before initGroupChatContentListBox fills it and selects the
        /// last row.
        /// </summary>
        private void initView()
        {
            GroupChatContentListBox.ItemsSource = mUpdateGroupMessageList;
            // Added with handledEventsToo set to true, so TextBox_DragOver still runs after the
            // TextBox's own drag handling has marked DragOver as handled.
            SendMessageTextBox.AddHandler(TextBox.DragOverEvent, new DragEventHandler(TextBox_DragOver), true);
            initGroupChatContentListBox(true);
        }

        /// <summary>
        /// Builds a MessageFileBean for each dropped path that File.Exists accepts (directories are
        /// not accepted) and hands the whole list to a MessageFileSendWindow for this group.
        /// </summary>
        private void TextBox_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] filePaths = (String[])(e.Data.GetData(DataFormats.FileDrop));
                if (filePaths == null || filePaths.Length == 0)
                {
                    return;
                }

                List<MessageFileBean> messageFileList = new List<MessageFileBean>();
                for (int i = 0; i < filePaths.Length; i++)
                {
                    // A failure on one file is swallowed so the remaining files are still
                    // processed.
                    try
                    {
                        String path = filePaths[i].ToString();

                        if (File.Exists(path))
                        {
                            MessageFileBean bean = new MessageFileBean();
                            // The whole file is read only to get its byte count for file_size.
                            Byte[] bytes = File.ReadAllBytes(path);
                            Int64 fileSize = bytes.Length;

                            bean.file_path = path;
                            bean.file_kind = 1;//Select message

                            // For "C:\docs\report.pdf" the name is "report.pdf" and the extension
                            // "pdf". For a path with no dot, LastIndexOf returns -1, so the
                            // extension becomes the whole path.
                            String fileName = path.Substring(path.LastIndexOf("\\") + 1);
                            String fileExtension = path.Substring(path.LastIndexOf(".") + 1);

                            bean.file_name = fileName;
                            bean.file_server_name = MessageUtils.createMessageFileName(fileExtension);
                            bean.file_size = MessageFileUtils.formatFileSize(fileSize);
                            bean.file_type = fileExtension;
                            bean.file_type_int = MessageFileUtils.getFileTypeIntByStr(fileExtension);

                            messageFileList.Add(bean);
                        }
                    }
                    catch (Exception)
                    {
                        
                    }                 
                }

                // Opens even when every path was skipped and the list is empty.
                MessageFileSendWindow fileSendWindow = new MessageFileSendWindow(mGroupUUID, messageFileList, true, true);
                fileSendWindow.Show();
            }

        }

        /// <summary>
        /// Allows the drop only when files are being dragged; leaving Handled false lets the event
        /// keep routing.
        /// </summary>
        private void TextBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.All;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = false;
        }

        /// <summary>
        /// Fills the collection with the first QUERY_COUNT rows. If any arrived and needShowLast is
        /// set, it selects and scrolls to the last one.
        /// </summary>
        private void initGroupChatContentListBox(Boolean needShowLast)
        {
            ConferenceDAO.getGroupContentDataTable(ref mUpdateGroupMessageList, mUserId, mGroupUUID, QUERY_COUNT);
            if (needShowLast && mUpdateGroupMessageList.Count > 0)
            {
                GroupChatContentListBox.SelectedIndex = mUpdateGroupMessageList.Count - 1;
                GroupChatContentListBox.ScrollIntoView(GroupChatContentListBox.SelectedItem);

                // The load-more scroll handler is attached only here, so a group with no rows when
                // the window opens never loads older history on scroll.
                GroupChatContentListBox.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(scroll_changed), true);
            }
        }

        /// <summary>
        /// Loads more history when the user scrolls upward (VerticalChange below zero) and reaches
        /// the top (VerticalOffset 0) with at least one row already shown.
        /// </summary>
        private void scroll_changed(object sender, ScrollChangedEventArgs e)
        {
            //load more, 这里的e.VerticalOffset 最小为0
            if (e.VerticalChange < 0 && mUpdateGroupMessageList.Count > 0 && e.VerticalOffset <= 0)
            {
                loadProgressView.Visibility = Visibility.Visible;
                // The query is queued on the dispatcher rather than run inline, so this handler
                // returns first; the progress view is hidden once the query has run.
                this.Dispatcher.BeginInvoke((Action)delegate()
                {
                    // Requests the current count plus QUERY_COUNT; for example, with 5 rows shown,
                    // 10 are asked for.
                    ConferenceDAO.getGroupContentDataTable(ref mUpdateGroupMessageList, mUserId, mGroupUUID, QUERY_COUNT + mUpdateGroupMessageList.Count);
                    loadProgressView.Visibility = Visibility.Collapsed;
                });
                
            }
        }

        /// <summary>
        /// Buttons are told apart by their Tag; only "button_close" does anything, and it closes
        /// the window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = button.Tag.ToString();

            if (tag.Equals("button_close"))
            {
                this.Close();
            }
        }

        /// <summary>
        /// Lets the window be moved by dragging anywhere with the left button held.
        /// </summary>
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Applies a change announced for local_msg_id by re-reading the row from ConferenceDAO,
        /// then selects and scrolls to the last row. Update and remove act only when the row still
        /// exists in the store and the list is not empty; add needs only the row.
        /// </summary>
        public void updateGroupMessageList(int control_type, long local_msg_id)
        {
            ConferenceChatBean bean = ConferenceDAO.getConferenceChatBychat_local_id(mUserId, local_msg_id);
            if (bean != null && mUpdateGroupMessageList.Count > 0)
            {
                if (control_type == MessageType.MSG_CONTROL_UPDATE)
                {
                    // Any stops at the first match, so only the first item with this id is
                    // updated, and it is changed in place rather than replaced.
                    mUpdateGroupMessageList.Any(x =>
                    {
                        if (x.chat_local_id == local_msg_id)
                        {
                            x.chat_state = bean.chat_state;
                            x.chat_content = bean.chat_content;
                            x.local_file_path = bean.local_file_path;
                            return true;
                        }
                        return false;
                    });
                }
                else if (control_type == MessageType.MSG_CONTROL_REMOVE)
                {
                    mUpdateGroupMessageList.Any(x =>
                    {
                        if (x.chat_local_id == local_msg_id)
                        {
                            // Returning true right after the removal ends the Any enumeration, so
                            // the collection is not enumerated again after it changes.
                            mUpdateGroupMessageList.Remove(x);
                            return true;
                        }
                        return false;
                    });
                }
            }

            if (bean != null && control_type == MessageType.MSG_CONTROL_ADD)
            {
                mUpdateGroupMessageList.Add(bean);
            }

            if (mUpdateGroupMessageList.Count > 0)
            {
                GroupChatContentListBox.SelectedIndex = mUpdateGroupMessageList.Count - 1;
                GroupChatContentListBox.ScrollIntoView(GroupChatContentListBox.SelectedItem);
            }
        }

        /// <summary>
        /// Does the same as updateGroupMessageList, then calls FlashWindow with 3 on this window.
        /// </summary>
        public void updateMessageNotify(int control_type, long chat_local_id)
        {
            this.updateGroupMessageList(control_type, chat_local_id);
            this.FlashWindow(3);
        }

        /// <summary>
        /// Delete removes the selected message from the list first and then from the store.
        /// </summary>
        private void MessageMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                if (mi.Name.Equals("MessageMenuDelete"))
                {
                    object o = GroupChatContentListBox.SelectedItem;
                    if (o == null)
                        return;

                    ConferenceChatBean bean = (ConferenceChatBean)o;
                    Int64 localMsgId = bean.chat_local_id;
                    // Runs before deleteSingleGroupChat because updateGroupMessageList removes an
                    // item only when getConferenceChatBychat_local_id still returns a bean for
                    // that id.
                    updateGroupMessageList(MessageType.MSG_CONTROL_REMOVE, localMsgId);
                    ConferenceDAO.deleteSingleGroupChat(mUserId, localMsgId);
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("MessageMenu_Click failed : " + ex.Message.ToString());
            }

        }

        private void SendMessageTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(SendMessageTextBox);
        }

        /// <summary>
        /// _filetype is used as the dialog's filter string. Returns the chosen path, or an empty
        /// string when the dialog is cancelled, since FileName then stays empty.
        /// </summary>
        public string OpenFileDialog(string _filetype)
        {
            string fileType = _filetype;
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.RestoreDirectory = true;
            fileDialog.Filter = fileType;
            fileDialog.ShowDialog(); //open file dialog          
            string fileName = fileDialog.FileName;
            return fileName;
        }

        /// <summary>
        /// Signature used to hand a bean to the UI thread through Dispatcher.Invoke from
        /// sendImageMessage and sendMessage.
        /// </summary>
        private delegate void UpdateGroupMessageContentListBox( ConferenceChatBean bean);

        /// <summary>
        /// Appends the bean, then selects and scrolls to it as the last row; it must run on the UI
        /// thread.
        /// </summary>
        private void updateGroupMessageItemUI(ConferenceChatBean bean)
        {
            mUpdateGroupMessageList.Add(bean);
            if (mUpdateGroupMessageList != null && mUpdateGroupMessageList.Count > 0)
            {
                GroupChatContentListBox.SelectedIndex = mUpdateGroupMessageList.Count - 1;
                GroupChatContentListBox.ScrollIntoView(GroupChatContentListBox.SelectedItem);
            }
        }

        private void updateGroupMessageContentListBoxInThread(ConferenceChatBean bean)
        {
            updateGroupMessageItemUI(bean);
        }

        /// <summary>
        /// Runs on the background thread started by SendImageButton_Click, receiving the chosen
        /// path. It writes a thumbnail, saves and shows the message, writes an AES-encrypted copy,
        /// uploads it, and then sends the group message asynchronously. Nothing is saved or sent if
        /// the thumbnail fails.
        /// </summary>
        private void sendImageMessage(Object o)
        {
            if (o == null)
                return;
            string file = o.ToString();
            if (String.IsNullOrEmpty(file))
            {
                return;
            }

            String destFileName = MessageUtils.createMessageImageName();
            // The user id joined to the generated file name serves both as the message's
            // attachment key and as the key for the local image path.
            String destMsgId = mUserId + ":" + destFileName;
            String destPath = FileUtils.getMsgImageFilePathByUrl(destMsgId);
            CylanexConstants.showLog("sendImageMessage...filename = " + destFileName + ", destpath = " + destPath);

            bool success = ImageUtils.makeThumbnail(file, destPath);
            if (!success)
            {
                CylanexConstants.showLog("Send Image Failed, thumbnail failed.");
                return;
            }
            else
            {
                file = null;
                // The key seed is derived from the user id and the generated file name.
                String encryptPassword = AESUtils.createSeed(mUserId, destFileName);
                Stream stream = FileUtils.fileToStream(destPath);
                byte[] bytes = FileUtils.streamToBytes(stream);
                byte[] encrypted = AESUtils.getEncryptBytes(encryptPassword, bytes);

                Stream encode_stream = FileUtils.bytesToStream(encrypted);

                String encodePreMsgID = Guid.NewGuid().ToString();
                //save to local
                ConferenceChatBean bean = new ConferenceChatBean();
                bean.chat_content = "";
                bean.chat_state = 1;
                bean.chat_type = MessageType.MSG_TYPE_IMAGE;
                bean.chat_attachment = destMsgId;
                bean.group_uuid = mGroupUUID;
                bean.has_read = 1;
                bean.cylanex_id = mUserId;
                bean.display_name = String.IsNullOrEmpty(mUserInfo.displayName) ? mUserId : mUserInfo.displayName;
                bean.head_image = String.IsNullOrEmpty(mUserInfo.userPhoto) ? "" : mDomainBean.web + mUserInfo.userPhoto;
                bean.update_time = MessageUtils.getNetDatetime();
                // The local id is the send time from getNetDatetime; updateGroupMessageList later
                // finds the row by this value.
                bean.chat_local_id = bean.update_time;
                bean.is_group_chat = 1;

                ConferenceDAO.saveConferenceChat(mUserId, bean);
                // Invoke blocks this worker until the UI thread has added the bean, so the row is
                // on screen before the upload starts.
                this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, new UpdateGroupMessageContentListBox(updateGroupMessageContentListBoxInThread), bean);

                // The encrypted bytes go to a separate file named after destFileName, the same
                // name passed to uploadMsgFileToServer.
                FileUtils.streamToFile(encode_stream, FileUtils.getEncryptedMsgFilePath(destFileName));

                //send image
                String result = HttpWebResponseUtility.uploadMsgFileToServer(destFileName, mUserId, MessageType.MSG_TYPE_IMAGE);
                CylanexConstants.showLog("sendImageMessage upload image, response = " + result);

                MessageJSONBean json_bean = new MessageJSONBean();
                json_bean.msg_type = MessageType.MSG_TYPE_IMAGE;
                json_bean.msg_content = "";
                json_bean.is_group_chat = true;
                json_bean.is_group_conference = true;
                json_bean.to_group_uuid = mGroupUUID;
                json_bean.file_name = destFileName;
                json_bean.from_user_id = mUserId;
                json_bean.type = MessageType.MSG_TYPE_GROUP;
                json_bean.to_user_id = mGroupUUID;
                json_bean.create_time = bean.update_time;

                String bodyJson = String.Empty;
                bodyJson = MessageJSONUtils.createWebSocketMessageJSON(encodePreMsgID, json_bean);

                // The send runs on a worker through the delegate's BeginInvoke. The callback posts
                // resultFunction back to the dispatcher, where EndInvoke completes the call and
                // the row is re-read so its stored state is shown.
                SendMessageToGroupHandler handler = new SendMessageToGroupHandler(ConferenceAPI.sendSocketMessageToGroup);
                Action<IAsyncResult> resultFunction = (asyncresult) =>
                {
                    handler.EndInvoke(asyncresult);
                    updateGroupMessageList(MessageType.MSG_CONTROL_UPDATE, bean.chat_local_id);
                };
                AsyncCallback callback = asyResult =>
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
                };

                handler.BeginInvoke(null, mGroupUUID, null, mUserId, bodyJson, bean.chat_local_id, callback, null);
            }
        }

        /// <summary>
        /// The filter label comes from the "image" resource, giving
        /// "label(*.jpg,*.png)|*.jpg;*.png". A non-empty path is handled on a background thread so
        /// thumbnailing, encryption and upload stay off the UI thread.
        /// </summary>
        private void SendImageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string topImage = this.FindResource("image") as string;
                string filetype = topImage + "(*.jpg,*.png)|*.jpg;*.png";
                string _path = OpenFileDialog(filetype);
                if (!String.IsNullOrEmpty(_path))
                {
                    CylanexConstants.showLog("Select image : " + _path);
                    Thread thread = new Thread(new ParameterizedThreadStart(sendImageMessage));
                    thread.IsBackground = true;
                    thread.Name = "Send Image Thread";
                    thread.Start(_path);
                }
            }
            catch (Exception msg)
            {
                CylanexConstants.showLog("ContactsImageButton_Click failed, ex : " + msg.Message.ToString());
            }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            sendMessage();
            Keyboard.Focus(SendMessageTextBox);
        }

        /// <summary>
        /// Parameter order matches ConferenceAPI.sendSocketMessageToGroup; both send paths pass
        /// null for server and password.
        /// </summary>
        public delegate Boolean SendMessageToGroupHandler(String server, String groupUUID, String password, String cylanex_id, String message, Int64 localMsgId);

        /// <summary>
        /// Sends the text box contents as a text message to the group, following the same save,
        /// show, send and refresh order as sendImageMessage, then clears the box.
        /// </summary>
        private void sendMessage()
        {
            String content = SendMessageTextBox.Text.ToString();
            CylanexConstants.showLog("sendMessage...content = " + content);

            // Only an empty string counts as empty here, so text made only of spaces is sent.
            if (String.IsNullOrEmpty(content))
            {
                this.SendMessageTips.Visibility = Visibility.Visible;
                // The tip is hidden after one second by a pool thread that sleeps and then posts
                // the hide back to the dispatcher, so the UI thread is not blocked.
                new Action(() =>
                {
                    Thread.Sleep(1000);
                    this.Dispatcher.BeginInvoke((Action)delegate()
                    {
                        this.SendMessageTips.Visibility = Visibility.Collapsed;
                    }, System.Windows.Threading.DispatcherPriority.SystemIdle);
                }).BeginInvoke(null, null);
            }
            else
            {
                String msgId = Guid.NewGuid().ToString();
                //save to local
                ConferenceChatBean bean = new ConferenceChatBean();
                bean.chat_content = content;
                bean.chat_state = 1;
                bean.chat_type = MessageType.MSG_TYPE_TEXT;
                bean.group_uuid = mGroupUUID;
                bean.has_read = 1;
                bean.cylanex_id = mUserId;
                bean.display_name = String.IsNullOrEmpty(mUserInfo.displayName) ? mUserId : mUserInfo.displayName;
                bean.head_image = String.IsNullOrEmpty(mUserInfo.userPhoto) ? "" : mDomainBean.web + mUserInfo.userPhoto;
                bean.update_time = MessageUtils.getNetDatetime();

                bean.chat_local_id = bean.update_time;
                bean.chat_attachment = "";
                bean.is_group_chat = 1;

                ConferenceDAO.saveConferenceChat(mUserId, bean);
                // Invoke returns only after the bean has been added to the list, so the row is
                // shown before the send begins.
                this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, new UpdateGroupMessageContentListBox(updateGroupMessageContentListBoxInThread), bean);

                MessageJSONBean json_bean = new MessageJSONBean();
                json_bean.is_group_chat = true;
                json_bean.msg_type = MessageType.MSG_TYPE_TEXT;
                json_bean.msg_content = content;

                json_bean.is_group_conference = true;//群聊和会议,云通讯需要知道此消息是那个通信域的
                json_bean.to_group_uuid = mGroupUUID;

                json_bean.file_name = "";
                json_bean.from_user_id = mUserId;
                json_bean.create_time = bean.update_time;
                json_bean.to_user_id = mGroupUUID;

                json_bean.type = MessageType.MSG_TYPE_GROUP;
                json_bean.to_user_id = mGroupUUID;

                String bodyJson = MessageJSONUtils.createWebSocketMessageJSON(msgId, json_bean);
                
                //asyn
                SendMessageToGroupHandler handler = new SendMessageToGroupHandler(ConferenceAPI.sendSocketMessageToGroup);
                Action<IAsyncResult> resultFunction = (asyncresult) =>
                {
                    handler.EndInvoke(asyncresult);
                    updateGroupMessageList(MessageType.MSG_CONTROL_UPDATE, bean.chat_local_id);
                };
                AsyncCallback callback = asyResult =>
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
                };

                handler.BeginInvoke(null, mGroupUUID, null, mUserId, bodyJson, bean.chat_local_id, callback, null);

                SendMessageTextBox.Text = "";
            }
        }

        /// <summary>
        /// Shift+Enter inserts a line break at the caret, replacing any selection, and moves the
        /// caret past it. Marking the event handled stops the key from being processed further.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                SendMessageTextBox.SelectedText = Environment.NewLine;
                SendMessageTextBox.Select(SendMessageTextBox.SelectionStart + Environment.NewLine.Length, 0);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each activation marks the group's unread messages as read in the store.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            ConferenceDAO.updateUnreadConferenceGroupChatAsRead(mUserId, mGroupUUID);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }
    }
}
