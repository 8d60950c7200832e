/*
 * Shows the current user's blacklist entries in a list, or an empty view when there are none. The
 * list is fetched by invoking SettingsAPI.getBlackList asynchronously through a delegate. The
 * completion callback hands the result to the dispatcher, so the list is filled on the UI thread.
 * Closing the window clears SettingsUI's reference to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using WebSocketSharp;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Management;
using System.Windows.Threading;
using System.Web.Script.Serialization;
using System.Windows.Interop;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Media;
using System.Net.NetworkInformation;
using EvsaNia.Settings;
using EvsaNia.Widgets;
using WebSocketSharp.Net;


namespace EvsaNia.Settings
{
    /*
    * 黑名单界面
    * */
    public partial class BlackListWindow : Window
    {
        /// <summary>
        /// Matches the signature of SettingsAPI.getBlackList, so that method can be started with
        /// BeginInvoke.
        /// </summary>
        public delegate string[] GetBlacklistHanlder(string server, string contactId);

        private string mUserId;

        public BlackListWindow(string userId)
        {
            this.InitializeComponent();
            this.mUserId = userId;
            // Loading starts in the constructor, so the fetch begins before the window is shown.
            InitBlacklistView();
        }

        private void InitBlacklistView()
        {
            try
            {
                string msg_settings_black_list = FindResource("settings_black_list") as string;
                this.Title = msg_settings_black_list;
                GetBlacklistHanlder myAction = new GetBlacklistHanlder(SettingsAPI.getBlackList);
                // Runs on the UI thread. EndInvoke returns the fetched array, or rethrows any
                // exception the fetch raised. One ListBoxItem is added per entry, in array order.
                Action<IAsyncResult> resultFunction = (asyncresult) =>
                {
                    String[] result = myAction.EndInvoke(asyncresult);
                    if (result != null && result.Length > 0)
                    {
                        // 有黑名单
                        BlacklistEmptyView.Visibility = Visibility.Collapsed;
                        BlackList.Visibility = Visibility.Visible;
                        for (int i = 0; i < result.Length; i++)
                        {
                            ListBoxItem itemContent = new ListBoxItem();
                            itemContent.Content = result[i];
                            BlackList.Items.Add(itemContent);
                        }
                    }
                    else
                    {
                        BlackList.Visibility = Visibility.Collapsed;
                        BlacklistEmptyView.Visibility = Visibility.Visible;
                    }
                };
                // Called on the worker thread when the fetch finishes. It only posts
                // resultFunction to the dispatcher at Background priority, so control updates
                // happen on the UI thread.
                AsyncCallback listBack = new AsyncCallback((asyResult) =>
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                        resultFunction, asyResult);
                });

                // Queries with the logged-in user's contactId rather than the mUserId passed to
                // the constructor.
                myAction.BeginInvoke(CylanexConfig.getDomainBean().php_restapi,
                    CylanexConfig.getCurrentUserInfo().contactId, listBack, null);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Window_Loaded failed, ex : " + e.Message.ToString());
            }
        }

        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void AddBlackList_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the shared SettingsUI reference once this window has closed.
            SettingsUI.mBlackListWindow = null;
        }
    }
}
