/*
 * Drives the home screen's meeting panel. Button clicks are routed by their Tag to start a voice
 * or video meeting, open the join dialog, switch to the keypad tab, open group chat, or open a
 * power dialer window. Starting a meeting first checks the network, the meeting feature flag and
 * the current call state. It then reuses the account's first meeting key from the server or
 * creates one, and opens a call screen kept in a shared config field. Failures appear as a tip
 * under the voice or video button, and a one-second timer hides it again.
 */
using EvsaNia.user;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// MeetingUI.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingUI : UserControl
    {
        /// <summary>
        /// Shared by all instances. It is set by whoever opens the select-key window and cleared
        /// either by closeMeetingUI or when that window closes.
        /// </summary>
        public static SelectMeetingKeyWindow mSelectMeetingKeyWindow;
        /// <summary>
        /// While this is non-null, TryJoinMeeting opens no second join window. closeMeetingUI
        /// clears it.
        /// </summary>
        public static JoinMeetingWindow mJoinMeetingWindow;
        private const string TAG = "[CYLANEX]MeetingUI:";
        private System.Windows.Threading.DispatcherTimer mDispatcherTimer;
        

        public MeetingUI()
        {         
            InitializeComponent();
            // The timer is created stopped. showTimerTips starts it and the first tick stops it,
            // so each tip stays visible for about 1000 ms.
            mDispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            mDispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
            mDispatcherTimer.Tick += new EventHandler(timer_Tick);
     
        }

        /// <summary>
        /// Closes each open static window and nulls its field, so the next request builds a fresh
        /// window rather than reusing a closed one.
        /// </summary>
        public static void closeMeetingUI()
        {
            if (mSelectMeetingKeyWindow != null)
            {
                mSelectMeetingKeyWindow.Close();
                mSelectMeetingKeyWindow = null;
            }
            if(mJoinMeetingWindow != null)
            {
                mJoinMeetingWindow.Close();
                mJoinMeetingWindow = null;
            }
        }

          private void MeetingButton_Click(object sender, RoutedEventArgs e)
         {
            CylanexConstants.showLog("[CYLANEX]MeetingUI:MeetingButton_Click...");
            Button button = sender as Button;
            // Tag is read with ToString, so every button wired to this handler needs a non-null
            // Tag. A tag that matches no branch does nothing.
            string tag = button.Tag.ToString();
            if (tag.Equals("voice_meeting"))
            {            
                TryVoiceMeeting();
            }
            else if (tag.Equals("video_meeting"))
            {
                TryVideoMeeting();
            }
            else if (tag.Equals("join_meeting"))
            {
                TryJoinMeeting();
            }
            else if (tag.Equals("keypad"))
            {
                TyKeypad();
            }else if (tag.Equals("group_chat"))
            {
                EvsaNia.Settings.SettingsUI.changedWindowState(CylanexConfig.getCreateNewConfOrGroupChatScreen(), "GroupChatButton");
            }
            else if (tag.Equals("powerdailer"))
            {
                // A new power dialer window is created on every click, and no reference to it is
                // kept.
                PowerDialerScreen status = new PowerDialerScreen();
                status.Show();
            }
        }

          private void TryJoinMeeting()
          {
              // Prevents a second join window while one is tracked.
              if (mJoinMeetingWindow != null)
              {
                  return;
              }
            mJoinMeetingWindow = new JoinMeetingWindow();
            mJoinMeetingWindow.Show();
          }

          /// <summary>
          /// Walks up the visual tree starting at obj's parent, so obj itself is not tested.
          /// Returns the first ancestor that is a T with the given Name, or null once the root is
          /// passed without a match.
          /// </summary>
          public T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
          {

              DependencyObject parent = VisualTreeHelper.GetParent(obj);

              while (parent != null)
              {
                  if (parent is T && ((T)parent).Name == name)
                  {
                      return (T)parent;
                  }
                  parent = VisualTreeHelper.GetParent(parent);
              }
              return null;
          }

          private void TyKeypad()
          {
              // Searches upward from this control's grid for the named tab control and switches it
              // to its second tab (index 1). If the control is not hosted inside that tab control,
              // nothing happens.
              TabControl customtab = GetParentObject<TabControl>(grid, "HomeTabControl");
              if (customtab != null)
              {
                  customtab.SelectedIndex = 1;
              }
          }

          private void TryStartMeeting(bool hasvideo)
          {
              try
              {
                // The checks run in this order and each one ends the attempt. No network returns
                // silently, while a disabled meeting feature (flag below 1) or an active meeting
                // or conference call shows a tip.
                if (!CylanexConfig.getNetworkConnectedState()) return;
                if (CylanexConfig.getMeeting_flag() < 1)
                {
                    string s = this.FindResource("Meeting_func_is_close") as string;
                    showTimerTips(s, hasvideo);
                    return;
                }
              
                if(CylanexConfig.isInMeetingKey()  || CylanexConfig.isInConferenceCall()){
                    string s =this.FindResource("Meeting_running") as string;
                    showTimerTips(s, hasvideo);
                    return;
                }
                 
                string meetingkey = string.Empty;
                // The first key returned by the server is reused. A new key is created only when
                // the list is null or empty.
                List<MeetingkeyBean> meetingkeys = MeetingAPI.getMeetingKeys(CylanexConfig.getDomainBean().new_php_restapi);
                if(meetingkeys == null || meetingkeys.Count <=0)
                {
                    // The name is a fixed prefix plus the first 8 hex characters of a new GUID,
                    // for example the prefix followed by 3f2a9c1b.
                    string display_name = "Cylanex_" +  Guid.NewGuid().ToString().Substring(0, 8);
                    MeetingkeyBean keyBean = MeetingAPI.createMeetingkey(CylanexConfig.getDomainBean().new_php_restapi, display_name,"");
                    // A missing result or any result code above 1, such as 2 or 3, is treated as
                    // failure here.
                    if (keyBean == null || keyBean.code > 1)
                    {
                        string s = this.FindResource("Create_Failed") as string;
                        showTimerTips(s,hasvideo);
                        return;
                    }
                    else
                    {
                        meetingkey = keyBean.meeting_key;
                    }
                }
                else
                {
                    meetingkey = meetingkeys[0].meeting_key;
                }
                
                if (string.IsNullOrEmpty(meetingkey)) return;                                              
                // Only one meeting call screen is kept in the shared config field, so any existing
                // one is closed before it is replaced.
                if (CylanexConfig.mMeetingCallScreen != null) CylanexConfig.mMeetingCallScreen.Close();             
                string displayName = string.Empty;
                // The display name comes from this user's stored meeting item of in-meeting type 2
                // if there is one. Otherwise it comes from the user's profile, or is empty when
                // neither exists.
                MeetingBean meetbean = MeetingDAO.getMeetingItemByInMeetingType(
                        CylanexConfig.getCurrentUserId(), 2);
                if(meetbean == null)
                {
                    UserInfo userinfo =  UserDAO.getUserInfoByUserId(CylanexConfig.getCurrentUserId());
                    displayName = (userinfo != null ? userinfo.displayName : "");
                }
                else
                {
                    displayName = meetbean.display_name;
                }
                CylanexConfig.mMeetingCallScreen = new MeetingCallScreen(meetingkey, true, hasvideo,displayName);
                CylanexConfig.mMeetingCallScreen.Show();
            }
            catch (Exception ex)
            {
                // Any exception from the API, database or window calls ends in the generic
                // creation-failed tip under the matching button.
                CylanexConstants.showLog("[CYLANEX]MeetingUI:TryStartMeeting failed,ex:" + ex.Message.ToString());
                showTimerTips(this.FindResource("Create_Failed") as string, hasvideo);
            }
          }

          private void TryVoiceMeeting()
          {
              try
              {
                // Passing false requests an audio-only meeting and routes tips to the voice
                // button's text.
                TryStartMeeting(false);
              }
              catch (Exception ex)
              {
                  CylanexConstants.showLog(TAG,"TryVoiceMeeting failed, ex : " + ex.Message.ToString());               
              }
          } 
      
         private void TryVideoMeeting()
         {
             try
             {
               TryStartMeeting(true);
             }
             catch (Exception ex)
             {
                 CylanexConstants.showLog("[CYLANEX]MeetingUI:TryVideoMeeting failed,ex:" + ex.Message.ToString());
             }
         }

         /// <summary>
         /// Shows the tip under the button matching hasvideo and starts the one-second hide timer.
         /// </summary>
         private void showTimerTips(string tips,bool hasvideo)
         {
             if (hasvideo)
             {
                 VideoMeetingTipsText.Visibility = System.Windows.Visibility.Visible;
                 VideoMeetingTipsText.Text = tips;
             }
             else
             {
                 VoiceMeetingTipsText.Visibility = System.Windows.Visibility.Visible;
                 VoiceMeetingTipsText.Text = tips;
             }
             mDispatcherTimer.Start();
         }
         private void timer_Tick(object sender, EventArgs e)
         {
             // Stopping on the first tick makes the timer one-shot. Both tip texts are hidden,
             // whichever one was shown.
             mDispatcherTimer.Stop();
             VoiceMeetingTipsText.Visibility = System.Windows.Visibility.Hidden;
             VideoMeetingTipsText.Visibility = System.Windows.Visibility.Hidden;
         }
    }
}
