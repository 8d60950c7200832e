/*
 * Lists the user's call-center projects and opens the windows that act on them. Loading runs
 * InitView on a background thread; it fetches the collection from the server and then, via the
 * dispatcher, swaps the loading view for either the empty view or the list. Create and edit open a
 * modal dialog owned by this window, and delete calls the server and reloads through InitView.
 * Child windows live in static fields so at most one of each is referenced, and closing this
 * window closes them. A hook on the native window handle watches WM_SETCURSOR to flash an owned or
 * modal window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using wy.malTask.Client;

namespace EvsaNia.Settings
{
    /// <summary>
    /// CallCenterProjectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallCenterProjectWindow : Window
    {
        /// <summary>
        /// User id sent with every server call and passed to each child window.
        /// </summary>
        string mUserId;

        private const string TAG = "[CYLANEX]CallCenterProject:";
        /// <summary>
        /// Replaced wholesale by each InitView, then assigned as the list's ItemsSource again.
        /// </summary>
        private ObservableCollection<CallCenterProjectBean> mCallCenterProjectCollection;

        /// <summary>
        /// Static fields are shared by every instance of this window in the process; Window_Closing
        /// closes each one and sets it back to null.
        /// </summary>
        public static OpCallCenterProjectWindow mOpCallCenterProjectWindow = null;

        public static CallCenterCallQueueListWindow mCallCenterCallQueueListWindow = null;

        public static CallCenterProjectCallQueueWindow mCallCenterProjectCallQueueWindow = null;

        public static CreateCallCenterProjectCallQueueWindow mCreateCallCenterProjectCallQueueWindow = null;

        //重复点击项目列表中选中的项
        public int IshitCount_mousedouble = 0;        
        /// <summary>
        /// Project of the last handled double-click; compared with the next one to decide whether
        /// the queue window is reused or replaced.
        /// </summary>
        public string project_id = null;

        public CallCenterProjectWindow(string userid)
        {
            InitializeComponent();
            mUserId = userid;
        }

        /// <summary>
        /// The native handle exists only from this point on; in the constructor it would still be
        /// zero, so the hook is attached here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WndProc);
        }

        //Window_Loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A background thread keeps the blocking server fetch off the UI thread; IsBackground
            // lets the process exit without waiting for it.
            System.Threading.Thread getCurrentStatusThread = new System.Threading.Thread(InitView);
            getCurrentStatusThread.IsBackground = true;
            getCurrentStatusThread.Start();
        }

        //WndProc
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0020://WM_SETCURSOR
                    WmSetCursor(lParam, out handled);
                    break;
            }

            return IntPtr.Zero;
        }

        //WmSetCursor
        private void WmSetCursor(IntPtr lParam, out bool handled)
        {
            if (lParam.ToInt32() == 33751038 || lParam.ToInt32() == 33685502)
            {
                if (!IsActive)
                {
                    if (OwnedWindows.Count > 0)
                    {
                        foreach (Window window in OwnedWindows)
                        {
                            if (window.IsActive)
                            {
                                wy.malTask.Client.WindowBlinker.Blink(window);
                                handled = true;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    WindowCollection allWindows = System.Windows.Application.Current.Windows;
                    if (allWindows != null && allWindows.Count > 1)
                    {
                        Window modelIsOpendWindow = allWindows.OfType<Window>().Where(p => p != this).FirstOrDefault(p => p.IsModal());
                        if (modelIsOpendWindow != null)
                        {
                            modelIsOpendWindow.Activate();
                            wy.malTask.Client.WindowBlinker.Blink(modelIsOpendWindow);
                            handled = true;
                            return;
                        }
                    }
                }
            }
            handled = false;
        }

        /// <summary>
        /// Runs on whichever thread calls it: the background thread at load, the UI thread after
        /// delete or confirm. The fetch happens on that thread, while every control change is
        /// queued with BeginInvoke to run later on the UI thread. A null or empty result shows the
        /// empty view. An exception from the fetch is logged and also shows the empty view.
        /// </summary>
        public void InitView()
        {
            try
            {
                //加载
                mCallCenterProjectCollection = SettingsAPI.getAllCallQueueProject(CylanexConfig.getDomainBean().php_restapi, mUserId);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    string title = this.FindResource("CallCenterProject") as string;
                    this.Title = title;

                    LoadingView.Visibility = System.Windows.Visibility.Collapsed;

                    if (mCallCenterProjectCollection == null || mCallCenterProjectCollection.Count == 0)
                    {
                        CallCenterProjectEmptyView.Visibility = System.Windows.Visibility.Visible;
                        CallCenterProjectListBox.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        CallCenterProjectEmptyView.Visibility = System.Windows.Visibility.Collapsed;
                        CallCenterProjectListBox.Visibility = System.Windows.Visibility.Visible;

                        this.CallCenterProjectListBox.ItemsSource =  mCallCenterProjectCollection;                  
                    }
                })
                );
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("InitView failed, e : " + ex.Message.ToString());

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                    CallCenterProjectEmptyView.Visibility = System.Windows.Visibility.Visible;
                    CallCenterProjectListBox.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// Appends rowCount auto-height rows to g. The post-decrement tests before decrementing, so
        /// 3 adds rows as the counter reads 3, 2, 1, and zero or a negative count adds none.
        /// </summary>
        public void InitRows(int rowCount, Grid g)
        {
            while (rowCount-- > 0)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = GridLength.Auto;
                g.RowDefinitions.Add(rd);
            }
        }

        //Window_Closing
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Each child is closed and its static field cleared, so the next project window
            // creates fresh children instead of reusing closed ones, which WPF cannot show again.
            if (mCallCenterCallQueueListWindow != null)
            {
                mCallCenterCallQueueListWindow.Close();
                mCallCenterCallQueueListWindow = null;
            }

            if (mCreateCallCenterProjectCallQueueWindow != null)
            {
                mCreateCallCenterProjectCallQueueWindow.Close();
                mCreateCallCenterProjectCallQueueWindow = null;
            }

            if (mCallCenterProjectCallQueueWindow != null)
            {
                mCallCenterProjectCallQueueWindow.Close();
                mCallCenterProjectCallQueueWindow = null;
            }

            if (mOpCallCenterProjectWindow != null)
            {
                mOpCallCenterProjectWindow.Close();
                mOpCallCenterProjectWindow = null;
            }

            // Clears SettingsUI's static reference to this window.
            SettingsUI.mCallCenterProjectWindow = null;
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so it runs only in that case.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            // The two title-bar buttons share this handler and are told apart by their XAML Tag
            // strings.
            if (button.Tag.ToString() == "button_close")
            {
                this.Close();
            }
            else if (button.Tag.ToString() == "button_min")
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        //创建新项目
        private void CreateProjectButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CallCenterProject:CreateProjectButton_Click...");

            // ShowDialog blocks until the dialog closes; the listener and this window are passed
            // so the dialog can ask for a reload through InitView.
            mOpCallCenterProjectWindow = new OpCallCenterProjectWindow(
                                                                                                    mUserId,
                                                                                                    this,
                                                                                                    new ConfirmButton_OnClickListener());
            mOpCallCenterProjectWindow.Owner = this;
            mOpCallCenterProjectWindow.ShowDialog();            
        }

        //修改项目
        private void UpdateprojectButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CylanexConstants.showLog("[CYLANEX]CallCenterProject:UpdateprojectButton_Click...");

                // ContainerFromElement walks up from the clicked button to its ListBoxItem, whose
                // Content is the bound bean; SelectedItem is not used because clicking the button
                // need not change it.
                object object1 = ((ListBoxItem)CallCenterProjectListBox.ContainerFromElement((Button)sender)).Content;

                CallCenterProjectBean callCenterProjectBean = object1 as CallCenterProjectBean;

                if (callCenterProjectBean == null)
                {
                    return;
                }

                // Unlike create, no window reference or listener is passed to this dialog.
                mOpCallCenterProjectWindow = new OpCallCenterProjectWindow(mUserId, callCenterProjectBean);
                mOpCallCenterProjectWindow.Owner = this;
                mOpCallCenterProjectWindow.ShowDialog();
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("UpdateprojectButton_Click failed :" + ex.Message.ToString());
            }
        }

        //删除项目
        private void DeleteprojectButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CallCenterProject:DeleteprojectButton_Click...");

            object object1 = ((ListBoxItem)CallCenterProjectListBox.ContainerFromElement((Button)sender)).Content;

            CallCenterProjectBean callCenterProjectBean = object1 as CallCenterProjectBean;

            if (callCenterProjectBean == null)
            {
                return;
            }

            string test = this.TryFindResource("DeleteCallCenterProject") as string;
            MessageBoxResult result = MessageBox.Show(test, "", MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK) 
            { 
                // 1 reloads the list, 2 shows a failure message and keeps the list, 3 shows a
                // not-exist message and still reloads. Here InitView runs on the UI thread, so its
                // fetch blocks the window until the server answers.
                int flag = 2;
                flag = SettingsAPI.RemoveCallQueueProject(CylanexConfig.getDomainBean().php_restapi, mUserId, callCenterProjectBean.project_id);

                if (flag == 1)
                {
                    InitView();
                }
                else if (flag == 2)
                {
                    string test2 = this.TryFindResource("DeleteCallCenterProject_Failed") as string;
                    MessageBox.Show(test2);
                }
                else if (flag == 3)
                {
                    string test3 = this.TryFindResource("DeleteCallCenterProject_NotExist") as string;
                    MessageBox.Show(test3);
                    InitView();
                }
            }
        }

        private void CallCenterProjectListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {            
            CylanexConstants.showLog("[CYLANEX]CallCenterProject:DeleteprojectButton_Click...");

            object object1 = this.CallCenterProjectListBox.SelectedItem;

            CallCenterProjectBean callCenterProjectBean = object1 as CallCenterProjectBean;//选中的项

            if (callCenterProjectBean == null)
            {
                return;
            }

            // Counts double-clicks on a project. On the first one the count is 1, the block below
            // is skipped, and the queue window opens directly. Later, the same project reuses or
            // restores its window, while a different one closes the window and falls through to
            // open a new one. Example: A, A, B opens A, restores or focuses A, then closes A's
            // window and opens B's.
            this.IshitCount_mousedouble += 1;

            if (this.IshitCount_mousedouble > 1)
            {
                if (project_id == callCenterProjectBean.project_id) //重复点击项
                {
                    if (mCallCenterCallQueueListWindow == null)
                    {
                        mCallCenterCallQueueListWindow = new CallCenterCallQueueListWindow(mUserId, callCenterProjectBean);

                        mCallCenterCallQueueListWindow.Show();
                    }
                    else
                    {
                        // A minimized queue window is restored; otherwise it only gets Focus.
                        if (mCallCenterCallQueueListWindow.WindowState == WindowState.Minimized)
                        {
                            mCallCenterCallQueueListWindow.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            mCallCenterCallQueueListWindow.Focus();
                        }
                    }

                    return;
                }
                else
                {
                    if (mCallCenterCallQueueListWindow != null)
                    {
                        mCallCenterCallQueueListWindow.Close();
                        mCallCenterCallQueueListWindow = null;
                    }

                }
            }

            // Stored before opening so the next double-click compares against this project.
            project_id = callCenterProjectBean.project_id;

            if (mCallCenterCallQueueListWindow == null)
            {
                mCallCenterCallQueueListWindow = new CallCenterCallQueueListWindow(mUserId, callCenterProjectBean);

                mCallCenterCallQueueListWindow.Show();
            }
            else
            {
                if (mCallCenterCallQueueListWindow.WindowState == WindowState.Minimized)
                {
                    mCallCenterCallQueueListWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    mCallCenterCallQueueListWindow.Focus();
                }
            }
        }

        /// <summary>
        /// Handed to the create dialog. Invoke runs the reload synchronously on the project
        /// window's UI thread, so the fetch happens there and InitView's control updates are queued
        /// afterwards.
        /// </summary>
        public class ConfirmButton_OnClickListener : OpCallCenterProjectWindow.ConfirmButton_ClickListener
        {
            public void ConfirmButton(CallCenterProjectWindow callCenterProjectWindow)
            {
                callCenterProjectWindow.Dispatcher.Invoke(new Action(() =>
                {
                    //重新刷新数据
                    callCenterProjectWindow.InitView();
                }));
            }
        }
    }
}
