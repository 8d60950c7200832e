/*
 * Shows an always-on-top invite pop-up for either a conference, looked up by group UUID, or a
 * meeting, identified by its meeting key; which one depends on the constructor used. On load it
 * fills in the name and title, then starts a background thread that loops the ringtone until
 * mIsPlayCallMusic is cleared. Every way of closing the window runs Window_Closing, which stops
 * the ringtone and removes the meeting-key registration. Accept opens the conference window or
 * dials the meeting and acknowledges the inviter; Reject sends a rejection acknowledgement.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EvsaNia.Contacts;
using EvsaNia.Messages;
using EvsaNia.Call;
using EvsaNia.Widgets;
using EvsaNia.Meeting;
using EvsaNia.user;

namespace EvsaNia.Conference
{
    /// <summary>
    /// ConferenceInviteScreen.xaml 的交互逻辑
    /// </summary>
    public partial class ConferenceInviteScreen : Window
    {
        private const string TAG = "[CYLANEX]MeetingInviteScreen:";

        private string mGroupUUId;
        private string mUserId;
        private ConferenceBean mConferenceBean;
        private string mMeetingkey;
        /// <summary>
        /// True only for the meeting constructor; it selects the meeting branches in Window_Loaded
        /// and AcceptButton_Click.
        /// </summary>
        private bool mIsMeeting;
        private string mOpposite_user_id;

        /// <summary>
        /// Both the UI thread and the ringtone thread write this flag; the ringtone loop reads it
        /// every 500 ms and stops once it is false.
        /// </summary>
        private bool mIsPlayCallMusic = false;

        /// <summary>
        /// Conference invite: the bean is loaded later, in Window_Loaded, so a missing conference
        /// closes the window only after it has been shown.
        /// </summary>
        public ConferenceInviteScreen(string userId, string groupUUId)
        {
            InitializeComponent();

            mUserId = userId;
            mGroupUUId = groupUUId;
            mIsMeeting = false;

            initInviteScreen();
        }

        /// <summary>
        /// Meeting invite: opposite_user_id is the inviter who receives the accept and reject
        /// acknowledgements; the third argument is not stored.
        /// </summary>
        public ConferenceInviteScreen(string meetingkey, string opposite_user_id, string str)
        {
            InitializeComponent();
            mMeetingkey = meetingkey;
            mOpposite_user_id = opposite_user_id;
            mIsMeeting = true;

            initInviteScreen();
        }

        public string getmeetingkey()
        {
            return mMeetingkey;
        }

        public void closeCurrentScreen()
        {
            this.Close();
        }

        /// <summary>
        /// init meeting screen
        /// </summary>
        private void initInviteScreen()
        {
            // Places the window at the top edge, centred on the primary screen. Width is already
            // 360 from the XAML because InitializeComponent ran first, so on a 1920-pixel-wide
            // screen Left = 960 - 180 = 780.
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Top = 0;
            Left = screenWidth / 2 - this.Width / 2;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!mIsMeeting)
            {
                // Without a stored conference there is nothing to show or accept, so the window
                // closes before any ringtone starts.
                mConferenceBean = ConferenceDAO.getConferenceByGroupUUID(mUserId, mGroupUUId);
                if (mConferenceBean == null)
                {
                    this.Close();
                    return;
                }
                ConferenceNameTextBlock.Text = mConferenceBean.conf_name;
                // The title comes from a resource key chosen by has_video; if the key is missing,
                // the cast gives null and the title is empty.
                if(mConferenceBean.has_video) VoiceCallTitleBlock.Text = this.TryFindResource("title_video_conference_inviting") as string;
                else VoiceCallTitleBlock.Text = this.TryFindResource("title_voice_conference_inviting") as string;

            }
            else
            {
                ConferenceNameTextBlock.Text = mMeetingkey;
            }
            playCallingMusic();
        }

        private void stopCallingMusic()
        {
            CylanexConstants.showLog(TAG, "stopCallingMusic...");
            mIsPlayCallMusic = false;
        }

        private void playCallingMusic()
        {
            CylanexConstants.showLog(TAG, "playCallingMusic...");
            // A background thread keeps the loop's Sleep calls off the UI thread and cannot keep
            // the process alive on its own.
            Thread mpThread = new Thread(new ThreadStart(startPlayCallMusic));
            mpThread.IsBackground = true;
            mpThread.Start();

        }

        private void startPlayCallMusic()
        {
            try
            {
                mIsPlayCallMusic = true;
                int i = 0;
                string call_wave = AppDomain.CurrentDomain.BaseDirectory + "Resources//media//voip_calling.mp3";
                MediaPlayer mp = new MediaPlayer();
                mp.Open(new Uri(call_wave, UriKind.Absolute));
                mp.Play();
                while (true)
                {
                    Thread.Sleep(500);

                    // Each pass waits 500 ms, so the counter passes 60 after about 30 seconds.
                    // From then on, every pass queues a close on the window's own dispatcher until
                    // Window_Closing clears the flag.
                    if (++i > 60)
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            this.Close();
                        }), new object[0]);
                    }

                    // A stop request from stopCallingMusic releases the player and ends the
                    // thread.
                    if (mIsPlayCallMusic == false)
                    {
                        mp.Stop();
                        mp.Close();
                        return;
                    }

                    // Restarting the track when it reaches its end keeps the ringtone looping.
                    if (mp.Position >= mp.NaturalDuration)
                    {
                        mp.Stop();
                        mp.Play();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing media file, is only logged and ends the thread;
                // the window stays open.
                CylanexConstants.showLog(TAG, "startPlayCallMusic failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// This runs on every close path: the buttons, accept, reject, the timeout and a missing
        /// conference.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            stopCallingMusic();
            CylanexConfig.removeMeetingInviteScreen(mMeetingkey);
        }

        /// <summary>
        /// The window has no system title bar, so a left-button drag anywhere on it moves the
        /// window.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// The tags match the two title-bar buttons in the XAML; any other tag does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string name = btn.Tag.ToString();
            if (btn.Tag.ToString() == "button_close")
            {
                this.Close();
            }
            else if (btn.Tag.ToString() == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            // Conference: hands off to the group conference window by group UUID and closes; this
            // branch sends no acknowledgement.
            if (!mIsMeeting)
            {
                CylanexConfig.showConferenceGroupWindow(mConferenceBean.group_uuid, false, true);
                this.Close();
            }
            else {
                UserInfo user = CylanexConfig.getCurrentUserInfo();
                string str_name = (user != null) ? user.displayName : "";
                string alert = string.Empty;
                // If the call does not return CALL_OK, alert may hold a message to show.
                CallFlags ret = CallUtils.makeMeetingcall(mMeetingkey, str_name, ref alert);
                if (ret == CallFlags.CALL_OK)
                {
                    // On success the meeting is recorded for the current user with in_meeting_type
                    // 1. The inviter is then sent the accept constant, a '|' and the meeting key
                    // under the invite-ack type.
                    MeetingBean bean = new MeetingBean();
                    bean.in_meeting_type = 1;
                    bean.meeting_key = mMeetingkey;
                    bean.display_name = str_name;
                    MeetingDAO.addMeetingItem(CylanexConfig.getCurrentUserId(), bean);

                    MessageJSONBean messageJBean = new MessageJSONBean();
                    messageJBean.msg_content = MessageType.MSG_TYPE_MEETING_INVITE_ACCEPT + "|" + mMeetingkey;
                    messageJBean.msg_type = MessageType.MSG_TYPE_MEETING_INVITE_ACK;
                    string json = MessageJSONUtils.createSimpleMessageJSON(messageJBean);
                    MessageAPI.sendMessage(mOpposite_user_id, json);
                }
                else if (!string.IsNullOrEmpty(alert))
                    MessageBoxUI.Show(alert);
                // Closes whether or not the call succeeded.
                this.Close();
            }
        }

        private void RejectButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends the reject constant, a '|' and the meeting key to the inviter, using the same
            // ack type as accept, then closes.
            MessageJSONBean messageJBean = new MessageJSONBean();
            messageJBean.msg_content = MessageType.MSG_TYPE_MEETING_INVITE_REJECT + "|" + mMeetingkey;
            messageJBean.msg_type = MessageType.MSG_TYPE_MEETING_INVITE_ACK;
            string json = MessageJSONUtils.createSimpleMessageJSON(messageJBean);
            MessageAPI.sendMessage(mOpposite_user_id, json);
            this.Close();
        }
    }
}
