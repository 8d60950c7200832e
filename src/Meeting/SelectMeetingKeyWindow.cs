/*
 * Lists the account's meeting keys fetched from the server and lets the user create, edit, delete
 * and enter them. Create and edit go through a CreateMeetingWindow. Its create or update event
 * calls back here, which sends the request to the server, updates the local list and rebinds the
 * list box. At most one such edit window is tracked, in a static field that this window closes and
 * clears when it closes. Double-clicking a key opens the meeting window for it and closes this
 * window.
 */
using EvsaNia.user;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// SelectMeetingKeyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMeetingKeyWindow : Window
    {
        /// <summary>
        /// Local copy bound to the list box. It stays null when the initial fetch returns null,
        /// until a key is created.
        /// </summary>
        List<MeetingkeyBean> meetingkeylist;
        public static CreateMeetingWindow mCreateMeetingWindow;
        private const string TAG = "[CYLANEX]SelectMeetingKeyWindow:";
        public SelectMeetingKeyWindow()
        {
            InitializeComponent();
            initMeeting();
        }

        private void initMeeting()
        {
            meetingkeylist = MeetingAPI.getMeetingKeys(CylanexConfig.getDomainBean().new_php_restapi);
            // When there are no keys, the empty-view placeholder stays visible and the list box
            // stays unbound.
            if(meetingkeylist != null && meetingkeylist.Count > 0)
            {
                MeetingKeysEmptyView.Visibility = System.Windows.Visibility.Collapsed;
                MeetingListbox.ItemsSource = meetingkeylist;
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged while the left mouse button is held.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = button.Tag.ToString();

            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        private void CreateMeetingButton_Click(object sender, RoutedEventArgs e)
        {
            // Any open edit window is closed and replaced, so at most one is tracked. Each new
            // window gets its own subscription to the create event.
            if (mCreateMeetingWindow == null)
            {
                mCreateMeetingWindow = new CreateMeetingWindow(true);
                mCreateMeetingWindow.Show();
                mCreateMeetingWindow.createmeeting_event += new CreateMeetingWindow.createmeeting(Create_event);
            }
            else
            {
                mCreateMeetingWindow.Close();
                mCreateMeetingWindow = new CreateMeetingWindow(true);
                mCreateMeetingWindow.Show();
                mCreateMeetingWindow.createmeeting_event += new CreateMeetingWindow.createmeeting(Create_event);
            }
        }

        /// <summary>
        /// Called by the edit window with the entered name and priority. The meeting_key argument
        /// is not passed on, and the created key comes back in the returned bean.
        /// </summary>
        private void Create_event(string meeting_name, string priority,string meeting_key)
        {
            MeetingkeyBean keyBean = MeetingAPI.createMeetingkey(CylanexConfig.getDomainBean().new_php_restapi, meeting_name, priority);
            if (keyBean == null || keyBean.code == 3)   //创建失败
            {
                string tips = this.FindResource("Create_Failed") as string;
                MessageBoxUI.Show(tips);
            }
            else if (keyBean != null && keyBean.code == 2)  //超出最大创建数量
            {
                string tips = this.FindResource("Create_Failed_exceed") as string;
                MessageBoxUI.Show(tips);
            }else{
                // The list may be null if the initial fetch failed, so it is created on the first
                // successful create.
                if(meetingkeylist == null)
                {
                    meetingkeylist = new List<MeetingkeyBean>();
                }
                meetingkeylist.Add(keyBean);
                MeetingKeysEmptyView.Visibility = System.Windows.Visibility.Collapsed;
                // A List raises no change notifications, so ItemsSource is cleared and reassigned
                // to make the list box re-read it.
                MeetingListbox.ItemsSource = null;
                MeetingListbox.ItemsSource = meetingkeylist;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (mCreateMeetingWindow != null)
            {
                mCreateMeetingWindow.Close();
                mCreateMeetingWindow = null;
            }
            // Clears MeetingUI's reference so the next request opens a new select-key window.
            MeetingUI.mSelectMeetingKeyWindow = null;
        }

        private void ControlMeeting_Click(object sender, RoutedEventArgs e)
        {
            object selectItem = MeetingListbox.SelectedItem;
            // Menu actions work on the selected key. MeetingListbox_LostFocus clears the
            // selection, so with nothing selected these actions do nothing.
            if (selectItem == null) return;
            MeetingkeyBean keyBean = selectItem as MeetingkeyBean;
            MenuItem menuitem = sender as MenuItem;
            // The branch is chosen by the menu item's Name, not its Tag.
            string tag = menuitem.Name.ToString();
            if (tag == "update_meeting")
            {
                if (mCreateMeetingWindow == null)
                {
                    // Opens the edit window with false and the selected key's desc, priority and
                    // meeting_key, then wires its update event instead of the create event.
                    mCreateMeetingWindow = new CreateMeetingWindow(false, keyBean.desc, keyBean.priority,keyBean.meeting_key);
                    mCreateMeetingWindow.Show();
                    mCreateMeetingWindow.updatemeeting_event += new CreateMeetingWindow.createmeeting(update_event);
                }
                else
                {
                    mCreateMeetingWindow.Close();
                    mCreateMeetingWindow = new CreateMeetingWindow(false, keyBean.desc, keyBean.priority,keyBean.meeting_key);
                    mCreateMeetingWindow.Show();
                    mCreateMeetingWindow.updatemeeting_event += new CreateMeetingWindow.createmeeting(update_event);
                }
            }else if (tag == "delete_meeting")
            {
                 // Only result code 1 removes the key locally, and only the first entry with the
                 // same meeting_key is removed. Any other code leaves the list and view unchanged,
                 // with no message.
                 int code = MeetingAPI.deleteMeetingkey(CylanexConfig.getDomainBean().new_php_restapi,keyBean.meeting_key);
                 if (code == 1){
                      for (int i = 0; i < meetingkeylist.Count; i++)
                      {
                          if (meetingkeylist[i].meeting_key == keyBean.meeting_key)
                          {
                              meetingkeylist.RemoveAt(i);
                              break;
                          }
                      }
                   MeetingListbox.ItemsSource = null;
                   MeetingListbox.ItemsSource = meetingkeylist;
                 }
            }
        }

        private void update_event(string meeting_name, string priority,string meetingkey)
        {
             // On success, the local entry whose meeting_key matches the returned bean takes that
             // bean's desc and priority, and the view is rebound.
             MeetingkeyBean keyBean = MeetingAPI.updateMeetingkey(CylanexConfig.getDomainBean().new_php_restapi, meeting_name, priority, meetingkey);
             if (keyBean == null)
            {
                // TryFindResource returns null instead of throwing when the resource key is
                // missing.
                string tips = this.TryFindResource("UpdateCallQueueStatus_Failed") as string;
                MessageBoxUI.Show(tips);
            }
            else
            {
                for (int i = 0; i < meetingkeylist.Count; i++)
                {
                    if (meetingkeylist[i].meeting_key == keyBean.meeting_key)
                    {
                        meetingkeylist[i].desc = keyBean.desc;
                        meetingkeylist[i].priority = keyBean.priority;
                        break;
                    }
                }
                MeetingListbox.ItemsSource = null;
                MeetingListbox.ItemsSource = meetingkeylist;
            }
        }

        private void MeetingListbox_LostFocus(object sender, RoutedEventArgs e)
        {
            MeetingListbox.SelectedIndex = -1;
        }

        private void MeetingListbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           // Entering a meeting is refused without a message when offline, when already in a
           // meeting key, or when any call is active.
           if (!CylanexConfig.getNetworkConnectedState() || CylanexConfig.isInMeetingKey() || CylanexConfig.hasCall())
            {
                return;
            }
            object selectitem = MeetingListbox.SelectedItem;
            MeetingkeyBean keyBean = selectitem as MeetingkeyBean;
            if (keyBean == null)
            {
                return;
            }
            // Closes any existing meeting call screen, then opens the chosen key using the profile
            // display name, or an empty name if no profile is found.
            if (CylanexConfig.mMeetingCallScreen != null) CylanexConfig.mMeetingCallScreen.Close();
            UserInfo userinfo = UserDAO.getUserInfoByUserId(CylanexConfig.getCurrentUserId());
            CylanexConfig.showMeetingWindow(keyBean.meeting_key, false, userinfo != null ? userinfo.displayName : "");
            Close();           
        }
    }
}
