/*
 * Drives the power-dialer window. On construction it loads the local recordings into the combo box
 * and asks the server for the user's call queue. The queue it shows is read back from the local
 * call-task table. Server requests run on a pool thread through delegate BeginInvoke, and their
 * results are posted back to the UI thread before any control is touched. Dialing starts with the
 * first queued number and puts the chosen recording path into shared CallConstants state. The
 * static mainFrm lets other code refresh the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EvsaNia.Call;
using EvsaNia.SqliteHelpers;
using EvsaNia.user;
using EvsaNia.Utils;
using EvsaNia.Widgets;

namespace EvsaNia
{
    /// <summary>
    /// PowerDialerScreen.xaml 的交互逻辑
    /// </summary>
    public partial class PowerDialerScreen : Window
    {
        /// <summary>
        /// Set by each constructor, so refreshListView always targets the most recently created
        /// window; it stays null until one is built.
        /// </summary>
        public static PowerDialerScreen mainFrm;
        public delegate List<callTask> GetCallTaskListHandler(string server, string userId);
        public List<RecordFileInfo> recordList = new List<RecordFileInfo>();
        private int selectIndex;
        /// <summary>
        /// Reset to zero each time Call is pressed; nothing in this class increments it.
        /// </summary>
        public static int autoCallCount = 0;
        private String TAG;
        public delegate string ObtatinNumberHandler(string server, string userId, int count);
        public PowerDialerScreen()
        {
            this.InitializeComponent();
            mainFrm = this;
            // The record list must be filled before any Call click, because Button_Click indexes
            // recordList with selectIndex.
            getRecordList();
            getCallTaskList();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CallConstants.IS_AUTO_CALL = false;
            CallConstants.CALL_RECORD_FILE_PATH = string.Empty;
            CallConstants.CALL_RECORD_PLAY_ID = -1;
        }

        /// <summary>
        /// Reloads the queue for the current user from the local table, reached through mainFrm so
        /// callers need no window reference.
        /// </summary>
        public static void refreshListView()
        {
            CylanexConstants.showLog("refreshListView...");
            mainFrm.CallTasklist.DataContext = CallTaskDao.getCallTaskListTable(CylanexConfig.getCurrentUserId());
           
        }
        void mouseDown_listen(object sender, RoutedEventArgs e)
        {
            Image button = sender as Image;
            String buttonValue = button.Tag.ToString();
            if (buttonValue.Equals("add"))
            {
                int num;
                if (int.TryParse(numberTextBox.Text.ToString(), out num))
                    numberTextBox.Text = (num + 1).ToString();
            }
            else if (buttonValue.Equals("cut"))
            {
                try
                {
                    // Decrements but clamps at zero, so 0 becomes -1 and is shown as 0; text that
                    // is not an integer throws and is silently ignored, leaving the box unchanged.
                    int num = int.Parse(numberTextBox.Text.ToString()) - 1;
                    numberTextBox.Text = (num < 0 ? 0 : num).ToString();
                }
                catch (Exception)
                {
                }
            }
        }
        void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            String buttonValue = button.Tag.ToString();
            if (buttonValue.Equals("getnumber"))
            {
                // The value in the count box is the number of customers requested from the server.
                int count;
                if (!int.TryParse(numberTextBox.Text.ToString(), out count))
                    return;
                obtainNumberList(count);
            }
            else if (buttonValue.Equals("makecall"))
            {
                autoCallCount = 0;
                // Only the first row of the current queue is dialed; an empty queue makes the
                // click do nothing.
                List<callTask> callTaskList = CallTaskDao.getCallTaskList(CylanexConfig.getCurrentUserId());
                if (callTaskList.Count > 0)
                {
                    PowerDialerCallInfo callInfo = new PowerDialerCallInfo();
                    callInfo.opposite_user_id = callTaskList[0].phone_number;
                    // selectIndex 0 is the no-choice placeholder added in getRecordList, whose
                    // filepath is not assigned there.
                    callInfo.recordurl = recordList[selectIndex].filepath;
                    // ToFileTime expresses the current time as 100-nanosecond ticks since 1601
                    // UTC.
                    callInfo.start_time = DateTime.Now.ToFileTime();
                    CylanexConfig.savePowerDialerCall(callInfo);
                    CallAPI.makeCall(callTaskList[0].phone_number, callTaskList[0].already_call_times);
                    // These shared flags are set after makeCall returns, so readers of
                    // CallConstants then see auto-call mode with the selected recording path.
                    CallConstants.IS_AUTO_CALL = true;
                    CallConstants.CALL_RECORD_FILE_PATH = recordList[selectIndex].filepath;
                    
                }
            }
            else if (buttonValue.Equals("stop"))
            {
                // Stops playback of the stream identified by the shared play id, which
                // Window_Closing resets to -1.
                PJSIPFunc.stopstreamfile(CallConstants.CALL_RECORD_PLAY_ID);
            }
        }


        private void getCallTaskList()
        {
            CylanexConstants.showLog(TAG + "GetCallTaskListHandler...");
            GetCallTaskListHandler handler = new GetCallTaskListHandler(CallAPI.getCallTaskList);
            // Runs on the UI thread; EndInvoke returns the server result or rethrows the worker's
            // exception. The returned list only decides whether to refresh, while the displayed
            // rows come from the local table.
            Action<IAsyncResult> resultFunction = delegate(IAsyncResult asyncresult)
            {
                List<callTask> callTaskList = handler.EndInvoke(asyncresult);
                if (callTaskList != null && callTaskList.Count > 0)
                {
                    CallTasklist.DataContext = CallTaskDao.getCallTaskListTable(CylanexConfig.getCurrentUserId());
                }
            };
            AsyncCallback calllBack = delegate(IAsyncResult asyResult)
            {
                // The callback fires on a thread-pool thread, so access to controls is posted to
                // the dispatcher at Background priority.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
            };

            // Without a domain configuration or a logged-in user, no request is sent and the list
            // stays as it is.
            if (CylanexConfig.getDomainBean() == null || string.IsNullOrEmpty(CylanexConfig.getCurrentUserId()))
            {
                return;
            }
            handler.BeginInvoke(CylanexConfig.getDomainBean().new_php_restapi,
                CylanexConfig.getCurrentUserId(), calllBack, null);
        }

        private void obtainNumberList(int count)
        {
            CylanexConstants.showLog(TAG + "obtainNumberList...");
            ObtatinNumberHandler handler = new ObtatinNumberHandler(CallAPI.obtainCustomer);
            Action<IAsyncResult> resultFunction = delegate(IAsyncResult asyncresult)
            {
                String result = handler.EndInvoke(asyncresult);
                // Only the exact reply "ok" refreshes the list; any other non-empty reply is shown
                // to the user as it is.
                if (!string.IsNullOrEmpty(result) && result.Equals("ok"))
                {
                    CallTasklist.DataContext = CallTaskDao.getCallTaskListTable(CylanexConfig.getCurrentUserId());
                }
                else
                {
                    MessageBoxUI.Show(result);
                }
            };
            AsyncCallback calllBack = delegate(IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultFunction, asyResult);
            };

            if (CylanexConfig.getDomainBean() == null || string.IsNullOrEmpty(CylanexConfig.getCurrentUserId()))
            {
                return;
            }
            handler.BeginInvoke(CylanexConfig.getDomainBean().new_php_restapi,
                CylanexConfig.getCurrentUserId(), count, calllBack, null);
        }
        private void RecordListItem_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "RecordListItem_Click...");
            try
            {
                // With no selection the index is -1, so the Items lookup throws and the exception
                // is logged instead of anything being deleted.
                int index = CallTasklist.SelectedIndex;
                DataRowView myview = (DataRowView)CallTasklist.Items[index];
                DataRow myrow = myview.Row;
                if (myrow == null)
                    return;
                String phonenum = myrow[SQLiteHelperUtils.CallTaskTable.PhoneNumber].ToString();
                // The row is removed locally and the list is redrawn before the server is told to
                // release the customer, so an exception from freeCustomer is only logged.
                CallTaskDao.deleteByPhone(CylanexConfig.getCurrentUserId(), phonenum);
                CallTasklist.DataContext = CallTaskDao.getCallTaskListTable(CylanexConfig.getCurrentUserId());
                CallAPI.freeCustomer(CylanexConfig.getCurrentUserId(), phonenum);
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "RecordListItem_Click failed, ex : " + ex.Message.ToString());
            }

        }

        private void getRecordList()
        {
            // Entry 0 is always a placeholder labelled by the audio_no_choice resource, followed
            // by the WAV files from FileUtils.getWavList.
            RecordFileInfo info = new RecordFileInfo();
            info.filename = App.Current.FindResource("audio_no_choice") as String;
            recordList.Add(info);
            recordList.AddRange(FileUtils.getWavList());
            RecordComoBox.ItemsSource = recordList;
            RecordComoBox.DisplayMemberPath = "filename";
            // Setting SelectedIndex raises ComoBox_SelectionChanged, which sets selectIndex to 0.
            RecordComoBox.SelectedIndex = 0;
        }

        void ComoBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            // Keeps the combo index so Button_Click can read recordList[selectIndex]; it becomes
            // -1 if the selection is cleared.
            selectIndex = combobox.SelectedIndex;
            String buttonValue = combobox.Tag.ToString();
        }


    }
}
