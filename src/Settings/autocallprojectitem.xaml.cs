/*
 * Shows one auto-call project as a collapsible header above a list of its children, with its own
 * on/off toggle. Turning that toggle on or off records the choice in AutoCallWindow's shared
 * static IsOpenProjectAutoCall dictionary under the project id. It then asks
 * SettingsAPI.processAutoCallStatus to apply the choice and, on success, tells the listener so the
 * owning window can start or stop its refresh timer. On failure the flag and the toggle are set
 * back. Expanding the list also hooks a mouse-wheel handler that passes wheel scrolling out to an
 * enclosing ScrollViewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using EvsaNia.Widgets;


namespace EvsaNia.Settings
{
    /*
  * PBX项目自动回访列表
  * */
    public partial class AutoCallProjectItem : UserControl
    {
        /// <summary>
        /// Owning window, handed back to the listener so it can reach that window's timer.
        /// </summary>
        private AutoCallWindow mAutoCallWindow;
        private AutoCallProjectBean mAutoCallProjectBean;
        private const string TAG = "[CYLANEX]AutoCall:";
        private string mUserId;
        /// <summary>
        /// Called only after the server call reports success; AutoCallWindow supplies an instance
        /// that starts or stops its timer.
        /// </summary>
        private AutoCall_ClickListener mListener;
        /// <summary>
        /// Holds the last status string sent, "open" or "close".
        /// </summary>
        private string Status_Type = "";

        /// <summary>
        /// IsOpen is true after a successful open request and false after a successful close.
        /// </summary>
        public interface AutoCall_ClickListener
        {
            void AutoCall_Click(AutoCallWindow autoCallWindow, bool IsOpen);
        }

        public AutoCallProjectItem(AutoCallWindow autoCallWindow, AutoCallProjectBean autoCallProjectBean,
            string userid, AutoCall_ClickListener listener)
        {
            // Fields must be stored before initView runs, since it reads the bean.
            InitializeComponent();
            mAutoCallWindow = autoCallWindow;
            mAutoCallProjectBean = autoCallProjectBean;
            mUserId = userid;
            mListener = listener;
            initView();
        }

        //初始化项目自动回访列表ui
        private void initView()
        {
            // With no bean, the header and the list stay unbound and empty.
            if (mAutoCallProjectBean == null)
            {
                return;
            }
            // 项目名称
            ProjectName.DataContext = mAutoCallProjectBean;

            // The list shows the bean's Children collection itself, so removals that
            // AutoCallWindow makes in that collection during refresh act on the same object this
            // list displays.
            AutoCallList.ItemsSource = mAutoCallProjectBean.Children;
        }

        //处理listview嵌套滚动时父布局无法响应滚动的问题
        private void AutoCallList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                CylanexConstants.showLog(TAG + "AutoCallList_MouseWheel...");
                // Climbs a fixed chain of parents (StackPanel, Grid, this item, the host Grid, the
                // host ScrollViewer, then that ScrollViewer's parent) and takes the first
                // ScrollViewer found beneath it depth-first. If the layout differs, a failed
                // as-cast yields null, the next .Parent throws, and the catch logs it.
                ScrollViewer scrollViewer =
                    this.GetVisualChild<ScrollViewer> ((((((AutoCallList.Parent as StackPanel).Parent as Grid)
                        .Parent as AutoCallProjectItem).Parent as Grid).Parent as ScrollViewer).Parent);
                if (scrollViewer != null)
                {
                    // Delta is positive when the wheel turns away from the user; for example, 120
                    // lowers the offset by 120 so the content moves up.
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("AutoCallList_MouseWheel failed ex " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Depth-first search: each child is tested itself before its subtree is searched, and the
        /// loop stops at the first match. The result is the first T in visual-tree order, or null
        /// when none exists.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        //折叠展开
        private void ProjectName_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit true expands; false or null
            // collapses.
            if (ProjectName.IsChecked == true)
            {
                AutoCallList.Visibility = Visibility.Visible;
                // Removing before adding keeps repeated expands from attaching the handler more
                // than once. The final true argument makes it run even after the ListBox has
                // already marked the wheel event handled.
                AutoCallList.RemoveHandler(ListBox.MouseWheelEvent, new MouseWheelEventHandler(AutoCallList_MouseWheel));
                AutoCallList.AddHandler(
                    ListBox.MouseWheelEvent, new MouseWheelEventHandler(AutoCallList_MouseWheel), true);
            }
            else
            {
                AutoCallList.Visibility = Visibility.Collapsed;
            }
        }

        //自动外呼开关
        private void AutoCall_Click(object sender, RoutedEventArgs e)
        {
            // Turning on writes the project's flag before the request, so the window sees the
            // project as running while it waits; the key check keeps Add from throwing on a
            // repeated id.
            if (OnOrOff_AutoCallButton.IsChecked == true)
            {
                //恢复被终止的自动外呼状态，该项目的所有自动回访都由该标志变量控制。
                if(AutoCallWindow.IsOpenProjectAutoCall.ContainsKey(mAutoCallProjectBean.id))
                {
                    AutoCallWindow.IsOpenProjectAutoCall[mAutoCallProjectBean.id] = true; 
                }
                else
                {
                    AutoCallWindow.IsOpenProjectAutoCall.Add(mAutoCallProjectBean.id, true);
                }
                Status_Type = "open";
                // The request runs synchronously on the UI thread, and the code treats a false
                // return as failure.
                bool IsOpen = SettingsAPI.processAutoCallStatus(CylanexConfig.getDomainBean().php_restapi, mUserId, Status_Type, this.mAutoCallProjectBean.id.ToString());
                if (IsOpen)
                {
                    if (mListener != null)
                    {
                        mListener.AutoCall_Click(mAutoCallWindow, true);
                    }
                    CylanexConstants.showLog(TAG + " processAutoCallStatus open...");
                }
                else
                {
                    AutoCallWindow.IsOpenProjectAutoCall[mAutoCallProjectBean.id] = false;
                    // Setting IsChecked from code does not raise Click, so this rollback does not
                    // re-enter this handler.
                    OnOrOff_AutoCallButton.IsChecked = false;
                }
            }
            else
            {
                // The indexer adds the key if it is missing, so closing works even for a project
                // never opened here.
                AutoCallWindow.IsOpenProjectAutoCall[mAutoCallProjectBean.id] = false; 
                Status_Type = "close";
                bool IsOpen = SettingsAPI.processAutoCallStatus(CylanexConfig.getDomainBean().php_restapi, mUserId, Status_Type, this.mAutoCallProjectBean.id.ToString());
                if (IsOpen)
                {
                    if (mListener != null)
                    {
                        mListener.AutoCall_Click(mAutoCallWindow, false);
                    }
                    CylanexConstants.showLog(TAG + " processAutoCallStatus close...");
                }
                else
                {
                    // A failed close restores the running flag and the checked toggle.
                    AutoCallWindow.IsOpenProjectAutoCall[mAutoCallProjectBean.id] = true;
                    OnOrOff_AutoCallButton.IsChecked = true;
                }
            }
        }
    }
}
