/*
 * Edits one call queue entry's status and its force_acfp switch ("1" on, "0" off), then sends the
 * change to the server in the background. The window edits the caller's CallQueueBean in place. It
 * remembers the starting status and switch state so that a failed save, or closing without saving,
 * can put them back. Saving runs SettingsAPI.UpdateCallQueueStatus through an asynchronous
 * delegate, and the dispatcher hands the result code back to the UI thread, which keeps, rolls
 * back or reports the change. Turning the switch on with no transfer phone offers the contact
 * editor, and a nested listener applies its outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvsaNia.user;
using System.Windows.Threading;

namespace EvsaNia.Settings
{
    /// <summary>
    /// CallQueueEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallQueueEditWindow : Window
    {

        /// <summary>
        /// Public so the nested listener can read it through the window passed to it.
        /// </summary>
        public string mUserId;
        /// <summary>
        /// This is the same object that the queue list shows, so every assignment here changes the
        /// list entry straight away, even before any save.
        /// </summary>
        public CallQueueBean mCallQueueBean;
        private const string TAG = "[CYLANEX]CallQueue:";
        private const string FORCE_ACFP_OFF = "0";
        private const string FORCE_ACFP_ON = "1";

        /// <summary>
        /// Status as loaded; written back to the bean when the server rejects the update.
        /// </summary>
        private string Start_Status;
        /// <summary>
        /// Switch state as loaded; restored into force_acfp on any non-success result and on
        /// closing without a save.
        /// </summary>
        private bool Start_CallQueueTransferButton = false;
        /// <summary>
        /// Set only when the server answers SUCCESS; Window_Closing reads it to decide whether to
        /// roll back force_acfp.
        /// </summary>
        private bool Saved_CallQueue = false;
        /// <summary>
        /// An empty value means no transfer phone is known, which makes switching on prompt for
        /// one; the listener refreshes it after editing.
        /// </summary>
        public string acfp_phone = string.Empty;

        public CallQueueEditWindow(CallQueueBean callQueueBean, string userid)
        {
            InitializeComponent();
            this.mUserId = userid;
            this.mCallQueueBean = callQueueBean;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            initView();
        }

        private void initView()
        {
            // With no user or no phone, phonetext keeps its XAML text and acfp_phone stays empty.
            UserInfo mUserInfo = UserDAO.getUserInfoByUserId(mUserId);
            if (mUserInfo != null&&!string.IsNullOrEmpty(mUserInfo.acfp_phone))
            {
                phonetext.Text = mUserInfo.acfp_phone;
                this.acfp_phone = mUserInfo.acfp_phone;
            }
            // Title
            string title = FindResource("CallQueueStatus_Edit") as string;
            this.Title = title;

            //转移等候电话开关状态  
            if (mCallQueueBean.force_acfp.Equals(FORCE_ACFP_OFF))
            {
                OnOrOff_CallQueueTransferButton.IsChecked = false;
                Start_CallQueueTransferButton = false;
            }
            else
            {
                OnOrOff_CallQueueTransferButton.IsChecked = true;
                Start_CallQueueTransferButton = true;
                Logged_OutRadioButton.IsEnabled = false;
                On_BreakRadioButton.IsEnabled = false;
                Available_On_DemandRadioButton.IsEnabled = false;
            }

            //技能组的状态
            string status = mCallQueueBean.status;
            Start_Status = status;
            // The status must match one of these four strings exactly; any other value leaves no
            // radio button checked, and saving then leaves status unchanged.
            if (status.Equals("Logged Out"))
            {
                Logged_OutRadioButton.IsChecked = true;
            }
            else if (status.Equals("Available"))
            {
                AvailableRadioButton.IsChecked = true;
            }
            else if(status.Equals("On Break"))
            {
                On_BreakRadioButton.IsChecked = true;
            }
            else if (status.Equals("Available (On Demand)"))
            {
                Available_On_DemandRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only force_acfp needs restoring here, because status is written only by saving and
            // the failure branches there restore it.
            if (!Saved_CallQueue && mCallQueueBean != null)
            {
                mCallQueueBean.force_acfp = Start_CallQueueTransferButton ? FORCE_ACFP_ON : FORCE_ACFP_OFF;
            }
            // Clears the shared slot so that the next edit click creates a new window instead of
            // focusing this closed one.
            CallQueueWindow.mCallQueueEditWindow = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The Tag string selects the action; Close runs Window_Closing with its rollback.
            string tag = btn.Tag.ToString();
            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging with the left button pressed moves the window.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // These are the same four strings initView reads; if no button is checked, status
                // keeps its current value.
                if (Logged_OutRadioButton.IsChecked == true)
                {
                    mCallQueueBean.status = "Logged Out";
                }
                else if (AvailableRadioButton.IsChecked == true)
                {
                    mCallQueueBean.status = "Available";
                }
                else if (On_BreakRadioButton.IsChecked == true)
                {
                    mCallQueueBean.status = "On Break";
                }
                else if (Available_On_DemandRadioButton.IsChecked == true)
                {
                    mCallQueueBean.status = "Available (On Demand)";
                }

                // Wrapping the static API call in a delegate lets BeginInvoke run it off the UI
                // thread.
                UpdateCallQueueStatusHandle handler = new UpdateCallQueueStatusHandle(SettingsAPI.UpdateCallQueueStatus);
                Action<IAsyncResult> resultFunction = (IAsyncResult asyncresult) =>
                {
                    // Runs on the UI thread via the dispatcher; EndInvoke returns the API's result
                    // code.
                    int r = handler.EndInvoke(asyncresult);
                    if (r == SettingsAPI.SUCCESS)
                    {
                        // Marking it saved before Close stops Window_Closing from undoing the new
                        // force_acfp.
                        Saved_CallQueue = true;
                        Close();
                    }
                    else if (r == SettingsAPI.NOTTRANSFER_PHONE)
                    {
                        // Rejected for lack of a transfer phone: both fields go back to their
                        // loaded values and the window closes without a message.
                        if (Start_CallQueueTransferButton)
                        {
                            mCallQueueBean.force_acfp = "1";
                        }
                        else
                        {
                            mCallQueueBean.force_acfp = "0";
                        }
                       mCallQueueBean.status = Start_Status;
                       Close();
                    }
                    else if (r == SettingsAPI.STATUS_NOT_ONLINE)
                    {
                        // Not online: same rollback, but the window stays open after the message.
                        // TryFindResource returns null instead of throwing if the text is missing.
                        if (Start_CallQueueTransferButton)
                        {
                            mCallQueueBean.force_acfp = "1";
                        }
                        else
                        {
                            mCallQueueBean.force_acfp = "0";
                        }
                        mCallQueueBean.status = Start_Status;
                        string UpdateFailStr = TryFindResource("UpdateCallQueue_Status_Not_Line") as string;
                        System.Windows.MessageBox.Show(UpdateFailStr);
                    }
                    else
                    {
                        // Any other code: roll back, show the failure text, and close once it is
                        // acknowledged with OK.
                        if (Start_CallQueueTransferButton)
                        {
                            mCallQueueBean.force_acfp = "1";
                        }
                        else
                        {
                            mCallQueueBean.force_acfp = "0";
                        }
                        mCallQueueBean.status = Start_Status;
                        string UpdateFailStr = FindResource("UpdateCallQueueStatus_Failed") as string;
                        MessageBoxResult mr = System.Windows.MessageBox.Show(UpdateFailStr, "", MessageBoxButton.OK);
                        if (mr == MessageBoxResult.OK)
                        {
                            Close();
                        }
                    }
                };
                // The completion callback fires on a worker thread, so it only queues
                // resultFunction on the dispatcher at Background priority, because that code
                // touches controls and Close.
                AsyncCallback updateCallQueueStatusCallBack = delegate(IAsyncResult asyResult)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
                };
                // The bean passed in already holds the new status and force_acfp chosen above.
                handler.BeginInvoke(mUserId, mCallQueueBean, CylanexConfig.getDomainBean().php_restapi, updateCallQueueStatusCallBack, null);
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while preparing or starting the call reach this log.
                CylanexConstants.showLog("UpdateCallQueueStatus failed ex :" + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Same shape as SettingsAPI.UpdateCallQueueStatus: user id, bean and server address in,
        /// integer result code out.
        /// </summary>
        private delegate int UpdateCallQueueStatusHandle(string userid, CallQueueBean bean, string server);

        /// <summary>
        /// Click fires after IsChecked has toggled, so the checks below see the new state. On, with
        /// a phone, sets force_acfp to "1", selects Available and locks the other three choices;
        /// off unlocks them.
        /// </summary>
        private void OnOrOff_CallQueueTransferButton_Click(object sender, RoutedEventArgs e)
        {
            //设置技能呼叫转移号码开关
            if (OnOrOff_CallQueueTransferButton.IsChecked == true)
            {
                //先检查是否存在呼叫转移电话
                if (string.IsNullOrEmpty(acfp_phone))
                {
                    //提示编辑联系人
                    string UpdateFailStr = TryFindResource("UpdateCallQueue_NotTransferPhone") as string;
                    // Yes opens the contact editor and leaves the switch checked until the
                    // listener reports back; No reverts the switch.
                    MessageBoxResult result = System.Windows.MessageBox.Show(UpdateFailStr, "", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        //打开编辑联系人界面
                        if (EvsaNia.Contacts.ContactInfoWindow.mEditUserInfoWindow == null)
                        {
                            // The editor gets this window and a listener so it can report the
                            // saved phone back here.
                            EvsaNia.Contacts.ContactInfoWindow.mEditUserInfoWindow = new EvsaNia.Contacts.EditUserInfoWindow(mUserId, this,new EditButton_ClickListenering());
                            EvsaNia.Contacts.ContactInfoWindow.mEditUserInfoWindow.Show();
                        }
                        else
                        {
                            // An editor that is already open is closed and replaced, so the new
                            // one is tied to this window.
                            EvsaNia.Contacts.ContactInfoWindow.mEditUserInfoWindow.Close();
                            EvsaNia.Contacts.ContactInfoWindow.mEditUserInfoWindow = new EvsaNia.Contacts.EditUserInfoWindow(mUserId, this, new EditButton_ClickListenering());
                            EvsaNia.Contacts.ContactInfoWindow.mEditUserInfoWindow.Show();
                        }
                    }
                    else
                    {
                        mCallQueueBean.force_acfp = FORCE_ACFP_OFF;
                        OnOrOff_CallQueueTransferButton.IsChecked = false;

                        Logged_OutRadioButton.IsEnabled = true;
                        On_BreakRadioButton.IsEnabled = true;
                        Available_On_DemandRadioButton.IsEnabled = true;
                    }
                }
                else
                {
                    //更改技能状态为空闲
                    mCallQueueBean.force_acfp = FORCE_ACFP_ON;
                    AvailableRadioButton.IsChecked = true;
                    Logged_OutRadioButton.IsEnabled = false;
                    On_BreakRadioButton.IsEnabled = false;
                    Available_On_DemandRadioButton.IsEnabled = false;
                }
            }
            else
            {   
                    mCallQueueBean.force_acfp = FORCE_ACFP_OFF;

                    Logged_OutRadioButton.IsEnabled = true;
                    On_BreakRadioButton.IsEnabled = true;
                    Available_On_DemandRadioButton.IsEnabled = true;     
            }
        }

            /// <summary>
            /// Receives the window as an argument instead of holding it, so one listener type
            /// serves any edit window. Being nested lets it use the private constants.
            /// </summary>
            public class EditButton_ClickListenering : EvsaNia.Contacts.EditUserInfoWindow.EditButton_ClickListener
            {
                public  void EditButton_Click(CallQueueEditWindow callQueueEditWindow)
                {
                    //开启技能组呼叫转移开关
                    UserInfo mUserInfo = UserDAO.getUserInfoByUserId(callQueueEditWindow.mUserId);
                    // A phone is now set: same state as switching on with a phone, plus showing
                    // the number and caching it.
                    if (mUserInfo != null && !string.IsNullOrEmpty(mUserInfo.acfp_phone))
                    {
                        //更改技能状态为空闲
                        callQueueEditWindow.mCallQueueBean.force_acfp = FORCE_ACFP_ON;
                        callQueueEditWindow.AvailableRadioButton.IsChecked = true;
                        callQueueEditWindow.Logged_OutRadioButton.IsEnabled = false;
                        callQueueEditWindow.On_BreakRadioButton.IsEnabled = false;
                        callQueueEditWindow.Available_On_DemandRadioButton.IsEnabled = false;
                        callQueueEditWindow.phonetext.Text = mUserInfo.acfp_phone;
                        callQueueEditWindow.acfp_phone = mUserInfo.acfp_phone;
                    }
                    else if (mUserInfo != null && string.IsNullOrEmpty(mUserInfo.acfp_phone))
                    {
                        // Still no phone: the switch goes back off and all choices unlock. A null
                        // user matches neither branch and leaves the window unchanged.
                        callQueueEditWindow.acfp_phone = mUserInfo.acfp_phone;
                        callQueueEditWindow.OnOrOff_CallQueueTransferButton.IsChecked = false;
                        callQueueEditWindow.mCallQueueBean.force_acfp = FORCE_ACFP_OFF;
                        callQueueEditWindow.Logged_OutRadioButton.IsEnabled = true;
                        callQueueEditWindow.On_BreakRadioButton.IsEnabled = true;
                        callQueueEditWindow.Available_On_DemandRadioButton.IsEnabled = true;
                    }
                }
            }
        }

}
