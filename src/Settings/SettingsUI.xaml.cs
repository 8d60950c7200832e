/*
 * Code-behind for a settings panel that opens, tracks and closes a set of child windows. Each kind
 * of window is held in a public static field, so every SettingsUI instance sees the same window.
 * Button_Click switches on the clicked button's Name, usually closes the popup that held the
 * button, and passes the stored window and the button name to changedWindowState. That method
 * creates and shows a new window when the field is null, or restores or focuses the existing one.
 * closeAllSettingsWindow closes every tracked window and clears its field, so the next click
 * builds a fresh one.
 */
using EvsaNia;
using EvsaNia.AudioRecord;
using EvsaNia.Call;
using EvsaNia.Conference;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia.Settings
{
    /// <summary>
    /// SettingsUI.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsUI : UserControl
    {
        /// <summary>
        /// Prefix for the LogUtils.error messages written in Button_Click.
        /// </summary>
        private const string TAG = "[CYLANEX]Settings:";
        /// <summary>
        /// These static fields are written when changedWindowState creates a window and cleared by
        /// closeAllSettingsWindow and by the buttons that force a rebuild. mAudioSettingsWindow is
        /// shared by two buttons: AppSettingsButton opens it with mode 2 and CallSettingsButton
        /// with mode 1.
        /// </summary>
        public static BlackListWindow mBlackListWindow;
        public static HistoryCallWindow mHistoryCallWindow;
        public static AudioSettingsWindow mAudioSettingsWindow;
        public static RecordListWindow mRecordListWindow;
        public static DocumentsWindow mDocumentsWindow;
        public static VoiceMailWindow mVoiceMailWindow;
        public static AutoCallWindow mAutoCallWindow;
        public static CallRecordWindow mCallRecordWindow;
        public static CameraPreviewWindow mCameraPreviewWindow;
        public static CallQueueWindow mCallQueueWindow;
        public static CallCenterProjectWindow mCallCenterProjectWindow;
        public static VersionUpdateWindow mVersionUpdateWindow;
        public static AlarmVideoWindow mAlarmVideoWindow;
        public static RemoteDevWindow mRemoteDevWindow;
        public static AlarmDevicesWindow mAlarmDevicesWindow;
        public static TerminalWindow mTerminalWindow;

        /// <summary>
        /// Builds the panel and hides the video-dependent buttons when CylanexConstants.VIDEO_OPEN
        /// is false.
        /// </summary>
        public SettingsUI()
        {
            // Must run before the visibility changes below, because the named buttons exist only
            // after the XAML is loaded.
            InitializeComponent();

            // 如果视屏功能关闭，则隐藏视屏相关功能按钮
            if (!CylanexConstants.VIDEO_OPEN)
            {
                // 摄像机预览
                CameraPreviewButton.Visibility = Visibility.Collapsed;
                // 版本更新
                VersionUpdateButton.Visibility = Visibility.Collapsed;
                // 报警中心
                AlarmCenterButton.Visibility = Visibility.Collapsed;
            }
        }

        // 关闭所有设置窗口
        public static void closeAllSettingsWindow()
        {
            // Every window is closed and its field set to null. A field left pointing at a closed
            // window would make changedWindowState try to restore or focus it instead of creating
            // a new one.
            if (mCallCenterProjectWindow != null)
            {
                mCallCenterProjectWindow.Close();
                mCallCenterProjectWindow = null;
            }

            if (mCallQueueWindow != null)
            {
                mCallQueueWindow.Close();
                mCallQueueWindow = null;
            }

            if (mCameraPreviewWindow != null)
            {
                mCameraPreviewWindow.Close();
                mCameraPreviewWindow = null;
            }

            if (mBlackListWindow != null)
            {
                mBlackListWindow.Close();
                mBlackListWindow = null;
            }

            if (mHistoryCallWindow != null)
            {
                mHistoryCallWindow.Close();
                mHistoryCallWindow = null;
            }

            if (mAudioSettingsWindow != null)
            {
                mAudioSettingsWindow.Close();
                mAudioSettingsWindow = null;
            }

            if (mDocumentsWindow != null)
            {
                mDocumentsWindow.Close();
                mDocumentsWindow = null;
            }

            if (mVoiceMailWindow != null)
            {
                mVoiceMailWindow.Close();
                mVoiceMailWindow = null;
            }

            if (mAutoCallWindow != null)
            {
                mAutoCallWindow.Close();
                mAutoCallWindow = null;
            }

            if (mCallRecordWindow != null)
            {
                mCallRecordWindow.Close();
                mCallRecordWindow = null;
            }

            if (mVersionUpdateWindow != null)
            {
                mVersionUpdateWindow.Close();
                mVersionUpdateWindow = null;
            }

            if (mAlarmVideoWindow != null)
            {
                mAlarmVideoWindow.Close();
                mAlarmVideoWindow = null;
            }

            if (mAlarmDevicesWindow != null)
            {
                mAlarmDevicesWindow.Close();
                mAlarmDevicesWindow = null;
            }

            // The media element window is a static on AlarmVideoWindow rather than a field here,
            // so it is closed and cleared through that class.
            if (AlarmVideoWindow.mMediaElementWindow != null)
            {
                AlarmVideoWindow.mMediaElementWindow.Close();
                AlarmVideoWindow.mMediaElementWindow = null;
            }

            if (mRemoteDevWindow != null)
            {
                mRemoteDevWindow.Close();
                mRemoteDevWindow = null;
            }

            if (mTerminalWindow != null)
            {
                mTerminalWindow.Close();
                mTerminalWindow = null;
            }

            if (mRecordListWindow != null)
            {
                mRecordListWindow.Close();
                mRecordListWindow = null;
            }
        }

        //是否在最前面
        public static void changedWindowState(Window window,string name)
        {
            // The user id is read once and passed to most constructors. The group chat case reads
            // it again directly.
            string username = CylanexConfig.getCurrentUserId();
            // A null window means none is open, so one is created from the button name. The name
            // must match a case label exactly; any other name does nothing.
            if (window == null)
            {
                switch (name)
                {
                    case "GroupChatButton":
                        // The screen is registered with CylanexConfig so the check at the
                        // GroupChatButton case in Button_Click can see that a create screen is
                        // already open.
                        CreateNewConfOrGroupChatScreen createGroupScreen =new CreateNewConfOrGroupChatScreen(CylanexConfig.getCurrentUserId(), true,false,null);
                        createGroupScreen.Show();
                        CylanexConfig.setCreateNewConfOrGroupChatScreen(createGroupScreen);
                        break;
                    case "TerminalButton":
                        mTerminalWindow = new TerminalWindow(username);
                        mTerminalWindow.Show();
                        break;
                    case "AppSettingsButton":
                        // Mode 2 is the app settings view; the CallSettingsButton case below uses
                        // mode 1 with the same field.
                        mAudioSettingsWindow = new AudioSettingsWindow(username, 2);
                        mAudioSettingsWindow.Show();
                        break;
                    case "RemoteDevButton":
                        //remote config
                        mRemoteDevWindow = new RemoteDevWindow(username);
                        mRemoteDevWindow.Show();
                        break;
                    case "AlarmVideoButton":
                        // 报警回传视频
                        mAlarmVideoWindow = new AlarmVideoWindow();
                        mAlarmVideoWindow.Show();
                        break;
                    case "AlarmDevicesButton":
                        // 报警设备管理
                        mAlarmDevicesWindow = new AlarmDevicesWindow();
                        mAlarmDevicesWindow.Show();
                        break;
                    case "VersionUpdateButton":
                        // 版本更新
                        mVersionUpdateWindow = new VersionUpdateWindow();
                        mVersionUpdateWindow.Show();
                        break;
                    case "AutoCallButton":
                        mAutoCallWindow = new AutoCallWindow(username);
                        mAutoCallWindow.Show();
                        break;
                    case "CallQueueButton":
                        mCallQueueWindow = new CallQueueWindow(username);
                        mCallQueueWindow.Show();
                        break;
                    case "CallCenterProjectButton":
                        mCallCenterProjectWindow = new CallCenterProjectWindow(username);
                        mCallCenterProjectWindow.Show();
                        break;
                    case "CameraPreviewButton":
                        mCameraPreviewWindow = new CameraPreviewWindow(username);
                        mCameraPreviewWindow.Show();
                        break;
                    case "RecordCallButton":
                        mCallRecordWindow = new CallRecordWindow(username);
                        mCallRecordWindow.Show();
                        break;
                    case "BlackListButton":
                        // blacklist
                        mBlackListWindow = new BlackListWindow(username);
                        mBlackListWindow.Show();
                        break;
                    case "DocumentsButton":
                        // 档案
                        mDocumentsWindow = new DocumentsWindow(username);
                        mDocumentsWindow.Show();
                        break;
                    case "CallLogButton":
                        // history call
                        mHistoryCallWindow = new HistoryCallWindow(username);
                        mHistoryCallWindow.Show();
                        break;
                    case "CallSettingsButton":
                        // 语音设置
                        mAudioSettingsWindow = new AudioSettingsWindow(username, 1);
                        mAudioSettingsWindow.Show();
                        break;
                    case "VoiceMailButton":
                        // 留言信箱
                        mVoiceMailWindow = new VoiceMailWindow(username);
                        mVoiceMailWindow.Show();
                        break;
                }
            }
            else
            {
                // An open window is brought back from the minimized state, or focused when it is
                // already visible. No second instance is created.
                if (window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;
                else window.Focus();
            }
        }


        /// <summary>
        /// One click handler for every button on the panel. The group buttons only open their
        /// popup, and the item buttons inside a popup close it before opening their window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                // Dispatch uses the button's x:Name, so renaming a button in the XAML without
                // changing its case label silently disables it.
                switch (button.Name)
                {
                    //App设置,包括存储路径、语言设置
                    case "AppSettingsButton":

                        othersPopup.IsOpen = false;

                        // The existing audio settings window is closed first so changedWindowState
                        // always creates a new one in mode 2. Without this, a window opened in
                        // mode 1 by CallSettingsButton would only be focused.
                        if (null != mAudioSettingsWindow)
                        {
                            mAudioSettingsWindow.Close();
                            mAudioSettingsWindow = null;
                        }

                        // mAudioSettingsWindow is null here, so this always takes the create
                        // branch.
                        changedWindowState(mAudioSettingsWindow,"AppSettingsButton");
                        break;

                    // 远程设备管理
                    case "RemoteDevButton":
                        othersPopup.IsOpen = false;
                        changedWindowState(mRemoteDevWindow, "RemoteDevButton");
                        break;

                    case "OthersButton":
                        // Only opens the popup; the buttons inside it handle their own clicks.
                        othersPopup.IsOpen = true;
                        break;
                    case "AlarmCenterButton":
                        AlarmCenter_Popup.IsOpen = true;
                        break;
                    case "AlarmVideoButton":
                        // 报警回传视频
                        AlarmCenter_Popup.IsOpen = false;
                        changedWindowState(mAlarmVideoWindow, "AlarmVideoButton");
                        break;
                    case "AlarmDevicesButton":
                        // 报警设备管理
                        AlarmCenter_Popup.IsOpen = false;
                        changedWindowState(mAlarmDevicesWindow, "AlarmDevicesButton");
                        break;
                    case "VideoLiveButton":
                        // 视频直播
                        string processtype = ExternalProcessType.LIVE_STREAMING;
                        if (ProcessExternal.IsOpen_monitor_process())
                        {
                            return;
                        }
                        Thread monitor = new Thread(ProcessExternal.startProcess);
                        monitor.Start(processtype);
                        break;
                    // Unlike most item buttons, this case and CameraPreviewButton close no popup.
                    case "VersionUpdateButton":
                        // 版本更新
                        changedWindowState(mVersionUpdateWindow, "VersionUpdateButton");
                        break;
                    // 自动外呼
                    case "AutoCallButton":
                        CallCenter_Popup.IsOpen = false;
                        changedWindowState(mAutoCallWindow,"AutoCallButton");
                        break;
                    // 排队配置
                    case "CallQueueButton":
                        CallCenter_Popup.IsOpen = false;
                        changedWindowState(mCallQueueWindow,"CallQueueButton");
                        break;

                    // 呼叫中心
                    case "CallCenterProjectButton":
                        CallCenter_Popup.IsOpen = false;
                        changedWindowState(mCallCenterProjectWindow,"CallCenterProjectButton");
                        break;

                    case "CallcenterButton":
                        CallCenter_Popup.IsOpen = true;
                        break;
                    // 监控管理
                    case "CameraPreviewButton":
                        changedWindowState(mCameraPreviewWindow,"CameraPreviewButton");
                        break;
                   
                    // 通话录音
                    case "RecordCallButton":
                        othersPopup.IsOpen = false;
                        changedWindowState(mCallRecordWindow,"RecordCallButton");
                        break;

                    case "BlackListButton":
                        othersPopup.IsOpen = false;
                        changedWindowState(mBlackListWindow,"BlackListButton");
                        break;
                    // 档案
                    case "DocumentsButton":
                        othersPopup.IsOpen = false;
                        changedWindowState(mDocumentsWindow,"DocumentsButton");
                        break;

                  

                    // 历史呼叫
                    case "CallLogButton":
                        changedWindowState(mHistoryCallWindow,"CallLogButton");
                        break;

                    case "UserInfoButton":
                        // The edit flag is set before the contact view is shown. int.Parse throws
                        // if contactId is not a number; the outer catch then logs the error and no
                        // view appears.
                        CylanexConfig.mIsCanEditUserInfo = true;//允许修改用户信息
                        CylanexConfig.showContactInfoView(int.Parse(CylanexConfig.getCurrentUserInfo().contactId));
                        break;

                    // 语音设置
                    case "CallSettingsButton":
                        // Same rebuild as AppSettingsButton, but the new window is created in mode
                        // 1.
                        if(null!=mAudioSettingsWindow)
                        {
                            mAudioSettingsWindow.Close();
                            mAudioSettingsWindow = null;
                        }

                        changedWindowState(mAudioSettingsWindow, "CallSettingsButton");
                        break;

                    // 留言信箱
                    case "VoiceMailButton":
                        changedWindowState(mVoiceMailWindow, "VoiceMailButton");
                        break;
                    // 录音回放
                    case "RecordButton":
                        // Each file from getWavList becomes a RecordBean. fileurl is the file name
                        // plus ".wav", so "call01" becomes "call01.wav", and uri is the full path.
                        // An empty list still opens the window.
                        List<RecordBean> list = new List<RecordBean>();//把获取到的音频文件添加到这个list
                        List<RecordFileInfo> list2 = EvsaNia.Utils.FileUtils.getWavList();
                        for (int i = 0; i < list2.Count; i++)
                        {
                            RecordBean bean = new RecordBean();
                            bean.fileurl = list2[i].filename + ".wav";
                            bean.uri = list2[i].filepath;
                            bean.filesize = list2[i].filesize;
                            bean.duration = list2[i].duration;
                            list.Add(bean);
                        }
                        // The playback window is always replaced rather than focused, so it shows
                        // the file list as read on this click. It does not go through
                        // changedWindowState.
                        if (null != mRecordListWindow)
                        {
                            mRecordListWindow.Close();
                            mRecordListWindow = null;
                        }
                        mRecordListWindow = new RecordListWindow(list);
                        mRecordListWindow.Show();
                        othersPopup.IsOpen = false;
                        break;
                    case "HelpsButton":
                        othersPopup.IsOpen = false;// 关闭其他的窗口

                        // The inner try lets a failed help lookup write its own log message and
                        // still reach break.
                        try
                        {
                            // The footer info comes from the REST endpoint in the domain settings;
                            // a null result ends the handler without opening anything.
                            AppFooterInfo footerInfo = SettingsAPI.getFooterInfo(CylanexConfig.getDomainBean().new_php_restapi);
                            if (footerInfo == null) return;
                            Uri websiteUri;
                            // Only absolute http or https addresses are opened. A relative path,
                            // or an absolute URI with another scheme such as file or mailto,
                            // returns without starting a process.
                            if (!Uri.TryCreate(footerInfo.website, UriKind.Absolute, out websiteUri)
                                || (websiteUri.Scheme != Uri.UriSchemeHttp && websiteUri.Scheme != Uri.UriSchemeHttps))
                            {
                                return;
                            }
                            Process.Start(new ProcessStartInfo(websiteUri.AbsoluteUri));
                        }
                        catch (Exception ex)
                        {
                            LogUtils.error(TAG, "HelpsButton open failed, ex : " + ex.Message);
                        }

                        break;

                    case "GroupChatButton":
                        // Only one create screen is allowed at a time, shared between group chat
                        // and conference. When one is already registered, the localized
                        // CreateConfOrGroupNow text is shown and nothing is created.
                        if (CylanexConfig.getCreateNewConfOrGroupChatScreen() != null){
                            String rs = this.TryFindResource("CreateConfOrGroupNow") as string;
                            MessageBoxUI.Show(rs);
                            return;
                        }
                        // The second constructor argument is true for a group chat and false for a
                        // conference (see the ConferenceButton case).
                        CreateNewConfOrGroupChatScreen createGroupScreen =new CreateNewConfOrGroupChatScreen(CylanexConfig.getCurrentUserId(), true,false,null);
                        createGroupScreen.Show();
                        CylanexConfig.setCreateNewConfOrGroupChatScreen(createGroupScreen);
                        break;
                    case "ConferenceButton":
                        if (CylanexConfig.getCreateNewConfOrGroupChatScreen() != null){
                            String rs = this.TryFindResource("CreateConfOrGroupNow") as string;
                            MessageBoxUI.Show(rs);
                            return;
                        }
                        CreateNewConfOrGroupChatScreen confScreen = new CreateNewConfOrGroupChatScreen(CylanexConfig.getCurrentUserId(), false,false,null);
                        confScreen.Show();
                        CylanexConfig.setCreateNewConfOrGroupChatScreen(confScreen);
                        break;
                    case "TerminalButton":
                        // Closes the others popup, then opens or brings forward the terminal
                        // window.
                        othersPopup.IsOpen = false;

                        changedWindowState(mTerminalWindow, "TerminalButton");

                        break;

                  
                }
            }catch(Exception ex)
            {
                // Only the exception message is logged. Any popup change made before the throw
                // stays in effect.
                LogUtils.error(TAG, "Button_Click failed, ex : " + ex.Message.ToString());
            }
        }
    }
}
