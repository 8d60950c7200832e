/*
 * Shows the user's auto-call projects, one AutoCallProjectItem per grid row, and trims that list
 * against the server while its timer runs. Loading fetches the list on a background thread and
 * builds the rows on the UI thread. A 2-second DispatcherTimer, started by the global toggle or by
 * a project's toggle through AutoCall_OnClickListener, refetches the list and removes projects and
 * children that have disappeared. State is shared through static fields: the global flags, the
 * stop flag set from server replies, and IsOpenProjectAutoCall, which maps a project id to whether
 * that project's own toggle is on. The dictionary is created when the window loads and set to null
 * when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.ObjectModel;
using EvsaNia.Widgets;
using System.Web;
using System.Threading;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using WebSocketSharp;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Net.Sockets;
using System.Management;
using System.Windows.Threading;
using System.Web.Script.Serialization;

using System.Windows.Interop;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Media;
using System.Net.NetworkInformation;
using WebSocketSharp.Net;




namespace EvsaNia.Settings
{
    /*
     * PBX自动回访
     * */
    public partial class AutoCallWindow : Window
    {
        private string mUserId;
        /// <summary>
        /// Sends the global open/close status off the UI thread; a new worker is created on each
        /// global toggle.
        /// </summary>
        BackgroundWorker mBackgroundWorker;
        private const string TAG = "[CYLANEX]AutoCall:";
        /// <summary>
        /// Projects currently shown. Index i matches the AutoCallProjectItem in contentGrid row i,
        /// and updateAutoCallcontentGrid relies on that when removing.
        /// </summary>
        private ObservableCollection<AutoCallProjectBean> mAutoCallProjectBeanCollection;//自动外呼项目
        /// <summary>
        /// Latest fetch, used only for comparison against the shown collection.
        /// </summary>
        private ObservableCollection<AutoCallProjectBean> mUpdateCollection;
        public static bool mIsAutoCall = false;//自动外呼按钮
        public static bool mIsAutoAnswer = false;//自动接听按钮
        public static bool mIsStopAutoCall = false;//是否终止自动回访
        /// <summary>
        /// Null until the window loads and after it closes; IsProjectAutoCall treats null as no
        /// project running.
        /// </summary>
        public static Dictionary<int, bool> IsOpenProjectAutoCall;//是否开启了项目自动回访
        /// <summary>
        /// Created in updateAutoCallListView and not started until a toggle turns auto-calling on.
        /// </summary>
        public DispatcherTimer mAutoCallTimer; //刷新已外呼项目定时器
        /// <summary>
        /// Set before the background worker starts, so DoWork sends the current choice.
        /// </summary>
        private string Status_type = "";

        public class AutoCall_OnClickListener : Settings.AutoCallProjectItem.AutoCall_ClickListener
        {
            public void AutoCall_Click(AutoCallWindow autoCallWindow, bool IsOpen)
            {
                if (IsOpen)
                {
                    autoCallWindow.mAutoCallTimer.Start();
                }
                else
                {
                    // Each project's toggle is independent, so the timer keeps running while any
                    // other project's flag is still true.
                    if (!IsProjectAutoCall())
                    {
                        autoCallWindow.mAutoCallTimer.Stop();
                    }
                }
            }
        }

        public AutoCallWindow(string userid)
        {
            InitializeComponent();
            mUserId = userid;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The fetch runs on a background thread, so the window appears before the network call
            // returns. The timer and the dictionary are created right after the thread starts, and
            // that thread touches neither.
            Thread threadInitView = new Thread(initCallListView);
            threadInitView.IsBackground = true;
            threadInitView.Start();
            updateAutoCallListView();
            IsOpenProjectAutoCall = new Dictionary<int, bool>();//是否开启了项目自动回访
        }

        //初始化自动外呼页面
        private void initCallListView()
        {
            // Only the fetch happens on the worker thread. Every control change is posted to the
            // dispatcher, because WPF controls may be touched only on the thread that owns them.
            try
            {
                mAutoCallProjectBeanCollection = SettingsAPI.getAutoCallList(CylanexConfig.getDomainBean().php_restapi,
                    mUserId);
                this.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    string settings_busy = FindResource("Auton_Call") as string;
                    this.Title = settings_busy;
                    LoadingView.Visibility = Visibility.Collapsed;
                    if (mAutoCallProjectBeanCollection == null || mAutoCallProjectBeanCollection.Count == 0)
                    {
                        AutoCallEmptyView.Visibility = Visibility.Visible;
                        contentScroll.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        AutoCallEmptyView.Visibility = Visibility.Collapsed;
                        contentScroll.Visibility = Visibility.Visible;
                        // Clearing the children and rows first makes a reload replace the grid
                        // instead of appending to it.
                        contentGrid.Children.Clear();
                        contentGrid.RowDefinitions.Clear();
                        int count = mAutoCallProjectBeanCollection.Count;
                        InitRows(count, contentGrid);
                        for (int i = 0; i < count; i++)
                        {
                            // Each item gets its own listener instance; the listener holds no
                            // state, so all instances behave alike.
                            AutoCallProjectItem autoCallProjectItem = new AutoCallProjectItem(this,
                                mAutoCallProjectBeanCollection[i], mUserId, new AutoCall_OnClickListener());
                            contentGrid.Children.Add(autoCallProjectItem);
                            Grid.SetRow(autoCallProjectItem, i);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("initCallListView failed, ex : " + e.Message.ToString());
                // After a failed fetch the loading view is hidden. The empty view appears only if
                // no earlier list exists; otherwise the old rows stay.
                this.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    LoadingView.Visibility = Visibility.Collapsed;
                    if (mAutoCallProjectBeanCollection == null || mAutoCallProjectBeanCollection.Count == 0)
                    {
                        AutoCallEmptyView.Visibility = Visibility.Visible;
                        contentScroll.Visibility = Visibility.Collapsed;
                    }
                });
            }
        }

        //更新自动外呼页面
        private void updateAutoCallcontentGrid()
        {
            // Runs on each timer tick on the UI thread, so the fetch below blocks the UI until it
            // returns.
            try
            {
                CylanexConstants.showLog(TAG + "updateAutoCallcontentGrid...");
                mUpdateCollection = SettingsAPI.getAutoCallList(CylanexConfig.getDomainBean().php_restapi,
                    mUserId);
                // An empty or missing server list ends all auto-calling: the global toggle is
                // switched off with a close request, every project flag is dropped and the timer
                // stops.
                if (mUpdateCollection == null || mUpdateCollection.Count <= 0)
                {
                    if (mIsAutoCall == true)
                    {
                        mIsAutoCall = false;
                        OnOrOff_AutoCall.IsChecked = false;
                        StopUpdateAutoCallcontentGrid();
                    }
                    IsOpenProjectAutoCall.Clear();
                    mAutoCallTimer.Stop();
                    AutoCallEmptyView.Visibility = Visibility.Visible;
                    contentScroll.Visibility = Visibility.Collapsed;
                    return;
                }
                // Walks the shown projects from the end, so RemoveAt(i) never shifts an index
                // still to be visited. This method only removes; projects or children that are new
                // on the server are not added. Example: shown ids [1, 2, 3] against fetched [1,
                // 3]. At i = 2 there is a match; at i = 1 there is none, so grid child 1 and row 1
                // are removed and project 3's item moves to row 1; at i = 0 there is a match.
                for (int i = mAutoCallProjectBeanCollection.Count - 1; i >= 0; i--)
                {
                    bool IsDelete = false;
                    for (int j = mUpdateCollection.Count - 1; j >= 0; j--)
                    {
                        // On a matching id, drops each shown child whose customer_id is absent
                        // from the fetched project's children, again walking from the end.
                        if (mUpdateCollection[j].id == mAutoCallProjectBeanCollection[i].id)
                        {
                            //项目列表item子列表
                            for (int child = mAutoCallProjectBeanCollection[i].Children.Count - 1; child >= 0; child--)
                            {
                                bool IsExist = false;
                                for (int ChilfIndex = mUpdateCollection[j].Children.Count - 1;
                                    ChilfIndex >= 0;
                                    ChilfIndex--)
                                {
                                    if (mAutoCallProjectBeanCollection[i].Children[child].customer_id ==
                                        mUpdateCollection[j].Children[ChilfIndex].customer_id)
                                    {
                                        IsExist = true;
                                        break;
                                    }
                                }
                                if (IsExist)
                                {
                                    continue;
                                }
                                mAutoCallProjectBeanCollection[i].Children.RemoveAt(child);
                            }
                            // IsDelete here means the project was found and kept, not deleted.
                            IsDelete = true;
                            break;
                        }
                    }
                    if (IsDelete) continue;
                    // Removes the item and its row at the same index, then renumbers the later
                    // items, because their Grid.Row values do not shift on their own.
                    contentGrid.Children.RemoveAt(i);
                    contentGrid.RowDefinitions.RemoveAt(i);
                    for (int k = i; k < contentGrid.Children.Count; k++)
                    {
                        Grid.SetRow(contentGrid.Children[k], k);
                    }
                    // While the global toggle is on, the project toggles are disabled and their
                    // flags were cleared when it was switched on, so only the collection entry is
                    // removed.
                    if (mIsAutoCall)
                    {
                        mAutoCallProjectBeanCollection.RemoveAt(i);
                        continue;
                    }
                    // Otherwise the removed project's flag is dropped, and the timer stops once no
                    // remaining project is on.
                    if (IsOpenProjectAutoCall != null && IsOpenProjectAutoCall.Keys.Count > 0)
                    {
                        if (IsOpenProjectAutoCall.ContainsKey(mAutoCallProjectBeanCollection[i].id))
                        {
                            IsOpenProjectAutoCall.Remove(mAutoCallProjectBeanCollection[i].id);
                        }
                        if (!IsProjectAutoCall())
                        {
                            mAutoCallTimer.Stop();
                        }
                    }
                    mAutoCallProjectBeanCollection.RemoveAt(i);
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("updateAutoCallcontentGrid failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Each row gets a default GridLength, whose unit is Auto, so each row sizes to its item.
        /// </summary>
        private void InitRows(int rowCount, Grid g)
        {
            while (rowCount-- > 0)
            {
                RowDefinition row = new RowDefinition();
                row.Height = new GridLength();
                g.RowDefinitions.Add(row);
            }
        }

        //更新自动外呼列表项目
        private void updateAutoCallListView()
        {
            // A DispatcherTimer created here ticks on the UI thread, so updateAutoCallcontentGrid
            // may change controls directly.
            mAutoCallTimer = new DispatcherTimer();
            mAutoCallTimer.Tick += mAutoCallTimer_Tick;
            mAutoCallTimer.Interval = TimeSpan.FromSeconds(2);
        }

        private void mAutoCallTimer_Tick(object sender, EventArgs e)
        {
            updateAutoCallcontentGrid();
        }

        //关闭按钮
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The clicked button's Tag selects the action; tags other than these two do nothing.
            string button_name = button.Tag.ToString();
            if (button_name == "button_close")
            {
                this.Close();
            }
            else if (button_name == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }

        //拖动窗口
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        // 关闭窗口
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CylanexConstants.showLog(TAG + "Window_Closing...");
            // Asks for confirmation only while something is running. No cancels the close; Yes
            // sends a close request and stops the timer before the window goes.
            if (mIsAutoCall || IsProjectAutoCall())
            {
                string ispeer_busy = FindResource("AutoCall_Playing") as string;
                MessageBoxResult result = MessageBoxUI.Show(ispeer_busy, MessageBoxCaption.Notify, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    StopUpdateAutoCallcontentGrid();
                    mAutoCallTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Sends the close status synchronously. Only a reply of "close" sets the stop flag; other
        /// replies leave it as it was.
        /// </summary>
        private void StopUpdateAutoCallcontentGrid()
        {
            Status_type = "close";
            string result = SettingsAPI.getAutoCallStatus(CylanexConfig.getDomainBean().php_restapi, mUserId,
                Status_type);
            if (!string.IsNullOrEmpty(result))
            {
                CylanexConstants.showLog("AutoCall Status, e : " + result);
                if (result == "close")
                {
                    mIsStopAutoCall = true;
                }
            }
        }

        //PBX项目自动回访列表有没有正在进行的自动回访
        public static bool IsProjectAutoCall()
        {
            // Returns true when any project's flag is true; a null or empty dictionary counts as
            // none running.
            if (IsOpenProjectAutoCall == null || IsOpenProjectAutoCall.Values.Count <= 0)
                return false;
            foreach (bool value in IsOpenProjectAutoCall.Values)
            {
                if (value == true)
                {
                    return true;
                }
            }
            return false;
        }

        //关闭窗口完成
        private void Window_Closed(object sender, EventArgs e)
        {
            // Resets the static state so the next window starts with auto-calling off;
            // IsProjectAutoCall tolerates the null left here.
            mIsAutoCall = false;
            mIsAutoAnswer = false;
            mAutoCallTimer = null;
            IsOpenProjectAutoCall.Clear();
            IsOpenProjectAutoCall = null;
            SettingsUI.mAutoCallWindow = null;
        }

        //自动外呼开关
        private void OnOrOff_AutoCall_Click(object sender, RoutedEventArgs e)
        {
            // With no projects loaded, the toggle does nothing else.
            if (mAutoCallProjectBeanCollection == null || mAutoCallProjectBeanCollection.Count <= 0)
                return;
            if (OnOrOff_AutoCall.IsChecked == true)
            {
                Status_type = "open";
                mIsAutoCall = true;
                mAutoCallTimer.Start();
                // While the global switch is on, every project toggle is checked and locked;
                // turning it off unchecks and unlocks them.
                for (int i = 0; i < contentGrid.Children.Count; i++)
                {
                    AutoCallProjectItem projectItem =
                        contentGrid.Children[i] as EvsaNia.Settings.AutoCallProjectItem;
                    ToggleButton Button = projectItem.FindName("OnOrOff_AutoCallButton") as ToggleButton;
                    Button.IsChecked = true;
                    Button.IsEnabled = false;
                }
                // Earlier per-project choices are discarded, so after the global switch is turned
                // off every project flag stays unset until a project toggle is used again.
                IsOpenProjectAutoCall.Clear(); //清掉之前的操作项
            }
            else
            {
                Status_type = "close";
                mIsAutoCall = false;
                mAutoCallTimer.Stop();
                for (int i = 0; i < contentGrid.Children.Count; i++)
                {
                    AutoCallProjectItem projectItem =
                        contentGrid.Children[i] as EvsaNia.Settings.AutoCallProjectItem;
                    ToggleButton Button = projectItem.FindName("OnOrOff_AutoCallButton") as ToggleButton;
                    Button.IsChecked = false;
                    Button.IsEnabled = true;
                }
            }

            // A still-running earlier worker is only asked to cancel. It notices after its request
            // returns and then skips updating the stop flag.
            if (mBackgroundWorker != null && mBackgroundWorker.IsBusy)
            {
                mBackgroundWorker.CancelAsync();
                mBackgroundWorker = null;
            }
            mBackgroundWorker = new BackgroundWorker();
            mBackgroundWorker.WorkerReportsProgress = false;
            mBackgroundWorker.WorkerSupportsCancellation = true;
            mBackgroundWorker.RunWorkerCompleted += mBackgroundWorker_RunWorkerCompleted;
            mBackgroundWorker.DoWork += new DoWorkEventHandler(mBackgroundWorker_DoWork);
            mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a pool thread. A reply of "close" sets the stop flag, any other non-empty reply
        /// clears it, and an empty reply leaves it unchanged.
        /// </summary>
        private void mBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string result = SettingsAPI.getAutoCallStatus(CylanexConfig.getDomainBean().php_restapi, mUserId,
                Status_type);
            if (((BackgroundWorker)sender).CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            if (!string.IsNullOrEmpty(result))
            {
                CylanexConstants.showLog("AutoCall Status, e : " + result);
                if (result == "close")
                {
                    mIsStopAutoCall = true;
                }
                else
                {
                    mIsStopAutoCall = false;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. The field is cleared only when it still holds this worker, since
        /// a newer toggle may already have replaced it.
        /// </summary>
        private void mBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                if (e.Error != null)
                {
                    CylanexConstants.showLog("AutoCall Status failed, ex : " + e.Error.Message);
                }
                worker.Dispose();
                if (mBackgroundWorker == worker)
                {
                    mBackgroundWorker = null;
                }
            }
            catch (Exception err)
            {
            }
        }

        //接听自动外呼电话开关
        private void AutoAnswer_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the answer toggle into the static flag; a null IsChecked counts as off.
            if (OnOrOff_AutoAnswerButton.IsChecked == true)
            {
                mIsAutoAnswer = true;
            }
            else
            {
                mIsAutoAnswer = false;
            }
        }

        //获取自动外呼项目
        private void GetAutoCallButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "GetAutoCallButton_Click...");
            // A reload is refused while any auto-call runs, because it would replace the shown
            // collection and rebuild every item the timer is reconciling against.
            if (mIsAutoCall || IsProjectAutoCall())
            {
                return;
            }
            Thread threadInitView = new Thread(initCallListView);
            threadInitView.IsBackground = true;
            threadInitView.Start();
        }
    }
}
