/*
 * Keeps the home window's conversation list, contact windows, call account, group actions and
 * agent status in step with the user's choices and the server. A background worker compares cached
 * conversation names and avatars with the company directory and rewrites stale rows, then the
 * completion handler refreshes the list. Open contact info windows live in a shared list in
 * CylanexConfig, so at most one is opened per contact and each one removes itself when closed.
 * Group deletes, group leaves and agent status changes run off the UI thread, and their results
 * are passed back through the Dispatcher. The agent status handler updates the local database
 * first and rolls back if the server refuses, using isReSelect, oriSelectIndex and agentStatues to
 * carry state between events.
 */
using EvsaNia;
using EvsaNia.Call;
using EvsaNia.Contacts;
using EvsaNia.Meeting;
using EvsaNia.Messages;
using EvsaNia.Sockets;
using EvsaNia.Lanvolio;
using static EvsaNia.Widgets.ContactsListItem;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using EvsaNia.Utils;
using EvsaNia.Settings;
using EvsaNia.SqliteHelpers;

namespace EvsaNia
{
    /// <summary>
    /// HomeScreen.xaml 的交互逻辑
    /// </summary>
    public partial class HomeScreen : Window
    {
        public static int mNatType = 0;

        private static readonly long SYNC_USER_INFO_TIME = 300000L;

        private static readonly long SYNC_Echat_OnLine_TIME = 10000L;

        /// <summary>
        /// Static, so one lock object is shared by every HomeScreen instance.
        /// </summary>
        private static readonly object on_message_lock = new Object();

        private static readonly long SYNC_CONTACTS_STATUS_TIME = 15000L;

        /// <summary>
        /// These delegate types wrap the web service calls so they can be started with typed
        /// BeginInvoke/EndInvoke pairs away from the UI thread.
        /// </summary>
        public delegate void CreateTicketsHandler(string cylanex_id, hscontact cdr, string message);
        public delegate bool DeleteGroupHandler(String group_id);
        public delegate AppVersionBean GetAppVersionBeanHandler();
        public delegate bool GetCompanyUserHandler(string server, string imageServer, string userId);
        public delegate bool GetCompanyUserStatusHandler(string server, string userId);
        public delegate hscontact GetContactAndTicketsHandler(string server, string phone);
        public delegate bool GetEchatInitDataHandler(string userid);
        public delegate bool GetEchatOnLineDataHandler(string userid, string org_id);
        public delegate bool GetGroupsHandler(string userId);
        public delegate bool GetOfflineMessageHandler(string server, string userId);
        public delegate incommingcallInfo GetQueueInfoHandler(string server, string queuename);
        public delegate bool GetSecondaryAccListHandler(string server, string userId);
        public delegate bool GetSipConfigHandler(string server);
        public delegate bool GetUserInfoHandler(string server, string userId);
        public delegate bool GetLanvolioAgentListHandler(string server, string mUserId);
        public delegate LanvolioBean GetLanvolioStatusHandler(string server);
        public delegate void PostCdrHandler(string cylanex_id, CallRecordInfo cdr);
        public delegate bool UpdateGroupHandler(string userid, string group_id, string messageJson);

        /// <summary>
        /// Runs on the worker thread and makes two passes: first over the summary (whats-up) rows,
        /// then over the message rows. A row is rewritten only when the directory's display name or
        /// head image differs from the cached one. Each row has its own try/catch, so a failed
        /// int.Parse or a null directory field skips that row but not the rest.
        /// </summary>
        private void syncWhatsupBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            CylanexConstants.showLog(TAG + "syncWhatsupBackgroundWorker_DoWork...");
            DataTable whatsupDataTable = MessageDAO.getWhatsUpDataTable(CylanexConfig.getCurrentUserId());
            if (whatsupDataTable != null && whatsupDataTable.Rows != null)
            {
                for (int i = 0; i < whatsupDataTable.Rows.Count; i++)
                {
                    try
                    {
                        DataRow dr = whatsupDataTable.Rows[i];
                        int type = int.Parse(dr[SQLiteHelperUtils.WhatsUpSummaryTable.WHATS_UP_SUMMARY_TYPE].ToString());
                        // Summary rows that are not one-to-one messages, such as group entries,
                        // are left as they are.
                        if (type != SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE)
                            continue;

                        String opposite_user_id = dr[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID].ToString();
                        String opposite_head_image = dr[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_HEAD_IMAGE].ToString();
                        String opposite_userName = dr[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME].ToString();

                        CompanyUser companyUser = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), opposite_user_id);
                        // Users missing from the directory keep their cached summary values.
                        if (companyUser == null)
                            continue;

                        if (!companyUser.display_name.Equals(opposite_userName) || !companyUser.head_image.Equals(opposite_head_image))
                        {
                            MessageDAO.updateWhatsupBean(CylanexConfig.getCurrentUserId(), opposite_user_id, companyUser.display_name, companyUser.head_image);
                        }

                    }
                    catch (Exception ex)
                    {
                        LogUtils.info(TAG, "syncWhatsupBackgroundWorker_DoWork failed, ex : " + ex.Message.ToString());
                    }
                }
            }

            DataTable messageDataTable = MessageDAO.getMessageDataTable(CylanexConfig.getCurrentUserId());
            if (messageDataTable != null && messageDataTable.Rows != null)
            {
                for (int j = 0; j < messageDataTable.Rows.Count; j++)
                {
                    try
                    {
                        DataRow dr = messageDataTable.Rows[j];
                        String opposite_user_id = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID].ToString();
                        String opposite_head_image = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_HEAD_IMAGE].ToString();
                        String opposite_userName = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_NAME].ToString();

                        CompanyUser companyUser = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), opposite_user_id);
                        // In the message pass, an unknown user with a blank cached name gets the
                        // user id as the name and an empty avatar. For example, a row for 1002
                        // with no name is shown as "1002".
                        if (companyUser == null)
                        {
                            if (string.IsNullOrEmpty(opposite_userName))
                            {
                                MessageDAO.updateMessageItem(CylanexConfig.getCurrentUserId(), opposite_user_id, opposite_user_id, "");
                            }
                            continue;
                        }

                        if (!companyUser.display_name.Equals(opposite_userName) || !companyUser.head_image.Equals(opposite_head_image))
                        {
                            MessageDAO.updateMessageItem(CylanexConfig.getCurrentUserId(), opposite_user_id, companyUser.display_name, companyUser.head_image);

                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtils.info(TAG, "syncWhatsupBackgroundWorker_DoWork failed, ex : " + ex.Message.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Called only after both passes have finished, so updateWhatsUp reads rows that are
        /// already rewritten.
        /// </summary>
        private void syncWhatsupBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "syncWhatsupBackgroundWorker_RunWorkerCompleted...");

            updateWhatsUp();
        }

        private void Update_userinfo_Click(object sender, RoutedEventArgs e)
        {
            CylanexConfig.mIsCanEditUserInfo = true;
            // int.Parse throws if the current user's contactId is not numeric.
            int contactId = int.Parse(CylanexConfig.getCurrentUserInfo().contactId);

            // If a window for this contact is already open, it is brought to the front instead of
            // opening a second one.
            for (int i = 0; i < CylanexConfig.getContactInfoWindowList().Count; i++)
            {
                int contact_Id = CylanexConfig.getContactInfoWindowList()[i].getContactId();
                if (contact_Id == contactId)
                {
                    CylanexConfig.getContactInfoWindowList()[i].Activate();
                    return;
                }
            }

            // The close listener removes this entry from the shared list again, which keeps the
            // one-window-per-contact check above accurate.
            ContactInfoWindow infoWindow = new ContactInfoWindow(CylanexConfig.getCurrentUserId(), contactId, new CloseContactInfoListener());
            infoWindow.uploadevent += new ContactInfoWindow.Upload(InfoWindow_uploadevent);
            infoWindow.Show();
            CylanexConfig.getContactInfoWindowList().Add(infoWindow);
        }

        /// <summary>
        /// The file path is ignored; initView is re-run so the window shows what was uploaded.
        /// </summary>
        private void InfoWindow_uploadevent(string filepath)
        {
            initView();
        }

        private void CallAccountComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "CallAccount_Changed...");
            ComboBox comboBox = sender as ComboBox;
            // The saved setting keeps the raw index, but the account id is offset by two. Index 2
            // becomes account 0, and the first two entries give -2 and -1.
            int index = comboBox.SelectedIndex;
            CallSettingsDAO.updateCallAccountSetting(mUserId, index);
            CylanexConfig.setAccountId(index - 2);
        }

        /// <summary>
        /// Adapter that forwards a contact list call click to HomeScreen.call.
        /// </summary>
        private class callListener : CallClickListener
        {
            public void call(HomeScreen homescreen, string opposite_user_id, bool isVideo)
            {
                homescreen.call(opposite_user_id, isVideo);
            }
        }

        private class CloseContactInfoListener : ContactInfoWindow.OnCloseContactInfoWindowListener
        {
            public void onCloseContactInfoWindow(int contactId)
            {
                CylanexConstants.showLog(TAG + "onCloseContactInfoWindow...");
                // Only the first window with a matching contact id is removed. The break stops the
                // loop right after RemoveAt, before the shifted indexes matter.
                for (int i = 0; i < CylanexConfig.getContactInfoWindowList().Count; i++)
                {
                    int contact_Id = CylanexConfig.getContactInfoWindowList()[i].getContactId();
                    if (contact_Id == contactId)
                    {
                        CylanexConfig.getContactInfoWindowList().RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// tabController change
        /// </summary>
        private void HomeTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            int index = tabControl.SelectedIndex;

            // Tab 1 holds the dialpad. Focus is queued at Render priority so it runs after the
            // selection change has been handled, rather than being set during it.
            if (index == 1)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() =>
                {
                    Keyboard.Focus(DialpadLayout.KeypadTextBox);
                }));
            }
        }

        private void GroupListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Object selectedObj = GroupListBox.SelectedItem;
            if (selectedObj == null)
                return;

            // Items without a group id are ignored.
            GroupBean groupBean = selectedObj as GroupBean;
            if (String.IsNullOrEmpty(groupBean.group_id))
                return;

            // Makes sure the group has a whats-up entry before its chat window opens.
            GroupDAO.addGroupWhatsup(mUserId, groupBean);
            CylanexConfig.showGroupWindow(groupBean.group_id, false);

        }

        #region Right MenuItem
        private void GroupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Object selectedObj = GroupListBox.SelectedItem;
            if (selectedObj == null)
                return;

            GroupBean groupBean = selectedObj as GroupBean;
            if (String.IsNullOrEmpty(groupBean.group_id))
                return;


            // The creator deletes the whole group. Any other member sends a GROUP_DELETE member
            // action that lists only themselves, which removes just that member.
            if (mUserId == groupBean.create_by)
            {
                DeleteGroupHandler deleteHandler = WebSocketsAPI.DeleteGroupByGroup_id;
                Action<IAsyncResult> deleteresultFunction = asyncresult =>
                {
                    // EndInvoke runs back on the UI thread at Background priority. It completes
                    // the async call, and its bool result is discarded.
                    deleteHandler.EndInvoke(asyncresult);
                };
                AsyncCallback callBack = asyResult =>
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, deleteresultFunction, asyResult);
                };
                deleteHandler.BeginInvoke(groupBean.group_id, callBack, null);

            }
            else
            {
                List<string> users = new List<string>();
                users.Add(mUserId);
                string messageJson = GroupJSONUtil.createActionMemberJSON(GroupJSONUtil.GROUP_DELETE, users);
                UpdateGroupHandler handler = WebSocketsAPI.modifyGroupBygroup_id;
                Action<IAsyncResult> resultFunction = asyncresult =>
                {
                    handler.EndInvoke(asyncresult);
                };
                AsyncCallback callBack = asyResult =>
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
                };
                handler.BeginInvoke(mUserId, groupBean.group_id, messageJson, callBack, null);
            }


        }
        #endregion


        #region Agent Status
        /// <summary>
        /// Sends status 3, which the failure log below calls logged out. Invoke runs the request
        /// synchronously on the calling thread, and a failure is only logged.
        /// </summary>
        private void closeLanvolioStatus()
        {
            Action action = () => {
                bool result = LanvolioAPI.setLanvolioStatus(CylanexConfig.getDomainBean().restapi, 3);
                if (!result)
                {
                    CylanexConstants.showLog("set lanvolio status: logged out, failed.");
                }
            };
            action.Invoke();
        }

        private void StatusComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex during a rollback raises this event again. The flag swallows
            // exactly that one event so it is not sent to the server.
            if (isReSelect)
            {
                isReSelect = false;
                return;
            }
            ComboBox comboBox = sender as ComboBox;
            // Selection maps to a status by adding one, then remapping 2 to 3 and 3 to 4. So
            // SelectedIndex 0 gives 1, 1 gives 3, and 2 gives 4. A cleared selection (-1) gives 0.
            int index = comboBox.SelectedIndex + 1;
            agentStatues = index;
            if (index == 2)
            {
                agentStatues = 3;
            }
            else if (index == 3)
            {
                agentStatues = 4;
            }

            // The local status is updated and the list redrawn before the server answers, so the
            // UI changes at once.
            bool update_result = ContactsDAO.updateAgentStatus(mUserId, mUserId, agentStatues);
            fillContactList();

            // A cleared selection (index 0) only changes the local value and sends nothing to the
            // server.
            if (index > 0)
            {
                Action<int> action = (int index1) =>
                {
                    // The server receives the unmapped index, not agentStatues. This runs on a
                    // thread-pool thread through BeginInvoke, and the result is passed back to the
                    // UI thread.
                    bool result = LanvolioAPI.setLanvolioStatus(CylanexConfig.getDomainBean().restapi, index1);
                    this.Dispatcher.BeginInvoke(new Action<int>(sindex => {
                        if (result)
                        {
                            // On success, the confirmed SelectedIndex becomes the target for any
                            // later rollback.
                            oriSelectIndex = sindex - 1;
                        }
                        else
                        {
                            // On failure, the combobox is restored to the last confirmed item, the
                            // same mapping is reapplied, and the local status and list are
                            // rewritten to match. For example, a failed switch from SelectedIndex
                            // 0 to 2 restores index 0 and status 1.
                            isReSelect = true;
                            comboBox.SelectedIndex = oriSelectIndex;
                            int oriIndex = oriSelectIndex + 1;
                            agentStatues = oriIndex == 2 ? 3 : (oriIndex == 3 ? 4 : oriIndex);
                            ContactsDAO.updateAgentStatus(mUserId, mUserId, agentStatues);
                            fillContactList();
                        }
                    }), index1);
                };
                action.BeginInvoke(index, null, null);
            }
        }
        #endregion
    }
}
