/*
 * Lets the user create a new call-queue project or edit an existing one, and which constructor
 * runs fixes the mode. Window_Loaded sets the title and, when editing, fills the boxes from the
 * project data. ConfirmButton_Click checks the name, calls SettingsAPI and acts on the numeric
 * result code it returns. After a successful create, a worker thread posts the listener call back
 * to the UI dispatcher, and every close clears the static reference held on
 * CallCenterProjectWindow.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvsaNia.Settings;
using System.Windows.Threading;


namespace EvsaNia.Settings
{
    /// <summary>
    /// OpCallCenterProjectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OpCallCenterProjectWindow : Window
    {
        private string mUserId;
        private CallCenterProjectWindow mCallCenterProjectWindow;
        private ConfirmButton_ClickListener mConfirmButton_ClickListener;
        /// <summary>
        /// Set once by the constructor and read by Window_Loaded and ConfirmButton_Click; true
        /// means create mode, while false means edit mode, which needs mCallCenterProjectBean to be
        /// set.
        /// </summary>
        private bool mIsCreateProject = false; //是否是创建语音项目
        /// <summary>
        /// Each empty-name submit replaces this with a new timer, and timer_Tick stops whichever
        /// one the field points at.
        /// </summary>
        private DispatcherTimer mDispatcherTimer;

        public interface ConfirmButton_ClickListener
        {
            void ConfirmButton(CallCenterProjectWindow callCenterProjectWindow);
        }
     
          /// <summary>
          /// Create mode: keeps the parent window and the listener so that the listener can be
          /// handed that window once the server accepts the new project.
          /// </summary>
          public OpCallCenterProjectWindow(string userid,CallCenterProjectWindow callCenterProjectWindow,ConfirmButton_ClickListener listener)
        {
            InitializeComponent();
            mUserId = userid;
            mCallCenterProjectWindow = callCenterProjectWindow;
            mConfirmButton_ClickListener = listener;
            mIsCreateProject = true;
        }

        private CallCenterProjectBean mCallCenterProjectBean;
        /// <summary>
        /// Edit mode: the bean supplies the current name and description and the project_id sent
        /// with the update, and it receives the new text on success.
        /// </summary>
        public OpCallCenterProjectWindow(string userid, CallCenterProjectBean callCenterProjectBean)
        {
            InitializeComponent();
            mUserId = userid;
            mCallCenterProjectBean = callCenterProjectBean;
            mIsCreateProject = false;
        }
        /// <summary>
        /// FindResource throws if the key is missing, unlike the TryFindResource calls in
        /// ConfirmButton_Click, which return null instead.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (mIsCreateProject)
            {
                string operation_voiceproject_create = this.FindResource("CreateCallCenterProject") as string;
                this.Title = operation_voiceproject_create;
                this.windowText.Text = operation_voiceproject_create;
            }
            else
            {
                string operation_voiceproject_setting = this.FindResource("UpdateCallCenterProject") as string;
                this.Title = operation_voiceproject_setting;
                this.Project_NameTextbox.Text = mCallCenterProjectBean.name;
                this.ProjectDescTextbox.Text = mCallCenterProjectBean.desc;
                this.windowText.Text = operation_voiceproject_setting;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close path, including after a successful save, so the static reference
            // on CallCenterProjectWindow no longer points at this window.
            CallCenterProjectWindow.mOpCallCenterProjectWindow = null;
        }

        //窗口移动事件
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, so other buttons are ignored; the
            // title bar is custom because the window has WindowStyle None.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        //关闭或最小化窗体
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The Tag values come from the two title-bar buttons in the XAML, and any other tag
            // does nothing.
            string cmd = button.Tag.ToString();
            if (cmd == "button_close")
            {
                this.Close();
            }
            else if (cmd == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }
        //定时器到时，隐藏错误提示
        private void timer_Tick(object sender, EventArgs e)
        {
            mDispatcherTimer.Stop();
            this.Editmobile_tips.Visibility = Visibility.Hidden;
           
        }
        //确定按钮
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            int result = 2;//初始化结果
            // The trim is used only for the empty check, so a name of only spaces counts as empty,
            // while the server calls below send the box text untrimmed.
            string Project_Name = this.Project_NameTextbox.Text.Trim();
            if (String.IsNullOrEmpty(Project_Name))
            {
                // Shows the red tip and lets timer_Tick hide it again after 1000 ms; nothing is
                // sent to the server.
                this.Editmobile_tips.Visibility = Visibility.Visible;
                //1秒钟后，错误提示消失
                if (mDispatcherTimer != null)
                {
                    mDispatcherTimer.Stop();
                }
                mDispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                mDispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
                mDispatcherTimer.Tick += new EventHandler(timer_Tick);
                mDispatcherTimer.Start();
            }
            else
            {
                if (mIsCreateProject)
                {
                    // Result codes handled here are 1 for created, 2 for failed and 3 for a taken
                    // name; any other value leaves the window open with no message.
                    result = SettingsAPI.AddCallQueueProject(CylanexConfig.getDomainBean().php_restapi, this.mUserId, this.Project_NameTextbox.Text, this.ProjectDescTextbox.Text);
                    if (result == 1)
                    {
                     
                        // The worker thread only queues the listener call with BeginInvoke, and
                        // the queued call cannot run until this handler returns, so it runs after
                        // the Close below.
                        Thread thread = new Thread(ClickListener);
                        thread.Start();
                        this.Close();
                    }
                    else if (result == 2)
                    {
                        string operation_voiceproject_failed = this.TryFindResource("AddCallQueueProjectFailed") as string;
                        MessageBox.Show(operation_voiceproject_failed);
                        this.Close();
                    }
                    else if (result == 3)
                    {
                        // The window stays open on a duplicate name so the user can change it and
                        // confirm again.
                        string operation_voicecallprojectname_exist = this.TryFindResource("CallQueueProjectNameExist") as string;
                        MessageBox.Show(operation_voicecallprojectname_exist);
                    }
                }
                else
                {
                    // The update path also handles 4, a project that no longer exists; codes 1, 2
                    // and 4 close the window, while 3 keeps it open for a new name.
                    result = SettingsAPI.UpdateCallQueueProject(CylanexConfig.getDomainBean().php_restapi, this.mUserId, this.Project_NameTextbox.Text, this.ProjectDescTextbox.Text, this.mCallCenterProjectBean.project_id);
                    if (result == 1)
                    {
                        // Copies the accepted text into the bean so that it matches what was sent
                        // to the server.
                        this.mCallCenterProjectBean.name = Project_NameTextbox.Text;
                        this.mCallCenterProjectBean.desc = ProjectDescTextbox.Text;
                        this.Close();
                    }
                    else if (result == 2)
                    {
                        string operation_voiceproject_update_failed = this.TryFindResource("UpdateCallCenterProject_Failed") as string;
                        MessageBox.Show(operation_voiceproject_update_failed);
                        this.Close();
                    }
                    else if (result == 3)
                    {
                        string operation_voicecallprojectname_exist = this.TryFindResource("UpdateCallCenterProject_Exist") as string;
                        MessageBox.Show(operation_voicecallprojectname_exist);
                    }
                    else if (result == 4)
                    {
                        string operation_voicecallproject_noexist = this.TryFindResource("UpdateCallCenterProject_NotExist") as string;
                        MessageBox.Show(operation_voicecallproject_noexist);
                        this.Close();
                    }
                }
            }
        }

        private void ClickListener()
        {
            // This is null when the edit constructor was used, but this method is started only
            // from the create path.
            if (mConfirmButton_ClickListener != null)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    mConfirmButton_ClickListener.ConfirmButton(mCallCenterProjectWindow);
                }));

            }
        }
    }
}
