/*
 * Manages a window that lists the configured ONVIF cameras. In it the user can check cameras,
 * start or stop a preview, and hand a camera to an external recording process. Control leaves the
 * window as PJSIPMsg objects pushed onto PriorityQueue. The checked cameras are stored per user
 * through CamsDAO as one comma-joined RTSP string, read two seconds after load and written back on
 * close. camera_rtsp holds what to preview and mcamera_rtsp_list holds the checked cameras.
 * IsPreviewPlaying and CylanexConfig's monitor flag together track whether a preview is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using EvsaNia.MonitorCams;
using EvsaNia.PJSIP;
using EvsaNia.Call;
using System.Threading;
using EvsaNia.Utils;
using System.Diagnostics;

namespace EvsaNia.Settings
{
    /// <summary>
    /// CameraPreview.xaml 
    /// </summary>
    public partial class CameraPreviewWindow : Window
    {
        /// <summary>
        /// User id used as the key when CamsDAO reads and saves this user's checked cameras.
        /// </summary>
        private String mUserId;

        private const String TAG = "[CYLANEX]CameraPreview:";

        /// <summary>
        /// RTSP address, or comma-joined addresses, of the current or next preview. It is cleared
        /// on stop and set to null on close.
        /// </summary>
        private StringBuilder camera_rtsp;

        /// <summary>
        /// RTSP addresses of the checked cameras, in the order they were checked. Window_Closing
        /// joins and saves it, then sets it to null, and initView checks for that null.
        /// </summary>
        private List<String> mcamera_rtsp_list;

        /// <summary>
        /// True from the moment a start message is queued, or a running preview is restored in
        /// initView, until PreviewStop or a confirmed close.
        /// </summary>
        private bool IsPreviewPlaying = false;

        public CameraPreviewWindow(String userid)
        {
            InitializeComponent();
            mUserId = userid;
            camera_rtsp = new StringBuilder();
            mcamera_rtsp_list = new List<String>();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The camera message is queued on the UI thread before the delayed view setup begins.
            initCamera();

            // A background thread keeps the two-second wait in initView off the UI thread and does
            // not keep the process alive.
            Thread mThread = new Thread(new ThreadStart(initView));
            mThread.IsBackground = true;
            mThread.Start();
        }

        private void initCamera()
        {
            try
            {
                CylanexConstants.showLog("initCamera ");
                PJSIPMsg msg = new PJSIPMsg();
                msg.type = 2;
                msg.control_type = 20;
                PriorityQueue.push(msg);

            }
            catch (Exception e)
            {
                CylanexConstants.showLog("initCamera failed : " + e.Message.ToString());
            }
        }

        private void initView()
        {
            // Waits two seconds on the background thread, then hands all UI work to the dispatcher
            // thread.
            System.Threading.Thread.Sleep(2000);

            Dispatcher.BeginInvoke(new Action(delegate
            {
                // The list is null once Window_Closing has run, so a window closed during the wait
                // skips setup.
                if (null == mcamera_rtsp_list) return;
                string title = this.FindResource("Camera_Preview") as string;
                Title = title;

                LoadingView.Visibility = Visibility.Collapsed;

                // With no configured cameras, only the empty view is shown and the stored
                // selection is never read.
                if (null == CylanexConfig.getOnvifCameraList() || CylanexConfig.getOnvifCameraList().Count == 0)
                {
                    CameraPreviewEmptyView.Visibility = Visibility.Visible;
                    CameraPreviewList.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    CameraPreviewEmptyView.Visibility = Visibility.Collapsed;
                    CameraPreviewList.Visibility = Visibility.Visible;
                }

                // The stored value is a comma-joined RTSP list such as "a,b". A camera whose
                // converted name equals one entry is marked checked and appended to the list.
                string _camera_rtsp = CamsDAO.getCamsRtsp(mUserId);
                if (!String.IsNullOrEmpty(_camera_rtsp))
                {
                    for (int i = 0; i < CylanexConfig.getOnvifCameraList().Count; i++)
                    {
                        string item_camera_rtsp = CameraPreviewUtils.camerafullnametoRtsp(CylanexConfig.getOnvifCameraList()[i].name);
                        if (_camera_rtsp.Split(',').Contains(item_camera_rtsp))
                        {
                            CylanexConfig.getOnvifCameraList()[i].ischeck = true;
                            mcamera_rtsp_list.Add(item_camera_rtsp);
                        }
                    }
                    // When the monitor flag says a preview is already running, only the playing
                    // state of the UI is restored from the checked list. No start message is
                    // queued here.
                    if (CylanexConfig.getIsMonitorCams() && mcamera_rtsp_list.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(mcamera_rtsp_list[0]);
                        for (int i = 1; i < mcamera_rtsp_list.Count; i++)
                        {
                            sb.Append("," + mcamera_rtsp_list[i]);
                        }
                        camera_rtsp = sb;
                        Preview_Playing.Visibility = Visibility.Visible;
                        PreviewStart.Visibility = Visibility.Collapsed;
                        rtspText.Text = camera_rtsp.ToString();
                        IsPreviewPlaying = true;
                    }
                }
                // Bound only after the ischeck flags have been set by the loop above.
                CameraPreviewList.DataContext = CylanexConfig.getOnvifCameraList();
            }));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CameraPreview:Window_Closing...");

            // Answering No cancels the close and skips saving. Yes stops the running preview and
            // clears the monitor flag before saving.
            if (IsPreviewPlaying)
            {
                string closePreviewString = this.FindResource("Close_Preview") as string;
                MessageBoxResult res = MessageBox.Show("  " + closePreviewString, "", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    PJSIPMsg msg_url = new PJSIPMsg(PJSIPMsg.TYPE_STOP_ONVIF_PREVIEW);
                    PriorityQueue.push(msg_url);
                    CylanexConfig.setIsMonitorCams(false);
                }
            }

            // Joins the checked addresses with commas, so [a, b, c] gives "a,b,c". An empty or
            // null list saves an empty string.
            StringBuilder rtsp_database = new StringBuilder();
            if (null != mcamera_rtsp_list && mcamera_rtsp_list.Count > 0)
            {
                rtsp_database.Append(mcamera_rtsp_list[0]);
                for (int i = 1; i < mcamera_rtsp_list.Count; i++)
                {
                    rtsp_database.Append("," + mcamera_rtsp_list[i]);
                }
            }

            CamsDAO.saveCamsInfo(rtsp_database.ToString(), mUserId);

            camera_rtsp = null;
            mcamera_rtsp_list = null;
            // Clears the static reference SettingsUI keeps to this window.
            SettingsUI.mCameraPreviewWindow = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag, not its Name, chooses between closing and minimizing. Any other
            // tag does nothing.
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

        private void MainWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void CameraPreview_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CameraPreview:CameraPreview_MouseDoubleClick...");

            // Double-clicking previews only the selected camera. camera_rtsp is replaced by that
            // camera's single address, and the checked list stays unchanged.
            object selectedItem = CameraPreviewList.SelectedItem;

            if (selectedItem == null)
            {
                return;
            }
            else
            {
                CameraBean currentCamInfo = (CameraBean)selectedItem;
                if (null == currentCamInfo) return;

                string new_camera_rtsp = currentCamInfo.name;
                camera_rtsp.Clear();
                camera_rtsp.Append(CameraPreviewUtils.camerafullnametoRtsp(new_camera_rtsp));

                LogUtils.info(TAG, "init camera, camera_camera_rtsp = " + camera_rtsp.ToString());
                setStart_preview();
            }
        }

        private void setStart_preview()
        {
            // An empty camera_rtsp makes this method do nothing.
            if (!String.IsNullOrEmpty(camera_rtsp.ToString()))
            {
                if (IsPreviewPlaying)
                {
                    // Asking for the address already shown in rtspText returns without queuing
                    // anything.
                    if (camera_rtsp.ToString() == rtspText.Text)
                    {
                        return;
                    }
                    else
                    {
                        // A different address stops the running preview first. The sleep blocks
                        // the calling thread for 500 ms between queuing the stop and queuing the
                        // start.
                        PJSIPMsg msg_url = new PJSIPMsg(PJSIPMsg.TYPE_STOP_ONVIF_PREVIEW);
                        PriorityQueue.push(msg_url);
                        Thread.Sleep(500);
                    }
                }
                Preview_Playing.Visibility = Visibility.Visible;
                PreviewStart.Visibility = Visibility.Collapsed;
                rtspText.Text = camera_rtsp.ToString();
                // The address travels in onvif_preview_url. A comma-joined string from
                // PreviewStart is sent as one value.
                PJSIPMsg msg = new PJSIPMsg(PJSIPMsg.TYPE_START_ONVIF_PREVIEW);
                msg.onvif_preview_url = camera_rtsp.ToString();
                PriorityQueue.push(msg);
                IsPreviewPlaying = true;
                CylanexConfig.setIsMonitorCams(true);
            }
        }

        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]CameraPreview:Preview_Click...");

            Button btnBase = sender as Button;
            String btnName = btnBase.Name.ToString();
            // Both preview buttons share this handler and are told apart by their Name.
            if (btnName.Equals("PreviewStop"))
            {
                if (null != camera_rtsp)
                {
                    PreviewStart.Visibility = Visibility.Visible;
                    Preview_Playing.Visibility = Visibility.Collapsed;
                    PJSIPMsg msg = new PJSIPMsg(PJSIPMsg.TYPE_STOP_ONVIF_PREVIEW);
                    PriorityQueue.push(msg);
                    IsPreviewPlaying = false;
                    CylanexConfig.setIsMonitorCams(false);
                    // With camera_rtsp cleared, a later setStart_preview does nothing until an
                    // address is set again.
                    camera_rtsp.Clear();
                }
            }
            else if (btnName.Equals("PreviewStart"))
            {
                // Starting needs at least one checked camera. Otherwise the NO_select_Preview
                // resource text is shown.
                if (null == mcamera_rtsp_list || !(mcamera_rtsp_list.Count > 0))
                {
                    string title = this.TryFindResource("NO_select_Preview") as string;
                    MessageBox.Show(title);
                    return;
                }
                // All checked cameras are joined with commas, so checked cameras a and b give
                // "a,b".
                StringBuilder new_camera_rtsp = new StringBuilder();
                new_camera_rtsp.Append(mcamera_rtsp_list[0]);
                for (int i = 1; i < mcamera_rtsp_list.Count; i++)
                {
                    new_camera_rtsp.Append("," + mcamera_rtsp_list[i]);
                }
                camera_rtsp = new_camera_rtsp;
                setStart_preview();
            }
        }

        private void Checked_Click(object sender, RoutedEventArgs e)
        {
            // The CheckBox sits inside a list item, so its containing ListBoxItem is looked up to
            // reach the bound CameraBean.
            var listboxItem = CameraPreviewList.ContainerFromElement(sender as CheckBox) as ListBoxItem;
            object selectedItem = listboxItem.Content;
            if (null == selectedItem)
            {
                return;
            }
            else
            {
                CameraBean currentCamInfo = selectedItem as CameraBean;
                if (null == mcamera_rtsp_list)
                {
                    return;
                }
                // Appends the camera's RTSP address, keeping the list in the order the boxes were
                // checked.
                mcamera_rtsp_list.Add(CameraPreviewUtils.camerafullnametoRtsp(currentCamInfo.name));
            }
        }

        private void Unchecked_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var listboxItem = CameraPreviewList.ContainerFromElement(sender as CheckBox) as ListBoxItem;
                object selectedItem = listboxItem.Content;
                if (null == selectedItem)
                {
                    return;
                }
                else
                {
                    CameraBean currentCamInfo = selectedItem as CameraBean;
                    if (null == mcamera_rtsp_list || !(mcamera_rtsp_list.Count > 0))
                    {
                        return;
                    }
                    // List.Remove deletes only the first matching address. Exceptions here are
                    // logged and not rethrown.
                    mcamera_rtsp_list.Remove(CameraPreviewUtils.camerafullnametoRtsp(currentCamInfo.name));
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("[CYLANEX]CameraPreview:Unchecked_Click ex:" + ex.Message.ToString());
            }
        }

        private void MonitorRecordButton_Click(object sender, RoutedEventArgs e)
        {
            var listboxItem = CameraPreviewList.ContainerFromElement(sender as Button) as ListBoxItem;
            object selectedItem = listboxItem.Content;
            if (null == selectedItem)
            {
                return;
            }
            else
            {
                CameraBean currentCamInfo = selectedItem as CameraBean;
                string _camera_rtsp = CameraPreviewUtils.camerafullnametoRtsp(currentCamInfo.name);

                // Builds a space-separated command from the record keyword, camera index, RTSP
                // address and record folder, so index 3 gives "record 3 <rtsp> <folder>".
                StringBuilder sb = new StringBuilder();
                sb.Append(ExternalProcessType.MONITOR_RECORD);
                sb.Append(" " + currentCamInfo.index.ToString());
                sb.Append(" " + _camera_rtsp);
                sb.Append(" " + FileUtils.getCameraRecordFolderPath(_camera_rtsp));

                // If the recording process is already open, the command goes to its window through
                // WM_COPYDATA. Otherwise the process is started on a new thread with the command
                // as its argument.
                if (ProcessExternal.IsOpen_monitor_process())
                {
                    User32.CopyDataStruc myCDS;
                    myCDS = new User32.CopyDataStruc();

                    byte[] sarr = System.Text.Encoding.Default.GetBytes(sb.ToString());
                    int len = sarr.Length;
                    myCDS.lpData = sb.ToString();
                    // cbData is the command's byte count under Encoding.Default, plus one.
                    myCDS.cbData = len + 1;

                    // The target window is found by the text of the monitor_window_title resource.
                    IntPtr handle = User32.FindWindow(null, this.FindResource("monitor_window_title") as string);
                    User32.SendMessage(handle, User32.WM_COPYDATA, 0, ref myCDS);
                }
                else
                {
                    // 启动外部程序监控摄像机录像
                    Thread mThread = new Thread(new ParameterizedThreadStart(ProcessExternal.startProcess));
                    mThread.Start(sb.ToString());
                }
            }
        }

        private void RecordFolder_Click(object sender, RoutedEventArgs e)
        {
            string recordFolder = FileUtils.getCameraRecordFolder();

            // Starts the program named by the Fileprocessfilename resource, passing the record
            // folder as its argument.
            System.Diagnostics.Process ob = new System.Diagnostics.Process();
            ob.StartInfo.FileName = this.TryFindResource("Fileprocessfilename") as string;
            ob.StartInfo.Arguments = recordFolder;
            ob.Start();
        }
    }
}
