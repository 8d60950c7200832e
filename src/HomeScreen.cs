/*
 * The main window after login: it loads the user's profile, domain and call settings into the
 * static CylanexConfig, starts the HTTP and WebSocket listeners, and wires the tabs, tray, PJSIP,
 * contacts, groups and chat views. Window_Loaded fixes the setup order: initView stores the
 * DomainBean that every later REST call reads its base URL from. Server calls run as delegate
 * BeginInvoke on a pool thread, and their completion callbacks post the result back to the
 * Dispatcher so only the UI thread touches controls. A window hook re-picks the camera and records
 * speaker and mic presence when devices change outside a call. Logout and close both clear
 * PriorityQueue and push a type-6 PJSIPMsg, and mIsClosing tells Window_Closing whether that push
 * has already happened.
 */
using EvsaNia.Call;
using EvsaNia.Contacts;
using EvsaNia.Http;
using EvsaNia.Messages;
using EvsaNia.Model;
using EvsaNia.PJSIP;
using EvsaNia.Settings;
using EvsaNia.Lanvolio;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using WebSocketSharp;
using EvsaNia.Messages;
using EvsaNia.Lanvolio;
using EvsaNia.User;
using EvsaNia.user;
using EvsaNia.domain;
using EvsaNia.Contacts;
using EvsaNia.Widgets;
using EvsaNia.Meeting;
using System.Management;
using EvsaNia.Utils;

namespace EvsaNia
{
    /// <summary>
    /// HomeScreen.xaml 的交互逻辑
    /// </summary>
    public partial class HomeScreen : Window
    {
        private const string TAG = "[CYLANEX]HomeScreen:";
        private static SipStackCallback mSipStackCallback;
        private static BackgroundWorker mPJSIPBackgroundWorker;
        private DispatcherTimer NotifyIconTimer;

        #region Login websocket
        private WebSocket webSocket;
        private DispatcherTimer webSocketTimer;
        private static AutoResetEvent autoResetEvent;
        private Queue<string> messageQueue;
        private BackgroundWorker webSocketBackgroundWorker;
        #endregion

        /// <summary>
        /// The user id passed to the constructor; it keys every DAO lookup and REST call made from
        /// this window.
        /// </summary>
        private string mUserId;
        /// <summary>
        /// Set true by closeNow and httpAndTemp_close just before Close(), so Window_Closing skips
        /// its own queue push; Window_Loaded resets it to false.
        /// </summary>
        private bool mIsClosing = false;
        private int mCheckNetTime = 0;
        private int mKeepAliveTime = 0;
        /// <summary>
        /// Taken from the constructor: when true the window loads collapsed and InitialTray is not
        /// called.
        /// </summary>
        private bool mIshide = false;
        private bool mIsClosePro = false;
        private System.Windows.Forms.NotifyIcon mNotifyIcon = null;
        private DataTable mContactsData = null;
        private DataTable mMessageData = null;
        private ObservableCollection<ItemContainerModel> collectSecondary = null;
        private EvsaNia.user.StunTurnInfo mStunTurnInfo;
        DispatcherTimer mSyncUserInfoDispatcherTimer;
        DispatcherTimer mSyncEchatOnLineDispatcherTimer;

        private bool webSocket_running = false;
        /// <summary>
        /// Once a newer version has been found, this makes getVersionInfo return at once, so the
        /// update window is offered at most once per HomeScreen.
        /// </summary>
        private bool mHasReadNewVer = false;
        private int icon_switch_count = 0;
        private bool PJSIP_RUNNING = true;
        private bool isReSelect = false;
        /// <summary>
        /// Starts at 2, the same index initLanvolioStatus selects in StatusComboBox.
        /// </summary>
        private int oriSelectIndex = 2;
        private int agentStatues = 0;

        public ObservableCollection<companygroup> companygroupCollection;
        private DispatcherTimer mSyncContactsStatusDispatcherTimer;
        private DataTable mSearchDataTable;
        private string mSearchText;
        private DataTable mWhatsupSearchDataTable;
        private string mWhatsupSearchText;

        /// <summary>
        /// Event codes, one per kind of update. The values are not contiguous: 12, 16 and 17 are
        /// unused, and 97 to 99 sit apart from the rest. A new code must avoid every value already
        /// taken.
        /// </summary>
        private const int PROGRESS_NETWORK_ERROR = 98;
        private const int PROGRESS_RELOGIN = 99;
        private const int PROGRESS_RECEIVE_USER_MESSAGE = 1;
        private const int PROGRESS_UPDATE_CURRENT_MESSAGE = 2;
        private const int PROGRESS_INCOMING_CALL = 3;
        private const int PROGRESS_UPDATE_CALL_STATE = 4;
        private const int PROGRESS_MAKE_CALL = 5;
        private const int PROGRESS_UPDATE_CALL_MESSAGE = 6;
        private const int PROGRESS_UPDATE_WHATS_UP = 7;
        private const int PROGRESS_CONFERENCE_INVITE = 8;
        private const int PROGRESS_REINIT_PJSIP = 9;
        private const int PROGRESS_MAKE_CONF_CALL = 10;
        private const int PROGRESS_UPDATE_CONF_GROUP = 11;
        private const int PROGRESS_REMOTE_CONTROL = 13;
        private const int PROGRESS_REMOTE_MSG_HANLDE = 14;
        private const int PROGRESS_GET_HARD_ENCODE_STATUS = 15;
        private const int PROGRESS_LOGOUT = 18;                 // 退出
        private const int PROGRESS_MEETING_INVITE = 19;         // 呼叫会议邀请
        private const int PROGRESS_ACC_REGISTER_STATUS = 20;    // 呼叫账号是否新注册完成
        private const int PROGRESS_MAKE_MEETING_CALL = 21;      // 主持人创建并进入会议界面完成
        private const int PROGRESS_INCOMING_MEETING_CALL = 22;  // 嘉宾受到邀请是否进入开会界面
        private const int PROGRESS_UPDATE_MEETING_CALL = 23;    // 更新会议界面
        private const int PROGRESS_RECEIVE_AGENT_MESSAGE = 97;  // 更新秘书信息
        private const int PROGRESS_RECEIVE_USER_SOCKET_MESSAGE = 24;  // 收到新的聊天信息
        private const int PROGRESS_UPDATE_SOCKET_CONF_GROUP = 25;  // 刷新讨论组
        private const int PROGRESS_SOCKET_CONFERENCE_INVITE = 26;  // 讨论组邀请入会
        private const int PROGRESS_SOCKET_GROUP_ADD = 27;  // 讨论组添加成员
        private const int PROGRESS_SOCKET_GROUP_REMOVE = 28;  // 讨论组删除成员
        private const int PROGRESS_SOCKET_GROUP_DELETE = 29;  // 讨论组解散
        private const int PROGRESS_SOCKET_GROUP_MESSAGE_UPDATE = 30;  // 讨论组提示内容更新
        private const int PROGRESS_SOCKET_GROUP_CHAT_UPDATE = 31;  // 讨论组聊天内容更新
        private const int PROGRESS_SOCKET_GROUP_GRAFFITI = 32;     // 协同涂鸦
        private BackgroundWorker mReloginBackgroundWorker;

        /// <summary>
        /// Copies localized strings from the window's resources into static CylanexConfig fields so
        /// non-UI code can use them. TryFindResource returns null for a missing key, so a missing
        /// entry leaves that field null rather than throwing.
        /// </summary>
        private void initString()
        {
            CylanexConfig.UNREAD_VOICE_MSG_CONTENT                   = TryFindResource("voice_message_unread") as string;
            CylanexConfig.SEARCH_USER_ID                             = TryFindResource("search_user_id") as string;
            CylanexConfig.SEARCH_EXT                                 = TryFindResource("search_ext_number") as string;

            CylanexConfig.CONF_MEMBER_OFFLINE                        = TryFindResource("conf_member_offline") as string;
            CylanexConfig.CONF_MEMBER_ONLINE                         = TryFindResource("conf_member_online") as string;
            CylanexConfig.CONF_MEMBER_TEMPORARY_ONLINE               = TryFindResource("conf_member_temporary_online") as string;
        }

        /// <summary>
        /// Reads the id from CylanexConfig, not from mUserId; the constructor makes the two equal
        /// by calling setCurrentUserId.
        /// </summary>
        public string getLoginUserId()
        {
            return CylanexConfig.getCurrentUserId();
        }

        /// <summary>
        /// Publishes the user's id, info and call settings to CylanexConfig, then closes and
        /// returns early when the id is empty or no UserInfo is stored for it. Otherwise it sets
        /// the title and starts the listeners. The heavier setup waits for Window_Loaded.
        /// </summary>
        public HomeScreen(string userId, bool hide)
        {
            InitializeComponent();
            mIshide = hide;

            mUserId = userId;
            
            /***********LDAP登录，获取LDAP Userid***********/
            if (CylanexConstants.Ldap_Login)
            {
                LdapDevUserInfo loginUser = UserDAO.getLoginLdapUserId();
                CylanexConfig.setCurrentLdapUserId(loginUser.ldap_userId);
            }
            // These writes happen before the validity check below, so a window that closes itself
            // here has already stored its id, info and call settings.
            CylanexConfig.setCurrentUserId(userId);
            UserInfo userInfo = UserDAO.getUserInfoByUserId(userId);                            
            CylanexConfig.setCurrentUserInfo(userInfo);
            CallSettingsDAO.initCallSetting(userId);
           
            // Returning right after Close() skips the listener start-up, so a failed lookup starts
            // no HTTP or WebSocket listening.
            if (string.IsNullOrEmpty(userId) || userInfo == null) {
                Close();
                return;
            }
            initString();
            #region 2015-08-18  
            // 用ID与昵称 绑定
            string title  = FindResource("main_window_title") as string;
            // With a resource title "T" and user "1001", the window title becomes "T - 1001".
            this.Title = title + " - " + userId;
            #endregion    
            #region 初始化 http监听
            if (CylanexConstants.OPEN_HTTP_LISTENER)
            {
                CylanexHttpListenerUtils.setCurrentWindow(this, CylanexHttpListenerUtils.WINDOW_TYPE_HOME);
                CylanexHttpListenerUtils.startListen();
            }
            #endregion
            #region 初始化 websocket监听
            // The flag is set to true just before it is tested, so this path always calls
            // web_socket_start_listen.
            CylanexConstants.OPEN_WEBSOCKET_LISTENER = true;
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
            {
                web_socket_start_listen();
            }
            #endregion
            // In Lanvolio mode the window registers itself with LanvolioAPI and reveals the status
            // combo box that initLanvolioStatus later sets.
            if (CylanexConstants.OPEN_LANVOLIO)
            {
                LanvolioAPI.setLanvolioWindow(this);
                StatusComboBox.Visibility = Visibility.Visible;
            }

        }

        #region 2015-7-27
        /// <summary>
        /// The window handle exists only from this point on, so the message hook is attached here
        /// rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WndProc));

        }
        /// <summary>        /// 监听各种请求处理        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Watches only WM_DEVICECHANGE. Arrival and removal are ignored; the
            // device-tree-changed notice re-reads the camera, speaker and mic state. The hook
            // returns IntPtr.Zero and never sets handled, so every message still reaches normal
            // WPF processing.
            if (msg == 0x0219)//WM_DEVICECHANGE
            {
                switch (wParam.ToInt32())
                {
                    case 0x8000://0x8000=DBT_DEVICEARRIVAL  
                        break;
                    case 0x8004://0x8004=DBT_DEVICEREMOVECOMPLEST  
                        break;

                    case 0x0007://0x0007=DBT_DEVNODES_CHANGED
                        // Devices are not re-probed while a meeting, conference or call is
                        // running, so the active media device is not switched mid-call.
                        if (CylanexConfig.isInMeetingKey() || CylanexConfig.isInConferenceCall() || CylanexConfig.hasCall())
                            break;

                        // If no entry is chosen below, or the list is empty, camera index 0 is
                        // applied.
                        int iCameraInter = 0;
                        // PJSIPFunc.getCamerasCount writes a '|'-separated list of camera names
                        // into this buffer.
                        StringBuilder sb = new StringBuilder(400);
                        int iCountCaptureDevice = PJSIPFunc.getCamerasCount(sb);
                        #region//获取摄像头
                        string sCameraList = sb.ToString();
                        if (!string.IsNullOrEmpty(sCameraList))
                        {
                            // The last piece after splitting is never examined. For "A|B|", Split
                            // gives three pieces, iLength is 2, and only "A" and "B" are checked.
                            string[] sCamera = sCameraList.Split('|');
                            int iLength = sCamera.Length - 1;
                            for (int i = 0; i < iLength; i++)
                            {
                                // s is the text after the last backslash. With no backslash,
                                // LastIndexOf gives -1 and Substring(0, Length) keeps the whole
                                // name.
                                int idx = sCamera[i].LastIndexOf('\\');
                                string s = sCamera[i].Substring(idx + 1, sCamera[i].Length - 1 - idx);
                                // The first entry whose suffix is not "global" is chosen and the
                                // loop stops. A "global" entry is only remembered, and a later
                                // entry can replace it. For "x\global|y\cam|", index 0 is noted
                                // first, then index 1 is chosen.
                                if (!s.Equals("global"))
                                {
                                    iCameraInter = i;
                                    break;
                                }
                                else if (!sCamera[i].Equals("Integrated Camera") && s.Equals("global"))
                                    iCameraInter = i;
                            }
                            // A non-empty camera list counts as having a video device, whatever
                            // index was chosen.
                            CylanexConfig.setHasVidDevice(true);
                        }
                        else
                        {
                            CylanexConfig.setHasVidDevice(false);
                        }
                        // The chosen index is applied to PJSIP and saved in the user's call
                        // settings, so the choice is kept.
                        PJSIPFunc.setVideoDevice(iCameraInter);
                        CallSettingsDAO.updateCallSettingfromAuto(mUserId, iCameraInter);
                        int iCountSpeaker = PJSIPFunc.getSpeakersCount();
                        if (iCountSpeaker > 0) CylanexConfig.setHasSpeakerDevice(true);
                        else CylanexConfig.setHasSpeakerDevice(false);
                        int iCountMic = PJSIPFunc.getMicCount();
                        if (iCountMic > 0) CylanexConfig.setHasMicDevice(true);
                        else CylanexConfig.setHasMicDevice(false);
                        #endregion   
                        break;
                }
            }

            return IntPtr.Zero;
        }
        #endregion
        #region "refresh head view"
        /// <summary>
        /// Dispatches on the button's Tag string. Close either really closes or hides to minimized,
        /// depending on the saved settings. Min minimizes. Logout asks for confirmation and then
        /// tears down.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG+"Button_Click...");
            Button src = sender as Button;
            string tag = src.Tag.ToString();   
            if (src.Tag.ToString() == "button_close")
            {
                CallSettingBean csb = CallSettingsDAO.getCallSettingBean(mUserId);
                // Only a stored close_home above zero closes the window. A missing setting or zero
                // minimizes it and removes it from the taskbar.
                if (csb != null && csb.close_home > 0)
                {
                    Close();
                }
                else
                {
                    this.WindowState = WindowState.Minimized;
                    this.ShowInTaskbar = false;
                }
            }
            else if (src.Tag.ToString() == "button_min")
            {
                WindowState = WindowState.Minimized;
            }
            else if (src.Tag.ToString() == "button_logout")
            {
                string msg = TryFindResource("Cylanex_Logout") as string;
                MessageBoxResult rs = MessageBoxUI.Show(msg, MessageBoxCaption.Notify, MessageBoxButton.OKCancel);
                if (rs == MessageBoxResult.OK)
                {
                    #region 会议退出
                    // Meetings are hung up first, and the 500 ms pause comes before the queue is
                    // cleared and the type-6 message is pushed.
                    if (CylanexConfig.isInMeetingKey())
                    {
                        CylanexConfig.hangupAllMeetingCall();
                        System.Threading.Thread.Sleep(500);
                    }
                    #endregion
                    // Clearing first leaves the type-6 message as the only pending item in
                    // PriorityQueue; the thread then waits one second before the window changes.
                    PriorityQueue.clear();
                    PJSIPMsg pjsipMsg = new PJSIPMsg();
                    pjsipMsg.type = 6;
                    PriorityQueue.push(pjsipMsg);
                    System.Threading.Thread.Sleep(1000);
                    // closeNow sets mIsClosing, so Window_Closing does not clear the queue and
                    // push the message a second time.
                    closeNow(true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens a new LoginWindow with the logout flag, then closes this window with mIsClosing
        /// set so Window_Closing skips its queue handling.
        /// </summary>
        public void closeNow(bool isLogout)
        {            
            LoginWindow lw = new LoginWindow(isLogout);
            lw.Show();
            mIsClosing = true;
            Close();
        }

        /// <summary>
        /// Opens the login window only when logout is true, using the parameterless LoginWindow
        /// constructor. Either way it closes with mIsClosing set, so Window_Closing does not push a
        /// type-6 message.
        /// </summary>
        public void httpAndTemp_close(bool logout)
        {            
            if (logout)
            {
                LoginWindow lw = new LoginWindow();
                lw.Show();
            }
            mIsClosing = true;
            Close();
        }

        /// <summary>
        /// Never cancels the close. It hangs up any meeting, and when no close helper set
        /// mIsClosing, it clears PriorityQueue, pushes the type-6 message, blocks the UI thread for
        /// 500 ms, and marks mIsClosePro.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            #region 会议退出
            if (CylanexConfig.isInMeetingKey())
            {
                CylanexConfig.hangupAllMeetingCall();
                System.Threading.Thread.Sleep(500);
            }
            #endregion
            if (mIsClosing)
            {
                // Allow the form to close now
            }
            else
            {
                PriorityQueue.clear();
                PJSIPMsg msg = new PJSIPMsg();
                msg.type = 6;
                PriorityQueue.push(msg);
                System.Threading.Thread.Sleep(500);
                mIsClosePro = true;
            }            
        }

        /// <summary>
        /// Refreshes the views each time the window gains focus. It does nothing while
        /// NetworkStateView is showing. In the audio-only and video-only modes only the head view
        /// is refreshed.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (this.NetworkStateView.Visibility == Visibility.Visible) return;
            CylanexConstants.showLog(TAG + "Window_Activated...");
            #region refresh head view
            refreshHeadView();
            #endregion
            if (CylanexConstants.SIPMLE_AUDIO_ONLY || CylanexConstants.SIPMLE_VIDEO_ONLY)
            {
                return;
            }
            updateWhatsUp();                        
            updateUnreadMessageView();
            updateGroups();
        }

        /// <summary>
        /// Order matters: initView stores the DomainBean that initSecondaryAcc and the REST calls
        /// inside initView read through CylanexConfig.getDomainBean(). Unread messages, offline
        /// messages and Whatsup sync are skipped in the audio-only and video-only modes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Visibility = mIshide ? Visibility.Collapsed : Visibility.Visible;
            CylanexConstants.showLog(TAG + "Window_Loaded...");
            initScreen();
            mIsClosing = false;
            if (!mIshide) InitialTray();
            CylanexConfig.initInConferenceCallGroupUUID();
            initPJSIP();
            initView();
            initSecondaryAcc();
            initCallAccountComboBox();
            if (!CylanexConstants.SIPMLE_AUDIO_ONLY && !CylanexConstants.SIPMLE_VIDEO_ONLY)
            {
                updateUnreadMessageView();
                getOfflineMessage();
                syncWhatsup();
            }
            initAppSettings();
            FFmpegHandle handle = new FFmpegHandle();
            handle.HandleProc();
        }
        /// <summary>
        /// Gives each top tab a ToggleButtonView holding its "nor" and "selected" images, and gives
        /// the call buttons and online-count badges a ButtonView with a single image. All images
        /// are pack URIs into the Resources/images folder.
        /// </summary>
        private void initScreen()

        {
            var m_OnImg = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_meeting_nor.png", UriKind.Absolute));
            var m_OffImg = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_meeting_selected.png", UriKind.Absolute));
            MeetingTabItem.DataContext = new ToggleButtonView(m_OnImg, m_OffImg);

            var k_OnImg = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_keypad_nor.png", UriKind.Absolute));
            var k_OffImg = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_keypad_selected.png", UriKind.Absolute));
            KeypadTabItem.DataContext = new ToggleButtonView(k_OnImg, k_OffImg);

            var m_OnImg1 = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_message_nor.png", UriKind.Absolute));
            var m_OffImg1 = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_message_selected.png", UriKind.Absolute));
            WhatsUpTabItem.DataContext = new ToggleButtonView(m_OnImg1, m_OffImg1);

            var m_OnImg2 = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_contacts_nor.png", UriKind.Absolute));
            var m_OffImg2 = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_contacts_selected.png", UriKind.Absolute));
            ContactsTabItem.DataContext = new ToggleButtonView(m_OnImg2, m_OffImg2);

            var m_OnImg3 = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_settings_nor.png", UriKind.Absolute));
            var m_OffImg3 = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_home_top_settings_selected.png", UriKind.Absolute));
            SettingsTabItem.DataContext = new ToggleButtonView(m_OnImg3, m_OffImg3);

            var voiceCall = new BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_home_voice_call.png", UriKind.Absolute));            
            DialpadLayout.VoiceCallButton.DataContext = new ButtonView(voiceCall);
            var videoCall = new BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_home_video_call.png", UriKind.Absolute));
            DialpadLayout.VideoCallButton.DataContext = new ButtonView(videoCall);

            var enOnLineCount = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_queue_en_count.png", UriKind.Absolute));
            EnOnLineCount.DataContext = new ButtonView(enOnLineCount);

            var companyGroupCount = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_contactgroup.png", UriKind.Absolute));
            OtherCompanyOnLineCount.DataContext = new ButtonView(companyGroupCount);

            var cnOnLineCount = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_queue_cn_count.png", UriKind.Absolute));
            CnOnLineCount.DataContext = new ButtonView(cnOnLineCount);

        }
        /// <summary>
        /// 获取其他品牌账号信息
        /// </summary>
        private void initSecondaryAcc()
        {
            CylanexConstants.showLog(TAG + "initSecondaryAcc...");
            GetSecondaryAccListHandler handler = new GetSecondaryAccListHandler(ContactsAPI.getUserSecondaryList);
            Action<IAsyncResult> resultFunction = delegate(IAsyncResult asyncresult)
            {
                bool succeed = handler.EndInvoke(asyncresult);
                if (succeed)
                {
                    refreshComboBox();
                }
            };

            // NOTE: BeginInvoke with callback!!!.
            AsyncCallback completedCallback = delegate(IAsyncResult asyResult)
            {
                // The callback runs on a pool thread, so the result handler is posted to the
                // Dispatcher at Background priority. There EndInvoke returns the result, or
                // rethrows any exception the call threw.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };
            handler.BeginInvoke(CylanexConfig.getDomainBean().new_php_restapi, mUserId, completedCallback, null);
        }

        private void initAppSettings()
        {
            getVersionInfo();
        }

        /// <summary>
        /// Fetches the server's app version and, when it is newer than this assembly, opens one
        /// shared VersionUpdateWindow. The outer try covers starting the call; the inner try covers
        /// parsing and showing, since that runs later on the Dispatcher.
        /// </summary>
        private void getVersionInfo()
        {
            if (mHasReadNewVer) return;
            CylanexConstants.showLog(TAG + "getVersionInfo...");
            try
            {
                GetAppVersionBeanHandler handler = new GetAppVersionBeanHandler(SettingsAPI.getAppVersion);
                Action<IAsyncResult> resultFunction = delegate (IAsyncResult asyncresult)
                {
                    try
                    {
                    #region 新版本检查
                    AppVersionBean abean = handler.EndInvoke(asyncresult);
                    if (abean != null)
                    {
                        Assembly thisApp = Assembly.GetExecutingAssembly();
                        AssemblyName assemblyName = thisApp.GetName();
                        // The server version is split on '.' and compared part by part with Major,
                        // Minor and Build. Server "2.3.1" against 2.2.5 is newer through the minor
                        // check (3 > 2 and 2 >= 2). Server "1.9.0" against 2.0.0 is not, because 1
                        // >= 2 fails.
                        string[] version = abean.app_version.Split('.');
                        bool majorV = int.Parse(version[0]) > assemblyName.Version.Major;
                        bool minorV = int.Parse(version[1]) > assemblyName.Version.Minor &&
                                      int.Parse(version[0]) >= assemblyName.Version.Major;
                        bool revisionV = int.Parse(version[2]) > assemblyName.Version.Build &&
                                       int.Parse(version[0]) >= assemblyName.Version.Major &&
                                       int.Parse(version[1]) >= assemblyName.Version.Minor;
                        if (majorV || minorV || revisionV)
                        {
                            // The flag is checked again here because another completed call may
                            // already have set it on the Dispatcher.
                            if (mHasReadNewVer)
                            {
                                return;
                            }
                            mHasReadNewVer = true;
                            // The window is held in a static field on SettingsUI, so if one is
                            // already open, this check stops a second one being created.
                            if (SettingsUI.mVersionUpdateWindow != null)
                                return;
                            SettingsUI.mVersionUpdateWindow = new VersionUpdateWindow();
                            SettingsUI.mVersionUpdateWindow.Show();
                        }
                    }
                    #endregion
                    }
                    catch (Exception ex)
                    {
                        CylanexConstants.showLog(TAG + "getVersionInfo is failed.ex : + " + ex.Message.ToString());
                    }
                };

                // NOTE: BeginInvoke with callback!!!.
                AsyncCallback completedCallback = delegate (IAsyncResult asyResult)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
                };
                handler.BeginInvoke(completedCallback, null);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + "getVersionInfo is failed.ex : + " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Loads this user's DomainBean, publishes it and the chat server address, and draws the
        /// head view. It then picks a layout by mode: audio-only shows just the dialpad; video-only
        /// hides the chat and settings tabs, swaps logos and loads contacts; the full mode starts
        /// SIP config, Lanvolio status, contacts, groups, chat and Whatsup.
        /// </summary>
        private void initView()
        {            
            CylanexConstants.showLog(TAG + "initView...");
            DomainBean domainBean = DomainDAO.getDomainBean(mUserId);
            CylanexConfig.setDomainBean(domainBean);
            // The WebSocket API learns its server address from the uim field of the DomainBean
            // just loaded.
            Sockets.WebSocketsAPI.setUimUrl(domainBean.uim);
            
            initHeadView();                                                    
            if (CylanexConstants.SIPMLE_AUDIO_ONLY)
            {
                HomeTabControl.Visibility = Visibility.Hidden;
                UnreadMessageCountGrid.Visibility = Visibility.Hidden;
                AudioDialpadView.Visibility = Visibility.Visible;
            }
            else if (CylanexConstants.SIPMLE_VIDEO_ONLY)
            {
                WhatsUpTabItem.Visibility = Visibility.Hidden;
                SettingsTabItem.Visibility = Visibility.Hidden;
                UnreadMessageCountGrid.Visibility = Visibility.Hidden;
                cylanex_logo.Visibility = Visibility.Hidden;
                ixsavo_logo.Visibility = Visibility.Visible;
                KeypadTabItem.Width = 330;
                initContacts();
            }
            else
            {               
                getSipConfig();
                initLanvolioStatus();
               initContacts();
                initGroups();
                getEchatInitData();
                initWhatsUp();
            }

        }

        /// <summary>
        /// Loads the Lanvolio agent list from restapi. The badge tooltips are set whatever the
        /// outcome; on success the contact list is filled from the result, and on failure
        /// initContacts is called instead.
        /// </summary>
        private void initAgentList()
        {
            CylanexConstants.showLog(TAG + "initLanvolioStatus...");
            GetLanvolioAgentListHandler handler = new GetLanvolioAgentListHandler(LanvolioAPI.getLanvolioAgentList);
            Action<IAsyncResult> resultFunction = delegate (IAsyncResult asyncresult)
            {
                bool succeed = handler.EndInvoke(asyncresult);
                EnOnLineCount.ToolTip = "support";
                CnOnLineCount.ToolTip = "service";
                if (succeed)
                {
                    fillContactList();
                }
                else
                {
                    initContacts();
                }
            };

            // NOTE: BeginInvoke with callback!!!.
            AsyncCallback completedCallback = delegate (IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };
            handler.BeginInvoke(CylanexConfig.getDomainBean().restapi, mUserId, completedCallback, null);
        }

        /// <summary>
        /// Queries Lanvolio status from restapi. Once the call completes, the handler sets
        /// StatusComboBox to index 2 and does nothing else with the returned bean.
        /// </summary>
        private void initLanvolioStatus()
        {
            CylanexConstants.showLog(TAG + "initLanvolioStatus...");
            GetLanvolioStatusHandler handler = new GetLanvolioStatusHandler(LanvolioAPI.getLanvolioStatuc);
            Action<IAsyncResult> resultFunction = delegate (IAsyncResult asyncresult)
            {
                LanvolioBean wb = handler.EndInvoke(asyncresult);
                StatusComboBox.SelectedIndex = 2;
            };

            // NOTE: BeginInvoke with callback!!!.
            AsyncCallback completedCallback = delegate (IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };
            handler.BeginInvoke(CylanexConfig.getDomainBean().restapi, completedCallback, null);
        }

        /// <summary>
        /// Fetches SIP provisioning from restapi. On failure the stored custom provision is
        /// deleted; on success a TYPE_RESTART_PJSIP message is pushed onto PriorityQueue so PJSIP
        /// is rebuilt.
        /// </summary>
        private void getSipConfig()
        {
            CylanexConstants.showLog(TAG + "getSipConfi...");
            GetSipConfigHandler handler = new GetSipConfigHandler(SettingsAPI.getSipConfig);
            Action<IAsyncResult> resultFunction = delegate (IAsyncResult asyncresult)
            {
                bool succeed = handler.EndInvoke(asyncresult);
                if (!succeed)
                {
                    bool result = UserDAO.deleteCustomProvision();
                }
                else
                {
                    PJSIPMsg pjsipMsg = new PJSIPMsg(PJSIPMsg.TYPE_RESTART_PJSIP);
                    PriorityQueue.push(pjsipMsg);
                }
            };

            // NOTE: BeginInvoke with callback!!!.
            AsyncCallback completedCallback = delegate (IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };
            handler.BeginInvoke(CylanexConfig.getDomainBean().restapi, completedCallback, null);
        }
        
        /// <summary>
        /// Clears this user's stored chat messages, then loads the initial chat data. Only when
        /// that succeeds are the chat list bound and the periodic online-list sync started.
        /// </summary>
        private void getEchatInitData()
        {
            MessageDAO.clearEchatMessage(mUserId);
            
            CylanexConstants.showLog(TAG + "getEchatInitData...");           
            GetEchatInitDataHandler handler = new GetEchatInitDataHandler(EchatApi.getEchatInitData);
            Action<IAsyncResult> resultFunction = delegate (IAsyncResult asyncresult)
            {
                bool succeed = handler.EndInvoke(asyncresult);
                if (succeed)
                {                   
                    DataTable dt = EchatDAO.getEchatUserListTable(mUserId);
                    EChatListBox.DataContext = dt;
                    startToSyncEchatOnLineList();
                }                
            };

            // NOTE: BeginInvoke with callback!!!.
            AsyncCallback completedCallback = delegate (IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };
            handler.BeginInvoke(mUserId, completedCallback, null);
        }

        /// <summary>
        /// Has the shape of a timer Tick handler. It requests the online list for the user's org_id
        /// and, once the call finishes, rebinds EChatListBox from the stored table whether the call
        /// succeeded or not.
        /// </summary>
        private void getEchatOnLineListData(object sender, EventArgs e)
        {
            CylanexConstants.showLog(TAG + "getEchatOnLineListData...");
            GetEchatOnLineDataHandler handler = new GetEchatOnLineDataHandler(EchatApi.getEchatOnLineData);
            Action<IAsyncResult> resultFunction = delegate (IAsyncResult asyncresult)
            {
                EChatListBox.DataContext = EchatDAO.getEchatUserListTable(mUserId);
            };

            // NOTE: BeginInvoke with callback!!!.
            AsyncCallback completedCallback = delegate (IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };
            // The user's org_id is read from local storage on the UI thread before the request
            // starts.
            UserInfo userInfo = UserDAO.getUserInfoByUserId(mUserId);          
            handler.BeginInvoke(mUserId, userInfo.org_id, completedCallback, null);
        }

        /// <summary>
        /// Only writes a log line; no status is sent or changed here.
        /// </summary>
        private void updateLanvolioStatus()
        {
            CylanexConstants.showLog(TAG + "updateLanvolioStatus...");
        }
    }
}
