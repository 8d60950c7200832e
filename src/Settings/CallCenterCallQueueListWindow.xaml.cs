/*
 * Shows the call queues of one call center project in a WPF window and lets the user open, create
 * or delete them. On load it binds the project to the info panel and fetches the queue list on a
 * background thread, then marshals back to the UI thread to switch between the loading, empty and
 * list views. The queue detail window and the create window are kept in static fields on
 * CallCenterProjectWindow, so an open one is restored or focused instead of being opened again,
 * and this window closes both and clears those fields when it closes. Each child window gets a
 * listener whose callback reruns initView, so the list refreshes after an edit or a create.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Settings
{
    /// <summary>
    /// CallCenterCallQueueListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallCenterCallQueueListWindow : Window
    {
        /// <summary>
        /// Prefix for every log line this window writes.
        /// </summary>
        private const string TAG = "[CYLANEX]CallCenterProject:";

        /// <summary>
        /// Set once in the constructor and passed to every API call and child window.
        /// </summary>
        private string mUserId;
        private CallCenterProjectBean mCallCenterProjectBean;

        /// <summary>
        /// Replaced as a whole by each initView call; it stays null if the API returns null, which
        /// shows the empty view.
        /// </summary>
        private ObservableCollection<CallCenterProject_CallQueueBean> mCallCenterProject_CallQueueBeanCollection;

        public CallCenterCallQueueListWindow(String userid, CallCenterProjectBean callCenterProjectBean)
        {
            InitializeComponent();

            mUserId = userid;
            mCallCenterProjectBean = callCenterProjectBean;
        }

        /// <summary>
        /// The DataContext is set on the UI thread before the fetch starts; the background flag
        /// keeps the thread from holding the process open after the windows close.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.projectInfoStackpanel.DataContext = mCallCenterProjectBean;
            System.Threading.Thread t = new System.Threading.Thread(initView);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// The fetch runs on whichever thread calls this method: a worker thread on load, but the
        /// UI thread when called from the listeners or the delete handler. The view update is
        /// always queued on the dispatcher.
        /// </summary>
        public void initView()
        {
            mCallCenterProject_CallQueueBeanCollection = SettingsAPI.getQueueListWithCylanexIdAndProject(CylanexConfig.getDomainBean().php_restapi, mUserId, mCallCenterProjectBean.project_id);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                String callQueuelist = this.FindResource("CallCenterProject_CallQueuelist") as string;
                this.Title = callQueuelist;

                this.LoadingView.Visibility = Visibility.Hidden;
                // A null result and an empty list are handled the same way and both show the empty
                // view.
                if (mCallCenterProject_CallQueueBeanCollection == null || mCallCenterProject_CallQueueBeanCollection.Count == 0)
                {
                    this.CallCenterProjectCallQueueEmptyView.Visibility = Visibility.Visible;
                    this.Project_CallQueueList.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.CallCenterProjectCallQueueEmptyView.Visibility = Visibility.Hidden;
                    this.Project_CallQueueList.Visibility = Visibility.Visible;
                }

                // Assigned even when the collection is null, which clears rows left over from an
                // earlier load.
                this.Project_CallQueueList.ItemsSource = mCallCenterProject_CallQueueBeanCollection;
            }));
        }

        /// <summary>
        /// Closes the child windows and nulls their static fields so the next open builds fresh
        /// windows; the window's own static field is cleared as well.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow != null)
            {
                CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow.Close();
                CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow = null;
            }
            if (CallCenterProjectWindow.mCallCenterProjectCallQueueWindow != null)
            {
                CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.Close();
                CallCenterProjectWindow.mCallCenterProjectCallQueueWindow = null;
            }

            CallCenterProjectWindow.mCallCenterCallQueueListWindow = null;
        }

        /// <summary>
        /// Lets the user move the window by dragging with the left button held anywhere it receives
        /// this event.
        /// </summary>
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Title-bar buttons are told apart by their Tag string; any other tag is ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            string tag = b.Tag.ToString();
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
        /// The counter is never reset, so only the first double-click in the window's life skips
        /// the same-queue check; queue_idStr holds the queue_id last opened.
        /// </summary>
        int IshitCount_mousedouble = 0;
        String queue_idStr;
        /// <summary>
        /// Example: the first double-click on queue A makes the counter 1, stores A and opens its
        /// detail window. Another double-click on A matches the stored id and restores or focuses
        /// that window. A double-click on B closes A's window and falls through to open a new one
        /// for B.
        /// </summary>
        private void Project_CallQueueList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog(TAG + "Project_CallQueueList_MouseDoubleClick...");

            object o = Project_CallQueueList.SelectedItem;
            CallCenterProject_CallQueueBean bean = o as CallCenterProject_CallQueueBean;
            // A double-click on empty space leaves no selected bean, so nothing opens.
            if (bean == null) { return; }

            if (++IshitCount_mousedouble > 1)
            {
                if (queue_idStr == bean.queue_id)
                {
                    if (CallCenterProjectWindow.mCallCenterProjectCallQueueWindow == null)
                    {
                        CallCenterProjectWindow.mCallCenterProjectCallQueueWindow = new CallCenterProjectCallQueueWindow(this, mUserId, bean, this.mCallCenterProjectBean, new EditButton_OnClickListener());
                        CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.Show();
                    }
                    else
                    {
                        // A minimized window is restored to normal; otherwise it only gets focus.
                        if (CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.WindowState == WindowState.Minimized)
                        {
                            CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.Focus();
                        }
                    }

                    return;
                }
                else
                {
                    // A different queue was chosen, so the old detail window is closed because it
                    // holds the previous bean.
                    if (CallCenterProjectWindow.mCallCenterProjectCallQueueWindow != null)
                    {
                        CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.Close();
                        CallCenterProjectWindow.mCallCenterProjectCallQueueWindow = null;
                    }
                }
            }
            // Stored before the window opens, so the next double-click is compared against this
            // queue.
            queue_idStr = bean.queue_id;

            if (CallCenterProjectWindow.mCallCenterProjectCallQueueWindow == null)
            {
                CallCenterProjectWindow.mCallCenterProjectCallQueueWindow = new CallCenterProjectCallQueueWindow(this, mUserId, bean, this.mCallCenterProjectBean, new EditButton_OnClickListener());
                CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.Show();
            }
            else
            {
                if (CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.WindowState == WindowState.Minimized)
                {
                    CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    CallCenterProjectWindow.mCallCenterProjectCallQueueWindow.Focus();
                }
            }
        }

        /// <summary>
        /// Callback handed to the detail window; Dispatcher.Invoke runs initView synchronously on
        /// the UI thread, whichever thread the callback is called from.
        /// </summary>
        public class EditButton_OnClickListener : CallCenterProjectCallQueueWindow.EditButton_ClickListener
        {
            public void EditButton_Click(CallCenterCallQueueListWindow callCenterCallQueueListWindow)
            {
                callCenterCallQueueListWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        callCenterCallQueueListWindow.initView();
                    }));
            }
        }

        /// <summary>
        /// Only one create window is kept; a second click restores or focuses it instead of opening
        /// another.
        /// </summary>
        private void CreateCallQueueButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "CreateCallQueueButton_Click...");

            if (CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow == null)
            {
                CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow = new CreateCallCenterProjectCallQueueWindow(this, mUserId, mCallCenterProjectBean, new CreateButton_OnClickListener());
                CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow.Show();
            }
            else
            {
                if (CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow.WindowState == WindowState.Minimized)
                {
                    CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    CallCenterProjectWindow.mCreateCallCenterProjectCallQueueWindow.Focus();
                }
            }
        }

        /// <summary>
        /// Refreshes the list after a create, the same way the edit listener does.
        /// </summary>
        public class CreateButton_OnClickListener : CreateCallCenterProjectCallQueueWindow.CreateButton_ClickListener
        {
            public void CreateButton_Click(CallCenterCallQueueListWindow callCenterCallQueueListWindow)
            {
                callCenterCallQueueListWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        callCenterCallQueueListWindow.initView();
                    }));
            }
        }

        private void DeleteCallQueueButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "DeleteCallQueueButton_Click...");
            // The bean comes from the row that holds the clicked button, not from the selection,
            // so a row's delete button works even when that row is not selected.
            object o = ((ListBoxItem)Project_CallQueueList.ContainerFromElement((Button)sender)).Content;

            CallCenterProject_CallQueueBean bean = o as CallCenterProject_CallQueueBean;
            if (bean == null) { return; }

            string msg = this.TryFindResource("CallCenterProject_DeleteCallQueueTips") as string;
            // Only OK goes on to delete; Cancel or closing the box leaves the queue unchanged.
            MessageBoxResult result = MessageBox.Show(msg, "", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                // Result codes: 1 refreshes the list; 2 shows a failure message and keeps the
                // list; 3 shows a not-found message and then refreshes to drop the row. Any other
                // value does nothing.
                int r = SettingsAPI.DeleteCallQueue(CylanexConfig.getDomainBean().php_restapi, mUserId, bean);
                if (r == 1)
                {
                    initView();
                }
                else if (r == 2)
                {
                    string failed_msg = this.TryFindResource("CallCenterProject_DeleteCallQueueFailed") as string;
                    MessageBox.Show(failed_msg);
                }
                else if (r == 3)
                {
                    string notexist_msg = this.TryFindResource("CallCenterProject_CallQueueNotExist") as string;
                    MessageBox.Show(notexist_msg);

                    initView();
                }
            }
        }
    }
}
