/*
 * Lists the user's call queue projects. On load, a background thread fetches the projects and the
 * user record. The UI thread then shows an empty view, or one CallQueueProjectItem per project in
 * its own row of contentGrid. A static field holds the one open CallQueueEditWindow, which this
 * window closes when it closes.
 */
using System;
using System.Threading;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Settings
{
    /// <summary>
    /// CallQueueWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallQueueWindow : Window
    {
        private string mUserId;
        private const string TAG = "[CYLANEX]CallQueue:";
        private ObservableCollection<CallQueueProject> mCallQueueProjectList;
        /// <summary>
        /// Static, so only one edit window exists at a time; CallQueueProjectItem sets it and the
        /// edit window's Closing clears it.
        /// </summary>
        public static CallQueueEditWindow mCallQueueEditWindow;

        public CallQueueWindow(string userid)
        {
            InitializeComponent();
            this.mUserId = userid;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A background thread keeps the server request off the UI thread, and IsBackground
            // means it will not keep the process alive.
            Thread childRef = new Thread(initView);
            childRef.IsBackground = true;
            childRef.Start();
        }

        private void initView()
        {
            // Both fetches run on the worker thread; Dispatcher.Invoke then blocks it until the UI
            // work below finishes.
            mCallQueueProjectList = SettingsAPI.getCallQueue(CylanexConfig.getDomainBean().php_restapi, mUserId);
            EvsaNia.user.UserInfo mUserInfo = EvsaNia.user.UserDAO.getUserInfoByUserId(mUserId);
            this.Dispatcher.Invoke(new Action(() =>
            {
                string title = FindResource("CallQueue") as string;
                this.Title = title;

                LoadingView.Visibility = System.Windows.Visibility.Collapsed;
                // A null result and an empty one both show the empty view.
                if (mCallQueueProjectList == null || mCallQueueProjectList.Count == 0)
                {
                    CallQueueEmptyView.Visibility = System.Windows.Visibility.Visible;
                    contentScroll.Visibility = System.Windows.Visibility.Collapsed;

                }
                else
                {
                    CallQueueEmptyView.Visibility = System.Windows.Visibility.Collapsed;
                    contentScroll.Visibility = System.Windows.Visibility.Visible;

                    int projectCount = mCallQueueProjectList.Count;
                    // One row per project, so project i lands in row i.
                    InitRows(projectCount, contentGrid);

                    for (int i = 0; i < projectCount; i++)
                    {
                        CallQueueProjectItem item = new CallQueueProjectItem(mUserId, this, mCallQueueProjectList[i], mUserInfo);
                        contentGrid.Children.Add(item);
                        Grid.SetRow(item, i);
                    }
                }
            }));
        }

        private void InitRows(int rowCount, Grid g)
        {
            // Runs rowCount times: 3 adds three rows, and 0 or less adds none.
            while (rowCount-- > 0)
            {
                RowDefinition r = new RowDefinition();
                // The default GridLength is Auto, so each row sizes to its item.
                r.Height = new GridLength();
                g.RowDefinitions.Add(r);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (mCallQueueEditWindow != null)
            {
                // The edit window's own Closing clears the static field and rolls back an unsaved
                // switch; setting it to null here as well does no harm.
                mCallQueueEditWindow.Close();
                mCallQueueEditWindow = null;
            }
            // Clears the settings UI reference so that a new call queue window can be opened
            // later.
            SettingsUI.mCallQueueWindow = null;
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging with the left button pressed moves the window.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The Tag string picks close or minimize; any other tag does nothing.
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

    }
}
