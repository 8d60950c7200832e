/*
 * Displays one participant row for either a meeting call or a multi-party call. Each constructor
 * fills one info, listener and screen trio and leaves the other trio null. The getters and the
 * data binding read whichever info is set, and the hang-up close button forwards that call's id
 * and start time to whichever listener is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// MeetingItem.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingItem : UserControl
    {
        /// <summary>
        /// Receives the hang-up request from a row built for a meeting call, along with its screen,
        /// call id and start time.
        /// </summary>
        public interface MeetingClickListener
        {
            void hangupMeetingCall(MeetingCallScreen screen, int call_id, long start_time);
        }

        /// <summary>
        /// Receives the hang-up request from a row built for a multi-party call.
        /// </summary>
        public interface MultiClickListener
        {
            void hangupMultiCall(EvsaNia.Call.MultiCallScreen screen, int call_id, long start_time);
        }

        /// <summary>
        /// 呼叫界面信息
        /// </summary>
        private MeetingCallInfo mMeetingInfo;
        private MeetingClickListener mMeetingListener;
        private MeetingCallScreen mMeetingScreen;

        private EvsaNia.Call.MultiCallScreen mMultiScreen;

        private MultiClickListener mMultiListener;
        private EvsaNia.Call.MultiCallInfo mMultiInfo;

        /// <summary>
        /// Returns the call id of whichever info is set, or -1 when neither is set.
        /// </summary>
        public int getCallId()
        {
            if (mMeetingInfo != null)
                return mMeetingInfo.call_id;
            else if (mMultiInfo != null)
                return mMultiInfo.call_id;
            return -1;
        }

        /// <summary>
        /// Returns the opposite user id of whichever info is set, or an empty string when neither
        /// is set.
        /// </summary>
        public String getUserId()
        {
            if (mMeetingInfo != null)
                return mMeetingInfo.opposite_user_id;
            else if (mMultiInfo != null)
                return mMultiInfo.opposite_user_id;
            return String.Empty;
        }

        public MeetingItem(MeetingCallScreen screen, MeetingCallInfo info, MeetingClickListener listener)
        {
            InitializeComponent();
            mMeetingInfo = info;
            mMeetingListener = listener;
            mMeetingScreen = screen;
            initItemView();
        }

        public MeetingItem(EvsaNia.Call.MultiCallScreen screen, EvsaNia.Call.MultiCallInfo info, MultiClickListener listener)
        {
            InitializeComponent();
            mMultiInfo = info;
            mMultiListener = listener;
            mMultiScreen = screen;
            initItemView();
        }

        /// <summary>
        /// Starts with the mute and hang-up panels collapsed and the item panel visible, then binds
        /// the item panel to whichever info the constructor set.
        /// </summary>
        private void initItemView()
        {
            this.MuteStackPanel.Visibility = Visibility.Collapsed;
            this.HangupStackPanel.Visibility = Visibility.Collapsed;
            this.ItemStackPanel.Visibility = Visibility.Visible;

            if(mMeetingInfo != null)
                this.ItemStackPanel.DataContext = mMeetingInfo;

            if (mMultiInfo != null)
                this.ItemStackPanel.DataContext = mMultiInfo;
        }

        private void HangupButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void MuteCheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ItemButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Each listener is checked separately, so a row reaches only the listener its constructor
        /// was given.
        /// </summary>
        private void HangupCloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (mMeetingListener != null)
            {
                mMeetingListener.hangupMeetingCall(mMeetingScreen, mMeetingInfo.call_id, mMeetingInfo.start_time);
            }

            if (mMultiListener != null)
            {
                mMultiListener.hangupMultiCall(mMultiScreen, mMultiInfo.call_id, mMultiInfo.start_time);
            }
        }
    }
}
