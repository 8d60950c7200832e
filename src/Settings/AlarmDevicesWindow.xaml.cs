/*
 * Keeps a list of alarm devices fetched from the REST address in CylanexConfig, shows a filtered
 * and searchable view of it in the grid, and hosts a local HTML map page in the embedded browser.
 * The first fetch runs on a pool thread and returns to the dispatcher, where it fills
 * allObsCollect, checks the All box and starts a three-second timer. That timer updates the same
 * bean objects in place. The check boxes copy beans from allObsCollect into queryObsCollect, and
 * typing copies matches from queryObsCollect into searchObsCollect, so all three share bean
 * instances and in-place updates reach whichever one is bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using EvsaNia.Call;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace EvsaNia.Settings
{
    /// <summary>
    /// AlarmDevicesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class  AlarmDevicesWindow : Window
    {
        private const string TAG = "[CYLANEX]AlarmDevicesWindow:";
        /// <summary>
        /// Matches the signature of SettingsAPI.getAlarmDeviceInfoByJson, so the first fetch can be
        /// started with BeginInvoke and finished with EndInvoke.
        /// </summary>
        public delegate ObservableCollection<AlarmNumberBean> getAlarmDevicesInfoHandler(string server);
        //监控设备集合，用于网络数据更新
        private ObservableCollection<AlarmNumberBean> allObsCollect;
        //用于界面展示数据
        private ObservableCollection<AlarmNumberBean> queryObsCollect;
        //用于界面搜索数据
        private ObservableCollection<AlarmNumberBean> searchObsCollect;

        private AlarmNumberBean mAlarmNumberBean;
        
        private string web_url;

        private DispatcherTimer mUpdateDevicesTimer;
        private const int UPDATE_TIME = 3000;
        private bool mClosed;

        //查询列表
        private List<string> mquerylist;

        public AlarmDevicesWindow()
        {
            InitializeComponent();
            web_url = CylanexConfig.getDomainBean().new_php_restapi;
            initView();
        }
        private void initBrowser()
        {
            try
            {
                //由于App.xaml BuildAction设置成Application编译后目录结构不在指定目录，如果改成Resource则编译后指定目录的文件不会存在，所以需要重新指定路径。
                string path = System.AppDomain.CurrentDomain.BaseDirectory + @"Resources\html\alarm_map.html";
                // Navigate needs an absolute URI, which is built from the application's base
                // directory; a bad path is only logged.
                Uri uri = new Uri(path, UriKind.Absolute);
                embedWeb.webBrowser.Navigate(uri);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "loading uri is failed, ex=" + ex.Message);
            }
        }
        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            CylanexConstants.showLog(TAG + "Browser_LoadCompleted...");
        }

        private void initView()
        {
            // The fetch runs through the delegate's BeginInvoke, so the web request does not block
            // the dispatcher.
            getAlarmDevicesInfoHandler handler = SettingsAPI.getAlarmDeviceInfoByJson;

            Action<IAsyncResult> resultFunction = asyncresult =>
            {
                ObservableCollection<AlarmNumberBean> result = handler.EndInvoke(asyncresult);
                if (mClosed) return;
                if (result != null && result.Count > 0)
                {
                    // allObsCollect must be set before IsChecked changes, because checking All
                    // raises CheckBox_Checked, which returns at once while allObsCollect is null
                    // or empty; that handler then fills queryObsCollect and rebinds the grid.
                    allObsCollect = result;
                    alarmDevicesDataGrid.DataContext = allObsCollect;
                    alldevicesCheckBox.IsChecked = true;
                    //定时更新报警设备信息
                    starttoAsyncUpdateDeviceInfo();
                }
                else
                {
                    String msg = TryFindResource("settings_alarm_device_none") as string;
                    MessageBox.Show(msg);
                }
            };
            AsyncCallback callback = asyResult =>
            {
                // The callback runs on a pool thread, so the handling is posted to the dispatcher,
                // where EndInvoke collects the result and the UI may be touched.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };

            handler.BeginInvoke(web_url, callback, null);
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG, "Window_Loaded...");
            embedWeb.ShowBrowser();
            // These handlers are attached before initBrowser navigates, so the first page load
            // already gets silent mode.
            embedWeb.webBrowser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(Browser_LoadCompleted);
            embedWeb.webBrowser.Navigating += new NavigatingCancelEventHandler(WebBrowser_Navigating);
            initBrowser();
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            SetWebBrowserSilent(sender as WebBrowser, true);
        }

        private void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            // WPF's WebBrowser does not expose the ActiveX Silent property, so it is set by
            // reflection on the private _axIWebBrowser2 field, which suppresses script error
            // dialogs; if the field or control is absent, nothing happens.
            System.Reflection.FieldInfo field = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (field != null)
            {
                object obj = field.GetValue(webBrowser);
                if (obj != null)
                    obj.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, obj, new object[] { silent });
            }
        }
        //定时更新设备信息
        private void starttoAsyncUpdateDeviceInfo()
        {
            CylanexConstants.showLog(TAG, "starttoAsyncUpdateDeviceInfo...");
            
            // Only one timer is ever running; Window_Closed sets the field back to null.
            if (mUpdateDevicesTimer != null) return;

            mUpdateDevicesTimer = new DispatcherTimer();
            mUpdateDevicesTimer.Tick += new EventHandler(MUpdateDevicesTimer_Tick);
            mUpdateDevicesTimer.Interval = TimeSpan.FromMilliseconds(UPDATE_TIME);
            mUpdateDevicesTimer.Start();
        }
        private void MUpdateDevicesTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // DispatcherTimer ticks on the UI thread, so this request runs synchronously there
                // and the bean updates need no marshalling.
                ObservableCollection<AlarmNumberBean> result = SettingsAPI.getAlarmDeviceInfoByJson(web_url);
                if (result != null && result.Count > 0)
                {
                   // Each fetched device is matched to an existing bean by cylanex_id and copied
                   // into it in place, so the grid keeps its binding; devices missing from the
                   // first fetch are never added.
                   result.All(p => {
                       //遍历isExist，满足后，返回：满足实图返回为真
                       if (allObsCollect.Any(s =>
                       {
                           //找到原集合数据
                           if (s.cylanex_id == p.cylanex_id)
                           {//更新报警和在线状态
                               // alarm_status, status and is_login raise PropertyChanged, so their
                               // cells refresh at once; longitude, latitude and update_time do not
                               // notify.
                               s.alarm_status = p.alarm_status;
                               s.status = p.status;
                               s.is_login = p.is_login;
                               s.longitude = p.longitude;
                               s.latitude = p.latitude;
                               s.update_time = p.update_time;
                               return true;
                           }
                           else return false;
                       })) return true;
                       else return true;
                   });
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "AsyncUpdateDevice failed, ex: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends every bean with alarm_status 1 to the map page as one comma-joined string; for
        /// example, ID 1001 at longitude 113.2 and latitude 23.1 gives
        /// "1001,113.2,23.1,12:00,Gate". An ID sent before is first removed with remove_marker, so
        /// its marker is replaced with the current position.
        /// </summary>
        public void add_alarm_marker()
        {
            if (allObsCollect == null || allObsCollect.Count <= 0) return;
            IEnumerable<AlarmNumberBean> query = allObsCollect.Where(p => p.alarm_status == 1);
            foreach (AlarmNumberBean bean in query)
            {
                if (mquerylist == null) mquerylist = new List<string>();
                //判断是否是新增（每次查询更新显示集合）
                if (mquerylist.Exists(p => p == bean.cylanex_id))
                    embedWeb.webBrowser.InvokeScript("remove_marker", bean.cylanex_id);

                embedWeb.webBrowser.InvokeScript("add_marker", new string[]
                  {
                            bean.cylanex_id + "," + bean.longitude + "," + bean.latitude + "," + bean.update_time + "," + bean.name
                  });
                mquerylist.Add(bean.cylanex_id);
            }
        }

        #region click_event

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer keeps ticks from running after close, and the static reference
            // SettingsUI holds to this window is cleared.
            embedWeb.HideBrowser();
            mClosed = true;
            if (mUpdateDevicesTimer != null)
            {
                mUpdateDevicesTimer.Stop();
                mUpdateDevicesTimer = null;
            }
            SettingsUI.mAlarmDevicesWindow = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button_click = sender as Button;
            String tag_value = button_click.Tag.ToString();
            if (tag_value == "button_close")
            {
                this.Close();
            }
            else if (tag_value == "button_min")
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        private void TopGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // WindowStyle is None, so the top bar stands in for the title bar and moves the
            // window.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void deviceSearchClear_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG, "deviceSearchClear_Click...");
            clearSearchText();
        }
        /// <summary>
        /// Restores the placeholder look, shows the check-box result again through
        /// starttoSearchDevice, then empties the box; emptying it raises TextChanged, which
        /// re-enters this method once with the text already empty.
        /// </summary>
        private void clearSearchText()
        {
            string searchText = this.FindResource("search") as string;
            deviceSearchLabel.Content = searchText;
            deviceSearchClear.Visibility = Visibility.Collapsed;
            AlarmDevicesSearchGrid.Opacity = 0.3;
            starttoSearchDevice("");
            deviceSearchTextBox.Text = "";
        }

        private void deviceSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox_ = sender as TextBox;
            String textbox_tag = textbox_.Text.ToString();
            if (String.IsNullOrEmpty(textbox_tag))
            {
                clearSearchText();
            }
            else
            {
                // The label acts as a placeholder and is blanked while text is present; the row is
                // drawn at 0.5 opacity instead of the idle 0.3.
                deviceSearchLabel.Content = "";
                deviceSearchClear.Visibility = Visibility.Visible;
                AlarmDevicesSearchGrid.Opacity = 0.5;
                starttoSearchDevice(textbox_tag);
            }
        }
        private void starttoSearchDevice(String searchTxt)
        {
            CylanexConstants.showLog(TAG, "starttoSearchDevice...");
            if (String.IsNullOrEmpty(searchTxt))
            {//当输入框为空的时候，显示当前勾选选项
                alarmDevicesDataGrid.DataContext = queryObsCollect;
            }
            else
            {
                // Search filters the current check-box result, so with no result the grid keeps
                // what it shows.
                if (queryObsCollect == null || queryObsCollect.Count <= 0) return;
                if (searchObsCollect == null)
                    searchObsCollect = new ObservableCollection<AlarmNumberBean>();
                // A new worker starts on each text change; searchObsCollect is created once and
                // reused.
                BackgroundWorker deviceSearchWorker = new BackgroundWorker();
                deviceSearchWorker.WorkerReportsProgress = false;
                deviceSearchWorker.WorkerSupportsCancellation = true;
                deviceSearchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deviceSearchWorker_RunWorkerCompleted);
                deviceSearchWorker.DoWork += new DoWorkEventHandler(deviceSearchWorker_DoWork);
                deviceSearchWorker.RunWorkerAsync(searchTxt);
            }
        }

        void deviceSearchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string searchText = e.Argument as string;
            // The filtering is posted back to the dispatcher because both collections are
            // UI-bound, so the worker only queues it.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                searchObsCollect.Clear();
                // Matches on ID or name with ordinal, case-ignoring comparison; "ab" matches ID
                // "AB12" and name "Lab 3".
                IEnumerable<AlarmNumberBean> query = queryObsCollect.Where(p => Contains(p.cylanex_id, searchText, StringComparison.OrdinalIgnoreCase) || Contains(p.name, searchText, StringComparison.OrdinalIgnoreCase));
                foreach (AlarmNumberBean deviceInfo in query)
                {
                    searchObsCollect.Add(deviceInfo);
                }
            }));
        }
        private bool Contains(String source, String val, StringComparison comtype)
        {
            return source.IndexOf(val, comtype) >= 0;
        }
        void deviceSearchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The same searchObsCollect instance is filled by the posted action, so the grid shows
            // matches once that action runs.
            alarmDevicesDataGrid.DataContext = searchObsCollect;
        }
        private void AlarmDeviceMakeCall_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG, "AlarmDeviceMakeCall_Click...");

            // The button sits in a cell template, so ContainerFromElement finds its row; a null
            // row is ignored.
            DataGridRow  row = alarmDevicesDataGrid.ContainerFromElement(sender as Button) as DataGridRow;
            if (row == null) return;
            AlarmNumberBean mDeviceInfoStruct = (AlarmNumberBean)row.Item;
            string errMessage = string.Empty;
            // Failure comes back through errMessage and is shown when not empty.
            CallUtils.makecall(1, true, mDeviceInfoStruct.cylanex_id, true, null, ref errMessage);
            if (!string.IsNullOrEmpty(errMessage))
                MessageBox.Show(errMessage);
        }
        #endregion

        //查询报警设备信息
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //1. 如果原设备列表集合记录为空，则返回
            if (allObsCollect == null || allObsCollect.Count <= 0) return;
             //2、清除搜索框输入内容
            if (!string.IsNullOrEmpty(deviceSearchTextBox.Text.ToString()))
                clearSearchText();

            //3、勾选条件查询
            CheckBox checkbox = sender as CheckBox;
            // The boxes act like radio buttons: Online shows status above 0, Logged in shows
            // is_login above 0, All shows every device.
            string checkbox_tag = checkbox.Tag.ToString();

            //设备查询结果集合
            if (queryObsCollect == null) queryObsCollect = new ObservableCollection<AlarmNumberBean>();
            queryObsCollect.Clear();

            if (checkbox_tag.Equals("device_status"))
            {
                // Unchecking the siblings raises CheckBox_UnChecked, which clears queryObsCollect
                // again, so the fill must come after; those calls add nothing because this box
                // already reads as checked.
                alldevicesCheckBox.IsChecked = false;
                loginCheckBox.IsChecked = false;
                IEnumerable<AlarmNumberBean> query = allObsCollect.Where(p => p.status > 0);
                foreach (AlarmNumberBean deviceInfo in query)
                {
                    queryObsCollect.Add(deviceInfo);
                }
            }
            else if (checkbox_tag.Equals("login_status"))
            {
                deviceCheckBox.IsChecked = false;
                alldevicesCheckBox.IsChecked = false;
                IEnumerable<AlarmNumberBean> query = allObsCollect.Where(p => p.is_login > 0);
                foreach (AlarmNumberBean deviceInfo in query)
                {
                    queryObsCollect.Add(deviceInfo);
                }
            }
            else if (checkbox_tag.Equals("all_devices"))
            {
                deviceCheckBox.IsChecked = false;
                loginCheckBox.IsChecked = false;
                foreach (AlarmNumberBean deviceInfo in allObsCollect)
                {
                    queryObsCollect.Add(deviceInfo);
                }
            }
            alarmDevicesDataGrid.DataContext = queryObsCollect;
        }

        /// <summary>
        /// An operator uncheck with no other box checked shows the opposite set: status 0 or below
        /// for Online, is_login 0 or below for Logged in, and an empty list for All.
        /// </summary>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            //1. 如果原设备列表集合记录为空，则返回
            if (allObsCollect == null || allObsCollect.Count <= 0) return;
            //2、清除搜索框输入内容
            if (!string.IsNullOrEmpty(deviceSearchTextBox.Text.ToString()))
                clearSearchText();

            //3、勾选条件查询
            CheckBox checkbox = sender as CheckBox;
            string checkbox_tag = checkbox.Tag.ToString();
            bool deviceCheckBoxIsChecked = deviceCheckBox.IsChecked.Value;
            bool loginCheckBoxIsChecked = loginCheckBox.IsChecked.Value;
            bool alldevicesCheckBoxIsChecked = alldevicesCheckBox.IsChecked.Value;
            //设备查询结果集合
            if (queryObsCollect == null) queryObsCollect = new ObservableCollection<AlarmNumberBean>();
            queryObsCollect.Clear();

            if (checkbox_tag.Equals("device_status"))
            {
                if (!loginCheckBoxIsChecked && !alldevicesCheckBoxIsChecked)
                {
                    IEnumerable<AlarmNumberBean> query = allObsCollect.Where(p => p.status <= 0);
                    foreach (AlarmNumberBean deviceInfo in query)
                    {
                        queryObsCollect.Add(deviceInfo);
                    }
                }
            }
            else if (checkbox_tag.Equals("login_status"))
            {
                if (!deviceCheckBoxIsChecked && !alldevicesCheckBoxIsChecked)
                {
                    IEnumerable<AlarmNumberBean> query = allObsCollect.Where(p => p.is_login <= 0);
                    foreach (AlarmNumberBean deviceInfo in query)
                    {
                        queryObsCollect.Add(deviceInfo);
                    }
                }
            }
            alarmDevicesDataGrid.DataContext = queryObsCollect;
        }
    }
}
