/*
 * Shows a logged-in user's call records in a list. The records are loaded from the REST service on
 * a background thread, and the window then switches between a loading view, the list and an empty
 * view on the UI thread. Typing in the search box filters the loaded records by the other party's
 * display name on a BackgroundWorker; only the most recently started worker may replace the list's
 * data context, and an empty keyword restores the full list. Double-clicking a record fetches its
 * recording files and shows them in one shared RecordListWindow, which closes together with this
 * window.
 */
using System;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EvsaNia.Call;
using System.Threading;
using EvsaNia.Messages;
using EvsaNia.Contacts;
using System.Diagnostics.Contracts;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using EvsaNia.AudioRecord;
 


namespace EvsaNia.Settings
{
    public partial class CallRecordWindow : Window
    {
        
        /// <summary>
        /// Id of the logged-in user, used both to fetch the call records and to look up the contact
        /// when a head image is clicked.
        /// </summary>
        private string mUserId;//登录用户id
        /// <summary>
        /// Full record list from the server; it stays null until initView has run, and it is what
        /// both the empty-keyword case and the search worker read from.
        /// </summary>
        private List<CallRecordBean> mCallRecordInfolist = null;
        private const string TAG = "[CYLANEX]CallRecord:";
        /// <summary>
        /// Current keyword; the completion handler checks it so that a result arriving after the
        /// box was cleared does not overwrite the full list.
        /// </summary>
        private string mSearchStr = null;
        /// <summary>
        /// Current search worker, replaced for each non-empty keyword; the completion handler
        /// compares its sender with this field to drop results from older workers.
        /// </summary>
        private BackgroundWorker mSearchWorker = null;//搜索线程
        private List<CallRecordBean> mSearchList = null;//搜索的结果

        /// <summary>
        /// Static, so this class keeps one recording-list window reference; it is set to null
        /// whenever that window is closed from here.
        /// </summary>
        public static RecordListWindow mRecordListWindow;//打开录音列表窗口
        /// <summary>
        /// call_id of the record last double-clicked, compared on the next double-click to decide
        /// whether to reuse the open recording window or close it.
        /// </summary>
        private  string mcallIdStr;  

        public CallRecordWindow(string userid)
        {
            InitializeComponent();

            this.mUserId = userid;
             
        }


        /// <summary>
        /// 加载界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The REST call in initView blocks, so it runs off the UI thread to keep the window
            // responsive; as a background thread it does not hold the process open.
            System.Threading.Thread thread = new System.Threading.Thread(initView);
            thread.IsBackground = true;
            thread.Start();
        }

        private void initView()
        {
            mCallRecordInfolist = new List<CallRecordBean>();
            // Replaces the empty list created above with the service result, which may be null;
            // the dispatched code below checks for that.
            mCallRecordInfolist = SettingsAPI.getCallRecordInfoByUrl(CylanexConfig.getDomainBean().restapi, mUserId);

            // Controls may only be touched on the UI thread, so the view switch is queued to the
            // dispatcher.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                string s = this.FindResource("Record_Call") as string;
                this.Title = s;

                this.LoadingView.Visibility = Visibility.Collapsed;

                // A null list and a list with zero records both lead to the empty view.
                if (mCallRecordInfolist != null && mCallRecordInfolist.Count != 0)
                {
                    this.CallRecordList.Visibility = Visibility.Visible;
                    this.CallRecordEmptyView.Visibility = Visibility.Collapsed;
                    this.CallRecordList.DataContext = mCallRecordInfolist;
                }
                else
                { 
                    this.CallRecordList.Visibility = Visibility.Collapsed;
                    this.CallRecordEmptyView.Visibility = Visibility.Visible;
                }
            }));
        }
         

        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the reference kept in SettingsUI so that a new window is created next time,
            // and closes the recording window opened from here.
            SettingsUI.mCallRecordWindow = null;
            if (mRecordListWindow != null)
            {
                mRecordListWindow.Close();
                mRecordListWindow = null;
            }
        }


        //拖动改变窗口位置
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        //关闭或最小化窗口
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Both title-bar buttons share this handler and are told apart by Tag; any other Tag
            // value does nothing.
            String value = button.Tag.ToString();
            if (value == "button_close")
            {
                this.Close();
            }
            else if (value == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// 搜索关键字变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallRecord_SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "CallRecordSearchTextBox_TextChanged...");
            TextBox searchTextBox = sender as TextBox;

            // Non-empty text hides the placeholder label and shows the clear button; empty text
            // restores the localized search placeholder and rebinds the full list.
            if (!String.IsNullOrEmpty(searchTextBox.Text))
            {
                this.CallRecordSearchLabel.Content = "";
                this.CallRecordSearchClear.Visibility = Visibility.Visible;

                Brush angleBrush = new SolidColorBrush(Colors.Black);
                starttoSearch(searchTextBox.Text);

                this.CallRecordSearchGrid.Background = angleBrush;//设置背景颜色
                // The search box background is drawn at 0.5 opacity while a keyword is typed and
                // at 0.3 when the box is empty.
                this.CallRecordSearchGrid.Opacity = 0.5;//设置透明度
            }
            else
            {
                string s = this.FindResource("search") as string;
                this.CallRecordSearchLabel.Content = s;

                this.CallRecordSearchClear.Visibility = Visibility.Collapsed;

                Brush angleBrush = new SolidColorBrush(Colors.Black);
                starttoSearch("");

                this.CallRecordSearchGrid.Background = angleBrush;//设置背景颜色
                this.CallRecordSearchGrid.Opacity = 0.3;//设置透明度
            }
        }

        /// <summary>
        /// 搜索关键字清除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallRecord_SearchClear_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "CallRecordSearchClear_Click...");
            // Setting Text to empty also raises TextChanged, which resets the placeholder and
            // calls starttoSearch("") as well.
            this.CallRecordSearchTextBox.Text = "";
            this.mSearchStr = "";
            starttoSearch("");
        }

        /// <summary>
        /// 开始搜索
        /// </summary>
        /// <param name="search"></param>
        private void starttoSearch(string search)
        {
            CylanexConstants.showLog(TAG + "startToSearchCallRecord...search = " + search);
            mSearchStr = search;
            // An empty keyword needs no worker: the full list is rebound directly here on the UI
            // thread.
            if (string.IsNullOrEmpty(mSearchStr))
            {
                if (mCallRecordInfolist == null || mCallRecordInfolist.Count == 0)
                {
                    this.CallRecordEmptyView.Visibility = Visibility.Visible;
                    this.CallRecordList.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.CallRecordEmptyView.Visibility = Visibility.Collapsed;
                    this.CallRecordList.Visibility = Visibility.Visible;
                }

                this.CallRecordList.DataContext = mCallRecordInfolist;
            }
            else
            {
                // A running worker is only asked to cancel; its completion still arrives later,
                // but since it no longer equals mSearchWorker the completion handler disposes it
                // and ignores its result.
                if (mSearchWorker != null && mSearchWorker.IsBusy)
                {
                    mSearchWorker.CancelAsync();
                    mSearchWorker = null;
                }

                mSearchWorker = new System.ComponentModel.BackgroundWorker();
                mSearchWorker.WorkerReportsProgress = false;
                mSearchWorker.WorkerSupportsCancellation = true;
                mSearchWorker.RunWorkerCompleted += CallRecordSearchWorker_RunWorkerCompleted;
                mSearchWorker.DoWork += CallRecordSearchWorker_DoWork;
                // The keyword is passed as the argument, so the worker filters with the value it
                // started with, not with later changes of mSearchStr.
                mSearchWorker.RunWorkerAsync(mSearchStr);
            }
        }
        /// <summary>
        /// 线程搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallRecordSearchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            CylanexConstants.showLog(TAG + "CallRecordSearchWorker_DoWork...");
            BackgroundWorker worker = sender as BackgroundWorker;
            // Keyword and name are both upper-cased, which makes the substring match
            // case-insensitive: the keyword "li" matches both "Li Na" and "WILLIAM".
            string search = ((string)e.Argument).ToUpper();
            List<CallRecordBean> resultList = new List<CallRecordBean>();
            // If the records have not loaded yet, the source is null and the result is an empty
            // list.
            List<CallRecordBean> sourceList = mCallRecordInfolist;
            if (sourceList != null)
            {
                foreach (CallRecordBean Information in sourceList)
                {
                    // Checked before each record so that a superseded search stops early; its
                    // result is then marked cancelled and is never shown.
                    if (worker != null && worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (Information != null && Information.opposite_display_name != null && Information.opposite_display_name.ToUpper().Contains(search))
                    {
                        resultList.Add(Information);
                    }
                }
            }
            e.Result = resultList;
        }


        private void CallRecordSearchWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "CallRecordSearchWorker_RunWorkerCompleted...");
            // A result from a worker that was replaced is disposed of and left out of the list.
            if (sender != mSearchWorker)
            {
                ((BackgroundWorker)sender).Dispose();
                return;
            }
            if (e.Error == null && !e.Cancelled)
            {
                // If the keyword was cleared while this worker ran, the full list bound by
                // starttoSearch stays in place.
                if (!string.IsNullOrEmpty(mSearchStr))
                {
                    mSearchList = e.Result as List<CallRecordBean>;
                    this.CallRecordList.DataContext = mSearchList;
                }
            }
            else if (e.Error != null)
            {
                CylanexConstants.showLog(TAG + "CallRecordSearchWorker failed :" + e.Error.Message);
            }
            mSearchWorker.Dispose();
            mSearchWorker = null;
        }

        /// <summary>
        /// 弹出通话录音文件弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        int IshitCount = 0;   //判断打开通话录音列表的次数
        /// <summary>
        /// IshitCount counts double-clicks over the window's life. For example, the first
        /// double-click on call A opens a window with A's files. A second double-click on A takes
        /// the same-id branch, restores or focuses that window and returns. A following
        /// double-click on call B closes it, stores B and opens a new window with B's files.
        /// </summary>
        private void CallRecordList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                CylanexConstants.showLog(TAG + "CallRecordMouseDouble_Click...");
                object userInfo = this.CallRecordList.SelectedItem;
                CallRecordBean callRecordBean = userInfo as CallRecordBean;
                // SelectedItem is not a record when the double-click lands outside any item, so
                // nothing opens.
                if (callRecordBean == null)
                {
                    return;
                }

                //调用录音列表列表
                if (++IshitCount > 1)
                {
                    if (mcallIdStr == callRecordBean.call_id)
                    {
                        List<RecordBean> recordlist = null;
                        recordlist = new List<RecordBean>();
                        recordlist = CallControlAPI.getRecordInfo(CylanexConfig.getDomainBean().restapi, callRecordBean.call_id);
                        if (mRecordListWindow == null)
                        {
                            mRecordListWindow = new RecordListWindow(recordlist);
                            mRecordListWindow.Show();
                        }
                        else
                        {
                            // An existing window keeps the recordings it was created with; it is
                            // only restored if minimized, otherwise focused.
                            if (mRecordListWindow.WindowState == WindowState.Minimized)
                            {
                                mRecordListWindow.WindowState = WindowState.Normal;
                            }
                            else
                            {
                                mRecordListWindow.Focus();
                            }
                        }
                        return;
                    }
                    else
                    {

                        if (mRecordListWindow != null)
                        {
                            mRecordListWindow.Close();
                            mRecordListWindow = null;
                        }
                    }

                }
                // Remembers the call so that the next double-click can be compared against it.
                mcallIdStr = callRecordBean.call_id;

                List<RecordBean> recordlists = null;
                recordlists = new List<RecordBean>();
                recordlists = CallControlAPI.getRecordInfo(CylanexConfig.getDomainBean().restapi, callRecordBean.call_id);
                if (mRecordListWindow == null)
                {
                    mRecordListWindow = new RecordListWindow(recordlists);
                    mRecordListWindow.Show();
                }
                else
                {
                    if (mRecordListWindow.WindowState == WindowState.Minimized)
                    {
                        mRecordListWindow.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        mRecordListWindow.Focus();
                    }
                }
            }
            catch (Exception err)
            {
                // Failures from the REST call or from creating the window are only logged, so the
                // double-click then shows nothing.
                CylanexConstants.showLog("CallRecordMouseDouble_Click failed :" + err.Message.ToString());
            }
        }


        /// <summary>
        /// 头像点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallRecordHeadimage_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "CallRecordHeadImage_Click...");
            // The button sits inside the item template, so ContainerFromElement walks up to its
            // ListBoxItem to reach the record it belongs to.
            object userInfo = ((ListBoxItem)CallRecordList.ContainerFromElement((Button)sender)).Content;
            CallRecordBean callRecordBean = userInfo as CallRecordBean;
            if (callRecordBean == null)
            {
                return;
            }

            string touser = callRecordBean.to_user;

            // Looks up to_user among the logged-in user's company contacts; when there is no
            // match, no contact view is shown.
            CompanyUser contactUser = ContactsDAO.getCompanyUserByUserId(mUserId, touser);
            if (contactUser != null)
            {
                CylanexConfig.showContactInfoView(contactUser.contact_id);
            }
        }
    }
}
