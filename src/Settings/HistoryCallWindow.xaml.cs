/*
 * Shows one user's call history as a DataTable from MessageDAO bound to HistoryListBox, with
 * HistoryEmptyView shown whenever the table is null or has no rows. A WndProc handler answers
 * WM_NCHITTEST so that corners and edges act as resize borders. Other handlers drag the window,
 * close or minimize it, open a conversation or contact, delete rows and reload. Each non-empty
 * search text starts its own BackgroundWorker. A result is shown only if its text still equals
 * mSearchtext, so late results from older searches are dropped.
 */
using EvsaNia.Contacts;
using EvsaNia.Messages;
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using System.Data;
using EvsaNia.SqliteHelpers;
using System.Windows.Controls;

namespace EvsaNia.Settings
{
    /// <summary>
    /// HistoryCallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryCallWindow : Window
    {
        #region 窗口四个角的鼠标样式
        /// <summary>
        /// Return codes for WM_NCHITTEST as Win32 defines them; some names are aliases that share a
        /// value, such as HTSIZE and HTGROWBOX both being 4.
        /// </summary>
        public enum HitTest
        {
            HTERROR = -2,
            HTTRANSPARENT = -1,
            HTNOWHERE = 0,
            HTCLIENT = 1,//窗体内
            HTCAPTION = 2,//标题栏
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            HTSIZE = 4,
            HTMENU = 5,
            HTHSCROLL = 6,
            HTVSCROLL = 7,
            HTMINBUTTON = 8,
            HTMAXBUTTON = 9,//最大化/还原按钮区域上
            HTLEFT = 10,//左边界
            HTRIGHT = 11,//右边界
            HTTOP = 12,//上边界
            HTTOPLEFT = 13,//左上角
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,//下边界
            HTBOTTOMLEFT = 16,//左下角
            HTBOTTOMRIGHT = 17,
            HTBORDER = 18,
            HTREDUCE = HTMINBUTTON,
            HTZOOM= HTMAXBUTTON ,
            HTSIZEFIRST = HTLEFT,
            HTSIZELAST = HTBOTTOMRIGHT,
            HTOBJECT = 19,
            HTCLOSE = 20,
            HTHELP = 21,
        }
        /// <summary>
        /// Win32 message asking which part of the window lies under the cursor.
        /// </summary>
        const int WM_NCHITTEST = 0x0084;
        //虚拟一个鼠标点
        System.Windows.Point mousePoint = new System.Windows.Point();
        //判断鼠标点是否与边界接近的宽度,使鼠标移动到边界时看起来像窗口的边界
        //如果agWidth越大，mousePoint的y-this.Top的值要大于agWidth的机会越小，
        //就不容易符合鼠标样式设置的条件，改变鼠标样式的机会就越小
        readonly int agWidth = 12;
        //边界的厚度
        //如果bThickness的值大于agWidth的值，那么可能就会误判断，使鼠标样式看起来
        //不是那么自然，建议bThickness的值要小于agWidth的值
        readonly int bThickness = 4;
        /// <summary>
        /// 重写Window的WndProc方法
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_NCHITTEST is examined; every other message falls through to return zero and
            // leaves handled as it came in.
            switch (msg)
            {
                case WM_NCHITTEST:
                    //先将Lparam参数转换为Point值，lParam.ToInt32()的低16位为x坐标，高16位是y坐标
                    this.mousePoint.X = (lParam.ToInt32() & 0xffff);
                    this.mousePoint.Y = (lParam.ToInt32() >> 16);
                    // Set before the tests so each resize answer is marked handled; only the final
                    // branch clears it again.
                    handled = true;
                    // Corners are tested first using the wider agWidth zone (12) and edges
                    // afterwards using bThickness (4). For example, with Left 100, Top 50,
                    // ActualWidth 400 and ActualHeight 300, point (103, 200) fails every corner
                    // test because it is 150 from the top and bottom edges, then gives HTLEFT
                    // since 103 - 100 = 3 <= 4.
                    if (this.mousePoint.Y - this.Top <= agWidth && this.mousePoint.X - this.Left <= agWidth)
                    {
                        return (IntPtr)HitTest.HTTOPLEFT;
                    }
                    else if (this.ActualHeight + this.Top - this.mousePoint.Y <= agWidth && this.mousePoint.X - this.Left <= agWidth)
                    {
                        return (IntPtr)HitTest.HTBOTTOMLEFT;
                    }
                    else if (this.mousePoint.Y - this.Top <= agWidth && this.ActualWidth + this.Left - this.mousePoint.X <= agWidth)
                    {
                        return (IntPtr)HitTest.HTTOPRIGHT;
                    }
                    else if (this.ActualWidth + this.Left - this.mousePoint.X <= agWidth && this.ActualHeight + this.Top - this.mousePoint.Y <= agWidth)
                    {
                        return (IntPtr)HitTest.HTBOTTOMRIGHT;
                    }
                    else if (this.mousePoint.X - this.Left <= bThickness)
                    {
                        return (IntPtr)HitTest.HTLEFT;
                    }
                    else if (this.ActualWidth + this.Left - this.mousePoint.X <= bThickness)
                    {
                        return (IntPtr)HitTest.HTRIGHT;
                    }
                    else if (this.mousePoint.Y - this.Top <= bThickness)
                    {
                        return (IntPtr)HitTest.HTTOP;
                    }
                    else if (this.ActualHeight + this.Top - this.mousePoint.Y <= bThickness)
                    {
                        return (IntPtr)HitTest.HTBOTTOM;
                    }
                    else
                    {
                        // Clearing handled means the WPF hook ignores the HTCAPTION value and the
                        // message goes on to default processing.
                        handled = false;
                        return (IntPtr)HitTest.HTCAPTION;
                    }
            }
            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Prefix for this window's log lines.
        /// </summary>
        private const string TAG = "[CYLANEX]History:";
        /// <summary>
        /// User id passed to every MessageDAO and ContactsDAO call, choosing whose history is read
        /// or deleted.
        /// </summary>
        private string mUserid = null;

        /// <summary>
        /// Last full unfiltered history; an empty search text restores this table to the list.
        /// </summary>
        private DataTable mHistoryData = null;
        public HistoryCallWindow(string muserid)
        {
            this.InitializeComponent();
            mUserid = muserid;
            // Runs after InitializeComponent because it uses named elements that
            // InitializeComponent creates.
            this.initHistory();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 初始化通话记录列表
        /// </summary>
        private void initHistory()
        {
            CylanexConstants.showLog(TAG + "initHistory...");
            //设置界面标题
            string about = this.FindResource("HistoryCall") as string;
            this.Title = about;

            // The empty view is collapsed only for a non-null table with at least one row;
            // otherwise it is made visible.
            mHistoryData = MessageDAO.getCallMessageContentDataTable(mUserid);

            //无消息显示Textbox
            if (mHistoryData != null && mHistoryData.Rows != null && mHistoryData.Rows.Count > 0)
            {
                HistoryEmptyView.Visibility = Visibility.Collapsed;
            }
            else
            {
                HistoryEmptyView.Visibility = Visibility.Visible;
            }
            // Binding goes through DataContext, so replacing the table here replaces the whole
            // list.
            this.HistoryListBox.DataContext = mHistoryData;
        }
        /// <summary>
        /// 更新通话记录列表
        /// </summary>
        private void updateHistory()
        {
            CylanexConstants.showLog(TAG + "updateHistory...");
            // Reloads from the database and rebinds; callers use it after deletions and on
            // activation, and it always shows the full history even while a search is active.
            mHistoryData = MessageDAO.getCallMessageContentDataTable(mUserid);

            //无消息显示Textbox
            if (mHistoryData != null && mHistoryData.Rows != null && mHistoryData.Rows.Count > 0)
            {
                HistoryEmptyView.Visibility = Visibility.Collapsed;
            }
            else
            {
                HistoryEmptyView.Visibility = Visibility.Visible;
            }
            this.HistoryListBox.DataContext = mHistoryData;
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button mButton = sender as Button;
            // Tag selects the action, "button_close" or "button_min"; other tags do nothing.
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

        /// <summary>
        /// 双击消息列表业务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistoryListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog(TAG + "HistoryListBox_MouseDoubleClick...");
            try
            {
                object selectT = HistoryListBox.SelectedItem;
                if (selectT == null)
                {
                    return;
                }

                // Any exception in this block, such as a failed cast or a missing column, is
                // swallowed by the empty catch.
                DataRowView selectRowV = (DataRowView)selectT;
                DataRow dr = selectRowV.Row;
                if (dr == null)
                {
                    return;
                }
                // The opposite party's id from the selected row picks the conversation shown by
                // CylanexConfig.showMessageView.
                string museridF = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID].ToString();
                if (museridF != null)
                {
                    CylanexConfig.showMessageView(museridF);
                    return;
                }

            }
            catch
            {

            }
        }
        /// <summary>
        /// 列表右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistoryCallitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mButton = sender as MenuItem;
                if (mButton.Name.Equals("HistoryCallDelete"))
                {
                    //如果没有选中，那么就返回
                    if (HistoryListBox.SelectedItems.Count <= 0)
                    {
                        return;
                    }
                    //遍历所有的选中项
                    foreach (DataRowView selectRowV in HistoryListBox.SelectedItems)
                    {
                        //使用 row["property"]取出相应的数据
                        DataRow dr = selectRowV.Row;
                        int aid = int.Parse(dr[SQLiteHelperUtils.ID].ToString());
                        MessageDAO.removeMessageItem(mUserid, aid);
                    }
                    this.updateHistory();
                }
                else if (mButton.Name.Equals("HistoryCallDeleteAll"))
                {
                    // Deletes all of this user's call messages at once, then reloads.
                    MessageDAO.removeCallMessages(mUserid);
                    this.updateHistory();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("HistoryCallitem_Click failed : " + ex.Message.ToString());
            }
        }
        private void HistoryImageHead_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "History:HistoryHeadImage_Click...");
            // ContainerFromElement finds the ListBoxItem holding the clicked head button, so the
            // row used is the clicked one, not necessarily SelectedItem.
            object selectT = ((System.Windows.Controls.ListBoxItem)HistoryListBox.ContainerFromElement((Button)sender)).Content;
            DataRowView selectRowV = selectT as DataRowView;
            if (selectRowV == null)
            {
                return;
            }
            DataRow dr = selectRowV.Row;
            string museridF = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID].ToString();
            // The contact info view opens only when a company user exists for that opposite id.
            EvsaNia.Contacts.CompanyUser cuser = ContactsDAO.getCompanyUserByUserId(mUserid, museridF);
            if (cuser != null)
            {
                CylanexConfig.showContactInfoView(cuser.contact_id);
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        #region 历史纪录查询

        /// <summary>
        /// 查询文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistorySearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "HistorySearchTextBox_TextChanged...");
            TextBox mTextBox = sender as TextBox;
            // A non-empty text hides the placeholder label, shows the clear button and starts a
            // search at opacity 0.5. An empty text restores the "search" placeholder, hides the
            // clear button and restores the full list at opacity 0.3.
            if (!string.IsNullOrEmpty(mTextBox.Text))
            {
                this.HistorySearchLabel.Content = "";
                this.HistorySearchClear.Visibility = Visibility.Visible;
                Brush searchGridColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
                this.starttoSearchHistory(mTextBox.Text);

                this.HistorySearchGrid.Background = searchGridColor;
                this.HistorySearchGrid.Opacity = 0.5;
            }
            else
            {
                //获取Resource中的字符
                string searchstring = this.FindResource("search") as string;
                this.HistorySearchLabel.Content = searchstring;

                this.HistorySearchClear.Visibility = Visibility.Collapsed;
                Brush searchGridColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
                this.starttoSearchHistory("");
                this.HistorySearchGrid.Background = searchGridColor;
                this.HistorySearchGrid.Opacity = 0.3;
            }
        }
        /// <summary>
        /// Text of the newest search; a completed search is applied only when its text equals this,
        /// and it is reset to "" after applying, on clearing and on an empty search.
        /// </summary>
        private string mSearchtext = null;
        /// <summary>
        /// 开始查询
        /// </summary>
        /// <param name="search"></param>
        private void starttoSearchHistory(string search)
        {
            CylanexConstants.showLog(TAG + "startToSearchHistory...");
            mSearchtext = search;
            // An empty search runs synchronously and rebinds mHistoryData; because mSearchtext is
            // now empty, any worker still running for a non-empty text will have its result
            // dropped.
            if (string.IsNullOrEmpty(search))
            {
                //无消息显示Textbox
                if (mHistoryData != null && mHistoryData.Rows != null && mHistoryData.Rows.Count > 0)
                {
                    HistoryEmptyView.Visibility = Visibility.Collapsed;
                }
                else
                {
                    HistoryEmptyView.Visibility = Visibility.Visible;
                    HistoryEmptyTextBlock.Text = this.TryFindResource("listbox_empty") as string;
                }
                this.HistoryListBox.DataContext = mHistoryData != null ? mHistoryData : null;
            }
            else
            {
                //启动线程去查询
                BackgroundWorker historySearchWorker = new BackgroundWorker();
                historySearchWorker.WorkerReportsProgress = false;
                historySearchWorker.WorkerSupportsCancellation = true;
                historySearchWorker.RunWorkerCompleted += historySearchWorker_RunWorkerCompleted;
                historySearchWorker.DoWork += historySearchWorker_DoWork;
                historySearchWorker.RunWorkerAsync(search);
            }
        }
        private DataTable mHistorySearchDataTable = null;
        /// <summary>
        /// 查询完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void historySearchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "historySearchWorker_RunWorkerCompleted...");
            // Reading e.Result throws when e.Error is set, so a failed search yields null and is
            // ignored.
            Tuple<string, DataTable> result = e.Error == null ? e.Result as Tuple<string, DataTable> : null;
            if (result == null || result.Item1 != this.mSearchtext)
            {
                return;
            }
            mHistorySearchDataTable = result.Item2;
            this.HistoryListBox.DataContext = mHistorySearchDataTable;

            //无消息显示Textbox
            if (mHistorySearchDataTable != null && mHistorySearchDataTable.Rows.Count > 0 && mHistorySearchDataTable.Rows != null)
            {
                HistoryEmptyView.Visibility = Visibility.Collapsed;
            }
            else
            {
                HistoryEmptyView.Visibility = Visibility.Visible;

                HistoryEmptyTextBlock.Text = this.TryFindResource("no_result_found") as string;
            }
            // Reset after applying, so a second completion carrying the same text is also dropped.
            this.mSearchtext = "";
        }
        /// <summary>
        /// 查询中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void historySearchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            CylanexConstants.showLog(TAG + "HistorySearchWorker_DoWork...");

            string search = e.Argument as string;
            // Runs off the UI thread and touches no controls; the search text travels with the
            // table so completion can compare it with mSearchtext.
            e.Result = new Tuple<string, DataTable>(search, MessageDAO.SearchHistory(mUserid, search));
        }

        //清除历史纪录查询
        private void HistorySearchClear_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "HistorySearchClear_Click...");
            this.HistorySearchTextBox.Text = "";
            // Resetting mSearchtext makes any search still running discard its result.
            this.mSearchtext = "";
        }

        #endregion 历史纪录查询

        private void Window_Activated(object sender, EventArgs e)
        {
            CylanexConstants.showLog(TAG + "Window_Activated...");
            // Reloads the full list and, when the box still holds text, reruns the search so the
            // filtered view reflects the reloaded data.
            this.updateHistory();
            if (!string.IsNullOrEmpty(this.HistorySearchTextBox.Text))
            {
                this.starttoSearchHistory(this.HistorySearchTextBox.Text);
            }
        }


        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Clears the SettingsUI reference so it no longer points at this closing window.
            SettingsUI.mHistoryCallWindow = null;
        }
    }
}
