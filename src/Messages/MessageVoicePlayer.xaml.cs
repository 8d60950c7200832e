/*
 * Plays one voice message in a small draggable window, downloading, decrypting and saving it first
 * when no local copy exists for the attachment key. On load, Window_Loaded picks local playback,
 * HTTP download or a failure text. The download worker then hands off to the play worker on
 * success. The play worker drives a MediaPlayer and polls it, sending state codes through
 * ReportProgress that the UI-thread handler turns into progress bar and label updates. When the
 * play worker finishes, the window closes. The mIsClosing flag set in Window_Closing is how the
 * polling loop learns the window is going away.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.ComponentModel;
using System.Threading;
using EvsaNia.Utils;
using EvsaNia.PJSIP;
using EvsaNia.http;
using System.Net;

namespace EvsaNia.Messages
{
    /// <summary>
    /// MessageVoicePlayer.xaml 的交互逻辑
    /// </summary>
    public partial class MessageVoicePlayer : System.Windows.Window
    {
        //接收者Id
        private string mUserId;
        //发送方的用户名称
        private string mOppositeUserId;
        //用户发送的文件名
		private string mFileName;
        //从服务器下载文件的URL
        private string mRequestUrl;
        //文件存放的URL
        private string mUrl;
        //消息ID
        private string mMsg_id;
        /// <summary>
        /// Created, stopped, closed and set back to null only inside mPlayBackgroudWorker_DoWork.
        /// </summary>
        MediaPlayer mMediaPlayer;
        //关闭窗口
        private bool mIsClosing = false;
        //下载多媒体操作线程
        private BackgroundWorker mDownloadBackgroudWorker;
        //文件下载状态
        private bool mIsDownloadFirst = false;
        //播放操作线程
        private BackgroundWorker mPlayBackgroudWorker;
        //定义进度改变状态
        private const int PROGRESS_INIT = 0;
        //正在播放
        private const int PROGRESS_PLAYING = 1;
        //播放完成
        private const int PROGRESS_END = 2;
        //播放失败
        private const int PROGRESS_FAILED = 3;
        //判断消息的发送或者接受
        private bool mIsSent = false;

        //网络有消息端处理接受的语音
        public MessageVoicePlayer(string attachName, string msg_id)
        {
            // attachName is read as a fixed layout: the first ten characters are the owner id,
            // index 10 is skipped and the rest is the file name. For example, "0123456789_a.amr"
            // gives owner "0123456789" and file "a.amr". A string shorter than 11 characters makes
            // Substring throw here.
            InitializeComponent();
            mUrl=attachName;
            mMsg_id=msg_id;
            CylanexConstants.showLog("MessageVoicePlayer attachName = " + attachName);
            mUserId = CylanexConfig.getCurrentUserId();
            mOppositeUserId = attachName.Substring(0, 10);
            mFileName = attachName.Substring(11);
            mRequestUrl=MessageUtils.getMsgVoiceServerUrl(mOppositeUserId, mFileName);

        }
        /// <summary>
        /// This constructor sets no request URL or owner id. Window_Loaded can then only play a
        /// file already stored for attachName, and otherwise shows the failure text.
        /// </summary>
        public MessageVoicePlayer(string attachName, string msg_id, bool sent)
        {
            InitializeComponent();
            mUrl = attachName;
            mMsg_id = msg_id;
            mIsSent = sent;
            mUserId = CylanexConfig.getCurrentUserId();
        }
        private void MainWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove is only called while the left button is down, since WPF throws from
            // DragMove otherwise.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) //鼠标左键按下
            {
                DragMove();
            } 
        }

        /// <summary>
        /// 窗口按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag selects the action. Only "button_close" does anything, and every
            // other tag is ignored.
            string btn_tag = btn.Tag.ToString();
            switch (btn_tag)
            {
                case "button_close":
                    this.Close();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Decides the path on load: a stored file plays at once, an http or https request URL
        /// starts a download, and anything else shows the failure text.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The Uri is built only when a request URL exists. A malformed URL throws here and
                // is only logged by the catch, so the label keeps its design-time text.
                Uri requestUri = null;
                if (!string.IsNullOrEmpty(mRequestUrl))
                {
                    requestUri = new Uri(mRequestUrl);
                }             
                                
                // A local copy always wins over downloading, so a message is fetched at most once
                // per stored file.
                if (FileUtils.isMsgVoiceExistByUrl(mUrl))
                {
                    if (CylanexConstants.IS_DEBUG)
                    {
                        Console.WriteLine("Download Voice Exist url : " + mUrl);
                    }
                    // A replay of a stored file must not rewrite the stored length or resend the
                    // read notice; the play worker checks this flag.
                    mIsDownloadFirst = false;
                    LengthTextBlock.Text = FindResource("voice_message_playing") as string;
                    startToPlay();
                }
                else if (requestUri != null && ("http".Equals(requestUri.Scheme, StringComparison.CurrentCultureIgnoreCase) || "https".Equals(requestUri.Scheme, StringComparison.CurrentCultureIgnoreCase)))
                {
                    if (CylanexConstants.IS_DEBUG)
                    {
                        Console.WriteLine("Download Voice HTTP request_url : " + mRequestUrl
                        + ", owner_user_id = " + mOppositeUserId + ", file_name = " + mFileName);
                    }
                    // The flag marks a fresh download, so the play worker updates the stored
                    // length and pushes the read notice once the duration is known.
                    mIsDownloadFirst = true;
                    LengthTextBlock.Text = FindResource("voice_message_downloading") as string;
                    startToDownload();
                }
                else
                {
                    LengthTextBlock.Text = FindResource("voice_message_play_failed") as string;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("voice player error, ex: " + ex.Message.ToString());
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting this flag is the only thing that stops the play worker's polling loop early.
            // The loop sees it on its next check, within about half a second.
            mIsClosing = true;
        }

        /// <summary>
        /// 开启下载文件的线程
        /// </summary>
        private void startToDownload()
        {
            // A new worker is made per call. Started from the UI thread, its RunWorkerCompleted
            // handler runs back on the UI thread, where touching LengthTextBlock is allowed.
            mDownloadBackgroudWorker = new BackgroundWorker();
            mDownloadBackgroudWorker.WorkerReportsProgress = false;
            mDownloadBackgroudWorker.WorkerSupportsCancellation = true;
            mDownloadBackgroudWorker.RunWorkerCompleted+=new RunWorkerCompletedEventHandler(mDownloadBackgroudWorker_RunWorkerCompleted);
            mDownloadBackgroudWorker.DoWork += new DoWorkEventHandler(mDownloadBackgroudWorker_DoWork);
            mDownloadBackgroudWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 下载线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mDownloadBackgroudWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The server returns encrypted bytes. They are decrypted with a password derived
                // from the owner id and file name, then saved under mUrl, where
                // isMsgVoiceExistByUrl and getMsgVoiceFilePathByUrl find them later.
                byte[] encrypt;
                using (WebClient client = new WebClient())
                {
                    // The authorization header must be set before DownloadData or the request goes
                    // out without it.
                    client.Headers[HttpWebResponseUtility.AUTHORIZATION] = HttpWebResponseUtility.AUTHORIZATION_STR;
                    encrypt = client.DownloadData(mRequestUrl);
                }
 
                string passwd = AESUtils.createSeed(mOppositeUserId, mFileName);
                Stream stream = new MemoryStream(AESUtils.getDecryptBytes(passwd, encrypt));
                FileUtils.saveMsgVoiceByUrl(mUrl, stream);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("mDownloadBackgroudWorker_DoWork failed, ex : " + ex.Message.ToString());
                // The rethrow is what makes e.Error non-null in the completed handler, which then
                // shows the failure text instead of playing.
                throw;
            }
        }

        /// <summary>
        /// 下载线程完成的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mDownloadBackgroudWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null error means the decrypted file was saved, so playback can start from the
            // stored path.
            if (e.Error == null)
            {
                startToPlay();
            }
            else
            {
                LengthTextBlock.Text = FindResource("voice_message_play_failed") as string;
            }
        }

        /// <summary>
        /// 开启播放工作线程
        /// </summary>
        private void startToPlay()
        {
            // ProgressPercentage is used as a state code (the PROGRESS_ constants) rather than a
            // percentage, with UserState carrying a TimeSpan where needed.
            mPlayBackgroudWorker = new BackgroundWorker();
            mPlayBackgroudWorker.WorkerReportsProgress = true;
            mPlayBackgroudWorker.WorkerSupportsCancellation = true;
            mPlayBackgroudWorker.ProgressChanged += new ProgressChangedEventHandler(mPlayBackgroudWorker_ProgressChanged);
            mPlayBackgroudWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mPlayBackgroudWorker_RunWorkerCompleted);
            mPlayBackgroudWorker.DoWork += new DoWorkEventHandler(mPlayBackgroudWorker_DoWork);
            mPlayBackgroudWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 播放语音线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mPlayBackgroudWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                String filepath = FileUtils.getMsgVoiceFilePathByUrl(mUrl);
                CylanexConstants.showLog("Start to play...filepath = " + filepath);

                mMediaPlayer = new MediaPlayer();
                mMediaPlayer.Open(new System.Uri(filepath, UriKind.Absolute));
                mMediaPlayer.Play();

                // A zero duration stands for "not known yet". If it is still zero after polling,
                // playback counts as failed.
                TimeSpan duration = new TimeSpan(0, 0, 0, 0, 0);
                int i = 0;
                // NaturalDuration only gets a value after the media opens, so this polls up to 100
                // times every 50 ms, about five seconds in all. When a duration appears, the while
                // condition ends the loop on its next check.
                while (!mMediaPlayer.NaturalDuration.HasTimeSpan)
                {
                    if (!(i < 100))
                    {
                        break;
                    }
                    i++;
                    Thread.Sleep(50);
                    if (mMediaPlayer.NaturalDuration.HasTimeSpan)
                    {
                        duration = mMediaPlayer.NaturalDuration.TimeSpan;
                        String length = duration.ToString("mm\\:ss");
                        // This runs only for a fresh download, and at most once, because the loop
                        // exits right after the duration is found.
                        if (mIsDownloadFirst)
                        {
                            //更新数据库中的内容，使长度与播放时间一致
                            MessageDAO.updateVoiceMessageLengthByAttachName(mUserId, mUrl, length);
                            //通知系统语音已播放，隐藏数字角标
                            PJSIPMsg msg = new PJSIPMsg(PJSIPMsg.TYPE_UPDATE_CURRENT_MESSAGE, mOppositeUserId, mMsg_id, 0);
                            PriorityQueue.push(msg);
                        }
                    }
                }
                // Failure path: the player is released and the failure code is sent. The
                // two-second sleep keeps the failure text visible before RunWorkerCompleted closes
                // the window.
                if (duration.TotalMilliseconds <= 0)
                {
                    mMediaPlayer.Stop();
                    mMediaPlayer.Close();
                    mMediaPlayer = null;
                    mPlayBackgroudWorker.ReportProgress(PROGRESS_FAILED);
                    Thread.Sleep(2000);
                }
                else
                {
                    // The init code carries the total duration so the UI sets the bar maximum
                    // before any position arrives.
                    mPlayBackgroudWorker.ReportProgress(PROGRESS_INIT, duration);
                    while (true)
                    {
                        // When the window is closing, the player is stopped and released here so
                        // audio does not outlive the window.
                        if (mIsClosing)
                        {
                            if(mMediaPlayer!=null){
                                mMediaPlayer.Stop();
                                mMediaPlayer.Close();
                                mMediaPlayer=null;
                            }
                            break;
                        }
                        // Position is sampled every 500 ms, so a clip of 7.5 seconds gives about
                        // 15 updates.
                        Thread.Sleep(500);
                        mPlayBackgroudWorker.ReportProgress(PROGRESS_PLAYING, mMediaPlayer.Position);
                        // Position is compared with NaturalDuration; a TimeSpan converts to
                        // Duration for this comparison. Reaching or passing the end sends
                        // PROGRESS_END.
                        if (mMediaPlayer.Position >= mMediaPlayer.NaturalDuration)
                        {
                            mPlayBackgroudWorker.ReportProgress(PROGRESS_END, mMediaPlayer.Position);
                            // The one-second pause lets the bar show as full before the player
                            // closes and the window goes away.
                            Thread.Sleep(1000);
                            mMediaPlayer.Stop();
                            mMediaPlayer.Close();
                            mMediaPlayer=null;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged and not rethrown, so RunWorkerCompleted still runs and
                // closes the window.
                CylanexConstants.showLog("mPlayBackgroudWorker_DoWork failed, ex : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// 播放语音的状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mPlayBackgroudWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The localized prefix is looked up on every report but is only used for the init
            // code.
            string lengthStr = FindResource("voice_message_length") as string;
            switch (e.ProgressPercentage)
            {
                case PROGRESS_INIT:
                    // The bar works in seconds. For example, a duration of 65 s sets Maximum to 65
                    // and the label to the prefix plus "01:05".
                    TimeSpan dur = (TimeSpan)e.UserState;
                    double totalSecondsDouble = dur.TotalSeconds;
                    LengthProgressBar.Maximum = totalSecondsDouble;
                    LengthTextBlock.Text = lengthStr + " " + dur.ToString("mm\\:ss");
                    break;
                case PROGRESS_PLAYING:
                    TimeSpan pos = (TimeSpan)e.UserState;
                    double posTotalSecondsDouble = pos.TotalSeconds;
                    // Position in seconds on the same scale as Maximum, so 32.5 s fills half of a
                    // 65 s bar.
                    LengthProgressBar.Value = posTotalSecondsDouble;
                    break;
                case PROGRESS_END:
                    // The bar is set straight to Maximum, since the last sampled position may fall
                    // short of it.
                    LengthProgressBar.Value = LengthProgressBar.Maximum;
                    break;
                case PROGRESS_FAILED:
                    LengthTextBlock.Text = FindResource("voice_message_play_failed") as string;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 播放完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mPlayBackgroudWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // This runs after every play outcome, whether ended, failed, closed early or after
                // a swallowed error, so the window always closes when the play worker finishes.
                mPlayBackgroudWorker.Dispose();
                mPlayBackgroudWorker = null;
                this.Close();
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("mPlayBackgroudWorker_RunWorkerCompleted failed, ex : " + ex.Message.ToString());
            }
        }
    }
}
