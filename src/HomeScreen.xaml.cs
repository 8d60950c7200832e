/*
 * Runs the main window's home screen: the group list, the header with user details, the
 * call-account picker, the tray icon and the closing sequence. A BackgroundWorker runs the PJSIP
 * side. It reports events back through ProgressChanged, where each ProgressPercentage value is a
 * message code and the handler routes it to a progress_ method on the UI thread. Server requests
 * go out through delegate BeginInvoke, and their callbacks hop back onto the Dispatcher before
 * touching controls. The header must be filled before the call-account list is built, because that
 * list copies the shown user name.
 */
using EvsaNia.Call;
using EvsaNia.Conference;
using EvsaNia.Contacts;
using EvsaNia.Http;
using EvsaNia.Model;
using EvsaNia.Settings;
using EvsaNia.Sockets;
using EvsaNia.user;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using EvsaNia.Meeting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Media;
using System.Windows.Input;
using static EvsaNia.CylanexConstants;
using System.IO.Compression;
using EvsaNia.Messages;
using EvsaNia.PJSIP;
using EvsaNia.Http;

namespace EvsaNia
{
    public partial class HomeScreen : Window
    {
        /// <summary>
        /// 主界面加载群组列表
        /// </summary>
        public void initGroups()
        {
            showLog("[CYLANEX]HomeScreen:initGroups...");
            // Calls getGroups asynchronously on a pool thread. Only when it returns true is the
            // locally stored group list read and bound, so the view shows whatever the sync wrote
            // to the local store.
            GetGroupsHandler handler = new GetGroupsHandler(WebSocketsAPI.getGroups);
            Action<IAsyncResult> resultFunction = new Action<IAsyncResult>(delegate (IAsyncResult asyncresult)
            {
                // EndInvoke runs here on the UI thread after the Dispatcher hop, so it hands back
                // getGroups' bool without blocking. It would also rethrow any exception raised
                // inside getGroups.
                bool sync = handler.EndInvoke(asyncresult);
                if (sync)
                {
                    List<GroupBean> lists = GroupDAO.getGroupViewListByUserId(mUserId);
                    GroupListBox.DataContext = lists;
                }
            });
            // The async callback fires on the worker thread, so it re-posts resultFunction to the
            // Dispatcher at Background priority; GroupListBox may only be touched from the UI
            // thread.
            AsyncCallback callback = new AsyncCallback(delegate (IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            });
            handler.BeginInvoke(mUserId, callback, null);
        }

        //请求服务器后 主界面更新群组列表
        private void updateGroups()
        {
            // Rebinds from the local store only, with no server request; callers are expected to
            // have synced the groups already.
            List<GroupBean> lists = GroupDAO.getGroupViewListByUserId(mUserId);
            GroupListBox.DataContext = lists;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            showLog("[CYLANEX]HomeScreen:Window_Closed...");
            // CancelAsync only sets CancellationPending, so the worker's DoWork loop must notice
            // the flag for PJSIP to actually stop. The field is cleared either way.
            if (mPJSIPBackgroundWorker != null && mPJSIPBackgroundWorker.IsBusy)
            {
                mPJSIPBackgroundWorker.CancelAsync();
                mPJSIPBackgroundWorker = null;
            }

            if (NotifyIconTimer != null)
            {
                NotifyIconTimer.Stop();
                NotifyIconTimer = null;
            }

            // Hiding the icon before Dispose keeps it from lingering in the notification area
            // after the process goes away.
            if (mNotifyIcon != null)
            {
                mNotifyIcon.Visible = false;
                mNotifyIcon.Dispose();
                mNotifyIcon = null;
            }

            // The remote status call is only attempted while the network is reported as connected.
            if (CylanexConfig.getNetworkConnectedState())
            {
                closeLanvolioStatus();
            }

            // Queued replies and PJSIP messages are dropped here, so nothing left in them is
            // processed after the window closes.
            ResponseMessageQueue.clear();
            PriorityQueue.clear();
            ResponseAgentStatus.updateCurrentStatus(12);
            CylanexConfig.closeAllContactsInfoWindow();
            CylanexConfig.closeAllMessageWindow();
            CylanexConfig.closeAllConferenceGroupWindow();
            CylanexConfig.closeAllGroupWindow();
            CylanexConfig.closeAllSettingsWindow();
            CylanexConfig.closeAllDialpadNewUI();
            CylanexConfig.closeMeetingCallScreen();
            CylanexConfig.closeMultiCallScreen();
            CylanexConfig.closeIncomingScreen();
            CylanexConfig.closeMeetingUI();
            CylanexConfig.initData();

            // Counts the non-null windows still in the application's collection. The HTTP listener
            // and the websocket are stopped only when that count is zero.
            bool hasScreen = false;
            foreach (Window window in Application.Current.Windows)
            {
                if (window == null) continue;
                hasScreen = true;
            }
            if (!hasScreen)
            {
                CylanexHttpListenerUtils.stopListen();
                web_socket_stop_listen();
            }

            // Shutdown is followed by Environment.Exit(0), which ends the process even if other
            // threads are still running.
            if (mIsClosePro)
            {
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Builds the tray icon. Its hover text is the localized title plus the user id in
        /// brackets, and it shows a 500 ms balloon. The context menu has two items, told apart by
        /// their Name strings "setttings" and "exit", which ToolStripMenuItem_Click compares
        /// exactly.
        /// </summary>
        private void InitialTray()
        {
            LogUtils.info(TAG, "InitialTray");
            String notifyStr = FindResource("notify_title") as string;
            String notifyTip = FindResource("notify_tips") as string;
            mNotifyIcon = new System.Windows.Forms.NotifyIcon();
            mNotifyIcon.BalloonTipText = notifyTip;
            mNotifyIcon.Text = notifyStr + "(" + mUserId + ")";
            mNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/EvsaNia;component/notify_icon.ico", UriKind.Absolute)).Stream);
            mNotifyIcon.Visible = true;
            mNotifyIcon.ShowBalloonTip(500);
            mNotifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseClick);
            mNotifyIcon.BalloonTipClicked += MNotifyIcon_BalloonTipClicked;
            System.Windows.Forms.ContextMenuStrip strip = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem settingitem = new System.Windows.Forms.ToolStripMenuItem(FindResource("settings_app_settings") as string, null, new EventHandler(ToolStripMenuItem_Click), "setttings");
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem(FindResource("close") as string, null, new EventHandler(ToolStripMenuItem_Click), "exit");
            strip.Items.Add(settingitem);
            strip.Items.Add(item);
            mNotifyIcon.ContextMenuStrip = strip;
            this.StateChanged += new EventHandler(SysTray_StateChanged);
            LogUtils.info(TAG, "InitialTray end");

            // The blink timer is created and wired here but not started; while it runs, each 500
            // ms tick swaps the tray icon.
            NotifyIconTimer = new DispatcherTimer();
            NotifyIconTimer.Interval = TimeSpan.FromMilliseconds(500);
            NotifyIconTimer.Tick += new EventHandler(NotifyIconTimer_Tick);


        }
        /// <summary>
        /// Alternates the icon on each tick. When the counter is even before the increment it shows
        /// notify_icon_trans.ico, and when odd the normal icon: counts 0, 1, 2 give trans, normal,
        /// trans. The icon being replaced is disposed after the swap, so icons do not pile up on
        /// every tick.
        /// </summary>
        private void NotifyIconTimer_Tick(Object sender, EventArgs e)
        {
            System.Drawing.Icon oldIcon = mNotifyIcon.Icon;
            if (icon_switch_count++ % 2 == 0)
                mNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/EvsaNia;component/Resources/images/notify_icon_trans.ico", UriKind.Absolute)).Stream);
            else
                mNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/EvsaNia;component/notify_icon.ico", UriKind.Absolute)).Stream);
            if (oldIcon != null) oldIcon.Dispose();
        }
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any click on the tray icon stops the blinking and puts the normal icon back. Only a
            // left click restores and activates the window.
            if (NotifyIconTimer != null && NotifyIconTimer.IsEnabled)
            {
                NotifyIconTimer.Stop();
                mNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/EvsaNia;component/notify_icon.ico", UriKind.Absolute)).Stream);
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.ShowInTaskbar = true;
                this.WindowState = WindowState.Normal;
                this.Activate();
            }
        }

        private void SysTray_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
            }
        }
        private void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item is identified by its Name, which must match the name string passed when the
            // menu was built in InitialTray.
            System.Windows.Forms.ToolStripMenuItem item = sender as System.Windows.Forms.ToolStripMenuItem;
            string name = item.Name.ToString();
            if (name.Equals("setttings"))
            {
                // Any open audio settings window is closed before a new one is made, so the static
                // field only ever holds one instance.
                if (SettingsUI.mAudioSettingsWindow != null)
                {
                    SettingsUI.mAudioSettingsWindow.Close();
                    SettingsUI.mAudioSettingsWindow = null;
                }
                SettingsUI.mAudioSettingsWindow = new AudioSettingsWindow(mUserId, 2);
                SettingsUI.mAudioSettingsWindow.Show();
            }
            else if (name.Equals("exit"))
            {
                this.Close();
            }
        }

        private void TopGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, hence the
            // check.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }



        /// <summary>
        /// Fills the header at once from local data, then fetches user info from the server and
        /// fills it again when the call succeeds. After that success it also loads the STUN/TURN
        /// info, sets the agent panels and starts the periodic user-info sync.
        /// </summary>
        private void initHeadView()
        {
            showLog("[CYLANEX]HomeScreen:initHeadView...");
            refreshHeadView();

            GetUserInfoHandler handler = new GetUserInfoHandler(GetUserInfo.getUserInfo);
            Action<IAsyncResult> resultFunction = new Action<IAsyncResult>(delegate (IAsyncResult asyncresult)
            {
                bool sync = handler.EndInvoke(asyncresult);
                if (sync)
                {
                    mStunTurnInfo = UserDAO.getStunTurnInfo(mUserId);

                    //请求成功后刷新head界面
                    refreshHeadView();

                    //是否为坐席
                    if (CylanexConfig.getIsAgent())
                    {
                        AgentHeadView.Visibility = Visibility.Visible;
                        UserInfo info = UserDAO.getUserInfoByUserId(mUserId);
                        // For agents, an org_id of "165" shows the Lanvolio online panel; every
                        // other org_id shows the other-company panel.
                        if (info.org_id == "165")
                        {
                            OtherCompanyOnlinePanel.Visibility = Visibility.Collapsed;
                            LanvolioOnlinePanel.Visibility = Visibility.Visible;
                        } else
                        {
                            OtherCompanyOnlinePanel.Visibility = Visibility.Visible;
                            LanvolioOnlinePanel.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        AgentHeadView.Visibility = Visibility.Collapsed;
                    }
                    // The periodic sync starts only after the first server fetch succeeds; if that
                    // fetch fails, no timer is created here.
                    startToSyncUserInfo();
                }
            });
            AsyncCallback callback = new AsyncCallback(delegate (IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            });
            handler.BeginInvoke(CylanexConfig.getDomainBean().php_restapi, mUserId, callback, null);
        }

        private void startToSyncUserInfo()
        {
            showLog("[CYLANEX]HomeScreen:startToSyncMeet_flag...");
            // The old timer is stopped before it is replaced. A started DispatcherTimer keeps
            // ticking while its dispatcher holds it, so dropping the reference alone would leave
            // two timers firing.
            if (mSyncUserInfoDispatcherTimer != null)
            {
                mSyncUserInfoDispatcherTimer.Stop();
                mSyncUserInfoDispatcherTimer = null;
            }
            mSyncUserInfoDispatcherTimer = new DispatcherTimer();
            mSyncUserInfoDispatcherTimer.Interval = TimeSpan.FromMilliseconds(SYNC_USER_INFO_TIME);
            mSyncUserInfoDispatcherTimer.Tick += new EventHandler(SyncUserInfoTimer_Tick);
            mSyncUserInfoDispatcherTimer.Start();
        }
        private void startToSyncEchatOnLineList()
        {
            showLog("[CYLANEX]HomeScreen:startToSyncEchatOnLineList...");
            // Same single-timer rule as startToSyncUserInfo, for the online-list poll.
            if (mSyncEchatOnLineDispatcherTimer != null)
            {
                mSyncEchatOnLineDispatcherTimer.Stop();
                mSyncEchatOnLineDispatcherTimer = null;
            }
            mSyncEchatOnLineDispatcherTimer = new DispatcherTimer();
            mSyncEchatOnLineDispatcherTimer.Interval = TimeSpan.FromMilliseconds(SYNC_Echat_OnLine_TIME);
            mSyncEchatOnLineDispatcherTimer.Tick += new EventHandler(getEchatOnLineListData);
            mSyncEchatOnLineDispatcherTimer.Start();
        }


        private void SyncUserInfoTimer_Tick(Object sender, EventArgs e)
        {
            // Each tick is skipped while offline or during a meeting or call. The sync's blocking
            // HTTP calls then run only when the UI is idle.
            if (!CylanexConfig.getNetworkConnectedState()) return;
            if (CylanexConfig.isInMeetingKey() || CylanexConfig.hasCall())
            {
                return;
            }
            showLog("[CYLANEX]HomeScreen:SyncUserInfoTimer_Tick...");
            // The requests run synchronously on the UI thread. Any exception is logged and
            // swallowed so the timer keeps ticking.
            try
            {
                bool sync = GetUserInfo.getsysUserInfo(CylanexConfig.getDomainBean().php_restapi, mUserId);
                getVersionInfo();
            }
            catch (Exception ex)
            {
                showLog(TAG, "SyncUserInfoTimer_Tick failed, ex =" + ex.Message.ToString());
            }
        }

        //更新界面
        private void refreshHeadView()
        {

            showLog("[CYLANEX]HomeScreen:refreshHeadView...");
            UserInfo info = UserDAO.getUserInfoByUserId(mUserId);
            // Finding no stored user info for mUserId closes the home screen.
            if (info == null)
            {
                Close();
            }
            else
            {
                CylanexConfig.setCurrentUserInfo(info);
                // The user id stands in for the display name in both the title and the name block.
                // The title reads as the localized main_window_title, " - ", and then the name.
                if (string.IsNullOrEmpty(info.displayName))
                {
                    UserNameTextBlock.Text = info.userId;
                    String str0 = FindResource("main_window_title") as string;
                    this.Title = str0 + " - " + info.userId;
                }
                else
                {
                    String str0 = FindResource("main_window_title") as string;
                    this.Title = str0 + " - " + info.displayName;
                    UserNameTextBlock.Text = info.displayName;
                }


                String str1 = FindResource("head_user_id") as string;
                UserUserIDBlock.Text = str1 + " " + mUserId;
                String str2 = FindResource("head_ext_number") as string;
                // The extension line is hidden entirely when extNumber is empty instead of showing
                // the bare label.
                String text1 = string.IsNullOrEmpty(info.extNumber) ? "" : (str2 + " " + info.extNumber);
                if (string.IsNullOrEmpty(text1))
                {
                    UserExtBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    UserExtBlock.Visibility = Visibility.Visible;
                    UserExtBlock.Text = text1;
                }

                String str3 = FindResource("head_cylanex_phone") as string;

                // An empty string is passed to HeadImageModel when the user has no photo;
                // otherwise the URL is built from the domain's web address and the photo name.
                String strHeadImage = string.IsNullOrEmpty(info.userPhoto) ? "" : FileHttpConstants.getCompanyUserHeadImage(CylanexConfig.getDomainBean().web,info.userPhoto);
                MainHeadPhotoView.DataContext = new HeadImageModel(strHeadImage);
            }

        }

        /// <summary>
        /// Merges the stored secondary accounts into collectSecondary by display name.
        /// Precondition: initCallAccountComboBox has already put the two fixed entries at indexes 0
        /// and 1, which are never removed here.
        /// </summary>
        private void refreshComboBox()
        {
            if (collectSecondary == null) return;
            List<SecondaryAccBean> lists = UserDAO.getUserSecondaryAccList(mUserId);
            if (lists == null || lists.Count < 0) return;
            List<ItemContainerModel> itemlist = new List<ItemContainerModel>();
            foreach (SecondaryAccBean bean in lists)
            {
                ItemContainerModel itemdata = new ItemContainerModel(bean.phone);
                itemlist.Add(itemdata);
            }
            // The Where is lazy and checks collectSecondary as each candidate is added. A phone
            // stored twice is therefore added only once, since the second copy finds the first
            // already in the collection.
            var items = itemlist.Where(p => collectSecondary.All(s => s.displayname != p.displayname));
            foreach (var item in items)
            {
                collectSecondary.Add(item);
            }
            // Example: the collection holds [Default, Name, 1001, 1002] and the store holds [1002,
            // 1003]. The add step gives [Default, Name, 1001, 1002, 1003], and this removal drops
            // 1001. ToList captures the matches before removing, since changing the collection
            // while it is being enumerated throws.
            var remove = collectSecondary.Where(p => itemlist.All(s => s.displayname != p.displayname) && p.displayname != collectSecondary[0].displayname
            && p.displayname != collectSecondary[1].displayname).ToList();
            foreach (var r in remove)
            {
                collectSecondary.Remove(r);
            }
            CallAccountComboBox.ItemsSource = collectSecondary;
        }

        /// <summary>
        /// The list order sets the meaning of the saved index: 0 is "Default", 1 is the user's own
        /// account taken from the header text, and 2 onward are secondary accounts. refreshHeadView
        /// must already have set UserNameTextBlock.
        /// </summary>
        private void initCallAccountComboBox()
        {
            if (collectSecondary == null) collectSecondary = new ObservableCollection<ItemContainerModel>();
            ItemContainerModel itemdata = new ItemContainerModel("Default");
            collectSecondary.Add(itemdata);
            ItemContainerModel itemdata2 = new ItemContainerModel(UserNameTextBlock.Text);
            collectSecondary.Add(itemdata2);
            refreshComboBox();
            CallAccountComboBox.ItemsSource = collectSecondary;

            CallSettingBean bean = CallSettingsDAO.getCallSettingBean(mUserId);
            // The stored call_account is used directly as the SelectedIndex, so it has to match
            // that order.
            if (bean != null) CallAccountComboBox.SelectedIndex = bean.call_account;
        }

        private void initPJSIP()
        {
            showLog("[CYLANEX]HomeScreen:initPJSIP...");
            LogUtils.info(TAG, "initPJSIP");
            // The running flag and the message queue are set up before the worker starts, since
            // its DoWork reads them.
            PJSIP_RUNNING = true;
            PriorityQueue.initPriorityQueue();
            mPJSIPBackgroundWorker = new BackgroundWorker();
            mPJSIPBackgroundWorker.WorkerReportsProgress = true;
            mPJSIPBackgroundWorker.WorkerSupportsCancellation = true;
            mPJSIPBackgroundWorker.ProgressChanged += mPJSIPBackgroundWorker_ProgressChanged;
            mPJSIPBackgroundWorker.RunWorkerCompleted += mPJSIPBackgroundWorker_RunWorkerCompleted;
            // All three handlers are attached before RunWorkerAsync. ProgressChanged and
            // RunWorkerCompleted are raised on the thread that started the worker, which lets the
            // progress_ methods touch windows directly.
            mPJSIPBackgroundWorker.DoWork += mPJSIPBackgroundWorker_DoWork;
            mPJSIPBackgroundWorker.RunWorkerAsync();
        }

        void mPJSIPBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            showLog("[CYLANEX]HomeScreen:mPJSIPBackgroundWorker_ProgressChanged...");
            if (e == null) return;
            LogUtils.info(TAG, "mPJSIPBackgroundWorker_ProgressChanged progress = " + e.ProgressPercentage);
            // ProgressPercentage carries a message code rather than a percentage, and UserState
            // carries that message's payload object. Codes 12, 16, 17 and
            // PROGRESS_GET_HARD_ENCODE_STATUS are received and ignored.
            switch (e.ProgressPercentage)
            {
                case PROGRESS_RECEIVE_USER_MESSAGE:
                    progress_ReceiveUserMessage(e.UserState);
                    break;
                case PROGRESS_RECEIVE_AGENT_MESSAGE:
                    progress_ReceiveAgentMessage(e.UserState);
                    break;
                case PROGRESS_UPDATE_CURRENT_MESSAGE:
                    progress_UpdateCurrentMessage(e.UserState);
                    break;
                case PROGRESS_INCOMING_CALL:
                    progress_IncomingCall(e.UserState);
                    break;
                case PROGRESS_UPDATE_CALL_STATE:
                    progress_UpdateCallState(e.UserState);
                    break;
                case PROGRESS_MAKE_CALL:
                    progress_MakeCall(e.UserState);
                    break;
                case PROGRESS_UPDATE_CALL_MESSAGE:
                    progress_UpdateCallMessage(e.UserState);
                    break;
                case PROGRESS_UPDATE_WHATS_UP:
                    progress_UpdateWhatsUp(e.UserState);
                    break;
                case PROGRESS_CONFERENCE_INVITE:
                    progress_ConferenceInvite(e.UserState);
                    break;
                case PROGRESS_REINIT_PJSIP:
                    progress_ReinitPJSIP();
                    break;
                case PROGRESS_MAKE_CONF_CALL:
                    progress_MakeConfCall(e.UserState);
                    break;
                case PROGRESS_UPDATE_CONF_GROUP:
                    progress_UPDATE_CONF_GROUP(e.UserState);
                    break;
                case PROGRESS_NETWORK_ERROR:
                    progress_NetworkError();
                    break;
                case PROGRESS_RELOGIN:
                    progress_Relogin();
                    break;
                case PROGRESS_REMOTE_CONTROL:
                    progress_RemoteControl(e.UserState);
                    break;
                case PROGRESS_REMOTE_MSG_HANLDE:
                    progress_RemoteMsgHandle(e.UserState);
                    break;
                case PROGRESS_LOGOUT:
                    progress_logout();
                    break;
                case PROGRESS_MEETING_INVITE:
                    progress_meetingInvite(e.UserState);
                    break;
                case PROGRESS_ACC_REGISTER_STATUS:
                    progress_acc_register_status(e.UserState);
                    break;
                case PROGRESS_MAKE_MEETING_CALL:
                    progress_make_meetingcall(e.UserState);
                    break;
                case PROGRESS_INCOMING_MEETING_CALL:
                    progress_incoming_meeting_call(e.UserState);
                    break;
                case PROGRESS_UPDATE_MEETING_CALL:
                    progress_update_meeting();
                    break;
                case 12:
                    break;
                case PROGRESS_GET_HARD_ENCODE_STATUS:
                    break;
                case 16:
                    break;
                case 17:
                    break;
            }
        }

        /// <summary>
        /// Meeting updates only refresh the unread-message view and the what's-up list.
        /// </summary>
        void progress_update_meeting()
        {
            showLog(TAG, "progress_update_meeting...");
            updateUnreadMessageView();

            updateWhatsUp();
        }

        void progress_incoming_meeting_call(Object o)
        {
            showLog(TAG, "progress_incoming_meeting_call...");
            if (o == null) return;
            // status.str is the other party's user id and status.id is the call id. The displayed
            // name and photo come from the local contact record, or fall back to the raw id and an
            // empty image.
            Status status = o as Status;
            MeetingCallInfo meeting_call_info = new MeetingCallInfo();
            CompanyUser contact = ContactsDAO.getCompanyUserByUserId(mUserId, status.str);
            if (contact != null)
            {
                meeting_call_info.display_name = contact.display_name;
                meeting_call_info.head_image = contact.head_image;
            }
            else
            {
                meeting_call_info.display_name = status.str;
                meeting_call_info.head_image = "";
            }
            meeting_call_info.call_id = status.id;
            meeting_call_info.opposite_user_id = status.str;
            meeting_call_info.has_video = status.hasvideo;

            // The call info is registered whether or not a meeting screen exists; it is passed on
            // right away only when one is open.
            CylanexConfig.addMeetingCallInfo(meeting_call_info);

            MeetingCallScreen meetingCallScreen = CylanexConfig.getMeetingCallScreen();
            if (meetingCallScreen != null)
            {
                meetingCallScreen.inComingMeetingCall(meeting_call_info);
            }

        }
        /// <summary>
        /// Builds the call info the same way as an incoming meeting call, then always opens a new
        /// MeetingCallScreen and stores it in CylanexConfig.
        /// </summary>
        private void progress_make_meetingcall(Object o)
        {
            showLog("[CYLANEX]HomeScreen:progress_make_meetingcall...");
            if (o == null) return;
            Status status = o as Status;
            MeetingCallInfo meeting_call_info = new MeetingCallInfo();
            CompanyUser contact = ContactsDAO.getCompanyUserByUserId(mUserId, status.str);
            if (contact != null)
            {
                meeting_call_info.display_name = contact.display_name;
                meeting_call_info.head_image = contact.head_image;
            }
            else
            {
                meeting_call_info.display_name = status.str;
                meeting_call_info.head_image = "";
            }
            meeting_call_info.call_id = status.id;
            meeting_call_info.opposite_user_id = status.str;
            meeting_call_info.has_video = status.hasvideo;

            CylanexConfig.addMeetingCallInfo(meeting_call_info);

            CylanexConfig.mMeetingCallScreen = new MeetingCallScreen(status.conf_number, false, status.id, status.hasvideo, status.temporary, status.display_name, status.group_uuid);
            CylanexConfig.mMeetingCallScreen.Show();
        }

        private void progress_acc_register_status(Object o)
        {
            showLog("[CYLANEX]HomeScreen:progress_secondary_acc_register_fail...");
            if (o == null) return;
            registerStatus status = o as registerStatus;
            if (status == null) return;
            // Entry 0 of collectSecondary is "Default", so account ids shift up by one. acc_id 0
            // marks entry 1 (own account) and acc_id 1 marks entry 2. A resultCode of 200 sets the
            // status to 1; any other code sets it to 0.
            int index = status.acc_id + 1;
            if (collectSecondary == null) return;
            collectSecondary[index].registerStatus = status.resultCode == 200 ? 1 : 0;
        }

        private void progress_meetingInvite(Object o)
        {
            showLog("[CYLANEX]HomeScreen:progress_meetingInvite...");
            if (o == null)
            {
                return;
            }
            MeetingInviteBean meetingInviteBean = o as MeetingInviteBean;
            LogUtils.info(TAG, "progress_meetingInvite meetingkey = " + meetingInviteBean.msg_content);
            // msg_content is expected to be "type|meetingkey". For example, "X|K" gives type X and
            // key K.
            String messageType = meetingInviteBean.msg_content.Split('|')[0];
            String meetingkey = meetingInviteBean.msg_content.Split('|')[1];
            try
            {
                if (messageType.Equals(MessageType.MSG_TYPE_MEETING_INVITE_FINISH))
                {
                    CylanexConfig.closeMeetingInviteScreen(meetingkey);
                }
                else if (messageType.Equals(MessageType.MSG_TYPE_MEETING_INVITE_BEGIN))
                {
                    // A second BEGIN for a meeting key whose invite screen is already open is
                    // ignored.
                    if (CylanexConfig.hasMeetingInviteScreenBymeetingkey(meetingkey)) return;

                    // A busy user is asked first. If the invite is for the meeting already joined,
                    // nothing happens. If only a conference call is active, no prompt is shown,
                    // result stays None and the invite is dropped.
                    if (CylanexConfig.isInMeetingKey() || CylanexConfig.isInConferenceCall() || CylanexConfig.hasCall() )
                    {
                        if (CylanexConfig.getInMeetingKey() == meetingkey) return;
                        String tipMessage = string.Empty;
                        MessageBoxResult result = MessageBoxResult.None;
                        if (CylanexConfig.isInMeetingKey())
                        {
                            tipMessage = TryFindResource("Meeting_CloseMeetingAndAnswerInviteCall") as string;
                            result = MessageBoxUI.Show(tipMessage, MessageBoxCaption.Notify, MessageBoxButton.OKCancel);
                        }
                        else if (CylanexConfig.hasCall())
                        {
                            tipMessage = TryFindResource("Meeting_CloseCallAndAnswerInviteCall") as string;
                            result = MessageBoxUI.Show(tipMessage, MessageBoxCaption.Notify, MessageBoxButton.OKCancel);
                        }

                        // On OK the current meeting or call screen is closed before the invite
                        // screen opens and is registered; Cancel just drops the invite.
                        if (result == MessageBoxResult.OK)
                        {
                            if (CylanexConfig.isInMeetingKey()) CylanexConfig.closeMeetingCallScreen();
                            if (CylanexConfig.hasCall()) CylanexConfig.closeMultiCallScreen();

                            ConferenceInviteScreen conferenceInviteScreen = new ConferenceInviteScreen(meetingkey, meetingInviteBean.opposite_user_id, null);
                            conferenceInviteScreen.Show();
                            CylanexConfig.addMeetingInviteScreen(conferenceInviteScreen);
                        }
                        return;
                    }
                    ConferenceInviteScreen conferenceInviteScreen0 = new ConferenceInviteScreen(meetingkey, meetingInviteBean.opposite_user_id, null);
                    conferenceInviteScreen0.Show();
                    CylanexConfig.addMeetingInviteScreen(conferenceInviteScreen0);

                }



            }
            catch (Exception)
            {
                showLog("[CYLANEX]HomeScreen:progress_meetingInvite is failed.");
            }
        }

        private void progress_logout()
        {
            showLog("[CYLANEX]HomeScreen:progress_logout...");
            // The queue is emptied so the type-6 message is the only one pending. The calling
            // thread then pauses one second before closeNow(false) runs.
            PriorityQueue.clear();
            PJSIPMsg msg = new PJSIPMsg();
            msg.type = 6;
            PriorityQueue.push(msg);
            Thread.Sleep(1000);
            closeNow(false);
            return;
        }

        private void progress_RemoteMsgHandle(Object o)
        {

            showLog("[CYLANEX]HomeScreen:progress_RemoteMsgHandle...");
            if (o == null)
            {
                return;
            }
            // The payload is handed to a new MessageRemoteHandle on each call; no handler instance
            // is kept between messages.
            MessageHandleBean handleBean = o as MessageHandleBean;
            MessageRemoteHandle remoteHandle = new MessageRemoteHandle();
            remoteHandle.handle(handleBean);
        }

        private void progress_RemoteControl(Object o)
        {
            showLog("[CYLANEX]HomeScreen:progress_RemoteControl...");
            if (o == null) return;
            try
            {
                Status status = o as Status;
                // Remote-control callbacks are dropped when no multi-call screen is open. Request
                // and response callbacks go to their matching ACK methods with the call id and
                // both values; any other callback name is ignored.
                MultiCallScreen multiCallScreen = CylanexConfig.getMultiCallScreen();
                if (multiCallScreen == null) return;
                if (status.str.Equals(PJSIPFunc.CALLBACK_ONREMOTECONTROLREQ))
                {
                    multiCallScreen.onRemoteControlReq_ACK(status.id, status.value1, status.value2);
                }
                else if (status.str.Equals(PJSIPFunc.CALLBACK_ONREMOTECONTROLRSP))
                {
                    multiCallScreen.onRemoteControlRsp_ACK(status.id, status.value1, status.value2);
                }
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_RemoteControl failed, ex : " + ex.Message.ToString());
            }

        }


    }
}
