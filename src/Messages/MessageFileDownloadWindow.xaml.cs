/*
 * Shows a small window that downloads one message file to the path in mFileName as soon as it
 * loads, displaying percent progress, and then records the saved path in the database.
 * Window_Loaded picks the route by file_kind. Server files are streamed straight to disk from
 * file_path. Local-kind files are fetched into memory from a URL built from file_server_name,
 * decrypted unless that name is already an http URL, and then written out. Closing the window
 * cancels any download in progress, and the open button plays mp4 files or shows the Windows Open
 * With dialog for anything else.
 */
using EvsaNia.Conference;
using EvsaNia.http;
using EvsaNia.PJSIP;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Messages
{
    /// <summary>
    /// MessageFileDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageFileDownloadWindow : Window
    {
        private MessageFileBean mFileBean;
        private String mUserId;
        private String mFileName;
        private String mTargetId;
        private String mMsg_id;
        private WebClient mWebClient;
        private Object DOWNLOAD_TOKEN = new Object();

        public MessageFileDownloadWindow(MessageFileBean bean, String fileName, String targetId, String msg_id)
        {
            InitializeComponent();
            this.mMsg_id = msg_id;
            this.mUserId = CylanexConfig.getCurrentUserId();
            this.mFileBean = bean;
            this.mFileName = fileName;
            this.mTargetId = targetId;
            this.FileTypeImage.Source = MessageFileUtils.getFileTypImage(mFileBean.file_type_int);
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove(); //drag the window
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A file_kind other than the two known codes starts no download, leaving the window
            // idle.
            if (mFileBean.file_kind == MessageFileBean.FILE_KIND_SERVER)
            {
                startToDownload();
            }
            else if (mFileBean.file_kind == MessageFileBean.FILE_KIND_LOCAL)
            {
                startToDownloadForLoacal();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling makes the completion handlers see Cancelled and return before they update
            // the text or the database.
            if (mWebClient != null)
            {
                mWebClient.CancelAsync();
                mWebClient.Dispose();
            }
        }

        private void startToDownloadForLoacal()
        {
            mWebClient = new WebClient();
            // The Authorization header is set only on this route; the server-file route sends
            // none.
            mWebClient.Headers[HttpWebResponseUtility.AUTHORIZATION] = HttpWebResponseUtility.AUTHORIZATION_STR;
            mWebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(
                 (object sender1, DownloadProgressChangedEventArgs e1) =>
                 {
                     updateFileDownloadProgress(e1.BytesReceived, e1.TotalBytesToReceive);
                 });
            // WebClient raises these events on the synchronization context it was started from,
            // here the UI thread, so the handlers can set controls directly.
            mWebClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(
                 (object sender1, DownloadDataCompletedEventArgs e1) =>
                 {
                     if (e1.Error != null || e1.Cancelled)
                     {
                         return;
                     }
                     byte[] data = e1.Result;
                     byte[] resultBytes;
                     // Names that are not http URLs are stored encrypted. The AES seed comes from
                     // the owner's user id and the server file name, and the same pair builds the
                     // download URL below.
                     if (!mFileBean.file_server_name.StartsWith("http"))
                     {
                         String seed = AESUtils.createSeed(mFileBean.file_user_id, mFileBean.file_server_name);
                         resultBytes = AESUtils.getDecryptBytes(seed, data);
                     }
                     else
                     {
                         resultBytes = data;
                     }
                     // The existing file is deleted first because FileMode.CreateNew throws if the
                     // path already exists.
                     if (System.IO.File.Exists(mFileName))
                     {
                         System.IO.File.Delete(mFileName);
                     }
                     System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.FileStream(mFileName, System.IO.FileMode.CreateNew));
                     bw.Write(resultBytes);
                     bw.Flush();
                     bw.Close();
                     this.LengthTextBlock.Text = this.TryFindResource("downloaded_completed") as String;

                     if (mFileBean.is_conf_or_group)
                     {
                         ConferenceDAO.updateConferenceChatLocalFilePathById(mUserId, mFileName, mFileBean.database_id);
                     }
                     else
                     {
                         MessageDAO.updateMessageLocalFFilePathById(mUserId, mFileName, mFileBean.database_id);
                         // Only the one-to-one chat branch queues TYPE_UPDATE_CURRENT_MESSAGE,
                         // with the target and message id, on PriorityQueue; the conference branch
                         // does not.
                         PJSIPMsg mSendMessage = new PJSIPMsg(PJSIPMsg.TYPE_UPDATE_CURRENT_MESSAGE, mTargetId, mMsg_id, 0);
                         PriorityQueue.push(mSendMessage);
                     }
                 });
            String url = "";
            // File names ending in mp4 (case-sensitive) always use the video URL, even when
            // file_server_name is an http URL. Other files use an http name directly and otherwise
            // build a file-server URL.
            if (mFileBean.file_name.EndsWith("mp4"))
            {
                url = MessageUtils.getMsgVideoServerUrl(mFileBean.file_user_id, mFileBean.file_server_name);
            }
            else
            {
                if (mFileBean.file_server_name.StartsWith("http"))
                {
                    url = mFileBean.file_server_name;
                }
                else
                {
                    url = MessageUtils.getMsgFileServerUrl(mFileBean.file_user_id, mFileBean.file_server_name);
                }
            }
            mWebClient.DownloadDataAsync(new Uri(url));

        }

        private void startToDownload()
        {
            mWebClient = new WebClient();
            mWebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(
                 (object sender1, DownloadProgressChangedEventArgs e1) =>
                 {
                     updateFileDownloadProgress(e1.BytesReceived, e1.TotalBytesToReceive);
                 });
            mWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(
                (object sender1, AsyncCompletedEventArgs e1) =>
                {
                    if (e1.Error != null || e1.Cancelled)
                    {
                        return;
                    }
                    this.LengthTextBlock.Text = this.TryFindResource("downloaded_completed") as String;

                    if (mFileBean.is_conf_or_group)
                    {
                        ConferenceDAO.updateConferenceChatLocalFilePathById(mUserId, mFileName, mFileBean.database_id);
                    }
                    else
                    {
                        MessageDAO.updateMessageLocalFFilePathById(mUserId, mFileName, mFileBean.database_id);
                    }
                });
            // WebClient writes straight to mFileName here, so no decryption or queue message
            // follows.
            mWebClient.DownloadFileAsync(new Uri(mFileBean.file_path), mFileName);
        }

        private void updateFileDownloadProgress(Int64 received, Int64 total)
        {
            // TotalBytesToReceive is -1 when the server sends no length, so nothing is shown
            // rather than dividing by it.
            if (total <= 0)
            {
                return;
            }
            // The cast truncates the float result; for example, 512 of 2048 bytes gives 51200 /
            // 2048 = 25%, and 1 of 3 gives 33%.
            String percentage = (int)((received * 100f) / total) + "%";
            this.LengthTextBlock.Text = (this.TryFindResource("downloaded_percent") as String) + " " + mFileName + "(" + percentage + ")";
            LengthProgressBar.Maximum = (double)total;
            LengthProgressBar.Value = (double)received;
        }

        private void ButtonCloseFile_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// mp4 is detected from mFileName, whereas the download URL choice checks
        /// mFileBean.file_name. Other files go to the shell's Open With dialog, and the window
        /// closes either way.
        /// </summary>
        private void ButtonOpenFile_Click(object sender, RoutedEventArgs e)
        {
            //1.open video
            if (mFileName.EndsWith("mp4"))
            {
                MessageVideoPlay view = new MessageVideoPlay(this.mFileName);
                view.Show();
            } 
            else
            {
                //2.open other file types
                System.Diagnostics.Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + mFileName);
            }
            Close();
        }
    }
}
