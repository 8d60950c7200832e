/*
 * Lets the user join a meeting by key under a display name, prefilling both boxes from the last
 * stored join record and the current user's profile. MeetingButton_Click places the call through
 * CallUtils.makeMeetingcall and, on CALL_OK, saves a record with in_meeting_type 1 through
 * MeetingDAO.addMeetingItem, the same type initWindow reads back. The text-changed handler keeps
 * the join button enabled only while both boxes hold text. Closing clears the static
 * MeetingUI.mJoinMeetingWindow field.
 */
using EvsaNia.Call;
using EvsaNia.Widgets;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// JoinMeetingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class JoinMeetingWindow : Window
    {
        public JoinMeetingWindow()
        {
            InitializeComponent();
            initWindow();
        }

        /// <summary>
        /// 初始化窗口
        /// </summary>
        private void initWindow()
        {
            // 获取MeetingAccount
            String userid = CylanexConfig.getCurrentUserId();
            // Type 1 matches the records written after a successful join below; the DAO returns
            // the last matching row, so the box shows a previously used key, or stays empty when
            // none is stored.
            MeetingBean meetingBean = MeetingDAO.getMeetingItemByInMeetingType(userid, 1);
            String meetingkeyshow = meetingBean != null ? meetingBean.meeting_key : "";
            MeetingKeyTextBox.Text = meetingkeyshow;

            // 获取DisplayName
            EvsaNia.user.UserInfo userinfo = CylanexConfig.getCurrentUserInfo();
            String displayshow = userinfo != null ? userinfo.displayName : "";
            DisplayNameTextBox.Text = displayshow;
        }
        
        private void Window_Closed(object sender, EventArgs e)
        {
            // After this, code reading MeetingUI.mJoinMeetingWindow sees null instead of a closed
            // window.
            MeetingUI.mJoinMeetingWindow = null;
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The Tag picks the action: "button_close" closes, "button_min" minimizes, and any
            // other tag does nothing.
            String tag = button.Tag.ToString();
            if (tag == "button_close")
            {
                Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            } 
        }

        private void MeetingButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("Join Meeting Call...");

            // 获取ConferenceNum和displayName信息
            String meetingKey = MeetingKeyTextBox.Text;
            String displayname = DisplayNameTextBox.Text;
            String errorTips = string.Empty;

            // 开始会议
            this.WindowState = WindowState.Minimized;
            // The window is minimized and hidden from the taskbar while makeMeetingcall runs, and
            // shown again once it returns.
            this.ShowInTaskbar = false;
            // errorTips is passed by ref for the call to fill on failure; it is shown only when
            // non-empty, so a failure with no message just restores the window.
            CallFlags callResult = CallUtils.makeMeetingcall(meetingKey, displayname, ref errorTips);
            // Only a successful call stores the key and display name, so a failed attempt leaves
            // the next prefill unchanged.
            if (callResult == CallFlags.CALL_OK)
            {
                // 保存会议记录
                MeetingBean bean = new MeetingBean();
                bean.in_meeting_type = 1;
                bean.meeting_key = meetingKey;
                bean.display_name = displayname;
                MeetingDAO.addMeetingItem(CylanexConfig.getCurrentUserId(), bean);

                Close();
            }
            else if (!string.IsNullOrEmpty(errorTips))
                MessageBoxUI.Show(errorTips);

            this.ShowInTaskbar = true;
            this.WindowState = WindowState.Normal;
        }

        private void JoinMeetingTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox button = sender as TextBox;
            String tag = button.Tag.ToString();
            String text = button.Text.ToString();
            // The Tag "meeting_key" or "display_name" names the box that changed; emptying it
            // shows that box's hint from the window resources and disables the join button.
            if (tag.Equals("meeting_key"))
            {
                if (!string.IsNullOrEmpty(text))
                    MeetingKeyTips.Content = "";
                else
                {
                    MeetingKeyTips.Content = this.FindResource("conf_num") as String;
                    JoinMeetingButton.IsEnabled = false;
                }
            }
            else if (tag.Equals("display_name"))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    DisplayName.Content = "";
                }
                else
                {
                    DisplayName.Content = this.FindResource("temporary_display_name") as String;
                    JoinMeetingButton.IsEnabled = false;
                }
            }

            // The button comes back only when both boxes have text; for example, key "123" with an
            // empty name stays disabled until a name is typed.
            if (!string.IsNullOrEmpty(MeetingKeyTextBox.Text) 
                && !string.IsNullOrEmpty(DisplayNameTextBox.Text))
            {
                 JoinMeetingButton.IsEnabled = true;
            }
        }
    }
}
