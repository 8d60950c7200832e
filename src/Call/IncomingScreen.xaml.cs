/*
 * Shows a ringing window for one call, plays a looping ringtone on a background thread, and lets
 * the user answer by voice or video or hang up. Answer and hang-up are sent as commands pushed
 * onto PriorityQueue. The window updates and clears per-call records in CylanexConfig, and hands
 * answered calls to a shared MultiCallScreen. If the call disconnects while the window is open,
 * updateCallState stores a missed-call message and queues events about it. When auto-call settings
 * allow, a helper thread can answer the call automatically after a short delay. System sleep is
 * blocked once the window loads, and it is restored on reject or disconnect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading;
using EvsaNia.Call;
using EvsaNia.Utils;
using EvsaNia.Contacts;
using EvsaNia.SqliteHelpers;
using EvsaNia.PJSIP;
using EvsaNia.Settings;
using EvsaNia.Messages;
using EvsaNia.Http;
using EvsaNia.Widgets;
using Newtonsoft.Json.Linq;
using EvsaNia.Model;
using System.Windows.Media;

namespace EvsaNia.Call
{
    public partial class IncomingScreen : Window
    {
        /// <summary>
        /// Prefix passed to every log call in this class, so its lines can be picked out of the
        /// shared log.
        /// </summary>
        private const string TAG = "[CYLANEX]" + "IncomingScreen:";

        /// <summary>
        /// Stays -1 until the constructor stores the real call id, which every command and record
        /// lookup here uses.
        /// </summary>
        private int mCallId = -1;

        private string mOppositeUserId;

        private string mUserId;
        /// <summary>
        /// Chooses between the video and voice answer paths, the missed-call message type and the
        /// title text.
        /// </summary>
        private bool mHasVideo = false;
        private bool mIsIncoming = false;
        private bool mIsAlarm = false;
       

        /// <summary>
        /// Shared between the UI thread and the ringtone thread. Clearing it is the only way the
        /// ringtone loop is told to stop.
        /// </summary>
        private bool mIsPlayCallMusic = false;

        private Thread AutoAnswerTh;

        /// <summary>
        /// Set to the most recently constructed screen. setQueueInfo writes to whichever window
        /// this points to.
        /// </summary>
        public static IncomingScreen mainFrm = null;

        public string getOppositeUserId()
        {
            return mOppositeUserId;
        }

        public int getCallId()
        {
            return mCallId;
        }

        /// <summary>
        /// Does nothing unless both the call id and the "disconnected" state match. A disconnect
        /// arriving while this window is still open is treated as an unanswered call, so a
        /// missed-call entry is stored before the window closes.
        /// </summary>
        public void updateCallState(int callId, string state)
        {
            if (callId == getCallId() && state.Equals("disconnected"))
            {
                stopCallingMusic();
                //reset allow sleep
                SystemSleepUtils.RestoreSleep();
                CylanexConfig.RemoveIncomingCallByCall_id(mCallId);
                CylanexConfig.removeCallInfoByCallId(mCallId);
                addMessageItem(mCallId);
                Close();
            }
        }

        /// <summary>
        /// Builds and saves a missed-call entry for the current user. Incoming calls are stored as
        /// received and outgoing calls as sent. Known contacts supply the name and image. Otherwise
        /// the raw opposite id is used as both name and id.
        /// </summary>
        private void addMessageItem(int call_id)
        {
            MessageBean messageItem = new MessageBean();
            messageItem.message_state = mIsIncoming ? SQLiteHelperUtils.MessageTable.STATE_RECEIVED : SQLiteHelperUtils.MessageTable.STATE_SENT;
            messageItem.message_type = mHasVideo ? MessageType.MSG_VIDEO_CALL_MISSED : MessageType.MSG_VOICE_CALL_MISSED;

            CompanyUser user = ContactsDAO.getCompanyUserByUserId(mUserId, mOppositeUserId);
            if (user != null)
            {
                messageItem.opposite_user_name = user.display_name;
                messageItem.opposite_head_image = user.head_image;
                messageItem.opposite_user_id = user.contact_user_id;
            }
            else
            {
                messageItem.opposite_user_name = mOppositeUserId;
                messageItem.opposite_head_image = "";
                messageItem.opposite_user_id = mOppositeUserId;
            }
            messageItem.attach_name = "";
            messageItem.has_read = 1;
            messageItem.has_video = mHasVideo ? 1 : 0;

            messageItem.message_content = this.FindResource("missed_call") as string;
            messageItem.create_time = MessageUtils.getNetDatetime();
            // Reuses the creation time as the message id, so the second queued message below
            // refers to this saved entry by that string.
            messageItem.message_id = messageItem.create_time.ToString();

            MessageDAO.addMessageItem(mUserId ,messageItem);
            //emit missed_call event
            PJSIPMsg pJSIPMsg = new PJSIPMsg();
            pJSIPMsg.type = 3;
            pJSIPMsg.user_id = messageItem.opposite_user_id;
            pJSIPMsg.has_video = mHasVideo;
            pJSIPMsg.is_missed = true;
            PriorityQueue.push(pJSIPMsg);

            PJSIPMsg pJSIPMessageMsg = new PJSIPMsg(
                4,
               messageItem.opposite_user_id,
                messageItem.create_time.ToString(),1);
            PriorityQueue.push(pJSIPMessageMsg);
        }

        /// <summary>
        /// Every field is assigned before initView and initAutoAnswer run, because both of them
        /// read these fields.
        /// </summary>
        public IncomingScreen(int call_id, bool has_video, string opposite_user_id, bool isIncoming, bool is_alarm)
        {
            InitializeComponent();
            mUserId = CylanexConfig.getCurrentUserId();
            mCallId = call_id;
            mHasVideo = has_video;
            mOppositeUserId = opposite_user_id;
            mIsIncoming = isIncoming;
            mIsAlarm = is_alarm;
            initView();
            initAutoAnswer();
            mainFrm = this;
        }

        /// <summary>
        /// A thread is started only for incoming calls, only when the auto-call settings window
        /// exists, and only when auto-call is on globally or for the project.
        /// </summary>
        private void initAutoAnswer()
        {
            if (mIsIncoming && SettingsUI.mAutoCallWindow != null )
            {
                if (AutoCallWindow.mIsAutoCall || AutoCallWindow.IsProjectAutoCall())
                {
                    AutoAnswerTh = new Thread(IsAutoAnswerTh);  
                    AutoAnswerTh.Start();  
                }
            }
            }

        /// <summary>
        /// Runs on the helper thread and waits before posting to the UI dispatcher. The flags,
        /// including mIsAutoAnswer, are checked again at that point, and if they no longer allow
        /// it, the window stays open for a manual answer. When the call is answered, the multi-call
        /// view is updated and the incoming record removed before Close.
        /// </summary>
        private void IsAutoAnswerTh()
        {
            try
            {
                Thread.Sleep(1000);  //设置1秒的延时，主要为了解决界面卡死现象
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (AutoCallWindow.mIsAutoAnswer == true && (AutoCallWindow.mIsAutoCall == true || AutoCallWindow.IsProjectAutoCall() == true))
                    {
                        if (mHasVideo)
                        {
                            answerVideoCall();
                        }
                        else answerVoiceCall();
                        checkMultiCallScreen();
                        CylanexConfig.RemoveIncomingCallByCall_id(mCallId);
                    }
                    else return;

                    //结束线程  
                    if (AutoAnswerTh != null && AutoAnswerTh.IsAlive)
                    {
                        AutoAnswerTh.Abort();
                    }
                    Close(); 
                }), null);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("AutoAnswer failed : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Cascades stacked incoming windows using the current incoming-call count. For example,
        /// with 2 calls, a 1920-wide screen and a 400-wide window, Top is 20 and Left is 960 - 200
        /// + 6 = 766.
        /// </summary>
        private void initImcomingScreen()
        {
            double width = SystemParameters.PrimaryScreenWidth;

            double height = SystemParameters.PrimaryScreenHeight;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = CylanexConfig.getIncomingCallCount() * 10;
            Left = width / 2 - Width / 2 + CylanexConfig.getIncomingCallCount() * 3;
            ResponseAgentStatus.updateCurrentStatus(4);
        }

        /// <summary>
        /// Lets the borderless window be dragged by holding the left button anywhere on it.
        /// </summary>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Runs after layout, so the Width used by the positioning in initImcomingScreen is
        /// available.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG, "Window_Loaded...");
            //disable allow sleep
            SystemSleepUtils.PreventSleep(true);
            initImcomingScreen();
            playCallingMusic();
        }

        /// <summary>
        /// Only clears the flag. The player itself stops on its own thread within about one 500 ms
        /// polling interval.
        /// </summary>
        private void stopCallingMusic()
        {
            CylanexConstants.showLog(TAG, "stopCallingMusic...");
            mIsPlayCallMusic = false;
        }

        private void playCallingMusic()
        {
            CylanexConstants.showLog(TAG, "playCallingMusic...");
            Thread playcallMusicThread = new Thread(new ThreadStart(startPlayCallMusic));
            playcallMusicThread.IsBackground = true;
            playcallMusicThread.Start();

        }

        /// <summary>
        /// Loops the ringtone by polling every 500 ms. It restarts playback once Position reaches
        /// NaturalDuration, and it stops and closes the player when the flag is cleared. Any
        /// exception is logged, and the thread then ends silently.
        /// </summary>
        private void startPlayCallMusic()
        {
            try
            {
                mIsPlayCallMusic = true;
                string exePath = AppDomain.CurrentDomain.BaseDirectory;
                string musicPath = exePath + "Resources//media//voip_calling.mp3";
                MediaPlayer PlayerClass = new MediaPlayer();
                PlayerClass.Open(new Uri(musicPath, UriKind.Absolute));
                PlayerClass.Play();
                while (true)
                {
                    Thread.Sleep(500);
                    if (!mIsPlayCallMusic)
                    {
                        PlayerClass.Stop();
                        PlayerClass.Close();
                        return;
                    }

                    if (PlayerClass.Position >= PlayerClass.NaturalDuration)
                    {
                        PlayerClass.Stop();
                        PlayerClass.Play();
                    }

                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "startPlayCallMusic failed, ex : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Sets the button images and builds the window title. An alarm title takes precedence over
        /// the video or voice title. For example, a video call from a known contact becomes the
        /// video_call_coming text plus " name[id]", and an unknown caller gets just " id". The name
        /// and head image are also stored in the multi-call record for this call.
        /// </summary>
        private void initView()
        {
            BitmapImage videoNormalImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/bg_video_call_answer_nor.png", UriKind.Absolute));
            VideoCallAnswerButton.DataContext = new ButtonView(videoNormalImage);

            BitmapImage voiceNormalImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/bg_voice_call_answer_nor.png", UriKind.Absolute));
            VoiceCallAnswerButton.DataContext = new ButtonView(voiceNormalImage);

            BitmapImage hangUpNormalImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/bg_voice_call_end_nor.png", UriKind.Absolute));
            CallHangupButton.DataContext = new ButtonView(hangUpNormalImage);

            string title = mIsAlarm ? (this.FindResource("alarm_call_coming") as string) : (mHasVideo ? this.FindResource("video_call_coming") as string: this.FindResource("voice_call_coming") as string); 
            CompanyUser user = ContactsDAO.getCompanyUserByUserId(mUserId ,mOppositeUserId);
            if (user != null)
            {
                CylanexConfig.updateMultiCallInfoByCallId1(
                    mCallId, user.head_image,
                    user.display_name);
                title = title + " " + user.display_name + "["+mOppositeUserId +"]";

                if (!string.IsNullOrEmpty(user.head_image))
                {
                    MainHeadPhotoView.DataContext = new HeadImageModel(user.head_image);
                }
            }
            else
            {
                CylanexConfig.updateMultiCallInfoByCallId1(
                    mCallId, "",
                    mOppositeUserId);
                title = title + " " + mOppositeUserId;
            }
            this.Title = title;
            CallTitleTextBlock.Text = title;
            // The video answer button is hidden for voice-only calls, leaving only voice answer
            // and hang-up.
            if(mHasVideo)
                VideoCallAnswerButton.Visibility = Visibility.Visible;
            else
                VideoCallAnswerButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Static, so it acts on mainFrm. At least one screen must have been constructed, and the
        /// call must be made on the UI thread, because WPF controls are touched.
        /// </summary>
        public static void setQueueInfo(string queuename, string waittime)
        {
            mainFrm.queueNameText.Text = queuename;
            mainFrm.waitTimeText.Text = waittime + " s";
        }

        /// <summary>
        /// Public so other code can answer the call too. It differs from answerVideoCall only in
        /// sending has_video false.
        /// </summary>
        public void answerVoiceCall()
        {
            CylanexConstants.showLog(TAG, "answerVoiceCall...CallId=" + mCallId);
            stopCallingMusic();

            PJSIPMsg pJSIPMsg = new PJSIPMsg(mCallId, (int)CallControlCmdType.CONTROL_CMD_TYPE_ANSWER);
            pJSIPMsg.response_code = 0;
            pJSIPMsg.has_video = false;
            PriorityQueue.push(pJSIPMsg);
        }

        private void answerVideoCall()
        {
            CylanexConstants.showLog(TAG, "answerVideoCall...CallId=" + mCallId);
            stopCallingMusic();

            PJSIPMsg pJSIPMsg = new PJSIPMsg(mCallId, (int)CallControlCmdType.CONTROL_CMD_TYPE_ANSWER);
            pJSIPMsg.response_code = 0;
            pJSIPMsg.has_video = true;
            PriorityQueue.push(pJSIPMsg);
        }

        /// <summary>
        /// Sends the call-end command and removes the call info record. Unlike the answer paths, it
        /// does not call RemoveIncomingCallByCall_id.
        /// </summary>
        private void rejectIncomingCall()
        {
            CylanexConstants.showLog(TAG, "rejectIncomingCall...CallId=" + mCallId);
            stopCallingMusic();
            SystemSleepUtils.RestoreSleep();
            PJSIPMsg pJSIPMsg = new PJSIPMsg(mCallId, (int)CallControlCmdType.CONTROL_CMD_TYPE_CALL_END);
            PriorityQueue.push(pJSIPMsg);
            CylanexConfig.removeCallInfoByCallId(mCallId);
            Close();
        }

        /// <summary>
        /// The button Tag selects the action. Missing speaker or microphone devices reject the call
        /// before the Tag is checked, whichever button was pressed. The camera check applies only
        /// to video calls. The hang-up branch returns early because rejectIncomingCall already
        /// closes the window, and an unrecognised Tag falls through to the removal and Close
        /// without answering.
        /// </summary>
        private void CallControlButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            string resid = button.Tag.ToString();
            CylanexConstants.showLog(TAG, resid);
            string error_summary = null;
            if (!CylanexConfig.getHasSpeakerDevice())
            {
                error_summary = System.Windows.Application.Current.FindResource("check_audio_speaker_devive_exist") as string;
                MessageBoxUI.Show(error_summary);
                rejectIncomingCall();
                return;
            }
            if (!CylanexConfig.getHasMicDevice())
            {
                error_summary = System.Windows.Application.Current.FindResource("check_audio_mic_devive_exist") as string;
                MessageBoxUI.Show(error_summary);
                rejectIncomingCall();
                return;
            }
            if (resid.Equals("voice_answer"))
            {
                answerVoiceCall();
                checkMultiCallScreen();
            }
            else if (resid.Equals("video_answer"))
            {
                if (mHasVideo && !CylanexConfig.getHasVidDevice())
                {
                    error_summary = System.Windows.Application.Current.FindResource("check_video_devive_exist") as string;
                    MessageBoxUI.Show(error_summary);
                    rejectIncomingCall();
                    return;
                }
                answerVideoCall();
                checkMultiCallScreen();
            }
            else if (resid.Equals("call_hangup"))
            {
                rejectIncomingCall();
                return;
            }

            CylanexConfig.RemoveIncomingCallByCall_id(mCallId);
            Close();
        }

        /// <summary>
        /// Reuses the existing multi-call screen if one is open. Otherwise it creates one for this
        /// call and stores it in CylanexConfig, so later answered calls are added to the same
        /// screen.
        /// </summary>
        public void checkMultiCallScreen()
        {
            MultiCallScreen mScreen = CylanexConfig.getMultiCallScreen();
            if (mScreen != null)
            {
                mScreen.resetMultiCallView(mCallId);
            }
            else
            {
                CylanexConfig.mMultiCallScreen = new MultiCallScreen(mCallId, mOppositeUserId,true, mHasVideo, mIsAlarm);
                CylanexConfig.mMultiCallScreen.Show();
            }
        }
    }
}
