using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Settings
{
    /// <summary>
    /// Shows one queue of a call-centre project with its members and saves changes to it.
    /// </summary>
    public partial class CallCenterProjectCallQueueWindow : Window
    {
        private const string TAG = "[CYLANEX]CallCenterProject:";

        private string mUserId;
        private CallCenterProject_CallQueueBean mCallQueueBean;
        private CallCenterProjectBean mCallCenterProjectBean;
        private CallCenterCallQueueListWindow mCallCenterCallQueueListWindow;
        private EditButton_ClickListener mListener;

        public interface EditButton_ClickListener
        {
            void EditButton_Click(CallCenterCallQueueListWindow callCenterCallQueueListWindow);
        }

        public CallCenterProjectCallQueueWindow(CallCenterCallQueueListWindow callCenterCallQueueListWindow, string userid,
            CallCenterProject_CallQueueBean callQueueBean, CallCenterProjectBean callCenterProjectBean, EditButton_ClickListener listener)
        {
            InitializeComponent();
            mCallCenterCallQueueListWindow = callCenterCallQueueListWindow;
            mUserId = userid;
            mCallQueueBean = callQueueBean;
            mCallCenterProjectBean = callCenterProjectBean;
            mListener = listener;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            queue_nameTextbox.Text = mCallQueueBean.queue_name;
            foreach (ComboBoxItem item in queue_strategyCombobox.Items)
            {
                if ((string)item.Tag == mCallQueueBean.queue_strategy)
                {
                    queue_strategyCombobox.SelectedItem = item;
                }
            }
            call_ring_timeoutTextbox.Text = mCallQueueBean.call_ring_timeout;
            max_wait_usersTextbox.Text = mCallQueueBean.max_wait_users;
            max_wait_timeTextbox.Text = mCallQueueBean.max_wait_time;
            re_answer_response_timeTextbox.Text = mCallQueueBean.re_answer_response_time;
            callqueue_RecordButton.IsChecked = mCallQueueBean.record == "1";

            Thread t = new Thread(loadMembers);
            t.IsBackground = true;
            t.Start();
        }

        private void loadMembers()
        {
            ObservableCollection<CallCenterProject_CallQueueMembBean> members = SettingsAPI.getQueueMembers(CylanexConfig.getDomainBean().php_restapi, mUserId, mCallQueueBean);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                QueueMembersList.ItemsSource = members;
            }));
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "SaveButton_Click...");
            if (String.IsNullOrEmpty(queue_nameTextbox.Text.Trim()))
            {
                return;
            }
            CallCenterProject_CallQueueBean bean = new CallCenterProject_CallQueueBean();
            bean.project_id = mCallQueueBean.project_id;
            bean.queue_id = mCallQueueBean.queue_id;
            bean.queue_name = queue_nameTextbox.Text;
            bean.queue_strategy = (string)((ComboBoxItem)queue_strategyCombobox.SelectedItem).Tag;
            bean.call_ring_timeout = call_ring_timeoutTextbox.Text;
            bean.max_wait_users = max_wait_usersTextbox.Text;
            bean.max_wait_time = max_wait_timeTextbox.Text;
            bean.re_answer_response_time = re_answer_response_timeTextbox.Text;
            bean.record = callqueue_RecordButton.IsChecked == true ? "1" : "0";

            int result = SettingsAPI.UpdateCallQueue(CylanexConfig.getDomainBean().php_restapi, mUserId, bean);
            if (result == 1)
            {
                Thread t = new Thread(listener);
                t.Start();
                Close();
            }
            else
            {
                string failed = this.TryFindResource("CallCenterProject_UpdateCallQueueFailed") as string;
                MessageBox.Show(failed);
            }
        }

        private void listener()
        {
            if (mListener != null)
            {
                mListener.EditButton_Click(mCallCenterCallQueueListWindow);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CallCenterProjectWindow.mCallCenterProjectCallQueueWindow = null;
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as Button).Tag.ToString();
            if (tag == "button_close")
            {
                Close();
            }
            else if (tag == "button_min")
            {
                WindowState = WindowState.Minimized;
            }
        }
    }
}
