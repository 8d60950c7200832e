/*
 * Shows a meeting key with its invitation usage text and lets the user copy either the invite link
 * or the invite text to the clipboard. initView runs from the constructor, fetches InviteInfo once
 * through MeetingAPI using the configured REST address, and keeps it in mInviteInfo for the copy
 * button. Any copy click closes the window, whether the copy worked, failed, or had nothing to
 * copy.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// InviteWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InviteWindow : Window
    {
        String mMeetingkey;
        InviteInfo mInviteInfo;

        public InviteWindow(String meetingkey)
        {
            InitializeComponent();
            mMeetingkey = meetingkey;
            initView();
        }

        private void initView()
        {
            MeetingkeyTextBlock.Text = mMeetingkey;

            // When the lookup returns null, the usage text keeps whatever the XAML set, and a
            // later copy click just closes the window.
            mInviteInfo = MeetingAPI.getInviteInfo(CylanexConfig.getDomainBean().new_php_restapi, mMeetingkey);
            if (mInviteInfo == null)
                return;

            UseTipsTextBlock.Text = mInviteInfo.use;
            
        }
        
        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void DockPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        private void CopyButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(mInviteInfo == null)
            {
                Close();
                return;
            }

            try
            {
                Button button = sender as Button;
                // The clicked button's Tag picks the field: "url" copies the link and "info" the
                // invite text; any other tag copies an empty string.
                String type = button.Tag.ToString();
                String result = String.Empty;
                if (type.Equals("url"))
                {
                    result = mInviteInfo.url;
                }
                else if (type.Equals("info"))
                {
                    result = mInviteInfo.info;
                }

                // The true argument keeps the copied data on the clipboard after the application
                // exits.
                Clipboard.SetDataObject(result, true);
            }
            catch(Exception ex)
            {
                CylanexConstants.showLog(ex.Message.ToString());
            }
            finally
            {
                // Placed in finally so the window closes even when reading the tag or setting the
                // clipboard throws.
                Close();
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
