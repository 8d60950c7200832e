/*
 * The contacts part of the home window. It fetches company users and their statuses from REST
 * endpoints, then reads contacts and groups back through ContactsDAO. It shows them two ways: as
 * group rows of ContactsListItem in contentGrid, and as a flat DataTable bound to ContactsListBox.
 * Each remote call runs on a worker thread through delegate BeginInvoke, and its callback posts a
 * handler to this window's Dispatcher at Background priority, so EndInvoke and every UI change
 * happen on the UI thread. initContacts starts the chain, which ends with a DispatcherTimer that
 * keeps statuses in sync. Row handlers read the clicked or selected DataRowView to open messages
 * or contact info, or to place calls through call().
 */
using EvsaNia.Messages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvsaNia.SqliteHelpers;
using EvsaNia.Contacts;
using EvsaNia.Call;
using System.Windows.Threading;
using EvsaNia.Utils;
using System.Collections.Concurrent;
using EvsaNia.Settings;
using EvsaNia.Widgets;
using Baidu.Aip.Speech;
using System.Runtime.Remoting;
using CompanyUserTable = EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable;
using EChatTable = EvsaNia.SqliteHelpers.SQLiteHelperUtils.EChatTable;

namespace EvsaNia
{
    /// <summary>
    /// HomeScreen.xaml 的交互逻辑
    /// </summary>
    public partial class HomeScreen
    {
        #region Methods
        /// <summary>
        /// Opens the message view for the selected contact on double-click. Rows whose contact type
        /// is not TYPE_USER are ignored. Any exception, such as a non-numeric type column, is
        /// logged and the click does nothing.
        /// </summary>
        private void ContactsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ContactsListBox_MouseDoubleClick...");
            try
            {
                object item = ContactsListBox.SelectedItem;
                if (item == null)
                    return;

                // ContactsListBox is bound to a DataTable, so its items are DataRowViews. Any
                // other item type throws here and the catch below logs it.
                DataRowView d = (DataRowView)item;
                if (d == null)
                {
                    return;
                }
                DataRow dataitem = d.Row;
                if (dataitem == null)
                { 
                    return;
                }
                // int.Parse throws on an empty or DBNull type column, which sends control to the
                // catch.
                if (int.Parse(dataitem[CompanyUserTable.COMPANY_CONTACT_TYPE].ToString()) != CompanyUserTable.TYPE_USER)
                {
                    return;
                }
                // The user id column, not the numeric contact id, is the target handed to the
                // message view.
                string targetNumber = dataitem[CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();
                CylanexConfig.showMessageView(targetNumber);
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "ContactsListBox_MouseDoubleClick failed, ex : "+ex.Message.ToString());
            }

        }
        /// <summary>
        /// EChat rows have no type filter. The row's Id and UUID are passed with the "web" channel
        /// to the same message view that contacts use.
        /// </summary>
        private void EchatListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:EchatListBox_MouseDoubleClick...");
            try
            {
                object item = EChatListBox.SelectedItem;
                if (item == null)
                    return;

                DataRowView d = (DataRowView)item;
                if (d == null)
                {
                    return;
                }
                DataRow dataitem = d.Row;
                if (dataitem == null)
                {
                    return;
                }
                string targetNumber = dataitem[EChatTable.Id].ToString();
                string uuid = dataitem[EChatTable.UUID].ToString();
                CylanexConfig.showMessageView(targetNumber, "web", uuid);
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "EchatListBox_MouseDoubleClick failed, ex : "+ex.Message.ToString());
            }
        }
        /// <summary>
        /// CallAPI.getQueueInfo runs on a worker thread. Its completion callback re-posts
        /// resultFunction to the Dispatcher, so EndInvoke and the IncomingScreen updates run on the
        /// UI thread. Any exception thrown by the API call surfaces at EndInvoke, on that thread.
        /// </summary>
        private void getQueueInfo(string queuename)
        {
            CylanexConstants.showLog("GetQueueInfoHandler...");
            GetQueueInfoHandler GetQueueInfoDelegate = new GetQueueInfoHandler(CallAPI.getQueueInfo);
            Action<IAsyncResult> resultFunction = new Action<IAsyncResult>((asyncresult) =>
            {
                incommingcallInfo incommingcallInfo = GetQueueInfoDelegate.EndInvoke(asyncresult);
                if (incommingcallInfo != null)
                {
                    // The queue panel becomes visible whenever info arrives, even with an empty
                    // member list. The wait time is set only when there is at least one member.
                    IncomingScreen.mainFrm.queue_view.Visibility = System.Windows.Visibility.Visible;
                    if (incommingcallInfo.members.Count > 0)
                    {
                        // Only the first member's wait_seconds is shown. For example, members with
                        // 30 and 90 seconds show 30.
                        IncomingScreen.setQueueInfo(incommingcallInfo.display, incommingcallInfo.members[0].wait_seconds);
                    }
                }
            });
            var callback = new AsyncCallback(asyResult =>
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
            });

            // The guard comes after the delegates are built but before BeginInvoke. With no domain
            // bean or user id, nothing is sent and neither callback ever runs.
            if (CylanexConfig.getDomainBean() == null || String.IsNullOrEmpty(CylanexConfig.getCurrentUserId()))
            {
                return;
            }
            GetQueueInfoDelegate.BeginInvoke(CylanexConfig.getDomainBean().restapi, queuename, callback, null);
        }

        /// <summary>
        /// Looks up a phone number on a worker thread, then on the UI thread picks one of two
        /// windows. A found contact gets the ticket window; otherwise a create-contact window opens
        /// for the number. At most one of each window is open at a time: an existing instance in
        /// Application.Current.Windows makes the handler return.
        /// </summary>
        private void getContactAndTickets(string phone)
        {
            CylanexConstants.showLog("GetContactAndTicketsHandler...");
            GetContactAndTicketsHandler GetContactAndTicketsDelegate = new GetContactAndTicketsHandler(CallAPI.getContactAndTickets);
            Action<IAsyncResult> resultFunction = new Action<IAsyncResult>((asyncresult) =>
            {
                hscontact hscontact = GetContactAndTicketsDelegate.EndInvoke(asyncresult);
                // A contact counts as found if it has an email, even with zero tickets. The ticket
                // count is only checked when the email is empty.
                if (hscontact != null && (!String.IsNullOrEmpty(hscontact.email) || hscontact.tickets.Count !=0))
                {
                    foreach (Window window in Application.Current.Windows)
                    {
                        if(window is HubSpotTicketScreen)
                        {
                            return;
                        }
                    }
                    // Recenters this window on the primary screen before placing the popup.
                    // Example: a 1920x1040 area with a 400x700 window gives Left 760 and Top 170,
                    // and the ticket window then opens at Left 1174, Top 170.
                    double Height_screen = System.Windows.SystemParameters.FullPrimaryScreenHeight;
                    double Width_screen = System.Windows.SystemParameters.FullPrimaryScreenWidth;
                    Top = (Height_screen - this.Height) / 2;
                    Left = (Width_screen - this.Width) / 2;
                    HubSpotTicketScreen hubSpotTicketScreen = new HubSpotTicketScreen(hscontact,mUserId);

                    hubSpotTicketScreen.WindowStartupLocation = WindowStartupLocation.Manual;
                    // The popup sits 414 units right of this window's left edge and shares its
                    // top.
                    hubSpotTicketScreen.Left = Left + 414;
                    hubSpotTicketScreen.Top = Top;
                    hubSpotTicketScreen.Show();
                }
                else
                {
                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window is CreatehsContactScreen)
                        {
                            return;
                        }
                    }
                    CreatehsContactScreen createhsContactScreen = new CreatehsContactScreen(phone);
                    createhsContactScreen.WindowStartupLocation = WindowStartupLocation.Manual;
                    // In this branch the home window is not recentered, so Left and Top are
                    // wherever the window currently is.
                    createhsContactScreen.Left = Left + 414;
                    createhsContactScreen.Top = Top;
                    createhsContactScreen.Show();
                }

            });
            var callback = new AsyncCallback(asyResult =>
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
            });

            if (CylanexConfig.getDomainBean() == null || String.IsNullOrEmpty(CylanexConfig.getCurrentUserId()))
            {
                return;
            }
            GetContactAndTicketsDelegate.BeginInvoke(CylanexConfig.getDomainBean().new_php_restapi, phone, callback, null);
        }

        /// <summary>
        /// The startup entry for contacts, skipped in audio-only mode. It starts the remote
        /// company-user fetch and then, without waiting, draws group rows from local data. When the
        /// fetch succeeds, the callback fills the agent list or the contact list, requests
        /// statuses, starts the status timer and loads terminal units. That order matters, because
        /// the timer and the status fill both expect the fetched data to be stored.
        /// </summary>
        private void initContacts()
        {
            if (CylanexConstants.SIPMLE_AUDIO_ONLY)
            {
                return;
            }
            CylanexConstants.showLog("[CYLANEX]HomeScreen:initContacts...");

            GetCompanyUserHandler GetCompanyUserDelegate = new GetCompanyUserHandler(GetCompanyUser.getCompanyUser);
            Action<IAsyncResult> resultFunction = new Action<IAsyncResult>((asyncresult) =>
            {

                bool result = GetCompanyUserDelegate.EndInvoke(asyncresult);

                if (result)
                {
                    if (CylanexConfig.getIsAgent())
                    {
                        initAgentList();
                    }
                    else
                    {
                        fillContactList();
                    }
                    InitContactsList();
                    startToSyncContactsStatus();

                    TerminalWindow.getTerminalunits(mUserId);
                }

            });
            var callback = new AsyncCallback(asyResult =>
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
            });


            // Passes both REST bases and the current user id. Unlike the other fetches, this one
            // has no domain-bean guard before it.
            GetCompanyUserDelegate.BeginInvoke(CylanexConfig.getDomainBean().php_restapi, CylanexConfig.getDomainBean().new_php_restapi, CylanexConfig.getCurrentUserId(), callback, null);


            // Cached groups are drawn at once, so the list is not blank while the network call is
            // pending. The callback later clears and rebuilds contentGrid.
            DataTable contactsdatatable1 = ContactsDAO.getContactsDataTable(mUserId, ContactsDAO.COLLECTION_TYPE_GROUP, ContactsDAO.COLLECTION_STATUS_ALL);
            if (contactsdatatable1 != null && contactsdatatable1.Rows != null && contactsdatatable1.Rows.Count > 0)
            {
                contentGrid.Children.Clear();
                int i = contactsdatatable1.Rows.Count;
                // Allocates one grid row per group plus one for the ungrouped bucket. Example: 3
                // groups give 4 rows, with groups in rows 0 to 2 and "NotGroup" in row 3.
                // Children.Clear leaves existing RowDefinitions in place, so each rebuild appends
                // rows after them.
                InitRows(i + 1, contentGrid);

                for (int j = 0; j < contactsdatatable1.Rows.Count; j++)
                {
                    companygroup item = new companygroup();
                    item.contact_type = int.Parse(contactsdatatable1.Rows[j][CompanyUserTable.COMPANY_CONTACT_TYPE].ToString());
                    item.contact_id = int.Parse(contactsdatatable1.Rows[j][CompanyUserTable.COMPANY_CONTACT_ID].ToString());
                    item.head_image = contactsdatatable1.Rows[j][CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE].ToString();
                    item.display_name = contactsdatatable1.Rows[j][CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME].ToString();

                    // These early rows get no call listener and no child list or counts; they only
                    // show the group name and image.
                    ContactsListItem a1 = new ContactsListItem(this, item, null);
                    contentGrid.Children.Add(a1);
                    Grid.SetRow(a1, j);
                }

                // A synthetic group with contact_id -1 stands for contacts without a group.
                // fillContactList uses the same -1 id to query its members.
                companygroup item4 = new companygroup();
                item4.contact_type = 1;
                item4.contact_id = -1;
                item4.head_image = "";
                item4.display_name = this.FindResource("NotGroup") as string;

                ContactsListItem item3 = new ContactsListItem(this, item4, null);
                contentGrid.Children.Add(item3);
                Grid.SetRow(item3, i);
            }
            else
            {
                // With no cached groups, the empty view replaces the tab control until the fetch
                // callback fills the lists.
                ContactsEmptyView.Visibility = Visibility.Visible;
                ContactListTabControl.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Overload driven by an agent status list. It performs the same status fetch and flat-list
        /// binding as fillContactList. Group rows are built only when dataList has entries;
        /// otherwise the flat ContactsListBox is shown instead of the tabs.
        /// </summary>
        private void InitContactsList(List<AgentStatusBean> dataList)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:InitContactsList...");
            GetCompanyUserStatusHandler GetCompanyUserStatusDelegate = new GetCompanyUserStatusHandler(GetCompanyUserStatus.getCompanyUserStatus);
            Action<IAsyncResult> resultFunction = new Action<IAsyncResult>((asyncresult) =>
            {

                bool result = GetCompanyUserStatusDelegate.EndInvoke(asyncresult);

                if (result)
                {
                    // Reloads user contacts after the status fetch, so the flat list reflects the
                    // statuses just stored.
                    mContactsData = ContactsDAO.getContactsDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL);



                    if (mContactsData != null && mContactsData.Rows != null && mContactsData.Rows.Count > 0)
                    {
                        ContactsEmptyView.Visibility = Visibility.Collapsed;
                        ContactListTabControl.Visibility = System.Windows.Visibility.Visible;

                    }
                    else
                    {
                        ContactsEmptyView.Visibility = Visibility.Visible;
                        ContactListTabControl.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    // Both branches of the conditional yield mContactsData, so a null table simply
                    // clears the binding.
                    ContactsListBox.DataContext = mContactsData != null ? mContactsData : null;

                    contentGrid.Children.Clear();
                    DataTable contactsdatatable1 = ContactsDAO.getContactsDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_GROUP, ContactsDAO.COLLECTION_STATUS_ALL);
                    List<companygroup> companygrouptable1 = ContactsDAO.dataTableTolist(contactsdatatable1);
                    // Whether group rows are built depends on dataList, not on whether any groups
                    // exist.
                    if (dataList != null && dataList.Count > 0)
                    {
                        companygroupCollection = new ObservableCollection<companygroup>();
                        int i = companygrouptable1.Count;
                        InitRows(i + 1, contentGrid);

                        for (int j = 0; j < companygrouptable1.Count; j++)
                        {
                            // Each group's members are queried by its contact_id, then stored on
                            // the group with online and total counts for the row header.
                            ObservableCollection<companyContactslist> companyContactslist = ContactsDAO.getContactslistDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL, companygrouptable1[j].contact_id);
                            companygrouptable1[j].children = companyContactslist;
                            companygrouptable1[j].onlinecount = onlinecount(companyContactslist);
                            companygrouptable1[j].totalcount = companyContactslist.Count;
                            companygroupCollection.Add(companygrouptable1[j]);
                            ContactsListItem a1 = new ContactsListItem(this, companygroupCollection[j], new callListener());
                            contentGrid.Children.Add(a1);
                            Grid.SetRow(a1, j);

                        }

                        companygroup item2 = new companygroup();
                        item2.contact_type = 1;
                        item2.contact_id = -1;
                        item2.head_image = "";
                        item2.display_name = this.FindResource("NotGroup") as string;
                        ObservableCollection<companyContactslist> companyContactslist1 = ContactsDAO.getContactslistDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL, -1);
                        item2.children = companyContactslist1;
                        item2.onlinecount = onlinecount(companyContactslist1);
                        item2.totalcount = companyContactslist1.Count;
                        companygroupCollection.Add(item2);
                        // The ungrouped item was added after i groups, so it sits at index i in
                        // companygroupCollection and row i in the grid.
                        ContactsListItem a11 = new ContactsListItem(this, companygroupCollection[i], new callListener());
                        contentGrid.Children.Add(a11);
                        Grid.SetRow(a11, i);
                    }
                    else
                    {
                        // The fallback shows the flat contact list and hides the group tabs.
                        ContactsListBox.Visibility = System.Windows.Visibility.Visible;
                        ContactListTabControl.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            });
            var callback = new AsyncCallback(asyResult =>
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
            });

            if (CylanexConfig.getDomainBean() == null || String.IsNullOrEmpty(CylanexConfig.getCurrentUserId()))
            {
                return;
            }
            GetCompanyUserStatusDelegate.BeginInvoke(CylanexConfig.getDomainBean().php_restapi, CylanexConfig.getCurrentUserId(), callback, null);
        }
        /// <summary>
        /// A synchronous rebuild from local data only. It binds the flat list, then replaces
        /// companygroupCollection and the group rows, each carrying its member list and
        /// online/total counts, and ends with the ungrouped bucket. It runs from the initContacts
        /// callback and after every successful status fetch.
        /// </summary>
        private void fillContactList()
        {
            mContactsData = ContactsDAO.getContactsDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL);
            if (mContactsData != null && mContactsData.Rows != null && mContactsData.Rows.Count > 0)
            {
                ContactsEmptyView.Visibility = Visibility.Collapsed;
                ContactListTabControl.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                ContactsEmptyView.Visibility = Visibility.Visible;
                ContactListTabControl.Visibility = System.Windows.Visibility.Collapsed;
            }
            ContactsListBox.DataContext = mContactsData != null ? mContactsData : null;

            contentGrid.Children.Clear();
            DataTable contactsdatatable1 = ContactsDAO.getContactsDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_GROUP, ContactsDAO.COLLECTION_STATUS_ALL);
            List<companygroup> companygrouptable1 = ContactsDAO.dataTableTolist(contactsdatatable1);

            // dataTableTolist may return null. That case and an empty group list both fall back to
            // the flat list.
            if (companygrouptable1 != null && companygrouptable1.Count > 0)
            {


                companygroupCollection = new ObservableCollection<companygroup>();
                int i = companygrouptable1.Count;
                InitRows(i + 1, contentGrid);

                for (int j = 0; j < companygrouptable1.Count; j++)
                {
                    ObservableCollection<companyContactslist> companyContactslist = ContactsDAO.getContactslistDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL, companygrouptable1[j].contact_id);
                    companygrouptable1[j].children = companyContactslist;
                    companygrouptable1[j].onlinecount = onlinecount(companyContactslist);
                    companygrouptable1[j].totalcount = companyContactslist.Count;
                    companygroupCollection.Add(companygrouptable1[j]);
                    ContactsListItem a1 = new ContactsListItem(this, companygroupCollection[j], new callListener());
                    contentGrid.Children.Add(a1);
                    Grid.SetRow(a1, j);

                }

                companygroup item2 = new companygroup();
                item2.contact_type = 1;
                item2.contact_id = -1;
                item2.head_image = "";
                item2.display_name = this.FindResource("NotGroup") as string;
                ObservableCollection<companyContactslist> companyContactslist1 = ContactsDAO.getContactslistDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL, -1);
                item2.children = companyContactslist1;
                item2.onlinecount = onlinecount(companyContactslist1);
                item2.totalcount = companyContactslist1.Count;
                companygroupCollection.Add(item2);
                ContactsListItem a11 = new ContactsListItem(this, companygroupCollection[i], new callListener());
                contentGrid.Children.Add(a11);
                Grid.SetRow(a11, i);

            }
            else
            {
                ContactsListBox.Visibility = System.Windows.Visibility.Visible;
                ContactListTabControl.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fetches statuses remotely and, on success, re-runs fillContactList so online counts use
        /// the fresh data. It returns silently when there is no domain bean or user id, and a
        /// failed fetch leaves the lists as they were.
        /// </summary>
        private void InitContactsList()
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:InitContactsList...");
            GetCompanyUserStatusHandler GetCompanyUserStatusDelegate = new GetCompanyUserStatusHandler(GetCompanyUserStatus.getCompanyUserStatus);
            Action<IAsyncResult> resultFunction = new Action<IAsyncResult>((asyncresult) =>
            {

                bool result = GetCompanyUserStatusDelegate.EndInvoke(asyncresult);

                if (result)
                {
                    fillContactList();
                }
            });
            var callback = new AsyncCallback(asyResult =>
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
            });

            if (CylanexConfig.getDomainBean() == null || String.IsNullOrEmpty(CylanexConfig.getCurrentUserId()))
            {
                return;
            }
            GetCompanyUserStatusDelegate.BeginInvoke(CylanexConfig.getDomainBean().php_restapi, CylanexConfig.getCurrentUserId(), callback, null);
        }
        /// <summary>
        /// Counts members in any of the three online states: desktop, mobile or phone. Example:
        /// statuses online, offline and phone-online give 2. A null or empty list gives 0.
        /// </summary>
        private int onlinecount(ObservableCollection<companyContactslist> companyContactslist)
        {
            if (companyContactslist == null || companyContactslist.Count <= 0)
                return 0;
            int i = 0;
            for (int j = 0; j < companyContactslist.Count; j++)
            {
                if (companyContactslist[j].Company_Contact_Status == ContactsDAO.COLLECTION_STATUS_ONLINE || companyContactslist[j].Company_Contact_Status == ContactsDAO.COLLECTION_STATUS_MOBILE_ONLINE || companyContactslist[j].Company_Contact_Status == ContactsDAO.COLLECTION_STATUS_PHONE_ONLINE)
                    i++;
            }

            return i;
        }
        /// <summary>
        /// Appends rowCount rows to the grid; a count of zero or less adds none. A default
        /// GridLength has the Auto unit, so each row sizes to its item.
        /// </summary>
        void InitRows(int rowCount, Grid g)
        {
            while (rowCount > 0)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength();
                g.RowDefinitions.Add(rd);

                --rowCount;
            }
        }
        /// <summary>
        /// Works on the row whose button was clicked, found through its ListBoxItem container,
        /// rather than on the selected item. It opens contact info by the numeric contact id.
        /// </summary>
        private void ButtonHeadImage_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ButtonHeadImage_Click...");
            // ContainerFromElement walks up from the button to its ListBoxItem. The Content of
            // that item is the row's DataRowView.
            object item = ((ListBoxItem)ContactsListBox.ContainerFromElement((Button)sender)).Content;

            DataRowView d = item as DataRowView;
            if (d == null)
            {
                return;
            }
            DataRow row = d.Row;

            int contact_id = int.Parse(row[CompanyUserTable.COMPANY_CONTACT_ID].ToString());

            CylanexConfig.showContactInfoView(contact_id);
        }

        /// <summary>
        /// Uses the same container lookup as the head-image button, then places an audio-only call
        /// to the row's user id. Failures are logged.
        /// </summary>
        private void ButtonListCall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CylanexConstants.showLog("[CYLANEX]HomeScreen:ButtonHeadImage_Click...");
                object item = ((ListBoxItem)ContactsListBox.ContainerFromElement((Button)sender)).Content;

                DataRowView d = item as DataRowView;
                if (d == null)
                {
                    return;
                }
                DataRow row = d.Row;
                string targetNumber = row[CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();

                //进行呼叫
                call(targetNumber, false);
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "ButtonListCall_Click failed, ex : "+ex.Message.ToString());
            }
            
        }

        /// <summary>
        /// The context menu acts on the selected row, not on the row under the pointer. With no
        /// selection the index is -1, indexing throws and the catch logs it. The clicked MenuItem's
        /// Name chooses the action.
        /// </summary>
        private void ContactsMenu_Click(object sender, RoutedEventArgs e)
        {
            // 取出menuitem 对应listitem，来取得需要得内容
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ContactsMenu_Click...");
            try
            {
                int n = this.ContactsListBox.SelectedIndex;
                DataRowView d = (DataRowView)this.ContactsListBox.Items[n];
                if (d == null)
                {
                    return;
                }
                DataRow dataRow = d.Row;

                if (dataRow == null)
                {
                    return;
                }

                string targetNumber = dataRow[CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();
                int contact_id = int.Parse(dataRow[CompanyUserTable.COMPANY_CONTACT_ID].ToString());
                int contact_type = int.Parse(dataRow[CompanyUserTable.COMPANY_CONTACT_TYPE].ToString());

                // Rows with an empty user id are ignored for every action, including viewing info.
                if (String.IsNullOrEmpty(targetNumber))
                {
                    return;
                }
                MenuItem itemMenu = sender as MenuItem;
                // Contact info opens for any contact type; messaging and both call kinds need
                // TYPE_USER. Names not listed here do nothing.
                switch (itemMenu.Name)
                {
                    case "ContactsMenuViewInfo":
                        CylanexConfig.showContactInfoView(contact_id);
                        break;
                    case "ContactsMenuSendMessage":
                        if (contact_type != CompanyUserTable.TYPE_USER)
                        { //如果是did，不允许发送信息
                            return;
                        }
                        CylanexConfig.showMessageView(targetNumber);
                        break;
                    case "ContactsMenuCall":
                        if (contact_type == CompanyUserTable.TYPE_USER)
                        {
                            call(targetNumber, false);
                        }
                        break;
                    case "ContactsMenuVideoCall":
                        if (contact_type == CompanyUserTable.TYPE_USER)
                        {
                            call(targetNumber, true);
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                LogUtils.error(TAG,"ContactsMenu_Click failed, ex : "+ex.Message.ToString());
            }
        }

        /// <summary>
        /// Places an audio or video call to a number. It returns early when call info for the same
        /// number already exists, so one target is never called twice at once.
        /// </summary>
        public void call(string targetNumber, bool hasVideo)
        {
            //如果存在通话记录则返回
            if (CylanexConfig.hasSameCallInfo(targetNumber))
                return;

            //获取呼叫结果
            String result = String.Empty;
            // result is passed by reference. This method treats an empty result as success and any
            // other text as an error message to show the user.
            CallUtils.makecall(1, hasVideo, targetNumber, false, null, ref result); //进行呼叫

            //显示错误
            if (!String.IsNullOrEmpty(result))
                MessageBoxUI.Show(result);
        }

        /// <summary>
        /// Restarts the status timer. Any earlier timer is stopped and dropped first, so repeated
        /// initContacts runs never stack several timers ticking together. The interval is
        /// SYNC_CONTACTS_STATUS_TIME milliseconds, and DispatcherTimer ticks on the UI thread, so
        /// the sync calls may touch controls directly.
        /// </summary>
        private void startToSyncContactsStatus()
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:startToSyncContactsStatus...");
            if (mSyncContactsStatusDispatcherTimer != null)
            {
                mSyncContactsStatusDispatcherTimer.Stop();
                mSyncContactsStatusDispatcherTimer = null;
            }
            long synctime = SYNC_CONTACTS_STATUS_TIME;
            mSyncContactsStatusDispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            mSyncContactsStatusDispatcherTimer.Interval = TimeSpan.FromMilliseconds(synctime);
            mSyncContactsStatusDispatcherTimer.Tick += new EventHandler(contactsStatusTimer_Tick);
            mSyncContactsStatusDispatcherTimer.Start();
        }

        /// <summary>
        /// Skips a tick when the network is down, during a meeting or a call, or while search text
        /// is present, so search results are not replaced by a refresh. Otherwise it syncs "what's
        /// up" texts and then statuses. Exceptions are logged, and the timer keeps running.
        /// </summary>
        private void contactsStatusTimer_Tick(object sender, EventArgs e)

        {
            if(!CylanexConfig.getNetworkConnectedState())
            {
                return;
            }
            if (CylanexConfig.isInMeetingKey() || !string.IsNullOrEmpty(SearchTextBox.Text) || CylanexConfig.hasCall())
            {
                return;
            }
            try
            {
                CylanexConstants.showLog("[CYLANEX]HomeScreen:contactsStatusTimer_Tick...");
                if (!string.IsNullOrEmpty(SearchTextBox.Text))
                    return;

                // The what's-up sync runs before the status sync on each tick.
                syncUpdateWhatsUp();
                syncContactsStatus();
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG,"contactsStatusTimer_Tick failed,ex=" + ex.Message.ToString());
            }
        }
        #endregion

    }
}
