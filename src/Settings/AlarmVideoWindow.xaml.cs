/*
 * Loads a server-side list of alarm video records into a grid and lets the user play a clip, call
 * the device, open its alarm location or mark the record handled. The constructor calls
 * initDataGrid with a limit of 20. That method fetches the list on a thread-pool thread through
 * the AlarmVideoHandler delegate and hands the result back to the dispatcher to fill the grid. The
 * OSS auth fetched at the same time is kept in mOssAuthBean and passed to the shared media window
 * whenever a clip is played. Each row button and checkbox finds its record through the DataGridRow
 * that contains it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using EvsaNia.Utils;

namespace EvsaNia.Settings
{
    /// <summary>
    /// AlarmVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmVideoWindow : Window
    {
        /// <summary>
        /// Prefix put on every log line this window writes, so its entries can be told apart in the
        /// shared log.
        /// </summary>
        private string TAG = "[CYLANEX]AlarmVideo:";

        /// <summary>
        /// Filled by initDataGrid on each reload and read only when a video is played, so playback
        /// uses the auth from the latest reload.
        /// </summary>
        private Aliyun_OssAuthBean mOssAuthBean;
        
        /// <summary>
        /// Has the same signature as SettingsAPI.getalarmvideo, so that call can be run
        /// asynchronously through BeginInvoke and EndInvoke.
        /// </summary>
        public delegate List<AlarmVideoBean> AlarmVideoHandler(string server, int limit);

        /// <summary>
        /// Static, so one player window is shared by every row and every instance of this window.
        /// </summary>
        public static EvsaNia.Media.MediaElementWindow mMediaElementWindow;

        public AlarmVideoWindow()
        {
            InitializeComponent();

            initView();
            initDataGrid(20);

        }

        private void initView()
        {
            // Matches the limit of 20 used in the constructor, so the box shows how many records
            // were asked for.
            videoCountText.Text = (20).ToString();
        }

        private void initDataGrid(int count)
        {
            try
            {
                string server = CylanexConfig.getDomainBean().new_php_restapi;

                AlarmVideoHandler handler = new AlarmVideoHandler(SettingsAPI.getalarmvideo);
    
                Action<IAsyncResult> IAsync_action = delegate(IAsyncResult result)
                {
                    // EndInvoke returns the list from getalarmvideo, or rethrows what it threw.
                    List<AlarmVideoBean> responseJson = handler.EndInvoke(result);

                    // A null or empty result still reaches the assignment below, so the grid is
                    // cleared after the message.
                    if (null == responseJson || !(responseJson.Count > 0)) //list is empty
                    {
                        string content = this.TryFindResource("listbox_empty") as string;
                        MessageBox.Show(content);
                    }

                    alarmVideoDatagrid.ItemsSource = responseJson;
                };

                AsyncCallback callback = delegate(IAsyncResult result)
                {
                    // The callback runs on a worker thread, and grid controls may only be touched
                    // on the UI thread, so the update is queued on the dispatcher.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, IAsync_action, result);
                };

                handler.BeginInvoke(server, count, callback, null);


                // Runs synchronously on the UI thread while the list request is still in flight.
                // If it throws, the catch only logs it, and the list request already started still
                // completes.
                mOssAuthBean = SettingsAPI.getOssAuth(server);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG + "initDataGrid is failed,ex : " + ex.Message.ToString());
            }
        }
        #region interface

        private void TopGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// Buttons are told apart by their Tag string. A tag not listed here does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = button.Tag.ToString();
            switch (tag)
            {
                case "button_close":
                    {
                        this.Close();
                    }
                    break;
                case "button_min":
                    {
                        this.WindowState = WindowState.Minimized;
                    }
                    break;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the reference SettingsUI holds to this window once it has closed.
            SettingsUI.mAlarmVideoWindow = null;
        }

        private void VideoFolder_Click(object sender, RoutedEventArgs e)
        {

            CylanexConstants.showLog(TAG + "VideoFolder_Click...");

            string path = FileUtils.getAlarmVideoFolderPath();

            System.Diagnostics.Process pro = new System.Diagnostics.Process();
            // The program to run comes from the resource "Fileprocessfilename", and the alarm
            // video folder path is its argument.
            pro.StartInfo.FileName = this.TryFindResource("Fileprocessfilename") as string;
            pro.StartInfo.Arguments = path;

            pro.Start();

        }

        private void AlarmVideoPull_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(videoCountText.Text))
                return;

            int count;
            // Text that doesn't parse is ignored, for example a number too large for Int32. The
            // value "50" reloads the grid with a limit of 50.
            if (!Int32.TryParse(videoCountText.Text.ToString(), out count))
                return;

            initDataGrid(count);
        }

        #endregion

        #region videocount inputtext
        private void videoCountText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^\\d+$"); //匹配0-9
            // Checks each piece of typed text, so only digits get into the count box.
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void videoCountText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked here because a WPF TextBox doesn't send a typed space through
            // PreviewTextInput.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        #endregion

        private void AlarmVideoHandle_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = button.Tag.ToString();

            // ContainerFromElement walks up from the clicked button to its row, and the row's Item
            // is the bound AlarmVideoBean.
            DataGridRow dataRow = (DataGridRow)alarmVideoDatagrid.ContainerFromElement((Button)sender);
            AlarmVideoBean selectItemInfo = (AlarmVideoBean)dataRow.Item;
            if (null == selectItemInfo)
                return;
            switch (tag)
            {
                case "videoplay":     //video play
                {
                    // The first play creates the shared window. Later plays restore or focus it,
                    // load the new record and restart playback.
                    if (null == mMediaElementWindow)
                    {
                        mMediaElementWindow = new Media.MediaElementWindow(0);
                        mMediaElementWindow.getAlarmVideoParams(selectItemInfo, mOssAuthBean);
                        mMediaElementWindow.Show();
                    }
                    else
                    {
                        if (mMediaElementWindow.WindowState == WindowState.Minimized)
                            mMediaElementWindow.WindowState = WindowState.Normal;
                        else
                            mMediaElementWindow.Focus();

                        mMediaElementWindow.getAlarmVideoParams(selectItemInfo, mOssAuthBean);
                        mMediaElementWindow.resetplay();
                    }

                }
                break;
              
                case "makecall":
                {
                    // Does nothing if a call with this device id is already recorded.
                    if (CylanexConfig.hasSameCallInfo(selectItemInfo.cylanex_id))
                        return;
    
                    string resultString = string.Empty;
                    // makecall writes any error text into resultString, and only non-empty text is
                    // shown.
                    Call.CallUtils.makecall(1, true, selectItemInfo.cylanex_id, true, null, ref resultString);
                    if(!string.IsNullOrEmpty(resultString))
                        MessageBox.Show(resultString);
                    
                }
                break;

                case "alarmlocation":
                {
                    Call.BombScreen bombScreenWindow = new Call.BombScreen(selectItemInfo);
                    bombScreenWindow.Show(); 
                }
                break;
            }
        }

        private void Handled_Checked(object sender, RoutedEventArgs e)
        {
            DataGridRow dataRow = (DataGridRow)alarmVideoDatagrid.ContainerFromElement((CheckBox)sender);
            AlarmVideoBean selectItemInfo = (AlarmVideoBean)dataRow.Item;
            if (null == selectItemInfo)
                return;

            // Checked and UnChecked send the same request with the row's upload_uuid and its
            // current is_handled, so one call serves both directions.
            SettingsAPI.handleAlarmInfo(CylanexConfig.getDomainBean().new_php_restapi, selectItemInfo.upload_uuid, selectItemInfo.is_handled);
        }

        private void Handled_UnChecked(object sender, RoutedEventArgs e)
        {
            DataGridRow dataRow = (DataGridRow)alarmVideoDatagrid.ContainerFromElement((CheckBox)sender);
            AlarmVideoBean selectItemInfo = (AlarmVideoBean)dataRow.Item;
            if (null == selectItemInfo)
                return;

            SettingsAPI.handleAlarmInfo(CylanexConfig.getDomainBean().new_php_restapi, selectItemInfo.upload_uuid, selectItemInfo.is_handled);
        }

        private void Handled_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow dataRow = (DataGridRow)alarmVideoDatagrid.ContainerFromElement((CheckBox)sender);
            AlarmVideoBean selectItemInfo = (AlarmVideoBean)dataRow.Item;

            if (null == selectItemInfo)
                return;

            // Runs before the checkbox toggles. A record whose address equals the "not_know"
            // resource gets a message, and marking the event handled keeps the box from changing,
            // so Checked and UnChecked don't fire.
            if (selectItemInfo.address.Equals(this.TryFindResource("not_know") as string))
            {
                String content = this.TryFindResource("alarm_video_can_not_handle") as string;
                MessageBox.Show(content);

                e.Handled = true; //取消事件传播
            }
        }

       
    }

  
}
