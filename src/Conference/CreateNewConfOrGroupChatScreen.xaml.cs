/*
 * Builds the name and member list for a new or edited group chat or conference, then submits it.
 * Contacts come from a local table bound to ContactsListBox, optionally narrowed by a throttled
 * background search. Chosen people collect in mSelectedContactsList, which is bound to
 * SelectedContactsListBox. On submit, the OPEN_WEBSOCKET_LISTENER flag picks between a websocket
 * group path and a REST conference path. Input is copied into fields on the UI thread before a
 * BackgroundWorker does the network and database calls, and the worker's completion handler opens
 * the resulting window and closes this one. When a websocket group is being edited, a window hook
 * makes clicks on this window flash whichever dialog currently blocks it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

using EvsaNia.SqliteHelpers;
using EvsaNia.Contacts;
using EvsaNia.user;
using EvsaNia.domain;
using EvsaNia.Sockets;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using wy.malTask.Client;

namespace EvsaNia.Conference
{
    public partial class CreateNewConfOrGroupChatScreen : Window
    {
        /// <summary>
        /// Prefix passed to LogUtils.error so this window's error lines can be told apart in the
        /// log.
        /// </summary>
        private static readonly string TAG = "[CYLANEX]CreateNewConfOrGroupChatScreen:";

        /// <summary>
        /// Win32 message sent when the mouse moves or clicks over a window; its lParam carries the
        /// hit-test code in the low word and the triggering mouse message in the high word.
        /// </summary>
        private const int WM_SETCURSOR = 0x0020;
        // WM_SETCURSOR lParam: hit test HTERROR with a left button up / down message
        private const int SETCURSOR_ERROR_LBUTTONUP = 0x0202FFFE;
        private const int SETCURSOR_ERROR_LBUTTONDOWN = 0x0201FFFE;

        /// <summary>
        /// Id of the signed-in user; every DAO and API call is scoped by it, and the user may not
        /// be added twice or removed from the selection.
        /// </summary>
        private string mUserId;
        /// <summary>
        /// Chooses group wording over conference wording in the UI and forces mHasVideo to false on
        /// save.
        /// </summary>
        private bool mIsGroupChat;
        /// <summary>
        /// Chooses between the load-from-store and new-list initialisation, and between the save
        /// and create paths.
        /// </summary>
        private bool mIsEdit;
        /// <summary>
        /// Id of the group or conference being edited; the create workers overwrite it with the new
        /// id so their completion handler can open that window.
        /// </summary>
        private string mGroupUUID;

        private DomainBean mDomainBean;
        private UserInfo mUserInfo;

        /// <summary>
        /// An ObservableCollection, so the bound list box follows Add and RemoveAt on its own; the
        /// count label still has to be refreshed through updateSelectedCountView.
        /// </summary>
        private ObservableCollection<SelectedContacts> mSelectedContactsList;

        /// <summary>
        /// Both workers are kept as fields so ButtonCreateOrSave_Click can ignore a second submit
        /// while either one reports IsBusy.
        /// </summary>
        private BackgroundWorker mSavingBackgroundWorker;
        private BackgroundWorker mSavingEditBackgroundWorker;

        /// <summary>
        /// Created on the first text change and reused after that; it throttles searches to at most
        /// one per 300 ms.
        /// </summary>
        private DispatcherTimer searchTimer;
        /// <summary>
        /// Text of the most recently requested search; searchWorker_RunWorkerCompleted compares
        /// results against it to drop stale answers.
        /// </summary>
        private string mSearchText;
        private DataTable mSearchDataTable;

        /// <summary>
        /// Name and video flag are copied here on the UI thread because the DoWork handlers run on
        /// a pool thread and must not read controls.
        /// </summary>
        private string mConfOrGroupName;
        private bool mHasVideo;

        /// <summary>
        /// Loads the domain and user records synchronously; either may be null, and only the
        /// non-websocket-edit submit path checks them before use.
        /// </summary>
        public CreateNewConfOrGroupChatScreen(string userId, bool isGroupChat, bool isEdit, string groupUUID)
        {
            InitializeComponent();
            mUserId = userId;
            mIsGroupChat = isGroupChat;
            mIsEdit = isEdit;
            mGroupUUID = groupUUID;

            // mDomainBean supplies the restapi and php_restapi values passed as the first argument
            // to every ConferenceAPI call.
            mDomainBean = DomainDAO.getDomainBean(mUserId);
            mUserInfo = UserDAO.getUserInfoByUserId(mUserId);
            mSelectedContactsList = new ObservableCollection<SelectedContacts>();

        }

        /// <summary>
        /// The hook needs the window handle, which only exists once the source is initialised, so
        /// it is added here rather than in the constructor; it is installed only for websocket-mode
        /// edits.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER && mIsEdit)
            {
                HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                hwndSource.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Always returns IntPtr.Zero; whether WPF stops further processing of the message is
        /// decided solely by the handled flag that WmSetCursor sets.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch(msg)
            {
                case WM_SETCURSOR:
                   WmSetCursor(lParam, ref handled);
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Windows sends WM_SETCURSOR with the HTERROR hit-test when the user clicks a window that
        /// a modal dialog has disabled. If this window is inactive, the first active owned window
        /// is blinked; if it is active, the first other application window whose IsModal() returns
        /// true is activated and blinked. In every other case handled stays false so default cursor
        /// handling runs.
        /// </summary>
        private void WmSetCursor(IntPtr lParam, ref bool handled)
        {
            // ToInt32 turns the pointer-sized lParam into the packed hit-test and message value so
            // it can be compared with both constants.
            if (lParam.ToInt32() == SETCURSOR_ERROR_LBUTTONUP || lParam.ToInt32() == SETCURSOR_ERROR_LBUTTONDOWN)
            {
                if (!IsActive)
                {
                    //browse my child window and blink if it is modal
                    if (OwnedWindows.Count > 0)
                    {
                        //this should be a maximum one level deep browsing
                        foreach (Window w in OwnedWindows)
                        {
                            if (w.IsActive)
                            {
                                WindowBlinker.Blink(w);
                                handled = true;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    //browse all application windows and blink if it is modal
                    WindowCollection openWindows = Application.Current.Windows;
                    if (openWindows != null && openWindows.Count > 1)
                    {
                        // Skips this window itself, since it would otherwise match when it is
                        // shown modally.
                        Window modalWindow = openWindows.OfType<Window>().Where(p => p != this).Where(p => p.IsModal()).FirstOrDefault();
                        if (modalWindow != null)
                        {
                            modalWindow.Activate();
                            WindowBlinker.Blink(modalWindow);
                            handled = true;
                            return;
                        }
                    }
                }
            }
            // Also reached for any lParam other than the two HTERROR click values, leaving the
            // message to normal handling.
            handled = false;
        }

        #region common
        /// <summary>
        /// The title comes from one of four resource keys picked by mode and kind; TryFindResource
        /// yields null for a missing key, which leaves the title empty. The contact lists are
        /// filled only after the title text is set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!mIsEdit)
            {
                Title = mIsGroupChat ? TryFindResource("home_menu_create_group_chat") as string : TryFindResource("home_menu_create_conference") as string;
            }
            else
            {
                Title = mIsGroupChat ? TryFindResource("home_menu_edit_group_chat") as string : TryFindResource("home_menu_edit_conference") as string;
            }

            TopInputTipsTextBlock.Text = mIsGroupChat ? TryFindResource("group_name") as string : TryFindResource("conf_name") as string; 
            CreateTitleTextBlock.Text = Title;
            if (mIsEdit)
            {
                 initEditContactsData();
            }
            else
            {
                initContactsData();
            }
        }

        /// <summary>
        /// DragMove is called only while the left button is down, because WPF throws
        /// InvalidOperationException if it is called without it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Acts only on the Tag values "button_close" and "button_min"; any other tag does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string action = button.Tag.ToString();
            if (button.Tag.ToString() == "button_close")
            {
                Close();
            }
            else if (button.Tag.ToString() == "button_min")
            {
                WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Clearing Text raises TextChanged, whose timer tick reloads the full contact list;
        /// mSearchText is cleared at once so any search still running for the old text is discarded
        /// when it completes.
        /// </summary>
        private void ButtonSearchClear_Click(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Text = "";
            mSearchText = "";
            SearchHintLabel.Content = "";
            SearchTextBox.Focus();
        }
        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            SearchHintLabel.Content = "";
        }
        private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(SearchTextBox.Text))
            {
                string search = FindResource("search") as string;
                SearchHintLabel.Content = search;
            }
        }

        /// <summary>
        /// The first change starts the timer, and later changes while it runs are ignored. The tick
        /// reads whatever text is current at that moment, so typing "ab" within 300 ms produces one
        /// search for "ab".
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(searchTimer == null)
            {
                searchTimer = new DispatcherTimer();
                searchTimer.Interval = TimeSpan.FromMilliseconds(300);
                searchTimer.Tick += searchToTimer;
            }
            if (searchTimer.IsEnabled) return;
            searchTimer.Start();
        }

        private void searchToTimer(object sender, EventArgs e)
        {
            // The timer is stopped first so the next text change can start it again.
            searchTimer.Stop();
            string text = SearchTextBox.Text.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                SearchHintLabel.Content = "";
                ButtonSearchClear.Visibility = Visibility.Visible;
                startToSearch(text);
            }
            else
            {
                ButtonSearchClear.Visibility = Visibility.Collapsed;
                startToSearch("");
            }
        }

        /// <summary>
        /// Empty text reloads the whole contact table synchronously on the UI thread. Any other
        /// text starts a fresh worker, so several searches may be in flight at once and completion
        /// decides which result is kept.
        /// </summary>
        private void startToSearch(string search)
        {
            mSearchText = search;
            if (string.IsNullOrEmpty(search))
            {
                updateContactsData();
            }
            else
            {
                BackgroundWorker searchWorker = new BackgroundWorker();
                searchWorker.WorkerReportsProgress = false;
                searchWorker.WorkerSupportsCancellation = true;
                searchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(searchWorker_RunWorkerCompleted);
                searchWorker.DoWork += new DoWorkEventHandler(searchWorker_DoWork);
                searchWorker.RunWorkerAsync(search);
            }
        }

        private void searchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string search = e.Argument as string;
            // The search text is returned together with its table so the completion handler can
            // tell which request the result belongs to.
            e.Result = Tuple.Create(search, ContactsDAO.searchContactsOnlyUser(mUserId, search));
        }

        /// <summary>
        /// Errors are dropped silently. A result is applied only if its text still equals
        /// mSearchText: with searches for "a" and "ab" in flight, a late "a" result is thrown away
        /// because mSearchText is already "ab".
        /// </summary>
        private void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) return;
            Tuple<string, DataTable> result = e.Result as Tuple<string, DataTable>;
            if (result == null || result.Item1 != mSearchText) return;
            mSearchDataTable = result.Item2;
            ContactsListBox.DataContext = mSearchDataTable != null ? mSearchDataTable.DefaultView : null;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Only create-mode windows make this call on closing; edit windows skip it.
            if (!mIsEdit) CylanexConfig.initCreateNewConfOrGroupChatScreen();
        }
        #endregion

        #region contacts user view
        /// <summary>
        /// Fills the name field and the selected list from the stored group or conference. It falls
        /// back to initContactsData, a list holding only the current user, when there is no id, no
        /// stored record, or no member rows.
        /// </summary>
        private void initEditContactsData()
        {
            if (string.IsNullOrEmpty(mGroupUUID))
            {
                initContactsData();
                return;
            }

            // In websocket mode the name cannot be changed; only the member list is passed on at
            // submit.
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
            {
                updateContactsData();
                GroupBean groupBean = GroupDAO.getGroupByGroupId(mUserId, mGroupUUID);
                if(groupBean == null)
                {
                    initContactsData();
                    return;
                }
                ConfOrGroupChatNameTextBox.Text = groupBean.name;
                ConfOrGroupChatNameTextBox.IsReadOnly = true;
                // members is split on commas, and the loop bound leaves out the last element. For
                // example, "u1,u2," splits into "u1", "u2" and "" and adds u1 and u2. The current
                // user is added only if listed here.
                List<string> groupMemberList = groupBean.members.Split(',').ToList();
                for(int i = 0; i < groupMemberList.Count - 1; i++)
                {
                    SelectedContacts selectedBean = new SelectedContacts();
                    CompanyUser contactBean = ContactsDAO.getCompanyUserByUserId(mUserId, groupMemberList[i]);
                    selectedBean.selected_contact_user_id = groupMemberList[i];
                    // The raw id stands in as the display name when no contact row is found;
                    // selected_remove_contact is set only for ids that resolve to a contact.
                    selectedBean.selected_contact_display_name = groupMemberList[i];
                    if (contactBean != null)
                    {
                        selectedBean.selected_contact_head_image = contactBean.head_image;
                        selectedBean.selected_contact_display_name = contactBean.display_name;
                        selectedBean.selected_contact_user_id = contactBean.contact_user_id;
                        selectedBean.selected_remove_contact = true;
                    }
                   
                    mSelectedContactsList.Add(selectedBean);
                }

                SelectedContactsListBox.ItemsSource = mSelectedContactsList;
                updateSelectedCountView();
            }
            else
            {
                ConferenceBean conferenceBean = ConferenceDAO.getConferenceByGroupUUID(mUserId, mGroupUUID);
                if (conferenceBean == null)
                {
                    initContactsData();
                    return;
                }

                // Which of the two video buttons is visible is the only video state; the save
                // methods read it back from Video_Onbutton.
                if (conferenceBean.has_video)
                {
                    Video_Onbutton.Visibility = Visibility.Visible;
                    Video_Offbutton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Video_Onbutton.Visibility = Visibility.Collapsed;
                    Video_Offbutton.Visibility = Visibility.Visible;
                }

                ConfOrGroupChatNameTextBox.Text = conferenceBean.conf_name;

                // Members come from the local conference member table, not from the server.
                DataTable conferenceMmeberDataTable = ConferenceDAO.getConferenceMemberTable(mUserId, mGroupUUID);

                if (conferenceMmeberDataTable != null && conferenceMmeberDataTable.Rows != null && conferenceMmeberDataTable.Rows.Count > 0)
                {
                    updateContactsData();
                    for (int i = 0; i < conferenceMmeberDataTable.Rows.Count; i++)
                    {
                        string cylanexId = conferenceMmeberDataTable.Rows[i][SQLiteHelperUtils.ConferenceMemberTable.CYLANEX_ID].ToString();
                        SelectedContacts selectedContact = new SelectedContacts();

                        CompanyUser companyUser = ContactsDAO.getCompanyUserByUserId(mUserId, cylanexId);
                        selectedContact.selected_contact_user_id = cylanexId;
                        if(companyUser != null)
                        {
                            selectedContact.selected_contact_display_name = companyUser.display_name;
                            selectedContact.selected_contact_head_image = companyUser.head_image;
                        }
                        // Falls back to the id when the contact has no display name or is unknown.
                        if(string.IsNullOrEmpty(selectedContact.selected_contact_display_name))
                        {
                            selectedContact.selected_contact_display_name = cylanexId;
                        }
                        mSelectedContactsList.Add(selectedContact);
                    }
                    SelectedContactsListBox.ItemsSource = mSelectedContactsList;
                    updateSelectedCountView();
                }
                else
                {
                    initContactsData();
                }
            }
        }
        /// <summary>
        /// Starts the selection with only the current user, so the creator is always sent as a
        /// member. ButtonRemove_Click refuses to take this entry out again.
        /// </summary>
        private void initContactsData()
        {
            updateContactsData();
            SelectedContacts selectedContact = new SelectedContacts();

            CompanyUser companyUser = ContactsDAO.getCompanyUserByUserId(mUserId, mUserId);
            selectedContact.selected_contact_user_id = mUserId;
            if(companyUser != null)
            {
                selectedContact.selected_contact_display_name = companyUser.display_name;
                selectedContact.selected_contact_head_image = companyUser.head_image;
            }
            if (string.IsNullOrEmpty(selectedContact.selected_contact_display_name))
            {
                selectedContact.selected_contact_display_name = mUserId;
            }
            mSelectedContactsList.Add(selectedContact);
            SelectedContactsListBox.ItemsSource = mSelectedContactsList;
        }

        private void updateContactsData()
        {
            // Loads every user contact; also used to restore the full list after a search is
            // cleared. The list box binds through DataContext to the table's DefaultView.
            DataTable dataTable = ContactsDAO.getContactsDataTable(mUserId, ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL);
            ContactsListBox.DataContext = dataTable != null ? dataTable.DefaultView : null;
        }

        /// <summary>
        /// Finds the row behind the clicked button via its ListBoxItem container and reads three
        /// columns whose names must match the table built by ContactsDAO. Any exception, such as a
        /// failed cast, is only logged.
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem lbi = (ListBoxItem)ContactsListBox.ContainerFromElement((Button)sender);
                DataRowView drv = lbi.Content as DataRowView;

                string userId = drv["Company_Contact_User_ID"].ToString();
                string head_image = drv["Company_Contact_Head_Image"].ToString();
                string display_name = drv["Company_Contact_Display_Name"].ToString();

                if (string.IsNullOrEmpty(userId))
                {
                    return;
                }

                // The current user and anyone already in the list are rejected with a tip instead
                // of being added again.
                if (hasSelectedContact(userId))
                {
                    string hasSelected = TryFindResource("has_selected_tips") as string;
                    MessageBoxUI.Show(hasSelected);
                    return;
                }

                SelectedContacts selectedContact = new SelectedContacts();
                selectedContact.selected_contact_user_id = userId;
                selectedContact.selected_contact_display_name = display_name;
                selectedContact.selected_contact_head_image = head_image;
                if (string.IsNullOrEmpty(selectedContact.selected_contact_display_name))
                {
                    selectedContact.selected_contact_display_name = userId;
                }

                mSelectedContactsList.Add(selectedContact);
                SelectedContactsListBox.ItemsSource = mSelectedContactsList;
                // Selects and scrolls to the new last entry so the user sees what was just added.
                SelectedContactsListBox.SelectedIndex = SelectedContactsListBox.Items.Count - 1;
                SelectedContactsListBox.ScrollIntoView(SelectedContactsListBox.SelectedItem);

                updateSelectedCountView();
            }
            catch(Exception ex)
            {
                CylanexConstants.showLog("ButtonAdd_Click failed ex : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns true for the user's own id even when that id is absent from the list, then scans
        /// linearly; userId must be non-null because Equals is called on it.
        /// </summary>
        private bool hasSelectedContact(string userId)
        {
            if (userId.Equals(mUserId))
            {
                return true;
            }

            for(int i = 0; i < mSelectedContactsList.Count; i++)
            {
                if (userId.Equals(mSelectedContactsList[i].selected_contact_user_id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first entry with a matching id and does nothing when none matches.
        /// </summary>
        private void removeSelectedContact(string userId)
        {
            for (int i = 0; i < mSelectedContactsList.Count; i++)
            {
                if (userId.Equals(mSelectedContactsList[i].selected_contact_user_id))
                {
                    mSelectedContactsList.RemoveAt(i);
                    return;
                }
            }
        }

        private void updateSelectedCountView()
        {
            if (mSelectedContactsList == null) return;
            SelectedCountTextBlock.Text = mSelectedContactsList.Count.ToString();
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem lbi = (ListBoxItem)SelectedContactsListBox.ContainerFromElement((Button)sender);
                SelectedContacts selectedContact = (SelectedContacts)lbi.Content;
                // The user's own entry cannot be removed, which keeps the creator among the
                // members.
                if (selectedContact.selected_contact_user_id.Equals(mUserId))
                {
                    string notRemove = TryFindResource("can_not_remove_your_self") as string;
                    MessageBox.Show(notRemove);
                    return;
                }
                removeSelectedContact(selectedContact.selected_contact_user_id);
                SelectedContactsListBox.ItemsSource = mSelectedContactsList;
                updateSelectedCountView();
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("ButtonRemove_Click failed ex : " + ex.Message.ToString());
            }
        }
        #endregion

        #region create || save
        /// <summary>
        /// Websocket edits send every selected id, including members loaded at start, to the open
        /// GroupWindow's addGroupMember, and the window then closes whether or not a group window
        /// was found. All other cases validate the name and the loaded user and domain records
        /// before starting a worker.
        /// </summary>
        private void ButtonCreateOrSave_Click(object sender, RoutedEventArgs e)
        {
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER && mIsEdit)
            {
                GroupWindow groupWindow = CylanexConfig.getGroupWindowByGroup_id(mGroupUUID);
                if(groupWindow != null)
                {
                    List<string> addMemberIds = new List<string>();
                    for (int i = 0; i < mSelectedContactsList.Count; i++)
                    {
                        addMemberIds.Add(mSelectedContactsList[i].selected_contact_user_id);
                    }
                    groupWindow.addGroupMember(addMemberIds);
                }
                Close();
            }
            else
            {
                // Ignores the click while either save worker runs, so a double click cannot start
                // a second submit.
                if ((mSavingBackgroundWorker != null && mSavingBackgroundWorker.IsBusy) || (mSavingEditBackgroundWorker != null && mSavingEditBackgroundWorker.IsBusy))
                {
                    return;
                }

                if (string.IsNullOrEmpty(ConfOrGroupChatNameTextBox.Text))
                {
                    string tips = mIsGroupChat ? TryFindResource("create_group_chat_failed_no_name") as string : TryFindResource("create_conf_failed_no_name") as string;
                    MessageBoxUI.Show(tips);
                    return;
                }

                if (mUserInfo == null || mDomainBean == null)
                {
                    LogUtils.error(TAG, "ButtonCreateOrSave_Click user info or domain bean is null.");
                    return;
                }

                
                // An edit with no group id goes through the create path, matching the fallback in
                // initEditContactsData.
                if (mIsEdit && !string.IsNullOrEmpty(mGroupUUID))
                {
                    startToSavingEdit();
                }
                else
                {
                    startToCreateNew();
                }
            }
        }

        private void startToSavingEdit()
        {
            // Shows the saving overlay, which stays up until the completion handler closes the
            // window or hides it on error.
            SavingTipsView.Visibility = Visibility.Visible;
            mConfOrGroupName = ConfOrGroupChatNameTextBox.Text;

            // Group chats never carry video; conferences take the state of the video toggle.
            mHasVideo = (!mIsGroupChat && Video_Onbutton.Visibility == Visibility.Visible);

            mSavingEditBackgroundWorker = new BackgroundWorker();
            mSavingEditBackgroundWorker.WorkerReportsProgress = false;
            mSavingEditBackgroundWorker.WorkerSupportsCancellation = true;
            mSavingEditBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(savingEditWorker_RunWorkerCompleted);
            mSavingEditBackgroundWorker.DoWork += new DoWorkEventHandler(savingEditWorker_DoWork);
            mSavingEditBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Loads the stored conference, asks for a fresh provision for the current video setting
        /// and copies its fields when the reply parses. It then updates the server and throws on
        /// failure, so the completion handler gets e.Error and no members are touched. If no
        /// conference is stored, the first assignment throws and also surfaces as e.Error.
        /// </summary>
        private void savingEditWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ConferenceBean conferenceBean = ConferenceDAO.getConferenceByGroupUUID(mUserId, mGroupUUID);

            string response = ConferenceAPI.getConferenceProvision(mDomainBean.restapi, mHasVideo);
            ConferenceProvision conferenceProvision = ConferenceJSONUtils.getConferenceProvisionByJson(response);
            if (conferenceProvision != null)
            {
                conferenceBean.dialin_number = conferenceProvision.dialin_number;
                conferenceBean.server_conf_name = conferenceProvision.server_name;
                conferenceBean.host_access = conferenceProvision.host_access;
                conferenceBean.guest_access = conferenceProvision.guest_access;
            }

            conferenceBean.conf_name = mConfOrGroupName;
            conferenceBean.has_video = mHasVideo;
            conferenceBean.is_group_chat = mIsGroupChat;

            string updateResponse = ConferenceAPI.updateConference(mDomainBean.php_restapi, conferenceBean);
            CylanexConstants.showLog("savingEditWorker_DoWork update response  = " + updateResponse);
            if (!ConferenceJSONUtils.isResponseSuccess(updateResponse))
            {
                throw new InvalidOperationException("Update conference failed: " + updateResponse);
            }
            // The local copy is saved only after the server accepted the update.
            ConferenceDAO.saveConferenceBean(mUserId, conferenceBean);

            // Members are replaced wholesale: each locally stored member is deleted on the server,
            // then the whole selected list is added back, with no difference computed.
            DataTable conferenceMmeberDataTable = ConferenceDAO.getConferenceMemberTable(mUserId, mGroupUUID);
            if (conferenceMmeberDataTable != null && conferenceMmeberDataTable.Rows != null && conferenceMmeberDataTable.Rows.Count > 0)
            {
                for (int i = 0; i < conferenceMmeberDataTable.Rows.Count; i++)
                {
                    string cylanexId = conferenceMmeberDataTable.Rows[i][SQLiteHelperUtils.ConferenceMemberTable.CYLANEX_ID].ToString();
                    ConferenceAPI.deleteConferenceMember(mDomainBean.php_restapi, mGroupUUID, cylanexId);
                }
            }

            for (int i = 0; i < mSelectedContactsList.Count; i++)
            {
                SelectedContacts selectedContact = mSelectedContactsList[i];
                string addMemberresponse = ConferenceAPI.addConferenceMember(mDomainBean.php_restapi, mGroupUUID, selectedContact.selected_contact_user_id, selectedContact.selected_contact_display_name, "", "");
            }
        }

        /// <summary>
        /// On success, an already open conference window is brought forward and refreshed from the
        /// server, otherwise a new one is opened, and then this window closes. On failure the
        /// overlay is hidden and the exception text shown, leaving the form open for another try.
        /// </summary>
        private void savingEditWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                ConferenceGroupScreen conferenceGroupScreen = CylanexConfig.getConferenceWindowByGroupUUID(mGroupUUID);
                if (conferenceGroupScreen != null)
                {
                    conferenceGroupScreen.Activate();
                    conferenceGroupScreen.updateConferenceInfoAndMemberFromServer();
                }
                else
                {
                    CylanexConfig.showConferenceGroupWindow(mGroupUUID, mIsGroupChat, false);
                }

                this.Close();
            }else if(e.Error != null){
                SavingTipsView.Visibility = Visibility.Collapsed;
                MessageBox.Show(e.Error.ToString());
            }
        }

        private void startToCreateNew()
        {
            SavingTipsView.Visibility = Visibility.Visible;
            mConfOrGroupName = ConfOrGroupChatNameTextBox.Text;
            mHasVideo = (!mIsGroupChat && Video_Onbutton.Visibility == Visibility.Visible);

            mSavingBackgroundWorker = new BackgroundWorker();
            mSavingBackgroundWorker.WorkerReportsProgress = false;
            mSavingBackgroundWorker.WorkerSupportsCancellation = true;
            mSavingBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(savingWorker_RunWorkerCompleted);
            mSavingBackgroundWorker.DoWork += new DoWorkEventHandler(savingWorker_DoWork);
            mSavingBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a pool thread and reads only the snapshot fields and the selected list. Any
        /// exception thrown here reaches savingWorker_RunWorkerCompleted as e.Error.
        /// </summary>
        private void savingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
            {
                List<string> memberList = new List<string>();
                for (int i = 0; i < mSelectedContactsList.Count; i++)
                {
                    memberList.Add(mSelectedContactsList[i].selected_contact_user_id);
                }

                // Websocket path: the server builds the group from the name and member ids and
                // returns its record; null means failure and is thrown.
                string createGroupJSON = GroupJSONUtil.createAddGroupJSON(mConfOrGroupName, memberList);
                GroupBean groupBean = WebSocketsAPI.AddGroup(createGroupJSON);
                if (groupBean == null)
                {
                    LogUtils.error(TAG, "savingWorker_DoWork GroupBean is null.");
                    throw new InvalidOperationException("Create group failed.");
                }
                // head_image is built from the first five selected contacts, each image followed
                // by a comma; with seven contacts it becomes "h0,h1,h2,h3,h4,".
                StringBuilder headImageSB = new StringBuilder();
                for (int i = 0; i < mSelectedContactsList.Count; i++)
                {
                    if (i > 4) break;
                    headImageSB.AppendFormat("{0},", mSelectedContactsList[i].selected_contact_head_image);
                }
                groupBean.head_image = headImageSB.ToString();
                GroupDAO.saveGroupBean(mUserId, groupBean);
                // The new id is written on the worker thread and read in the completion handler,
                // which runs only after DoWork has returned.
                mGroupUUID = groupBean.group_id;
            }
            else
            {
                // REST path: the provision must include both server_name and dialin_number,
                // otherwise creation stops with an exception.
                string provisionResponse = ConferenceAPI.getConferenceProvision(mDomainBean.restapi, mHasVideo);
                CylanexConstants.showLog("savingWorker_DoWork provisionResponse ============================== \n" + provisionResponse);

                ConferenceProvision conferenceProvision = ConferenceJSONUtils.getConferenceProvisionByJson(provisionResponse);
                if (conferenceProvision == null || string.IsNullOrEmpty(conferenceProvision.server_name) || string.IsNullOrEmpty(conferenceProvision.dialin_number))
                {
                    LogUtils.error(TAG, "savingWorker_DoWork provision is null.");
                    e.Result = provisionResponse;
                    throw new InvalidOperationException("Conference provision failed: " + provisionResponse);
                }

                ConferenceBean conferenceBean = new ConferenceBean();
                conferenceBean.host_user_id = mUserId;
                conferenceBean.dialin_number = conferenceProvision.dialin_number;
                conferenceBean.conf_name = mConfOrGroupName;

                // Nine random decimal digits such as "047193852"; leading zeros stay because the
                // id is kept as a string.
                string randomResult = getRandomDigits(9);

                conferenceBean.conf_id = randomResult;
                conferenceBean.server_conf_name = conferenceProvision.server_name;
                conferenceBean.host_access = conferenceProvision.host_access;
                conferenceBean.guest_access = conferenceProvision.guest_access; 
                // a unique group id per conference, used to look the conference bean up by group_uuid
                conferenceBean.group_uuid = AESUtils.getMD5Str(Guid.NewGuid().ToString());
                conferenceBean.type = "one_time";
                // The password is eight random lowercase letters.
                conferenceBean.password = getRadomString(8);
                conferenceBean.recurring = 0;
                conferenceBean.is_group_chat = mIsGroupChat;
                conferenceBean.has_video = mHasVideo;

                string createResponse = ConferenceAPI.createNewConference(mDomainBean.php_restapi, conferenceBean);
                CylanexConstants.showLog("savingWorker_DoWork createResponse ============================== \n" + createResponse);
                if (!ConferenceJSONUtils.isResponseSuccess(createResponse))
                {
                    e.Result = createResponse;
                    throw new InvalidOperationException("Create conference failed: " + createResponse);
                }

                // Saved locally only after the server accepts the create; members are then added
                // under the new group_uuid, starting with the creator placed first by
                // initContactsData.
                ConferenceDAO.saveConferenceBean(mUserId, conferenceBean);
                mGroupUUID = conferenceBean.group_uuid;
                for (int i = 0; i < mSelectedContactsList.Count; i++)
                {
                    SelectedContacts selectedContact = mSelectedContactsList[i];
                    string addMemberresponse = ConferenceAPI.addConferenceMember(mDomainBean.php_restapi, conferenceBean.group_uuid, selectedContact.selected_contact_user_id, selectedContact.selected_contact_display_name, "", "");
                }
            }
        }

        /// <summary>
        /// Opens a group window or a conference window depending on the websocket flag, using the
        /// mGroupUUID set by DoWork, then closes; on failure the overlay is hidden and the error
        /// shown.
        /// </summary>
        private void savingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(e.Error == null)
            {
                if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
                {
                    CylanexConfig.showGroupWindow(mGroupUUID, true);
                }
                else CylanexConfig.showConferenceGroupWindow(mGroupUUID, mIsGroupChat, false);
                Close();
            }else if(e.Error != null)
            {
                SavingTipsView.Visibility = Visibility.Collapsed;
                MessageBoxUI.Show(e.Error.ToString());
            }
        }

        //return a random string of decimal digits with the given length
        private string getRandomDigits(int length)
        {
            // Each digit comes from its own four-byte random draw, read as a UInt32 and reduced
            // modulo 10; a draw of 1234567 gives the digit 7, and a length of 0 gives an empty
            // string.
            StringBuilder res = new StringBuilder();
            using (RNGCryptoServiceProvider rad = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    rad.GetBytes(buffer);
                    res.Append(BitConverter.ToUInt32(buffer, 0) % 10u);
                }
            }
            return res.ToString();
        }

        //return random String when length is the input length
        private string getRadomString(int length)
        {
            string allchar = "abcdefghijklmnopqrstuvwxyz";//from a to z
            char[] charArray = allchar.ToCharArray();
            int size = allchar.Length; 
            StringBuilder res = new StringBuilder();
            using (RNGCryptoServiceProvider rad = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    rad.GetBytes(buffer);
                    // The four random bytes are read as a UInt32 and reduced modulo 26 to index
                    // the letters; a value of 30 gives index 4, which is 'e'.
                    int pos = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)size);
                    res.Append(charArray[pos]);
                }
            }
            return res.ToString();
        }
        #endregion

        #region video
        /// <summary>
        /// Clicking the visible "on" button hides it and shows "off", and the reverse, so exactly
        /// one of the two is visible. Video_Onbutton's visibility is what both save paths read as
        /// mHasVideo.
        /// </summary>
        private void Video_ButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string action = button.Tag.ToString();
            if (action == "on_button")
            {
                Video_Onbutton.Visibility = Visibility.Collapsed;
                Video_Offbutton.Visibility = Visibility.Visible;
            }
            else if(action == "off_button")
            {
                Video_Onbutton.Visibility = Visibility.Visible;
                Video_Offbutton.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region Bean 
        /// <summary>
        /// Row type bound to SelectedContactsListBox. Its plain auto properties raise no change
        /// notifications, so the view shows changes to an entry only through the collection itself.
        /// selected_remove_contact is set only when a websocket group is loaded for editing.
        /// </summary>
        public class SelectedContacts
        {
            public string selected_contact_user_id { get; set; }
            public string selected_contact_head_image { get; set; }
            public string selected_contact_display_name { get; set; }
            public bool selected_remove_contact { get; set; }
        }
        #endregion
    }
}
