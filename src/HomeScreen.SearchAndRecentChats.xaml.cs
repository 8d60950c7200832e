using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.IO;
using System.Collections.ObjectModel;
using EvsaNia.Contacts;
using EvsaNia.Messages;
using EvsaNia.Conference;
using EvsaNia.Widgets;
using EvsaNia.SqliteHelpers;
using EvsaNia.Call;
using System.Windows.Media;
using EvsaNia.Utils;

namespace EvsaNia {
    /// <summary>
    /// Interaction logic for HomeScreen.xaml
    /// </summary>
    public partial class HomeScreen : Window {

        /*************Reflesh-UserStatus**********/
        public void refreshContactsStatus() {
            try {
                if (!String.IsNullOrEmpty(SearchTextBox.Text))
                    return;
                mContactsData = ContactsDAO.getContactsDataTable(CylanexConfig.getCurrentUserId(),
                    ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL);
                ContactsListBox.DataContext = mContactsData;
                //遍历更新
                DataTable contactGroupData = ContactsDAO.getContactsDataTable(CylanexConfig.getCurrentUserId(),
                    ContactsDAO.COLLECTION_TYPE_GROUP, ContactsDAO.COLLECTION_STATUS_ALL);
                List<EvsaNia.Contacts.companygroup> mContactGroupData = ContactsDAO.dataTableTolist(contactGroupData);
                if (mContactGroupData == null || mContactGroupData.Count <= 0) {
                    contentGrid.Children.Clear();
                    return;
                } else {
                    if (companygroupCollection == null)
                        return;
                    for (int i = 0; i < mContactGroupData.Count; i++) {
                        companygroupCollection[i].contact_type = mContactGroupData[i].contact_type;
                        companygroupCollection[i].contact_id = mContactGroupData[i].contact_id;
                        companygroupCollection[i].head_image = mContactGroupData[i].head_image;
                        companygroupCollection[i].display_name = mContactGroupData[i].display_name;
                        //Query child user
                        ObservableCollection<companyContactslist> childData =
                            EvsaNia.Contacts.ContactsDAO.getContactslistDataTable(
                            CylanexConfig.getCurrentUserId(),
                            EvsaNia.Contacts.ContactsDAO.COLLECTION_TYPE_USER,
                            EvsaNia.Contacts.ContactsDAO.COLLECTION_STATUS_ALL,
                            mContactGroupData[i].contact_id);
                        if (childData == null || childData.Count <= 0)
                            continue;

                        childData.All(p => companygroupCollection[i].children.Any(s => {
                            if (s.Company_Contact_ID == p.Company_Contact_ID) {
                                s.Company_Contact_Status = p.Company_Contact_Status;
                                s.Company_Contact_Head_Image = p.Company_Contact_Head_Image;
                                return true;
                            }
                            return false;
                        }));
                        var orderData = companygroupCollection[i].children.OrderByDescending(p => p.Company_Contact_Status);
                        companygroupCollection[i].children = new ObservableCollection<companyContactslist>(orderData);
                        companygroupCollection[i].onlinecount = onlinecount(childData);
                        companygroupCollection[i].totalcount = childData.Count;
                    }
                    //Query
                    ObservableCollection<companyContactslist> childData2 =
                       EvsaNia.Contacts.ContactsDAO.getContactslistDataTable(
                       CylanexConfig.getCurrentUserId(),
                       EvsaNia.Contacts.ContactsDAO.COLLECTION_TYPE_USER,
                       EvsaNia.Contacts.ContactsDAO.COLLECTION_STATUS_ALL, -1);

                    if (childData2 == null || childData2.Count <= 0)
                        return;
                    childData2.All(p => companygroupCollection[mContactGroupData.Count].children.Any(s => {
                        if (s.Company_Contact_ID == p.Company_Contact_ID) {
                            s.Company_Contact_Status = p.Company_Contact_Status;
                            s.Company_Contact_Head_Image = p.Company_Contact_Head_Image;
                            return true;
                        }
                        return false;
                    }));
                    var orderData2 = companygroupCollection[mContactGroupData.Count].children.OrderByDescending(p => p.Company_Contact_Status);
                    companygroupCollection[mContactGroupData.Count].children = new ObservableCollection<companyContactslist>(orderData2);
                    companygroupCollection[mContactGroupData.Count].onlinecount = onlinecount(childData2);
                    companygroupCollection[mContactGroupData.Count].totalcount = childData2.Count;
                }
            }
            catch (Exception e) {
                CylanexConstants.showLog(TAG + e.Message.ToString());
            }
        }

        /*********************Sync-Contact-Status************************/
        private void syncContactsStatus() {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:syncContactsStatus...");
            GetCompanyUserStatusHandler syncDispatcher =
                new GetCompanyUserStatusHandler(GetCompanyUserStatus.getCompanyUserStatus);
            Action<IAsyncResult> resultFunction = delegate(IAsyncResult asyncresult) {
                bool rev = syncDispatcher.EndInvoke(asyncresult);
                //更新界面
                if (rev) {
                    refreshContactsStatus();
                }
            };

            AsyncCallback callback = (asyResult) => {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    resultFunction, asyResult);
            };

            if (CylanexConfig.getDomainBean() == null ||
                String.IsNullOrEmpty(CylanexConfig.getCurrentUserId())) { }
            else
                syncDispatcher.BeginInvoke(
                     CylanexConfig.getDomainBean().php_restapi,
                     CylanexConfig.getCurrentUserId(),
                     callback,
                     null
                     );
        }

        /*********************Search-Contact************************/
        private void ButtonSearchClear_Click(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ButtonSearchClear_Click...");
            SearchTextBox.Text = "";
            mSearchText = "";
        }

        private void startToSearch(string search) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:startToSearch...");
            mSearchText = search;
            if (String.IsNullOrEmpty(search)) {
                ContactsEmptyTextBlock.Text = TryFindResource("listbox_empty") as string;
                fillContactList();
            } else {
                BackgroundWorker searchWorker = new BackgroundWorker();
                searchWorker.WorkerReportsProgress = false;
                searchWorker.WorkerSupportsCancellation = true;
                searchWorker.RunWorkerCompleted +=
                                new RunWorkerCompletedEventHandler(searchWorker_RunWorkerCompleted);
                searchWorker.DoWork += new DoWorkEventHandler(searchWorker_DoWork);
                searchWorker.RunWorkerAsync(search);
            }
        }

        void searchWorker_DoWork(object sender, DoWorkEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:searchWorker_DoWork...");
            string search = e.Argument as string;
            e.Result = Tuple.Create(search, ContactsDAO.searchContacts(CylanexConfig.getCurrentUserId(), search));
        }

        void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:searchWorker_RunWorkerCompleted...");
            Tuple<string, DataTable> result = e.Error == null ? e.Result as Tuple<string, DataTable> : null;
            if (result == null || result.Item1 != mSearchText) return;
            mSearchDataTable = result.Item2;
            ContactsListBox.DataContext = mSearchDataTable;
            if (mSearchDataTable != null && mSearchDataTable.Rows != null && mSearchDataTable.Rows.Count > 0) {
                ContactsListBox.Visibility = Visibility.Visible;
                ContactListTabControl.Visibility = Visibility.Hidden;
                ContactsEmptyView.Visibility = Visibility.Hidden;
            } else {
                ContactsEmptyView.Visibility = Visibility.Visible;
                ContactsEmptyTextBlock.Text = TryFindResource("no_result_found") as string;
            }
            mSearchText = "";
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:TextBox_TextChanged...");
            TextBox textbox = sender as TextBox;
            if (!String.IsNullOrEmpty(textbox.Text)) {
                SearchHintLabel.Content = "";
                ButtonSearchClear.Visibility = Visibility.Visible;
                startToSearch(textbox.Text);
                Brush brush = new SolidColorBrush(Colors.Black);
                SearchGrid.Background = brush;
                SearchGrid.Opacity = 0.5;
            } else {
                string search = FindResource("search") as string;
                SearchHintLabel.Content = search;
                ButtonSearchClear.Visibility = Visibility.Hidden;
                startToSearch("");
                Brush brush = new SolidColorBrush(Colors.Black);
                SearchGrid.Background = brush;
                SearchGrid.Opacity = 0.3;
            }
        }

        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:SearchTextBox_GotFocus...");
        }

        private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e) {
        }


        /*********************Start-Search-WhatsUp************************/
        private void WhatsupButtonSearchClear_Click(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:WhatsupButtonSearchClear_Click...");
            WhatsupSearchTextBox.Text = "";
            mWhatsupSearchText = "";
        }

        private void startToSearchWhatsup(string search) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:startToSearchMessage...");
            mWhatsupSearchText = search;
            if (String.IsNullOrEmpty(search)) {
                if (mMessageData != null && mMessageData.Rows != null && mMessageData.Rows.Count > 0) {
                    WhatsupEmptyView.Visibility = Visibility.Hidden;
                } else {
                    WhatsupEmptyView.Visibility = Visibility.Visible;
                    WhatsupEmptyTextBlock.Text = TryFindResource("listbox_empty") as string;
                }
                WhatsUpListBox.DataContext = mMessageData != null ? mMessageData : null;
            } else {
                BackgroundWorker searchWorker = new BackgroundWorker();
                searchWorker.WorkerReportsProgress = false;
                searchWorker.WorkerSupportsCancellation = true;
                searchWorker.RunWorkerCompleted +=
                                new RunWorkerCompletedEventHandler(whatsupSearchWorker_RunWorkerCompleted);
                searchWorker.DoWork += new DoWorkEventHandler(whatsupSearchWorker_DoWork);
                searchWorker.RunWorkerAsync(search);
            }
        }

        void whatsupSearchWorker_DoWork(object sender, DoWorkEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:whatsupSearchWorker_DoWork...");
            string search = e.Argument as string;
            e.Result = Tuple.Create(search, MessageDAO.searchWhatsup(CylanexConfig.getCurrentUserId(), search));
        }

        void whatsupSearchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:whatsupSearchWorker_RunWorkerCompleted...");
            Tuple<string, DataTable> result = e.Error == null ? e.Result as Tuple<string, DataTable> : null;
            if (result == null || result.Item1 != mWhatsupSearchText) return;
            mWhatsupSearchDataTable = result.Item2;
            WhatsUpListBox.DataContext = mWhatsupSearchDataTable;
            if (mWhatsupSearchDataTable != null &&
                mWhatsupSearchDataTable.Rows != null &&
                mWhatsupSearchDataTable.Rows.Count > 0) {
                WhatsupEmptyView.Visibility = Visibility.Hidden;
            } else {
                WhatsupEmptyView.Visibility = Visibility.Visible;
                WhatsupEmptyTextBlock.Text = TryFindResource("no_result_found") as string;
            }
            mWhatsupSearchText = "";
        }

        private void WhatsupTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:WhatsupTextBox_TextChanged...");
            TextBox textbox = sender as TextBox;
            if (!String.IsNullOrEmpty(textbox.Text)) {
                WhatsupSearchHintLabel.Content = "";
                WhatsupButtonSearchClear.Visibility = Visibility.Visible;
                startToSearchWhatsup(textbox.Text);
                Brush brush = new SolidColorBrush(Colors.Black);
                WhatsupSearchGrid.Background = brush;
                WhatsupSearchGrid.Opacity = 0.5;
            } else {
                string search = FindResource("search") as string;
                WhatsupSearchHintLabel.Content = search;
                WhatsupButtonSearchClear.Visibility = Visibility.Hidden;
                startToSearchWhatsup("");
                Brush brush = new SolidColorBrush(Colors.Black);
                WhatsupSearchGrid.Background = brush;
                WhatsupSearchGrid.Opacity = 0.3;
            }
        }

        private void WhatsupSearchTextBox_GotFocus(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:SearchTextBox_GotFocus...");
        }

        private void WhatsupSearchTextBox_LostFocus(object sender, RoutedEventArgs e) {
        }
        /*********************END-Search-WhatsUp************************/

        /*********************Get-Offline-Message************************/
        private void getOfflineMessage() {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:getOfflineMessage...");
            GetOfflineMessageHandler offlineMessageDispatcher =
                new GetOfflineMessageHandler(GetOfflineMessage.getOfflineMessage);
            Action<IAsyncResult> resultFunction = delegate(IAsyncResult asyncresult) {
                bool rev = offlineMessageDispatcher.EndInvoke(asyncresult);
                //更新界面
                if (rev) {
                    updateWhatsUp();
                    updateUnreadMessageView();
                }
            };

            AsyncCallback callback = (asyResult) => {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    resultFunction, asyResult);
            };

            offlineMessageDispatcher.BeginInvoke(
                 CylanexConfig.getDomainBean().restapi,
                 CylanexConfig.getCurrentUserId(),
                 callback,
                 null
                 );
        }

        /*********************Init-WhatsUp************************/
        private void initWhatsUp() {
            if (CylanexConstants.SIPMLE_AUDIO_ONLY)
                return;
            CylanexConstants.showLog("[CYLANEX]HomeScreen:initWhatsUp...");
            mMessageData = MessageDAO.getWhatsUpDataTable(CylanexConfig.getCurrentUserId());

            if (mMessageData != null && mMessageData.Rows != null && mMessageData.Rows.Count > 0) {
                WhatsupEmptyView.Visibility = Visibility.Hidden;
            } else {
                WhatsupEmptyView.Visibility = Visibility.Visible;
            }
            WhatsUpListBox.DataContext = mMessageData != null ? mMessageData : null;
        }

        /*********************Update-WhatsUp************************/
        private void updateWhatsUp() {
            if (CylanexConstants.SIPMLE_AUDIO_ONLY
                || CylanexConstants.SIPMLE_VIDEO_ONLY)
                return;
            CylanexConstants.showLog("[CYLANEX]HomeScreen:updateWhatsUp...");
            mMessageData = MessageDAO.getWhatsUpDataTable(CylanexConfig.getCurrentUserId());

            if (mMessageData != null && mMessageData.Rows != null && mMessageData.Rows.Count > 0) {
                WhatsupEmptyView.Visibility = Visibility.Hidden;
            } else {
                WhatsupEmptyView.Visibility = Visibility.Visible;
            }
            WhatsUpListBox.DataContext = mMessageData != null ? mMessageData : null;
        }

        /*********************Sync-Update-WhatsUp************************/
        private void syncUpdateWhatsUp() {
            if (CylanexConstants.SIPMLE_AUDIO_ONLY
                || CylanexConstants.SIPMLE_VIDEO_ONLY)
                return;
            try {
                MessageDAO.syncUpdateWhatsupBean(CylanexConfig.getCurrentUserId());
            } catch (Exception e) {
                CylanexConstants.showLog(TAG + e.Message.ToString());
            }
        }

        /*********************MouseDoubleClick-WhatsUp************************/
        private void WhatsUpListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            //结束托盘图标闪动
            if (NotifyIconTimer != null) {
                NotifyIconTimer.Stop();
                mNotifyIcon.Icon = new System.Drawing.Icon(
                Application.GetResourceStream(new Uri(
                "pack://application:,,,/EvsaNia;component/notify_icon.ico", UriKind.Absolute)).Stream);
            }
            CylanexConstants.showLog("[CYLANEX]HomeScreen:WhatsUpListBox_MouseDoubleClick...");
            try {
                object selectItem = WhatsUpListBox.SelectedItem;
                if (selectItem == null)
                    return; ;
                DataRowView dataRow = (DataRowView)selectItem;
                DataRow row = dataRow.Row;
                if (row == null)
                    return;
                int type = int.Parse(row[SQLiteHelperUtils.WhatsUpSummaryTable.WHATS_UP_SUMMARY_TYPE].ToString());
                string oppositeUserId = row[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID].ToString();
                string oppositeUserName = row[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME].ToString();
                string messageSource = row[SQLiteHelperUtils.WhatsUpSummaryTable.MSG_SOURCE].ToString();
                string uuid = row[SQLiteHelperUtils.WhatsUpSummaryTable.UUID].ToString();
                if (type == EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE) {
                    CylanexConfig.showMessageView(oppositeUserId, messageSource, uuid);
                    updateUnreadMessageView();
                } else if (type == EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_GROUP_CHAT)//群聊
                {
                    if (CylanexConstants.OPEN_WEBSOCKET_LISTENER) {
                        CylanexConfig.showGroupWindow(oppositeUserId, false);
                    } else {
                        CylanexConfig.showConferenceGroupWindow(oppositeUserId, true, false);
                    }
                } else if (type == EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_CONFERENCE)//会议
                {
                    CylanexConfig.showConferenceGroupWindow(oppositeUserId, false, false);
                } else if (type == EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MEETING)//网络会议
                {
                    MessageBean bean = MessageDAO.getMessageByOppositeUserId(mUserId, oppositeUserId);
                    if (bean == null)
                        return;
                    if (oppositeUserName.Equals(TryFindResource("Meeting_video_host") as string)) {
                        if (!CylanexConfig.getNetworkConnectedState() || CylanexConfig.isInMeetingKey()
                        || CylanexConfig.hasCall()) {
                            return;
                        }
                        CylanexConfig.showMeetingWindow(oppositeUserId, bean.has_video > 0 ? true : false, bean.display_name);
                    } else {
                        String error_str = string.Empty;
                        CallUtils.makeMeetingcall(oppositeUserId, bean.display_name,
                    ref error_str);
                        if (!string.IsNullOrEmpty(error_str))
                            MessageBoxUI.Show(error_str);
                        MessageDAO.updateMessageRead(mUserId, oppositeUserId);
                    }
                }
            } catch (Exception ex) {
                LogUtils.error(TAG, "WhatsUpListBox_MouseDoubleClick failed, ex : " + ex.Message.ToString());
            }
        }

        /*********************DoDelete-WhatsUp************************/
        private void WhatsUpMenuItem_Click(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:WhatsUpMenuItem_Click...");
            try {
                int selectIndex = WhatsUpListBox.SelectedIndex;
                var item = WhatsUpListBox.Items[selectIndex];
                DataRowView dataRow = (DataRowView)item;
                DataRow row = dataRow.Row;
                if (row == null)
                    return; ;
                int type = int.Parse(row[SQLiteHelperUtils.WhatsUpSummaryTable.WHATS_UP_SUMMARY_TYPE].ToString());
                string oppositeUserId = row[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID].ToString();
                if (String.IsNullOrEmpty(oppositeUserId)) {
                    return;
                }
                MenuItem currentItem = sender as MenuItem;
                switch (currentItem.Name) {
                    case "WhatsUpMenuRemove":
                        MessageDAO.removeWhatsupItem(CylanexConfig.getCurrentUserId(), oppositeUserId);
                        updateUnreadMessageView();
                        updateWhatsUp();
                        break;
                    case "WhatsUpMenuDelete":
                        string tips = FindResource("delete_entire_message") as string;
                        MessageBoxResult result = MessageBoxUI.Show(tips, MessageBoxCaption.Notify, MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes) {
                            MessageDAO.removeWhatsupItem(CylanexConfig.getCurrentUserId(), oppositeUserId);
                            if (type == EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE)
                                MessageDAO.clearMessageByUserId(CylanexConfig.getCurrentUserId(), oppositeUserId);
                            else if (type == EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_GROUP_CHAT
                                || type == EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_CONFERENCE)
                                ConferenceDAO.deleteConferenceGroupAllContent(CylanexConfig.getCurrentUserId(), oppositeUserId);
                            updateUnreadMessageView();
                            updateWhatsUp();
                        }
                        break;
                    default:
                        break;
                }
            } catch (Exception ex) {
                LogUtils.error(TAG, "WhatsUpMenuItem_Click failed, ex : " + ex.Message.ToString());
            }
        }

        /*********************Click-Head-Image************************/
        private void WhatsupHeadImage_Click(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:WhatsupHeadImage_Click...");
            object data = ((ListBoxItem)WhatsUpListBox.ContainerFromElement((Button)sender)).Content;
            DataRowView dataRow = data as DataRowView;
            if (dataRow == null) {
                return;
            }
            DataRow row = dataRow.Row;
            int type = int.Parse(row[SQLiteHelperUtils.WhatsUpSummaryTable.WHATS_UP_SUMMARY_TYPE].ToString());
            if (type != SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE)
                return;
            string oppositeUserId = row[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID].ToString();
            CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), oppositeUserId);

            if (user != null) {
                CylanexConfig.showContactInfoView(user.contact_id);
            }
        }

        /*********************Message-Reminder************************/
        private void updateUnreadMessageView() {
            if (CylanexConstants.SIPMLE_AUDIO_ONLY
                || CylanexConstants.SIPMLE_VIDEO_ONLY)
                return;
            CylanexConstants.showLog("[CYLANEX]HomeScreen:updateUnreadMessageView...");
            long unReadCount = MessageDAO.getAllMessageUnreadCount(CylanexConfig.getCurrentUserId())
                + ConferenceDAO.getAllUnreadConfAndGroupChatCount(CylanexConfig.getCurrentUserId());

            if (unReadCount > 0) {
                UnreadMessageCountGrid.Visibility = Visibility.Visible;
                UnreadMessageCountTextBlock.Text = unReadCount.ToString();
            } else {
                UnreadMessageCountGrid.Visibility = Visibility.Collapsed;
            }
        }

        /***************Sync-Whatsup-Data*****************/
        private void syncWhatsup() {
            if (CylanexConstants.SIPMLE_AUDIO_ONLY
                || CylanexConstants.SIPMLE_VIDEO_ONLY)
                return;
            CylanexConstants.showLog("[CYLANEX]HomeScreen:syncWhatsup...");
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerCompleted +=
                            new RunWorkerCompletedEventHandler(syncWhatsupBackgroundWorker_RunWorkerCompleted);
            worker.DoWork += new DoWorkEventHandler(syncWhatsupBackgroundWorker_DoWork);
            worker.RunWorkerAsync();
        }
    }
}
