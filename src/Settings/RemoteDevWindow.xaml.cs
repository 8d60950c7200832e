/*
 * Lists remote-control accounts fetched from the REST base URL when the window loads, leaving out
 * the account whose cylanex_id equals the user id given to the constructor. Each row's buttons
 * send a restart-app or restart-system command for that row's account, the button Name choosing
 * which. Title-bar buttons close or minimize by Tag, and closing clears
 * SettingsUI.mRemoteDevWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace EvsaNia.Settings
{
    /// <summary>
    /// Interaction logic for RemoteDevWindow.xaml
    /// </summary>
    public partial class RemoteDevWindow : Window
    {
        private string mUserid = null;
        public RemoteDevWindow(String userid)
        {
            this.InitializeComponent();
            mUserid = userid;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the fetch returns null or an empty list, ItemsSource is never set.
            List<RemoteDevBean> dlist = SettingsAPI.getRemoteControlAccount(CylanexConfig.getDomainBean().new_php_restapi);
            if (dlist != null && dlist.Count > 0)
            {
                for (int i = 0; i < dlist.Count; i++)
                {
                    RemoteDevBean remoteB = dlist[i];
                    // Only the first matching entry is removed; break also stops the index loop
                    // right after RemoveAt shifts the later items.
                    if (remoteB.cylanex_id == mUserid)
                    {
                        dlist.RemoveAt(i);
                        break;
                    }
                }
                this.RemoteDevsListBox.ItemsSource = dlist;
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            SettingsUI.mRemoteDevWindow = null;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button mButton = sender as Button;
            string mCode = mButton.Tag.ToString();
            if (mCode == "button_close")
            {
                this.Close();
            }
            else if (mCode == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
        /// <summary>
        /// 点击了Remote设备按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoteControl_Click(object sender, RoutedEventArgs e)
        {
            // The row is the ListBoxItem containing the clicked button, so each row's buttons act
            // on their own account.
            object selectT = ((System.Windows.Controls.ListBoxItem)RemoteDevsListBox.ContainerFromElement((Button)sender)).Content;
            if (selectT == null)
                return;
            RemoteDevBean remoteB = (RemoteDevBean)selectT;
            string baseUrl = CylanexConfig.getDomainBean().new_php_restapi;
            Button aBtn = sender as Button;
            string aname = aBtn.Name.ToString();
            // The button Name must equal a command string, for example a button named
            // "restart_app" sends "restart_app"; any other name sends nothing.
            if (aname.Equals(RemoteDevBean.RESTART_APP))
            {
                SettingsAPI.remoteControlWatchPlus(baseUrl, remoteB.cylanex_id, RemoteDevBean.RESTART_APP);
            }
            else if (aname.Equals(RemoteDevBean.RESTART_SYSTEM))
            {
                SettingsAPI.remoteControlWatchPlus(baseUrl, remoteB.cylanex_id, RemoteDevBean.RESTART_SYSTEM);
            }
        }
    }
    /// <summary>
    /// Row item for the list; cylanex_id identifies the remote account that receives commands.
    /// </summary>
    class RemoteDevBean
    {
        public static readonly String RESTART_APP = "restart_app";
        public static readonly String RESTART_SYSTEM = "restart_system";
        public string cylanex_id {get;set;}
    }
}
