/*
 * Plays one alarm video in a window, first downloading it from Alibaba Cloud OSS when no local
 * copy exists. The caller passes the video record and storage credentials through
 * getAlarmVideoParams before the window loads. Window_Loaded then calls resetplay, which either
 * plays the cached file or starts a BackgroundWorker download. The worker streams the object to
 * the local record path, and its completion handler swaps the loading view for the player and
 * calls media_play. MediaOpened starts a one-second timer that moves the timeline slider, and
 * closing an alarm-video window cancels the worker, stops the timer and clears the static
 * reference held by AlarmVideoWindow.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using EvsaNia.Settings;
using EvsaNia.Utils;

namespace EvsaNia.Media
{
    /// <summary>
    /// Interaction logic for MediaElementWindow.xaml
    /// </summary>
    public partial class MediaElementWindow : Window
    {
        private const string TAG = "[CYLANEX]MediaElementWindow:";
        /// <summary>
        /// Compared with MediaType.ALARM_VIDEO_WINDOW_TYPE in Window_Closed; any other value skips
        /// the close-time cleanup.
        /// </summary>
        private int window_type = 0;
        AlarmVideoBean mAlarmVideoBean;
        Aliyun_OssAuthBean mOssAuthBean;
        /// <summary>
        /// Holds the download in flight; RunWorkerCompleted ignores any finishing worker that is no
        /// longer stored here.
        /// </summary>
        BackgroundWorker mdownloadBackgroundWorker;
        /// <summary>
        /// Created on the first MediaOpened and reused afterwards; null before that and again after
        /// close.
        /// </summary>
        DispatcherTimer timelineTimer;

        /// <summary>
        /// Must run before the window loads, since Window_Loaded reads mAlarmVideoBean.name
        /// immediately.
        /// </summary>
        public void getAlarmVideoParams(AlarmVideoBean bean, Aliyun_OssAuthBean ossauth)
        {
            mAlarmVideoBean = bean;
            mOssAuthBean = ossauth;
        }

        public void resetplay()
        {
            // The local file is found by the record's name, so a file left by an earlier download
            // plays without contacting storage.
            if (!FileUtils.IsAlarmRecordFileExistByfilename(mAlarmVideoBean.name))
            {
                // The loading view stays up while downloading, and its text is replaced by
                // progress values or an error message.
                mediaElement.Stop();
                LoadingView.Visibility = Visibility.Visible;
                mediaElement.Visibility = Visibility.Hidden;
                startTodownload();
            }
            else
            {
                mediaElement.Visibility = Visibility.Visible;
                LoadingView.Visibility = Visibility.Hidden;
                media_play();
            }
        }
        public MediaElementWindow(int type)
        {
            InitializeComponent();
            window_type = type;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            playfileTextBlock.Text = "(" + mAlarmVideoBean.name + ")";
            resetplay();
        }
        
        private void media_play()
        {
            mediaElement.Stop();
            // Clearing Source first makes the next assignment a real property change, so the
            // element reopens the file even when the path is unchanged.
            mediaElement.Source = null;
            string path = FileUtils.getAlarmRecordFilePath(mAlarmVideoBean.name);

            mediaElement.Source = new Uri(path, UriKind.Absolute);
            mediaElement.Play();
            PlayCheckBox.IsChecked = true;
        }

        private void startTodownload()
        {
            mdownloadBackgroundWorker = new BackgroundWorker();
            // Window_Closed calls CancelAsync, which throws InvalidOperationException on a worker
            // without cancellation support.
            mdownloadBackgroundWorker.WorkerSupportsCancellation = true;
            mdownloadBackgroundWorker.RunWorkerCompleted += MdownloadBackgroundWorker_RunWorkerCompleted;
            mdownloadBackgroundWorker.DoWork += MdownloadBackgroundWorker_DoWork;
            // DoWork runs on a thread-pool thread, and RunWorkerCompleted is raised back on the UI
            // thread that started it, so it may touch controls.
            mdownloadBackgroundWorker.RunWorkerAsync();
        }

        private void MdownloadBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var path = FileUtils.getAlarmRecordFilePath(mAlarmVideoBean.name);

                OssClient client = new OssClient(mOssAuthBean.endpoint, mOssAuthBean.accessKeyId, mOssAuthBean.accessKeySecret);

                // The object key is the record's upload_uuid, while the local file is named after
                // its name.
                var req = new GetObjectRequest(mOssAuthBean.bucketName, mAlarmVideoBean.upload_uuid);
                req.StreamTransferProgress += streamProgressCallback;
                var obj = client.GetObject(req);
                using (var stream = obj.Content)
                {
                    // Copies in 1 MiB chunks until Read returns 0; FileMode.Create truncates any
                    // existing file at the path first.
                    byte[] buf = new byte[1024 * 1024];
                    int len = 0;
                    using (var fs = System.IO.File.Open(path, System.IO.FileMode.Create))
                    {
                        while ((len = stream.Read(buf, 0, buf.Length)) > 0)
                        {
                            fs.Write(buf, 0, len);
                        }
                    }
                }
            }
            catch (Aliyun.OSS.Common.OssException ex)
            {
                CylanexConstants.showLog(TAG + "startTodownload is failed." + "ex : " + ex.Message);
                // Rethrowing lets the worker deliver the exception as e.Error to
                // RunWorkerCompleted; other exception types arrive there too, just without this
                // log line.
                throw;
            }
        }

        private void MdownloadBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            worker.Dispose();
            // A worker that was replaced, or cleared by Window_Closed, stops here, so its result
            // never touches the view.
            if (mdownloadBackgroundWorker != worker)
                return;
            mdownloadBackgroundWorker = null;
            if (e.Error != null) 
            {
                CylanexConstants.showLog(TAG + "MdownloadBackgroundWorker_RunWorkerCompleted error, e : " + e.Error.ToString());
                // On failure the loading view stays visible and shows the error message instead of
                // the progress value.
                loadingTextBlock.Text = e.Error.Message;
                return;
            }
            LoadingView.Visibility = Visibility.Hidden;
            mediaElement.Visibility = Visibility.Visible;
            media_play();
        }

        private void streamProgressCallback(object sender, StreamTransferProgressArgs args)
        {
            // The value is copied into a local for the queued lambda, and BeginInvoke posts the
            // update to the UI thread without blocking the download thread.
            var download_process = args.PercentDone;
            this.Dispatcher.BeginInvoke
                (
                    new Action(() => {
                        loadingTextBlock.Text = download_process.ToString();
                    }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (window_type == MediaType.ALARM_VIDEO_WINDOW_TYPE)
            {
                if (mdownloadBackgroundWorker != null && mdownloadBackgroundWorker.IsBusy)
                {
                    mdownloadBackgroundWorker.CancelAsync();
                    mdownloadBackgroundWorker = null;
                }
                if (timelineTimer != null)
                {
                    timelineTimer.Stop();
                    timelineTimer = null;
                }
				// Clears the static reference so AlarmVideoWindow no longer points at this closed
				// window.
				AlarmVideoWindow.mMediaElementWindow = null;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            // Dispatches on the clicked button's Tag string; a button without a Tag would throw
            // here.
            string tag = bt.Tag.ToString();

            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
            else if (tag == "button_max")
            {
                // Swapping visibility keeps exactly one of the maximize and restore buttons shown,
                // matching the double-click handler below.
                button_max.Visibility = Visibility.Hidden;
                button_max_restore.Visibility = Visibility.Visible;
                this.WindowState = WindowState.Maximized;
            }
            else if (tag == "button_max_restore")
            {
                button_max.Visibility = Visibility.Visible;
                button_max_restore.Visibility = Visibility.Hidden;
                this.WindowState = WindowState.Normal;
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void TopGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click toggles between normal and maximized and swaps the two buttons the
            // same way Button_Click does.
            if (e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                    button_max.Visibility = Visibility.Hidden;
                    button_max_restore.Visibility = Visibility.Visible;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                    button_max.Visibility = Visibility.Visible;
                    button_max_restore.Visibility = Visibility.Hidden;
                }
            }
        }

        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The slider range is in seconds; a 90-second clip gives Maximum 90 and a total label
            // of 00:01:30.
            timelineSlider.Maximum = mediaElement.NaturalDuration.TimeSpan.TotalSeconds;
            totaltimeTextBlock.Text = mediaElement.NaturalDuration.TimeSpan.ToString();
            // Only the first opened media creates the timer, so replays do not add more tick
            // handlers.
            if(timelineTimer == null)
            {
                timelineTimer = new DispatcherTimer();
                timelineTimer.Tick += TimelineTimer_Tick;
                timelineTimer.Interval = TimeSpan.FromSeconds(1);
                timelineTimer.Start();
            }
        }

        private void TimelineTimer_Tick(object sender, EventArgs e)
        {
            // Setting Value raises timelineSlider_ValueChanged, which writes the position back and
            // refreshes the time label each second.
            timelineSlider.Value = mediaElement.Position.TotalSeconds;
        }

        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stop rewinds to the start, and unchecking the box means the next click plays from
            // the beginning.
            mediaElement.Stop();
            PlayCheckBox.IsChecked = false;
        }

        private void PlayCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // IsChecked is nullable; the cast relies on the box holding true or false.
            bool ischecked = (bool)cb.IsChecked;

            if (ischecked)
                mediaElement.Play();
            else mediaElement.Pause();
        }

        private void ControlMedia_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Stop();
            PlayCheckBox.IsChecked = false;
        }

        private void timelineSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider values are seconds; 75.0 seeks to 00:01:15, which is also the label shown.
            mediaElement.Position = TimeSpan.FromSeconds(timelineSlider.Value);
            postimeTextBlock.Text = mediaElement.Position.ToString(@"hh\:mm\:ss");
        }
    }
}
