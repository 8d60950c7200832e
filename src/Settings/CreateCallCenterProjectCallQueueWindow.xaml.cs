/*
 * Collects the settings for a new call queue in a call center project and submits them through
 * SettingsAPI.CreateCallQueue. Before submission, the strategy combo-box index is mapped to a
 * strategy string and the record toggle to "1" or "0". After the call succeeds, a listener is
 * called on a new thread with the queue list window, and this window closes. An empty queue name
 * instead shows a tip for one second and submits nothing.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using EvsaNia.Call;
using System.Web.Script.Serialization;

namespace EvsaNia.Settings
{
    /// <summary>
    /// CreateCallCenterProjectCallQueueWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateCallCenterProjectCallQueueWindow : Window
    {
        /// <summary>
        /// User id passed to CreateCallQueue.
        /// </summary>
        private String mUserId;
        private CallCenterProjectBean mCallCenterProjectBean;
        private const string TAG = "[CYLANEX]CallCenterProject:";
        /// <summary>
        /// Rebuilt on every Create click, so no values carry over from an earlier attempt.
        /// </summary>
        private CallCenterProject_CallQueueBean mCallCenterProject_CallQueueBean;
        /// <summary>
        /// Timer that hides the empty-name tip. A new one is created on each rejected click.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mDispatcherTimer = null;

        /// <summary>
        /// Handed back unchanged to the listener after a successful create.
        /// </summary>
        private CallCenterCallQueueListWindow mCallCenterCallQueueListWindow;
        private CreateButton_ClickListener mListener;

        public CreateCallCenterProjectCallQueueWindow(CallCenterCallQueueListWindow CallCenterCallQueueListWindow,String userid, CallCenterProjectBean callCenterProjectBean ,CreateButton_ClickListener listener)
        {
            InitializeComponent();
            this.mUserId = userid;
            mCallCenterProjectBean = callCenterProjectBean;
            this.mCallCenterCallQueueListWindow = CallCenterCallQueueListWindow;
            this.mListener = listener;
        }

        /// <summary>
        /// Mirrors the record toggle and is set by callqueue_RecordButton_Click.
        /// </summary>
        bool Isrecord = false;
        /// <summary>
        /// Strategy combo-box indexes 0 to 7, read by queue_strategyConvert.
        /// </summary>
        const int RING_ALL = 0;
        const int LONGEST_AGENT = 1;
        const int ROUND_ROBIN = 2;
        const int TOP_DOWN = 3;
        const int AGENT_WITH_LEAST_TALL_TIME = 4;
        const int AGENT_WITH_FEWEST_CALLS = 5;
        const int SQEUENTIALLY_BY_AGENT_ORDER = 6;
        const int RANDOM = 7;


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string resId = this.FindResource("CallCenterProject_CreateCallQueue") as string;//创建呼叫队列
            Title = resId;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the static reference CallCenterProjectWindow keeps to this window.
            CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow = null;
        }


        private void MainWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btnBase = sender as Button;
            string tag = btnBase.Tag.ToString();
            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }


        /// <summary>
        /// Maps a strategy index to its string, so 2 gives "round-robin". Any index outside 0 to 7,
        /// including -1 for no selection, gives an empty string.
        /// </summary>
        private string queue_strategyConvert(int queue_strategyComboboxSelectIndex){
            switch (queue_strategyComboboxSelectIndex){
                case RING_ALL:
                    return "ring-all";
                case LONGEST_AGENT:
                    return "longest-idle-agent";
                case ROUND_ROBIN:
                    return "round-robin";
                case TOP_DOWN:
                    return "top-down";
                case AGENT_WITH_LEAST_TALL_TIME:
                    return "agent-with-least-talk-time";
                case AGENT_WITH_FEWEST_CALLS:
                    return "agent-with-fewest-calls";
                case SQEUENTIALLY_BY_AGENT_ORDER:
                    return "sequentially-by-agent-order";
                case RANDOM:
                    return "random";
            }
            return "";
        }
     


        private void callqueue_RecordButton_Click(object sender, RoutedEventArgs e)
        {

            // IsChecked is a nullable bool, and null counts as unchecked.
            if (callqueue_RecordButton.IsChecked == true)
            {
                Isrecord = true;
            }
            else
            {
                Isrecord = false;
            }
        }

        /// <summary>
        /// Turns the flag into the "1" or "0" stored in the bean's record field.
        /// </summary>
        private string recordConvert(bool isrecord) {
            if (isrecord)
            {
                return "1";
            }
            else {
                return "0";
            }
        }


        void timer_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            // The timer stops itself on its first tick, so the tip hides once, one second after it
            // appeared.
            Editmobile_tips.Visibility = Visibility.Hidden;

        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CallCenterProject:CreateButton_Click...");
            mCallCenterProject_CallQueueBean = new CallCenterProject_CallQueueBean();
            // Only the trimmed name is tested, so a blank or whitespace-only name shows the tip.
            String queue_name = queue_nameTextbox.Text.Trim();
            if (String.IsNullOrEmpty(queue_name))
            {
                Editmobile_tips.Visibility = Visibility.Visible;
                mDispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                mDispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
                mDispatcherTimer.Tick += new EventHandler(timer_Tick);
                mDispatcherTimer.Start();
                return;
            }
            else
            {
                // The untrimmed text is stored, and the numeric fields are passed as raw text
                // without parsing.
                mCallCenterProject_CallQueueBean.queue_name = queue_nameTextbox.Text;
                mCallCenterProject_CallQueueBean.queue_strategy = queue_strategyConvert(queue_strategyCombobox.SelectedIndex);
                mCallCenterProject_CallQueueBean.call_ring_timeout = call_ring_timeoutTextbox.Text;
                mCallCenterProject_CallQueueBean.max_wait_users = max_wait_usersTextbox.Text;
                mCallCenterProject_CallQueueBean.max_wait_time = max_wait_timeTextbox.Text;
                mCallCenterProject_CallQueueBean.re_answer_response_time = re_answer_response_timeTextbox.Text;
                mCallCenterProject_CallQueueBean.record = recordConvert(Isrecord);
                // A result of 1 runs the listener on a new thread and closes the window. 2 shows
                // the failure text and closes. 3 keeps the window open, and any other value does
                // nothing.
                int result = SettingsAPI.CreateCallQueue(CylanexConfig.getDomainBean().php_restapi, mUserId, mCallCenterProjectBean, mCallCenterProject_CallQueueBean);
                if (result == 1)
                {
                    Thread t2 = new Thread(this.listener);
                    t2.Start();

                    Close();
                }
                else if (result == 2)
                {
                    String createCallQueueFailed = this.TryFindResource("CallCenterProject_CreateCallQueueFailed") as string;
                    MessageBox.Show(createCallQueueFailed);
                    Close();
                }
                else if (result == 3)
                {
                    return;
                }
                
            }
        }

        /// <summary>
        /// Calls the listener with the queue list window, but only if one was supplied.
        /// </summary>
        private void listener()
        {
            if (this.mListener != null)
            {
                mListener.CreateButton_Click(this.mCallCenterCallQueueListWindow);
            }
        }
        /// <summary>
        /// Callback supplied by the caller, invoked after a queue has been created.
        /// </summary>
        public interface CreateButton_ClickListener
        {
            void CreateButton_Click(CallCenterCallQueueListWindow callCenterCallQueueListWindow);
        }

    }
}
