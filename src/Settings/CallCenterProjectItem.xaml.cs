/*
 * Shows one call-center project as a collapsible row. A toggle header holds the name with Edit and
 * Delete buttons, and a hidden panel holds the description and a queue list. The constructor
 * stores the user id, owning window, project bean, listener and row index, then binds the bean.
 * Every click passes the stored values to the listener rather than reading the UI. Delete first
 * asks the server to remove the project. Mouse-wheel input over the queue list scrolls the
 * enclosing scroll viewer instead.
 */
using System;
using System.Net.Sockets;
using System.Web;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.XPath;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace EvsaNia.Settings
{
    /// <summary>
    /// CallCenterProjectItem.xaml 的交互逻辑
    /// </summary>
    public partial class CallCenterProjectItem : UserControl
    {
        /// <summary>
        /// Callback contract the host implements; every item action reaches outside code only
        /// through it, so with a null listener Edit and double-click only log.
        /// </summary>
        public interface UpdateprojectButton_OnClickListener
        {
            void UpdateprojectButton_Click(string userid, CallCenterProjectBean callCenterProjectBean);

            void DeleteprojectButton_Click(CallCenterProjectWindow callCenterProjectWindow , int index);

            void Project_CallQueueList_MouseDoubleClick(string userid,CallCenterProject_CallQueueBean callCenterProject_CallQueueBean, CallCenterProjectBean callCenterProjectBean, int index);
        }

        string mUserId;

        private const string TAG = "[CYLANEX]CallCenterProject:";

        CallCenterProjectWindow mCallCenterProjectWindow;
        CallCenterProjectBean mCallCenterProjectBean;
        UpdateprojectButton_OnClickListener mListener;

        /// <summary>
        /// Row position handed back to the listener on delete; stays -1 only if never set, which
        /// the constructor always does.
        /// </summary>
        int mindex = -1;

        /// <summary>
        /// Fields are assigned before initView because initView binds the stored bean.
        /// </summary>
        public CallCenterProjectItem(CallCenterProjectWindow callCenterProjectWindow ,string userid, CallCenterProjectBean callCenterProjectBean, UpdateprojectButton_OnClickListener listener , int index)
        {
            InitializeComponent();
            mUserId = userid;
            mCallCenterProjectWindow = callCenterProjectWindow;
            mCallCenterProjectBean = callCenterProjectBean;
            mListener = listener;
            mindex = index;
            initView();
        }

        private void initView()
        {
            // Only the header and description receive the bean; nothing in this class fills the
            // queue list's items.
            this.ProjectName.DataContext = mCallCenterProjectBean;
            this.descTextblock.DataContext = mCallCenterProjectBean;
        }

        private void ProjectName_Click(object sender, RoutedEventArgs e)
        {

            // IsChecked is a nullable bool, so both false and null collapse the panel.
            if (ProjectName.IsChecked == true)
            {
                ContentGrid.Visibility = System.Windows.Visibility.Visible;
                // Removing before adding keeps a single wheel handler however often the row is
                // expanded, so the scroll step is not multiplied; true lets it run even after the
                // list's own scroller marked the event handled.
                Project_CallQueueList.RemoveHandler(ListBox.MouseWheelEvent, new MouseWheelEventHandler(Project_CallQueueList_MouseWheel));
                Project_CallQueueList.AddHandler(ListBox.MouseWheelEvent, new MouseWheelEventHandler(Project_CallQueueList_MouseWheel), true);
            }
            else
            {
                ContentGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Subtracting Delta maps a wheel notch away from the user (Delta 120) to scrolling up:
        /// offset 300 becomes 180.
        /// </summary>
        private void Project_CallQueueList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The chain expects the item inside a Grid inside a ScrollViewer; with any other
            // nesting an as cast yields null, the next Parent throws, and the catch only logs.
            try
            {
                CylanexConstants.showLog("[CYLANEX]CallCenterProject:CallQueueList_MouseWheel...");
                // Transfer to ScrollViewer
                ScrollViewer scrollViewer = GetVisualChild<ScrollViewer>(((((((((Project_CallQueueList.Parent as StackPanel).Parent as Grid).Parent as StackPanel).Parent as Grid).Parent as CallCenterProjectItem).Parent as Grid).Parent as ScrollViewer).Parent));

                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                }
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("CallQueueList_MouseWheel failed ex " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Depth-first search: each child is tested, then its subtree, before moving to the next
        /// sibling; returns the first T found or null, and never tests parent itself.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int childCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childCount; i++)
            {
                Visual visual = (Visual)VisualTreeHelper.GetChild(parent, i);

                child = visual as T;

                if (child == null)
                {
                    child = GetVisualChild<T>(visual);
                }

                if (child != null)
                {
                    break;
                }
            }

            return child;
        }

        private void UpdateprojectButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CallCenterProject:UpdateprojectButton_Click...");
            
            if (mListener != null)
            {
                mListener.UpdateprojectButton_Click(mUserId, mCallCenterProjectBean);
            }
        }

        private void DeleteprojectButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CallCenterProject:DeleteprojectButton_Click...");

            // TryFindResource returns null instead of throwing when the key is missing.
            string test = this.TryFindResource("DeleteCallCenterProject") as string;
            MessageBoxResult result = MessageBox.Show(test, "", MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK) 
            { 
                // Codes handled: 1 and 3 both pass the stored row index to the listener, 2 shows a
                // failure message, any other value does nothing; the initial 2 is always
                // overwritten.
                int flag = 2;
                flag = SettingsAPI.RemoveCallQueueProject(CylanexConfig.getDomainBean().php_restapi, mUserId, mCallCenterProjectBean.project_id);

                if (flag == 1)
                {
                    if (mListener != null)
                    {
                        mListener.DeleteprojectButton_Click(mCallCenterProjectWindow , mindex);
                    }
                }
                else if (flag == 2)
                {
                    string test2 = this.TryFindResource("DeleteCallCenterProject_Failed") as string;
                    MessageBox.Show(test2);
                }
                else if (flag == 3)
                {
                    if (mListener != null)
                    {
                        mListener.DeleteprojectButton_Click(mCallCenterProjectWindow, mindex);
                    }
                }
            }
        }

        private void CreateCallQueueButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CallCenterProject:CreateCallQueueButton_Click...");

            if (mListener != null)
            {
            }
        }

        /// <summary>
        /// With nothing selected a double-click does nothing; a selected item of another type still
        /// reaches the listener, as null, with its index.
        /// </summary>
        private void Project_CallQueueList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            CylanexConstants.showLog("[CYLANEX]CallCenterProject:Project_CallQueueList_MouseDoubleClick...");

            object object1 = this.Project_CallQueueList.SelectedItem;

            int selected_index = this.Project_CallQueueList.SelectedIndex;//选中索引
          
            if (object1 == null)
            {
                return;
            }

            CallCenterProject_CallQueueBean callCenterProject_CallQueueBean = object1 as CallCenterProject_CallQueueBean;//选中的项

            if (mListener != null)
            {
                mListener.Project_CallQueueList_MouseDoubleClick(mUserId,callCenterProject_CallQueueBean, mCallCenterProjectBean, selected_index);
            }
        }

    }
}
