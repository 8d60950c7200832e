/*
 * Shows one call queue project as a header toggle with its list of CallQueueBean entries, each
 * with an edit button. CallQueueWindow creates one of these per project. An edit click opens,
 * focuses or replaces the single CallQueueEditWindow kept in CallQueueWindow's static field. Two
 * static fields shared by every item record whether a click came before and which queue it opened.
 * Mouse wheel turns over the inner list are passed on to the outer ScrollViewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using EvsaNia.user;

namespace EvsaNia.Settings
{
    /// <summary>
    /// CallQueueProjectItem.xaml 的交互逻辑
    /// </summary>
    public partial class CallQueueProjectItem : UserControl
    {
        /// <summary>
        /// Shared by every item; only whether it exceeds 1, meaning an earlier edit click happened,
        /// affects behaviour.
        /// </summary>
        static int IshitCount = 0;
        private string mUserId;
        private CallQueueWindow mCallQueueWindow;
        private CallQueueProject mCallQueueProject;
        private const string TAG = "[CYLANEX]CallQueue:";
        private UserInfo mUserInfo;
        /// <summary>
        /// queue_id of the queue most recently opened for editing, shared by every item.
        /// </summary>
        private static string queue_idStr;

        public CallQueueProjectItem(string userid, CallQueueWindow callQueueWindow, CallQueueProject callQueueProject, UserInfo userInfo)
        {
            InitializeComponent();
            this.mUserId = userid;
            this.mCallQueueWindow = callQueueWindow;
            this.mCallQueueProject = callQueueProject;
            this.mUserInfo = userInfo;
            initView();
        }

        private void initView()
        {
            ProjectName.DataContext = mCallQueueProject;
            // The list binds straight to the project's children, so edits to a bean appear here.
            CallQueueList.ItemsSource = mCallQueueProject.children;
            //用户没有配置转移等候电话，默认技能组转移等候电话都是关闭的
            if (mUserInfo != null&&String.IsNullOrEmpty(mUserInfo.acfp_phone))
            {
                for (int i = 0; i < mCallQueueProject.children.Count; i++)
                {
                    mCallQueueProject.children[i].force_acfp = "0";
                }
            }
        }

        /// <summary>
        /// 监控滚轮事件，由于子窗口的滑轮事件捕获不到，触发父窗口的滑轮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallQueueList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Walks a fixed parent chain (StackPanel, Grid, this item, Grid, ScrollViewer) to
                // the scroller's parent, then searches down from it for the first ScrollViewer.
                // Any different layout makes a cast null, and the resulting exception is caught
                // and logged.
                CylanexConstants.showLog("[CYLANEX]CallQueue:CallQueueList_MouseWheel...");
                ScrollViewer scrollViewer = this.GetVisualChild<ScrollViewer>((((((CallQueueList.Parent as StackPanel).Parent as Grid).Parent as CallQueueProjectItem).Parent as Grid).Parent as ScrollViewer).Parent);
                if (scrollViewer != null)
                {
                    // Wheel away from the user gives a positive Delta, so subtracting scrolls up:
                    // offset 300 with Delta 120 becomes 180.
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("CallQueueList_MouseWheel failed ex " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Depth-first search: returns the first visual of type T, searching each child's subtree
        /// before the next child; the parent itself is not tested, and null comes back when nothing
        /// matches.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent)
        where T : System.Windows.Media.Visual
        {
            T child = default(T);
            //循环遍历画布上的子项
            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    //递归调用
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        private void ProjectName_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectName.IsChecked == true)
            {
                CallQueueList.Visibility = System.Windows.Visibility.Visible;
                // Removing first stops repeated expansions from stacking duplicate handlers. The
                // handledEventsToo flag lets the handler see wheel events the list has already
                // marked handled.
                CallQueueList.RemoveHandler(MouseWheelEvent, new MouseWheelEventHandler(CallQueueList_MouseWheel));
                CallQueueList.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(CallQueueList_MouseWheel), true);    
            }
            else
            {
                CallQueueList.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        ///编辑按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void callqueue_edit_Click(object sender, RoutedEventArgs e)
        {
            // ContainerFromElement finds the ListBoxItem holding the clicked button; its Content
            // is the bound CallQueueBean.
            var ori = ((ListBoxItem)CallQueueList.ContainerFromElement((Button)sender)).Content;
            var mCallQueueBean = (ori as CallQueueBean);
            if (mCallQueueBean == null)
            {
                return;
            }
            else
            {
                // The first click ever skips the comparison and opens a window; later clicks
                // compare against the queue last opened.
                IshitCount += 1;
                if (IshitCount > 1)
                {
                    // Same queue again: create the window if it was closed, otherwise restore it
                    // if minimized, else focus it.
                    if (mCallQueueBean.queue_id == queue_idStr)
                    {
                        if (CallQueueWindow.mCallQueueEditWindow == null)
                        {
                            CallQueueWindow.mCallQueueEditWindow = new CallQueueEditWindow(mCallQueueBean, mUserId);
                            CallQueueWindow.mCallQueueEditWindow.Show();
                        }
                        else
                        {
                            if (CallQueueWindow.mCallQueueEditWindow.WindowState == System.Windows.WindowState.Minimized)
                            {
                                CallQueueWindow.mCallQueueEditWindow.WindowState = WindowState.Normal;
                            }
                            else
                            {
                                CallQueueWindow.mCallQueueEditWindow.Focus();
                            }
                        }
                        return;
                    }
                    else
                    {
                        if (CallQueueWindow.mCallQueueEditWindow != null)
                        {
                            // Different queue: its window is closed (its own Closing restores
                            // force_acfp if unsaved), then execution falls through to open the new
                            // queue.
                            CallQueueWindow.mCallQueueEditWindow.Close();
                            CallQueueWindow.mCallQueueEditWindow = null;
                        }
                    }
                }
                // Remembered before opening, so the next click can compare against it.
                queue_idStr = mCallQueueBean.queue_id;

                if (CallQueueWindow.mCallQueueEditWindow == null)
                {
                    CallQueueWindow.mCallQueueEditWindow = new CallQueueEditWindow(mCallQueueBean, mUserId);
                    CallQueueWindow.mCallQueueEditWindow.Show();
                }
                else
                {
                    if (CallQueueWindow.mCallQueueEditWindow.WindowState == System.Windows.WindowState.Minimized)
                    {
                        CallQueueWindow.mCallQueueEditWindow.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        CallQueueWindow.mCallQueueEditWindow.Focus();
                    }
                }
            }
        }
    }
}
