/*
 * Shows the running assembly's version, asks the server for the latest app version off the UI
 * thread, and, when a newer version exists and the user has pressed the check button, downloads
 * the installer with a BackgroundWorker. The worker signals its stages through ReportProgress,
 * using the percentage slot as a stage code (init, percent, finished, error) and UserState as the
 * payload. MDownloadBackgroundWorker_ProgressChanged routes each code to a handler that switches
 * panels and updates the progress bar and taskbar progress. When the download finishes, the
 * ".download" file is renamed to its final name and started as a process. mHasDownload and
 * mDownloadBackgroundWorker are shared between the check, the worker callbacks and the cancel and
 * close paths.
 */
using System;
using System.Windows;
using EvsaNia.http;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using EvsaNia.Utils;
using System.Windows.Controls;
using System.Windows.Shell;
using Microsoft.Win32;
using EvsaNia.Widgets;

namespace EvsaNia.Settings
{
    public partial class VersionUpdateWindow : Window
    {
        private const string TAG = "[CYLANEX]VersionUpdateWindow:";
        /// <summary>
        /// Filled by CheckUpdate on a thread-pool thread, read on the UI thread for the comparison
        /// and later by DoWork for the download URLs.
        /// </summary>
        private AppVersionBean mAppVersionBean;
        /// <summary>
        /// mmajor, mminor and mbuild come from the executing assembly's version and are the
        /// baseline for the "is newer" test in CheckUpdate.
        /// </summary>
        private int mmajor;
        private int mminor;
        private int mbuild;
        /// <summary>
        /// Set when a download worker is started and cleared in RunWorkerCompleted, so repeated
        /// checks do not start a second download while one is running.
        /// </summary>
        private bool mHasDownload = false;
        private BackgroundWorker mDownloadBackgroundWorker;

        /// <summary>
        /// These values travel in ReportProgress's percentage argument as stage codes, not
        /// percentages; the real percent for stage 2 is carried in UserState.
        /// </summary>
        private const int PROGRESS_FILE_DWON_INIT = 1;
        private const int PROGRESS_FILE_DOWN_PERCENT = 2;
        private const int PROGRESS_FILE_DOWN_FINISHED = 3;
        private const int PROGRESS_FILE_DOWN_ERROR = 99;

        public VersionUpdateWindow()
        {
            InitializeComponent();

            this.initView();
        }

        private void initView() 
        {
            // Must exist before the progress handlers set ProgressState and ProgressValue on it.
            TaskbarItemInfo = new TaskbarItemInfo();
            System.Reflection.AssemblyName assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            mmajor = assemblyName.Version.Major;
            mminor = assemblyName.Version.Minor;
            mbuild = assemblyName.Version.Build;

            string versionNumber = mmajor.ToString() + "." + mminor.ToString() + "." + mbuild.ToString();
            this.CurrentVersionText.Text = versionNumber;

            // Passing true only shows whether an update exists; the download starts only from the
            // button-triggered check.
            CheckUpdate(true);
        }

        /// <summary>
        /// The server call runs on a thread-pool thread, then the UI work is queued on the
        /// Dispatcher at SystemIdle priority. A null result shows the "no update" text; otherwise
        /// the server version is compared field by field with the assembly version. IsInitChecked
        /// false lets a newer version start the download.
        /// </summary>
        private void CheckUpdate(bool IsInitChecked)
        {
            Action action = () =>
            {
                mAppVersionBean = SettingsAPI.getAppVersion();

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    load.Visibility = Visibility.Hidden;
                    if (mAppVersionBean == null)
                    {
                        CheckVersionText.Visibility = Visibility.Visible;
                        updatable_versionStackPanel.Visibility = Visibility.Hidden;
                    }
                    else
                    {

                        // app_version is expected as "major.minor.build"; at least three
                        // dot-separated parts are indexed below.
                        String[] tempArray = mAppVersionBean.app_version.Split(new char[]{'.'});
 
                        // Worked against current 2.5.13: server 2.6.0 sets hasNewMinor, 2.5.14
                        // sets hasNewBuild, 3.0.0 sets hasNewMajor, while 1.9.20 and 2.4.20 set
                        // none, because the lower major or minor blocks the later tests.
                        bool hasNewMajor = int.Parse(tempArray[0]) > mmajor;
                        bool hasNewMinor = int.Parse(tempArray[1]) > mminor && !(int.Parse(tempArray[0]) < mmajor);
                        bool hasNewBuild = int.Parse(tempArray[2]) > mbuild && int.Parse(tempArray[0]) >= mmajor && !(int.Parse(tempArray[1]) < mminor);
                        
                        if (hasNewMajor || hasNewMinor || hasNewBuild)
                        {
                            CheckVersionText.Visibility = Visibility.Hidden;
                            updatable_versionStackPanel.Visibility = Visibility.Visible;
                            UpdatableVersionText.Text = mAppVersionBean.app_version;

                            // Download only on a user-requested check, and only if no worker is
                            // already running.
                            if (!IsInitChecked && !mHasDownload)
                            {
                                mHasDownload = true;
                                // Created inside the Dispatcher callback, so its ProgressChanged
                                // and RunWorkerCompleted handlers run on the UI thread and can
                                // touch controls.
                                mDownloadBackgroundWorker = new BackgroundWorker();
                                mDownloadBackgroundWorker.WorkerSupportsCancellation = true;
                                mDownloadBackgroundWorker.WorkerReportsProgress = true;
                                mDownloadBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.MDownloadBackgroundWorker_ProgressChanged);
                                mDownloadBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.MDownloadBackgroundWorker_RunWorkerCompleted);
                                this.mDownloadBackgroundWorker.DoWork += new DoWorkEventHandler(this.MDownloadBackgroundWorker_DoWork);
                                this.mDownloadBackgroundWorker.RunWorkerAsync();
                            }

                        }
                        else //not need update
                        {
                            CheckVersionText.Visibility = Visibility.Visible;
                            updatable_versionStackPanel.Visibility = Visibility.Hidden;
                        }
                    }

                }), System.Windows.Threading.DispatcherPriority.SystemIdle); //更新界面
            };
            action.BeginInvoke(null, null);
        }

        /// <summary>
        /// Each stage code calls its handler with the payload sent by DoWork; unknown codes are
        /// ignored.
        /// </summary>
        private void MDownloadBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            switch (e.ProgressPercentage)
            {
                case PROGRESS_FILE_DWON_INIT:
                    this.progress_file_down_init(e.UserState);
                    break;
                case PROGRESS_FILE_DOWN_PERCENT:
                    this.progress_file_down_percent(e.UserState);
                    break;
                case PROGRESS_FILE_DOWN_FINISHED:
                    this.progress_file_down_finished(e.UserState);
                    break;
                case PROGRESS_FILE_DOWN_ERROR:
                    this.progress_file_down_error();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears taskbar progress and returns the window to the check-version panel.
        /// </summary>
        private void progress_file_down_error()
        {
            TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
            this.down_finishStackPanel.Visibility = Visibility.Hidden;
            this.Check_versionStackPanel.Visibility = Visibility.Visible;
            this.load_updateStackPanel.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// The payload is a ReplacePath. An empty sourcePath means DoWork found the final file
        /// already present, so the file is only launched. Otherwise every .exe in the version
        /// folder is deleted before the ".download" file is moved onto destPath, because File.Move
        /// throws if the target exists. Any exception is logged and the UI is reset through
        /// progress_file_down_error.
        /// </summary>
        private void progress_file_down_finished(Object o)
        {
            TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
            this.VersionProgressBar.Value = 100;
            this.down_finishStackPanel.Visibility = Visibility.Visible;
            this.Check_versionStackPanel.Visibility = Visibility.Hidden;
            this.load_updateStackPanel.Visibility = Visibility.Hidden;

            try
            {
                if(o == null) return;
                ReplacePath mReplacePath = o as ReplacePath;
                if (!string.IsNullOrEmpty(mReplacePath.sourcePath))
                {

                    DirectoryInfo dirInfo = new DirectoryInfo(FileUtils.getVersionFolderPath());
                    FileInfo[] fileInfo = dirInfo.GetFiles();
                    for (int j = fileInfo.Length - 1; j >= 0; j--)
                    {
                        if (fileInfo[j].Extension.Equals(".exe")) fileInfo[j].Delete();
                    }

                    File.Move(mReplacePath.sourcePath, mReplacePath.destPath);
                }

                if (String.IsNullOrEmpty(mReplacePath.destPath))
                {
                    return;
                }

                Process myprocess = new Process();
                myprocess.StartInfo.FileName = mReplacePath.destPath;


                myprocess.Start();
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG + "progress_file_down_finished, ex: " + ex.Message.ToString());
                this.progress_file_down_error();
            }
        }

        /// <summary>
        /// UserState is an int 0 for the first report and a long percent afterwards;
        /// Convert.ToInt32 accepts both.
        /// </summary>
        private void progress_file_down_percent(Object o)
        {
            try
            {
                Int32 progress = Convert.ToInt32(o);
                TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                // Taskbar progress takes 0 to 1, e.g. 45 becomes 0.45, while the progress bar
                // takes the raw percent.
                TaskbarItemInfo.ProgressValue = progress / 100.00;
                this.VersionProgressBar.Value = progress;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("progress_file_down_percent, ex: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The payload is the total size in megabytes, boxed as a Double by DoWork, so the direct
        /// unboxing cast matches.
        /// </summary>
        private void progress_file_down_init(Object o)
        {
            if (o == null)
            {
                return;
            }

            Double size = (Double)o;
            this.VersionSizeText.Text = size.ToString();
            this.VersionProgressBar.Value = 0;
            this.Check_versionStackPanel.Visibility = Visibility.Hidden;
            this.load_updateStackPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Requests download_url on the main or EN base address and falls back to
        /// backup_download_url when the status is not OK. The response is streamed into a
        /// ".download" file and reported as init, percent and finished stages. Cancellation or a
        /// short stream leaves finished false, so nothing is launched.
        /// </summary>
        private void MDownloadBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                String requestUrl = String.Empty;
                HttpWebResponse mResponse = null;

                requestUrl = CylanexConstants.CH_WEB + mAppVersionBean.download_url;
                if (CylanexConstants.SUPPORT_CYLANEX_PHONE_EN)
                    requestUrl = CylanexConstants.EN_WEB + mAppVersionBean.download_url;
                mResponse = HttpWebResponseUtility.getHttpResponse(requestUrl, null);

                if (mResponse.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    requestUrl = mAppVersionBean.backup_download_url;
                    mResponse = HttpWebResponseUtility.getHttpResponse(requestUrl, null);
                }
                Stream mStream = mResponse.GetResponseStream();

                // For a download_url such as "/a/b.exe" the split gives "", "a" and "b.exe", so
                // index 2 is the file name.
                String[] tempArray = mAppVersionBean.download_url.Split(new char[] { '/' });
                String destPath = FileUtils.getVersionFilePath(tempArray[2]);

                // An installer already at destPath is reported as finished straight away with an
                // empty source path, which makes the finished handler skip the move and only
                // launch it.
                if (File.Exists(destPath))
                {
                    ReplacePath mReplacePath = new ReplacePath("", destPath);
                    mDownloadBackgroundWorker.ReportProgress(PROGRESS_FILE_DOWN_FINISHED, mReplacePath);
                    mStream.Close();
                    return;
                }

                String downPath = FileUtils.getVersionFilePath(tempArray[2] + ".download");
                ReplacePath mReplace = new ReplacePath(downPath, destPath);

                // Bytes to megabytes rounded to two places, e.g. 5,242,880 bytes gives 5.0.
                Double totalSize = Math.Round((Double)mResponse.ContentLength / 1048576.0, 2);
                mDownloadBackgroundWorker.ReportProgress(PROGRESS_FILE_DWON_INIT, totalSize);
                FileStream fileStream = new FileStream(mReplace.sourcePath, FileMode.Create);
                bool finished = false;
                try
                {
                    byte[] sizebuffer = new byte[102400];
                    int read = mStream.Read(sizebuffer, 0, sizebuffer.Length);
                    // size is one percent of the length, and mNextTotal is the next threshold to
                    // pass. For 10,000,000 bytes, size is 100,000; after two 102,400-byte reads
                    // the position 204,800 passes it and 2 percent is reported. Larger reads can
                    // skip several percent at once.
                    long size = mResponse.ContentLength / 100;
                    long mNextTotal = size;

                    mDownloadBackgroundWorker.ReportProgress(PROGRESS_FILE_DOWN_PERCENT, 0);
                    while (read > 0)
                    {
                        fileStream.Write(sizebuffer, 0, read);

                        // Checked after the chunk is written; breaking here leaves finished false,
                        // so no finished stage is reported.
                        if (mDownloadBackgroundWorker.CancellationPending)
                        {
                            break;
                        }
                        // Completion is only recognised when the written length equals
                        // ContentLength exactly.
                        if (fileStream.Position == mResponse.ContentLength)
                        {
                            finished = true;
                            break;
                        }

                        if (mResponse.ContentLength > 0 && fileStream.Position > mNextTotal)
                        {
                            mNextTotal = mNextTotal + size;
                            mDownloadBackgroundWorker.ReportProgress(PROGRESS_FILE_DOWN_PERCENT, (fileStream.Position * 100) / mResponse.ContentLength);
                        }
                        read = mStream.Read(sizebuffer, 0, sizebuffer.Length);
                    }
                    // ContentLength is -1 when the server sends no length; then reaching the end
                    // of the stream counts as finished.
                    if (read <= 0 && mResponse.ContentLength < 0)
                    {
                        finished = true;
                    }
                }
                finally
                {
                    // Both streams are closed even if a read or write throws, before the finished
                    // stage is reported.
                    fileStream.Close();
                    mStream.Close();
                }
                if (finished)
                {
                    mDownloadBackgroundWorker.ReportProgress(PROGRESS_FILE_DOWN_FINISHED, mReplace);
                }

            }
            catch (System.Net.WebException wex)
            {
                CylanexConstants.showLog("MDownloadBackgroundWorker_DoWork failed, ex : " + wex.Message.ToString());
                // Only these three statuses show the server-error message and send the error
                // stage; other web errors are just logged and leave the panels as they are.
                if (wex.Status == System.Net.WebExceptionStatus.ProtocolError || wex.Status == System.Net.WebExceptionStatus.Timeout
                    || wex.Status == System.Net.WebExceptionStatus.NameResolutionFailure)//404
                {

                    string tips_info = Application.Current.FindResource("HttpRequestServerError").ToString();
                    MessageBoxUI.Show(tips_info);
                    mDownloadBackgroundWorker.ReportProgress(PROGRESS_FILE_DOWN_ERROR);
                }
            }
        }

        /// <summary>
        /// Clears the running flag and releases the worker so a later check can start a new
        /// download; errors thrown out of DoWork arrive here in e.Error.
        /// </summary>
        private void MDownloadBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mHasDownload = false;
            this.mDownloadBackgroundWorker.Dispose();
            this.mDownloadBackgroundWorker = null;

            if (e.Error != null)
            {
                CylanexConstants.showLog("[CYLANEX]VersionUpdateWindow:MDownloadBackgroundWorker error, e : " + e.Error.ToString());
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = this.TryFindResource("settings_version_update") as String;
        }

        private void MainWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// The close and minimise buttons share this handler and are told apart by their Tag.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button current_button = sender as Button;
            string tag = current_button.Tag.ToString();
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
        /// A running download is asked to stop, and the static reference in SettingsUI is cleared
        /// so a new window can be created later.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (mDownloadBackgroundWorker != null && mDownloadBackgroundWorker.IsBusy)
            {
                mDownloadBackgroundWorker.CancelAsync();
            }

            SettingsUI.mVersionUpdateWindow = null;
        }

        /// <summary>
        /// The buttons are told apart by Name. The check button reruns CheckUpdate with false so a
        /// newer version starts downloading. Cancel requests a stop and restores the check panel at
        /// once; the worker stops after its current chunk. The file button launches a user-picked
        /// file, and failures to start it are ignored.
        /// </summary>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]VersionUpdateWindow:UpdateButton_Click...");
            Button current_Button = sender as Button;
            string button_name = current_Button.Name.ToString();
            if (button_name.Equals("check_updateButton"))
            {
                CheckVersionText.Visibility = Visibility.Hidden;
                load.Visibility = Visibility.Visible;
                updatable_versionStackPanel.Visibility = Visibility.Hidden;
                CheckUpdate(false);
            }
            else if (button_name.Equals("updateCancelButton"))
            {
                if (mDownloadBackgroundWorker != null && mDownloadBackgroundWorker.IsBusy)
                {
                    mDownloadBackgroundWorker.CancelAsync();
                }

                this.down_finishStackPanel.Visibility = Visibility.Hidden;
                this.Check_versionStackPanel.Visibility = Visibility.Visible;
                this.load_updateStackPanel.Visibility = Visibility.Hidden;
            }
            else if (button_name.Equals("openFiledialogButton"))
            {
                var init_dir = FileUtils.getVersionFolderPath();
                string ProgramFileName = this.OpenFileDialog(init_dir);
                if (string.IsNullOrEmpty(ProgramFileName))
                {
                    return;
                }

                try
                {
                    Process myprocess = new Process();
                    myprocess.StartInfo.FileName = ProgramFileName;
                    myprocess.Start();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Returns an empty string when the dialog is dismissed, which the caller treats as nothing
        /// to run.
        /// </summary>
        private String OpenFileDialog(string init_dir)
        {
            Microsoft.Win32.OpenFileDialog mOpenFileDialog = new Microsoft.Win32.OpenFileDialog();
            mOpenFileDialog.InitialDirectory = init_dir;
            mOpenFileDialog.RestoreDirectory = true;
            //Filter
            mOpenFileDialog.Filter = this.FindResource("settings_open_folder") as string;
            mOpenFileDialog.ShowDialog();

            return mOpenFileDialog.FileName;
        }

        /// <summary>
        /// Fetches the footer info on the UI thread and passes its website to Process.Start; a null
        /// result does nothing.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            AppFooterInfo mAppFooterInfo = SettingsAPI.getFooterInfo(CylanexConfig.getDomainBean().new_php_restapi);
            if (mAppFooterInfo != null)
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(mAppFooterInfo.website));
        }
    }
}
