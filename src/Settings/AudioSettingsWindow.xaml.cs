/*
 * Drives a borderless settings window that shows either call settings or app settings, chosen by
 * the type passed to the constructor and applied in Window_Loaded. The user's saved
 * CallSettingBean is read once at construction. The init methods then fill the device lists from
 * PJSIPFunc, select the saved values and copy them into fields. Each later change in a combo box
 * or check box updates its field and applies it at once through PJSIPFunc, CallUtils or a queued
 * PJSIPMsg. It then writes the whole group of fields back through CallSettingsDAO. Mouse presses
 * on call controls are swallowed while a call or meeting is active.
 */
using EvsaNia.Call;
using EvsaNia.PJSIP;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Settings
{
    /// <summary>
    /// AudioSettingsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AudioSettingsWindow : Window
    {
        private const string TAG = "[CYLANEX]AudioSettingsWindow:";

        private string mUserid;
        /// <summary>
        /// 1.CallUI设置 2.App设置
        /// </summary>
        int settings_type;

        /// <summary>
        /// Current video width, height and frame rate, derived from the resolution and frame-rate
        /// indices by CallUtils and copied into every video PJSIPMsg, so a change to one still
        /// sends the latest value of the others.
        /// </summary>
        private int mWidth, mHeight, mframe_rate;
        /// <summary>
        /// Transport string filled by CallUtils.matchTransportByindex when the transport selection
        /// changes; it is sent with every video and transport message.
        /// </summary>
        private String transport;
        /// <summary>
        /// Video P2P flag, 1 or 0, loaded from the saved bean and toggled by the Video P2P box; it
        /// rides along in every video message and is saved with the check-box settings.
        /// </summary>
        int mp2p_support;

        /// <summary>
        /// Saved settings for this user, read once in the constructor; null means nothing is saved
        /// yet, and both init methods then fall back to fixed defaults.
        /// </summary>
        private CallSettingBean mCallSettingBean;


        int mself_start;//是否开机自启动

        int mclose_home;//登录后隐藏主界面

        //下标
        private int camera_index, speaker_index, mic_index, resolution_index, secondframes_index, transport_index, audiocode_index;

        /// <summary>
        /// Flags are kept as 1 or 0 so they can be passed straight to PJSIPFunc, CallUtils and
        /// CallSettingsDAO.
        /// </summary>
        private int hard_encode_enable,//硬件加解码
            audio_p2p_enable,//是否强行开启语音P2P
            use_ip_phpne;//开启IPPhone功能




        /// <summary>
        /// Only builds the window and loads the saved bean; the controls are filled later in
        /// Window_Loaded, once the window is shown.
        /// </summary>
        public AudioSettingsWindow(string userId, int type)
        {
            InitializeComponent();

            this.mUserid = userId;
            settings_type = type;
            mCallSettingBean = CallSettingsDAO.getCallSettingBean(userId);
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any type other than 1 or 2 leaves both panels in their XAML state and fills nothing.
            if (settings_type == 1)
            {
                // Both panels share one grid cell, so the unused one is hidden to keep it from
                // drawing over the other.
                AppSettingsStackPanel.Visibility = System.Windows.Visibility.Hidden;
                AudioSettingsStackPanel.Visibility = System.Windows.Visibility.Visible;

                // FindResource throws if the key is missing, while the as cast gives null for a
                // value that is not a string.
                var str = this.FindResource("CallSetup") as String;
                this.Title = str;
                this.titleTextBlock.Text = str;

                initAudioSettingsView();
            }
            else if (settings_type == 2)
            {
                AppSettingsStackPanel.Visibility = System.Windows.Visibility.Visible;
                AudioSettingsStackPanel.Visibility = System.Windows.Visibility.Hidden;

                var str = this.FindResource("settings_app_settings") as String;
                this.Title = str;
                this.titleTextBlock.Text = str;

                initAppSettingsView();
            }
        }


        /// <summary>
        /// 初始化 APP设置-主要的视图
        /// </summary>
        private void initAppSettingsView()
        {
            // Values above zero count as on, so a saved 2 checks the box just like 1.
            if (mCallSettingBean != null)
            {
                mself_start = mCallSettingBean.self_start;
                mclose_home = mCallSettingBean.close_home;

                //自动启动
                SelfStartCheckBox.IsChecked = mself_start > 0 ? true : false;

                //关闭_到首页
                CloseHomeCheckBox.IsChecked = mclose_home > 0 ? true : false;
            }
            else
            {
                // Without a saved bean, start with Windows defaults to on and hide-after-login to
                // off; these defaults are written only when the user clicks one of the boxes.
                SelfStartCheckBox.IsChecked = true;

                CloseHomeCheckBox.IsChecked = false;

                mself_start = 1;
                mclose_home = 0;
            }
        }


        /// <summary>
        /// 初始化设置的值
        /// </summary>
        private void initAudioSettingsView()
        {
            // Any exception here is logged and ends the rest of the setup, so controls after the
            // failing step keep their XAML state.
            try
            {
                List<CameraBean> listSource = new List<CameraBean>();//摄像头
                StringBuilder videoBuilder = new StringBuilder(400);
                // The native call writes camera entries separated by '|' into the builder; only
                // the number of parts is used, and the names are fetched one by one below.
                int cam_count = PJSIPFunc.getCamerasCount(videoBuilder);
                String camString = videoBuilder.ToString();

                if (!String.IsNullOrEmpty(camString))
                {
                    String[] cameras = camString.Split('|');
                    // The last split part is dropped: "A|B|" yields three parts and two cameras,
                    // indexes 0 and 1.
                    int len = cameras.Length - 1;
                    StringBuilder camNameBuilder = new StringBuilder(64);
                    for (int i = 0; i < len; i++)
                    {
                        // Clearing Length reuses one buffer, so each native call writes into an
                        // empty builder.
                        camNameBuilder.Length = 0;
                        PJSIPFunc.getCameraName2(i, camNameBuilder);
                        listSource.Add(new CameraBean(i, camNameBuilder.ToString()));
                    }
                }

                CameraComoBox.ItemsSource = listSource;

                CylanexConstants.showLog("initAudioSettingsView1.0");

                //speaker
                List<SpeakerBean> speakerSource = new List<SpeakerBean>();
                StringBuilder playBuilder = new StringBuilder(64);
                int playoutDevices = PJSIPFunc.getSpeakersCount();
                // Speakers are listed by position, so the combo box's SelectedIndex is the device
                // index that set_default_speaker_by_index later receives.
                for (int i = 0; i < playoutDevices; i++)
                {
                    playBuilder.Length = 0;
                    //获取音频设备
                    PJSIPFunc.getSpeakerNameByindex(i, playBuilder);
                    speakerSource.Add(new SpeakerBean(i, playBuilder.ToString()));
                }

                SpeakerComoBox.ItemsSource = speakerSource;

                CylanexConstants.showLog("initAudioSettingsView1.1");

                List<MicrophoneBean> microSource = new List<MicrophoneBean>();
                StringBuilder recordBuilder = new StringBuilder(64);
                int recordingDevices = PJSIPFunc.getMicsCount();
                // Microphones are listed by position the same way, matching
                // set_default_mic_by_index.
                for (int i = 0; i < recordingDevices; i++)
                {
                    recordBuilder.Length = 0;
                    //获取音频设备
                    PJSIPFunc.getMicNameByindex(i, recordBuilder);
                    microSource.Add(new MicrophoneBean(i, recordBuilder.ToString()));
                }

                MicroComoBox.ItemsSource = microSource;

                CylanexConstants.showLog("initAudioSettingsView1.2");

                // The saved camera index is kept only if it is below the number of listed cameras:
                // with index 2 and two cameras present, the selection falls back to 0.
                if (mCallSettingBean != null)
                {
                    //camera 需要判断，可能被插拔
                    if (mCallSettingBean.camera_index < (CameraComoBox.Items.Count))
                        CameraComoBox.SelectedIndex = mCallSettingBean.camera_index;
                    else
                        CameraComoBox.SelectedIndex = 0;

                    // Speaker and microphone show the current PJSIP default device rather than the
                    // saved index.
                    SpeakerComoBox.SelectedIndex = PJSIPFunc.get_default_speaker_index();
                    MicroComoBox.SelectedIndex = PJSIPFunc.get_default_mic_index();
                    // Setting SelectedIndex raises SelectionChanged, but with nothing selected
                    // before, RemovedItems is empty and the handler neither applies nor saves
                    // anything.
                    ResolvingPowerComoBox.SelectedIndex = mCallSettingBean.video_resolution;
                    SecondFramesComoBox.SelectedIndex = mCallSettingBean.video_fps;
                    VideoEncodingComboBox.SelectedIndex = mCallSettingBean.video_encoding;
                    AudioEncodingComoBox.SelectedIndex = mCallSettingBean.audio_encoding;
                    TransportComoBox.SelectedIndex = mCallSettingBean.transport;

                    // When hardware coding is not available, the box is disabled and its checked
                    // state is left as it is.
                    if (PJSIPFunc.get_hard_encode_use_hw() == 1)
                        HardEncodeCheckBox.IsChecked = mCallSettingBean.video_hard_encode > 0 ? true : false;
                    else
                        HardEncodeCheckBox.IsEnabled = false;

                    AudioP2PCheckBox.IsChecked = mCallSettingBean.audio_p2p > 0 ? true : false;
                    VideoP2PCheckBox.IsChecked = mCallSettingBean.p2p > 0 ? true : false;

                    UseIPPhoneCheckBox.IsChecked = mCallSettingBean.use_ip_phone > 0 ? true : false;
                }
                else
                {
                    CameraComoBox.SelectedIndex = 0;
                    SpeakerComoBox.SelectedIndex = 0;
                    MicroComoBox.SelectedIndex = 0;
                    TransportComoBox.SelectedIndex = 0;
                    ResolvingPowerComoBox.SelectedIndex = 0;
                    SecondFramesComoBox.SelectedIndex = 0;
                    VideoEncodingComboBox.SelectedIndex = 0;
                    AudioEncodingComoBox.SelectedIndex = 0;

                    HardEncodeCheckBox.IsChecked = false;
                    AudioP2PCheckBox.IsChecked = false;
                    VideoP2PCheckBox.IsChecked = false;
                    UseIPPhoneCheckBox.IsChecked = false;
                }

                // The fields mirror the saved values because later handlers save whole groups at
                // once, writing these back unchanged alongside the one value that changed.
                camera_index = mCallSettingBean == null ? 0 : mCallSettingBean.camera_index;
                speaker_index = mCallSettingBean == null ? 0 : mCallSettingBean.speaker_index;
                mic_index = mCallSettingBean == null ? 0 : mCallSettingBean.microphone_index;
                // Without a bean, the resolution and frame-rate indices default to 0.
                resolution_index = mCallSettingBean == null ? 0 : mCallSettingBean.video_resolution;
                secondframes_index = mCallSettingBean == null ? 0 : mCallSettingBean.video_fps;
                audiocode_index = mCallSettingBean == null ? 0 : mCallSettingBean.audio_encoding;
                transport_index = mCallSettingBean == null ? 0 : mCallSettingBean.transport;
                CallUtils.matchTransportByindex(transport_index, ref transport);

                // CallUtils turns the indices into the pixel size and frame rate held in mWidth,
                // mHeight and mframe_rate, which every later video message carries.
                CallUtils.matchResolutionByindex(resolution_index, ref mWidth, ref mHeight);
                CallUtils.matchframerateByindex(secondframes_index, ref mframe_rate);

                hard_encode_enable = mCallSettingBean == null ? 0 : mCallSettingBean.video_hard_encode;

                audio_p2p_enable = mCallSettingBean == null ? 0 : mCallSettingBean.audio_p2p;
                mp2p_support = mCallSettingBean == null ? 0 : mCallSettingBean.p2p;
                use_ip_phpne = mCallSettingBean == null ? 0 : mCallSettingBean.use_ip_phone;

                //是否开启视频
                if (CylanexConstants.VIDEO_OPEN)
                {
                    // With video switched on globally, every video-related row is shown; otherwise
                    // the rows are hidden, which still keeps their layout space.
                    CameraGrid.Visibility = System.Windows.Visibility.Visible;
                    ResolvingGrid.Visibility = System.Windows.Visibility.Visible;
                    SecondFramesGrid.Visibility = System.Windows.Visibility.Visible;
                    VideoEncodingGrid.Visibility = System.Windows.Visibility.Visible;
                    VideoP2PGrid.Visibility = System.Windows.Visibility.Visible;
                    HardencodeGrid.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    CameraGrid.Visibility = System.Windows.Visibility.Hidden;
                    ResolvingGrid.Visibility = System.Windows.Visibility.Hidden;
                    SecondFramesGrid.Visibility = System.Windows.Visibility.Hidden;
                    VideoEncodingGrid.Visibility = System.Windows.Visibility.Hidden;
                    VideoP2PGrid.Visibility = System.Windows.Visibility.Hidden;
                    HardencodeGrid.Visibility = System.Windows.Visibility.Hidden;
                }

            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("call setting view ex:" + ex.Message.ToString());
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the window reference held in SettingsUI.mAudioSettingsWindow when the window
            // closes.
            SettingsUI.mAudioSettingsWindow = null;
        }
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //拖动整个界面
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The window has no system title bar, so a left-button press on the top grid moves
                // the window through DragMove.
                this.DragMove();
            }
        }

        /// <summary>
        /// 关闭窗口和最小化窗口事件
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The action is picked by the button's Tag, not by its content.
            Button currentbtn = sender as Button;
            string btn = currentbtn.Tag.ToString();
            if (btn == "button_close")
            {
                //点击菜单"退出"
                this.Close();
            }
            else if (btn == "button_min")
            {
                //点击菜单"最小化"
                this.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// App设置里面的
        /// 开机自启动
        /// 关闭主界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppSettingsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox currentCheckBox = sender as CheckBox;
            String tag = currentCheckBox.Tag.ToString();
            // Click fires after the box toggles, so IsChecked already holds the new state; the
            // boxes are not three-state, so Value does not meet null.
            bool isChecked = currentCheckBox.IsChecked.Value;

            if (tag.Equals("self_start"))
            {
                mself_start = isChecked ? 1 : 0;
                // Starting with Windows is registered or removed at once through AppSetting, using
                // the application's name and path.
                if (isChecked)
                    AppSetting.selfRunning(true, AppSetting.getAppName(), AppSetting.getAppPath());
                else
                    AppSetting.selfRunning(false, AppSetting.getAppName(), AppSetting.getAppPath());
            }
            else if (tag.Equals("close_home"))
            {
                mclose_home = isChecked ? 1 : 0;
            }

            // Both flags are saved together on every click, so the field for the box that was not
            // clicked must already hold its value from initAppSettingsView.
            CallSettingsDAO.updateAppSettings(mUserid, mself_start, mclose_home);
        }


        private void ComoBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a change away from an earlier selection is handled; the first selection made
            // during setup has no removed items, so it is skipped.
            if (e.RemovedItems.Count > 0)
            {
                ComboBox combox = sender as ComboBox;
                int selectedIndex = combox.SelectedIndex;
                string comboBoxTag = combox.Tag.ToString();

                if (comboBoxTag.Equals("camera"))
                {
                    camera_index = selectedIndex;
                    // Device changes are applied to PJSIP immediately, using the list position as
                    // the device index.
                    PJSIPFunc.setVideoDevice(camera_index);

                }
                else if (comboBoxTag.Equals("speaker"))
                {
                    speaker_index = selectedIndex;
                    PJSIPFunc.set_default_speaker_by_index(speaker_index);
                }
                else if (comboBoxTag.Equals("mic"))
                {
                    mic_index = selectedIndex;
                    PJSIPFunc.set_default_mic_by_index(mic_index);
                }
                else if (comboBoxTag.Equals("resolution"))
                {
                    resolution_index = selectedIndex;
                    // The new size goes out in one queued message together with the current frame
                    // rate, P2P flag and transport, so each message carries the full set of video
                    // parameters.
                    CallUtils.matchResolutionByindex(resolution_index, ref mWidth, ref mHeight);

                    PJSIPMsg message = new PJSIPMsg(PJSIPMsg.TYPE_SET_VIDEO_SETTINGS);
                    message.resolution_width = mWidth;
                    message.resolution_height = mHeight;
                    message.frame_rate = mframe_rate;
                    message.p2p_support = mp2p_support;
                    message.transport = transport;
                    PriorityQueue.push(message);
                }
                else if (comboBoxTag.Equals("secondframes"))
                {
                    secondframes_index = selectedIndex;
                    // Builds the same message as for resolution, with the new frame rate and the
                    // current size.
                    CallUtils.matchframerateByindex(secondframes_index, ref mframe_rate);

                    PJSIPMsg message = new PJSIPMsg(PJSIPMsg.TYPE_SET_VIDEO_SETTINGS);
                    message.resolution_width = mWidth;
                    message.resolution_height = mHeight;
                    message.frame_rate = mframe_rate;
                    message.p2p_support = mp2p_support;
                    message.transport = transport;
                    PriorityQueue.push(message);
                }
                else if (comboBoxTag.Equals("transport"))
                {
                    transport_index = selectedIndex;
                    // Transport gets its own DAO call, since the shared save at the end takes no
                    // transport parameter.
                    CallUtils.matchTransportByindex(transport_index, ref transport);

                    PJSIPMsg message = new PJSIPMsg(PJSIPMsg.TYPE_RESTART_PJSIP);
                    message.resolution_width = mWidth;
                    message.resolution_height = mHeight;
                    message.frame_rate = mframe_rate;
                    message.transport = transport;
                    message.p2p_support = mp2p_support;
                    PriorityQueue.push(message);

                    CallSettingsDAO.updateTranportfromChecked(mUserid, transport_index);
                }
                else if (comboBoxTag.Equals("audio_encode"))
                {
                    audiocode_index = selectedIndex;
                    String codeName = string.Empty;
                    // The codec name is looked up from the selected index through CallUtils, then
                    // passed to setcodec with the value 250.
                    CallUtils.matchaudiocodeByindex(audiocode_index, ref codeName);

                    //range 0-255
                    PJSIPFunc.setcodec(codeName, 250);
                }
                else if (comboBoxTag.Equals("video_encode"))
                {
                    //不做处理
                }

                // Runs for every handled combo box, video codec included, and saves all selection
                // indices at once from the fields.
                CallSettingsDAO.updateCallSettingfromSelected(mUserid, camera_index, speaker_index, mic_index, resolution_index,
                    secondframes_index, audiocode_index);
            }
        }

        private void CallSettingsCheckBox_Click(object sender, RoutedEventArgs e)
        {

            CheckBox currentCheckBox = sender as CheckBox;
            bool isChecked = currentCheckBox.IsChecked.Value;
            string comboBoxTag = currentCheckBox.Tag.ToString();

            // Each branch stores the new flag as 1 or 0 and applies it right away; the shared save
            // below then writes all four flags from the fields.
            if (comboBoxTag.Equals("hard_encode"))
            {
                hard_encode_enable = isChecked ? 1 : 0;

                PJSIPFunc.set_hard_encode_enable(hard_encode_enable);
            }
            else if (comboBoxTag.Equals("audio_p2p"))
            {
                // Audio P2P and IP phone are applied through CallUtils with new_php_restapi from
                // the domain configuration, not through PJSIP.
                audio_p2p_enable = isChecked ? 1 : 0;

                //强制开启P2P模式
                CallUtils.setAudio_p2pParams(CylanexConfig.getDomainBean().new_php_restapi, audio_p2p_enable);
            }
            else if (comboBoxTag.Equals("use_ip_phone"))
            {
                use_ip_phpne = isChecked ? 1 : 0;

                //开启RPC协议 呼出IP-Phone
                CallUtils.setUseIpPhone(CylanexConfig.getDomainBean().new_php_restapi, use_ip_phpne);
            }
            else if (comboBoxTag.Equals("video_p2p"))
            {
                mp2p_support = isChecked ? 1 : 0;

                PJSIPFunc.videoSupportP2P(mp2p_support);
            }

            CallSettingsDAO.updateCallSettingfromChecked(mUserid, hard_encode_enable, audio_p2p_enable, mp2p_support, use_ip_phpne);
        }

        private void CallSettings_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While a call or meeting is active, the press is marked handled and a notice is
            // shown, so the combo box does not open and the check box does not toggle.
            if (CylanexConfig.hasCall() || CylanexConfig.isInMeetingKey())
            {
                String toast = this.TryFindResource("isCalling_not_setting") as String;
                MessageBoxUI.Show(toast);
                e.Handled = true;
            }
        }
    }
}
