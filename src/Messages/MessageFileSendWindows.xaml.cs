/*
 * Encrypts each chosen file, uploads it to the message file server with a progress display, and
 * then posts a file message either to a group or conference or to a single contact. A
 * BackgroundWorker runs the encrypt-and-upload loop off the UI thread and reports three progress
 * codes. The ProgressChanged handler runs on the UI thread and routes each code to the init,
 * byte-progress or completion handler. On completion, the handler deletes the encrypted temporary
 * copy, stores a local record and sends JSON over websocket or REST, chosen by
 * OPEN_WEBSOCKET_LISTENER. The constructor must load the user and domain data before Window_Loaded
 * starts the worker, because the group completion path reads them.
 */
using EvsaNia.Conference;
using EvsaNia.domain;
using EvsaNia.PJSIP;
using EvsaNia.Sockets;
using EvsaNia.SqliteHelpers;
using EvsaNia.user;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EvsaNia.Messages
{
    /// <summary>
    /// MessageFileSendWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageFileSendWindow : Window
    {

        /// <summary>
        /// Prefix passed to every LogUtils call in this window.
        /// </summary>
        private const String TAG = "[EVSANIA]MessageFileSendWindow:";

        private String mUserId;
        /// <summary>
        /// This field and mGroupUUID hold the same constructor argument; the group path reads
        /// mGroupUUID and the one-to-one path reads mOppositeUserId.
        /// </summary>
        private String mOppositeUserId;
        private String mGroupUUID;
        /// <summary>
        /// Read by the worker thread; DoWork writes send_index and local_file_length into each bean
        /// before reporting it.
        /// </summary>
        private List<MessageFileBean> mSendFilesList;
        /// <summary>
        /// Only the one-to-one path reads this, for the SIP realm of the destination URL.
        /// </summary>
        private ProvisionInfo mProvisionInfo;

        /// <summary>
        /// The next four fields are filled only when mIsConfOrGroup is true, and
        /// progress_Send_Completed_For_Group dereferences mUserInfo and mDomainBean without a null
        /// check.
        /// </summary>
        private EvsaNia.user.UserInfo mUserInfo;
        private EvsaNia.domain.DomainBean mDomainBean;
        private EvsaNia.Conference.ConferenceBean mConferenceBean;
        private EvsaNia.Sockets.GroupBean mGroupBean;

        /// <summary>
        /// Chooses which completion handler runs for each uploaded file.
        /// </summary>
        private bool mIsConfOrGroup;
        /// <summary>
        /// Copied into both the saved chat record and the outgoing JSON as is_group_chat.
        /// </summary>
        private bool mIsGroupChat;

        /// <summary>
        /// Kept as a field because uploadFileToServer calls ReportProgress on it from inside the
        /// worker thread.
        /// </summary>
        private BackgroundWorker mBackgroundWorker;

        /// <summary>
        /// These codes travel as ProgressPercentage, not as real percentages; the payload goes in
        /// UserState: a MessageFileBean for INIT and COMPLETED, and a boxed long byte count for
        /// PROGRESS.
        /// </summary>
        private const int SEND_FILE_INIT = 0;
        private const int SEND_FILE_PROGRESS = 1;
        private const int SEND_FILE_COMPLETED = 2;

        /// <summary>
        /// Matches the signatures of ConferenceAPI.sendSocketMessageToGroup and sendMessageToGroup,
        /// so either one can be run through BeginInvoke and EndInvoke.
        /// </summary>
        public delegate bool SendMessageToGroupHandler(String server, String groupUUID, String password,
                            String cylanex_id, String message, long localMsgId);

        /// <summary>
        /// oppositeUserId is a contact id for one-to-one sends or a group UUID when isConfOrGroup
        /// is true.
        /// </summary>
        public MessageFileSendWindow(String oppositeUserId, List<MessageFileBean> files, bool isConfOrGroup, bool isGroupChat)
        {
            InitializeComponent();

            this.mUserId = CylanexConfig.getCurrentUserId();
            this.mOppositeUserId = this.mGroupUUID = oppositeUserId;
            this.mSendFilesList = files;
            this.mProvisionInfo = UserDAO.getProvisionInfo(this.mUserId);

            this.mIsConfOrGroup = isConfOrGroup;
            this.mIsGroupChat = isGroupChat;

            if (this.mIsConfOrGroup)
            {
                this.mUserInfo = UserDAO.getUserInfoByUserId(this.mUserId);
                this.mDomainBean = DomainDAO.getDomainBean(this.mUserId);

                // The group bean is looked up only on the REST path.
                if (!CylanexConstants.OPEN_WEBSOCKET_LISTENER)
                    this.mGroupBean = GroupDAO.getGroupByGroupId(this.mUserId, this.mGroupUUID);
            }
        }

        /// <summary>
        /// Sending starts after the window is loaded, so progress reports can update controls that
        /// already exist.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.startToSendFiles();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            String tag = button.Tag.ToString();
            // Only the "button_close" tag does anything; any other tag falls through.
            if (button.Tag.ToString() == "button_close")
            {
                this.Close();
                return;
            }
        }

        /// <summary>
        /// The handlers are attached before RunWorkerAsync. Because the worker is started on the UI
        /// thread, ProgressChanged and RunWorkerCompleted are raised back on that thread.
        /// </summary>
        private void startToSendFiles()
        {
            mBackgroundWorker = new BackgroundWorker();
            mBackgroundWorker.WorkerReportsProgress = true;
            mBackgroundWorker.WorkerSupportsCancellation = true;
            mBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mBackgroundWorker_ProgressChanged);
            mBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mBackgroundWorker_RunWorkerCompleted);
            mBackgroundWorker.DoWork += new DoWorkEventHandler(mBackgroundWorker_DoWork);
            mBackgroundWorker.RunWorkerAsync();
        }

        private void mBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CylanexConstants.showLog("[EVSANIA]MessageFileSendWindow:mBackgroundWorker_ProgressChanged...");
            if (e == null)
                return;

            LogUtils.info(TAG, "mBackgroundWorker_ProgressChanged progress = " + e.ProgressPercentage);
            switch (e.ProgressPercentage)
            {
                case SEND_FILE_INIT:
                    this.progress_Send_Init(e.UserState);
                    break;
                case SEND_FILE_PROGRESS:
                    // Unboxes the long passed by uploadFileToServer. The value counts encrypted
                    // bytes, which is the same unit as the Maximum set in progress_Send_Init.
                    long tmpLength = (long)e.UserState;
                    this.LengthProgressBar.Value = (double)tmpLength;
                    break;
                case SEND_FILE_COMPLETED:
                    if (this.mIsConfOrGroup)
                    {
                        this.progress_Send_Completed_For_Group(e.UserState);
                    }
                    else
                    {
                        this.progress_Send_Completed(e.UserState);
                    }
                    break;
            }
        }

        private void progress_Send_Init(Object o)
        {
            MessageFileBean messageFileBean = null;
            try
            {
                // `as` yields null, not an exception, for a payload of another type; the null
                // check below then ends the call.
                messageFileBean = o as MessageFileBean;
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, e.Message.ToString());
            }

            if (messageFileBean == null)
                return;

            this.FileTypeImage.Source = MessageFileUtils.getFileTypImage(messageFileBean.file_type_int);
            // Builds the resource text plus name and position, for example "report.pdf (2/3)" for
            // the second of three files.
            this.SendTextBlock.Text = (this.TryFindResource("sending_file") as String) + messageFileBean.file_name
                + " (" + messageFileBean.send_index + "/" + this.mSendFilesList.Count + ")";
            // The maximum is the encrypted length, because the upload streams the encrypted
            // temporary file.
            this.LengthProgressBar.Maximum = (double)messageFileBean.local_file_length;
        }

        /// <summary>
        /// Runs on the UI thread for each uploaded file in group mode. It stores the chat, then
        /// sends the group message asynchronously and leaves the window open.
        /// </summary>
        private void progress_Send_Completed_For_Group(Object o)
        {
            MessageFileBean messageFileBean = null;
            try
            {
                messageFileBean = o as MessageFileBean;
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, e.Message.ToString());
            }

            if (messageFileBean == null)
                return;

            //delete temp file
            string encryptedFileTempPath = FileUtils.getEncryptedMsgFilePath(messageFileBean.file_server_name);
            try
            {
                File.Delete(encryptedFileTempPath);
            }catch(Exception e){

                LogUtils.error(TAG, e.Message.ToString());
            }

            //post message
            String localMsgId = Guid.NewGuid().ToString();
            ConferenceChatBean chatBean = new ConferenceChatBean();
            chatBean.chat_content = MessageFileUtils.formatShareServerFileContent(messageFileBean.file_name, messageFileBean.file_size);
            chatBean.chat_state = 1;
            chatBean.chat_type = MessageType.MSG_TYPE_FILE;
            // The attachment is "senderUserId:serverFileName" here, while the one-to-one path
            // prefixes the contact's id.
            chatBean.chat_attachment = this.mUserId + ":" + messageFileBean.file_server_name; //add user_id_prex
            chatBean.group_uuid = this.mGroupUUID;
            chatBean.has_read = 1;
            chatBean.cylanex_id = this.mUserId;
            // The display name falls back to the user id. The head image is the domain web prefix
            // joined to the photo path, or empty when there is no photo.
            chatBean.display_name = String.IsNullOrEmpty(this.mUserInfo.displayName) ? this.mUserId : this.mUserInfo.displayName;
            chatBean.head_image = String.IsNullOrEmpty(this.mUserInfo.userPhoto) ? "" : (mDomainBean.web + this.mUserInfo.userPhoto);
            chatBean.update_time = MessageUtils.getNetDatetime();
            chatBean.chat_local_id = chatBean.update_time;
            chatBean.local_file_path = messageFileBean.file_path;
            chatBean.is_group_chat = (this.mIsGroupChat) ? 1 : 0;
            // Saved with chat_state 1 before the send is attempted, so the record exists whatever
            // the send result.
            ConferenceDAO.saveConferenceChat(this.mUserId, chatBean);


            MessageJSONBean jsonBean = new MessageJSONBean();
            jsonBean.is_group_chat = this.mIsGroupChat;
            jsonBean.msg_type = MessageType.MSG_TYPE_FILE;
            jsonBean.msg_content = chatBean.chat_content;
            jsonBean.local_msg_id = localMsgId;
            jsonBean.is_group_conference = true;
            jsonBean.to_group_uuid = this.mGroupUUID;
            jsonBean.file_name = messageFileBean.file_server_name;
            jsonBean.from_user_id = this.mUserId;

            jsonBean.type = MessageType.MSG_TYPE_GROUP;
            jsonBean.to_user_id = this.mGroupUUID;
            jsonBean.create_time = chatBean.update_time;

            String jsonContent = String.Empty;
            
            // The websocket flag picks both the JSON builder and the send function, so the format
            // and the transport always match.
            MessageFileSendWindow.SendMessageToGroupHandler handler;
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
            {
                jsonContent = MessageJSONUtils.createWebSocketMessageJSON(localMsgId, jsonBean);
                handler = new SendMessageToGroupHandler(ConferenceAPI.sendSocketMessageToGroup);
            }
            else
            {
                jsonContent = MessageJSONUtils.createMessageJSON(localMsgId, jsonBean); //restful
                handler = new SendMessageToGroupHandler(ConferenceAPI.sendMessageToGroup);
            }

            // EndInvoke rethrows any exception from the send call, here on the UI thread. Its bool
            // result is discarded.
            Action<IAsyncResult> resultFunction = (asyncresult) =>
            {
                handler.EndInvoke(asyncresult);
            };

            // The completion callback runs on a thread-pool thread, so it posts EndInvoke to the
            // Dispatcher at Background priority.
            AsyncCallback callback = (asyResult) =>
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            };

            // Runs the send on a thread pool thread so the UI thread is not blocked. The password
            // argument is passed as null.
            handler.BeginInvoke(this.mDomainBean.php_restapi, this.mGroupUUID,
                            null, this.mUserId, jsonContent, chatBean.chat_local_id, callback, null);
        }

        /// <summary>
        /// Handles a one-to-one send on the UI thread. It stores the message, sends it
        /// synchronously, queues SIP work on success and then closes the window.
        /// </summary>
        private void progress_Send_Completed(Object o)
        {
            MessageFileBean messageFileBean = null;
            try
            {
                messageFileBean = o as MessageFileBean;
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, e.Message.ToString());
            }

            if (messageFileBean == null)
                return;

            //delete temp file
            string encryptedFileTempPath = FileUtils.getEncryptedMsgFilePath(messageFileBean.file_server_name);
            try
            {
                File.Delete(encryptedFileTempPath);
            }
            catch (Exception e)
            {

                LogUtils.error(TAG, e.Message.ToString());
            }

            //post message
            String localMsgId = Guid.NewGuid().ToString();
            MessageBean messageBean = new MessageBean();
            messageBean.message_id = localMsgId;
            messageBean.message_content = MessageFileUtils.formatShareServerFileContent(messageFileBean.file_name, messageFileBean.file_size);
            // Recorded as sent before the send result is known.
            messageBean.message_state = SQLiteHelperUtils.MessageTable.STATE_SENT;
            messageBean.message_type = MessageType.MSG_TYPE_FILE;
            messageBean.opposite_user_id = this.mOppositeUserId;
            messageBean.send_attach_name = this.mOppositeUserId + ":" + messageFileBean.file_server_name; //add user_id_prex
            messageBean.create_time = MessageUtils.getNetDatetime();
            messageBean.local_file_path = messageFileBean.file_path;
            messageBean.has_read = 1;
            MessageDAO.addMessageItem(this.mUserId, messageBean);

            MessageJSONBean jsonBean = new MessageJSONBean();
            jsonBean.is_group_chat = false;
            jsonBean.msg_type = MessageType.MSG_TYPE_FILE;
            jsonBean.msg_content = messageBean.message_content;
            jsonBean.local_msg_id = localMsgId;
            jsonBean.is_group_conference = false;
            jsonBean.to_user_id = this.mOppositeUserId;
            jsonBean.file_name = messageFileBean.file_server_name;
            jsonBean.from_user_id = this.mUserId;
            jsonBean.create_time = messageBean.create_time;
            jsonBean.type = MessageType.MSG_TYPE_FRIEND;
            String jsonContent = String.Empty;
            bool sendResult = false;
            // The websocket flag picks both the JSON builder and the send function.
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
            {
                jsonContent = MessageJSONUtils.createWebSocketMessageJSON(localMsgId, jsonBean);
                sendResult = MessageAPI.sendSocketMessage(this.mOppositeUserId, jsonContent);
            }
            else
            {
                jsonContent = MessageJSONUtils.createMessageJSON(localMsgId, jsonBean); //restful
                sendResult = MessageAPI.sendMessage(this.mOppositeUserId, jsonContent); //restful
            }
            
            // Only a successful send queues the SIP MESSAGE carrying the same JSON and an update
            // event for localMsgId with value 1.
            if (sendResult)
            {
                String destUrl = MessageUtils.getDestUrl(this.mOppositeUserId, this.mProvisionInfo.sip_realm);
                PJSIPMsg pjsipMsg_msg = new PJSIPMsg();
                pjsipMsg_msg.type = 0;
                pjsipMsg_msg.user_id = mUserId;
                pjsipMsg_msg.dest_url = destUrl;
                pjsipMsg_msg.mime_type = MessageUtils.MIME_TYPE_TEXT;
                pjsipMsg_msg.msg_content = jsonContent;
                PriorityQueue.push(pjsipMsg_msg);

                PJSIPMsg pjsipMsg_event = new PJSIPMsg(PJSIPMsg.TYPE_UPDATE_CURRENT_MESSAGE, this.mOppositeUserId, localMsgId.ToString(), 1);
                PriorityQueue.push(pjsipMsg_event);
            }

            // Runs whether or not sendResult is true, as soon as the first completed file reaches
            // this handler.
            this.Close();
        }

        /// <summary>
        /// Runs on the worker thread. It returns at once for a null or empty list and skips null
        /// beans and any bean whose file_kind is not 1. An exception thrown by the upload ends the
        /// loop, so the remaining files are not sent, and the error reaches RunWorkerCompleted.
        /// </summary>
        void mBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (this.mSendFilesList == null || this.mSendFilesList.Count <= 0)
                return;
            for (int i = 0; i < this.mSendFilesList.Count; i++)
            {
                MessageFileBean messageFileBean = this.mSendFilesList[i];
                if (messageFileBean == null)
                    continue;
                if (messageFileBean.file_kind == 1)
                {
                    // The AES key seed comes from the sender id and the server file name, so each
                    // file gets its own key.
                    string EncryptKey = AESUtils.createSeed(this.mUserId, messageFileBean.file_server_name);
                    Stream fsOut = FileUtils.fileToStream(messageFileBean.file_path);
                    // The whole file is read into memory and encrypted in one piece before
                    // anything is written.
                    byte[] readBytes = FileUtils.streamToBytes(fsOut);
                    byte[] encryptBytes = AESUtils.getEncryptBytes(EncryptKey, readBytes);

                    // The index is 1-based for the "(n/total)" text, and the length is the
                    // encrypted size used as the progress bar maximum.
                    messageFileBean.send_index = i + 1;
                    messageFileBean.local_file_length = encryptBytes.Length;
                    mBackgroundWorker.ReportProgress(SEND_FILE_INIT, messageFileBean);

                    Stream encryptFs = FileUtils.bytesToStream(encryptBytes);
                    // The upload reads from this temporary path, and the completion handlers
                    // delete it.
                    FileUtils.streamToFile(encryptFs, FileUtils.getEncryptedMsgFilePath(messageFileBean.file_server_name));
                    // The server's response is only logged; COMPLETED is reported whatever it
                    // contains.
                    String uploadResult = uploadFileToServer(messageFileBean.file_server_name, this.mUserId);
                    
                    CylanexConstants.showLog("sendFile upload file, result = " + uploadResult);
                    mBackgroundWorker.ReportProgress(SEND_FILE_COMPLETED, messageFileBean);
                }
            }
        }

        void mBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CylanexConstants.showLog("[EVSANIA]MessageFileSendWindow:mBackgroundWorker_RunWorkerCompleted...");
            LogUtils.info(TAG, "mBackgroundWorker_RunWorkerCompleted......");
            // e.Error holds an exception thrown by DoWork, including the one uploadFileToServer
            // rethrows.
            if (e.Error != null)
            {
                MessageBoxUI.Show(e.Error.ToString());
            }
        }

        /// <summary>
        /// Writes a single-part multipart/form-data POST by hand (head, then file bytes, then
        /// closing boundary) and returns the response body as a string.
        /// </summary>
        public string uploadFileToServer(String fileName, String userId)
        {
            try
            {
                string filePath = FileUtils.getEncryptedMsgFilePath(fileName);
                string uri = MessageUtils.getMsgFileServerUrl(userId, fileName);
                CylanexConstants.showLog("uploadFileToServer fileName = " + fileName
                    + ", userId = " + userId + ", filepath = " + filePath + ", uri = " + uri);
                // The boundary is the current tick count in hex, so each request gets its own
                // separator.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
                webRequest.UserAgent = EvsaNia.http.HttpWebResponseUtility.DefaultUserAgent;
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary + "; charset=UTF-8";
                webRequest.Method = "POST";    //POST提交方式
                webRequest.Headers.Add(EvsaNia.http.HttpWebResponseUtility.AUTHORIZATION, EvsaNia.http.HttpWebResponseUtility.AUTHORIZATION_STR);
                webRequest.KeepAlive = true;
                webRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                StringBuilder sb = new StringBuilder();
                sb.Append("--" + boundary);
                sb.Append("\r\n");
                sb.Append("Content-Disposition: form-data; name=\"myfile\"; filename=\"" + fileName + "\"");
                sb.Append("\r\n");
                sb.Append("Content-Type: application/octet-stream");
                sb.Append("\r\n");
                sb.Append("\r\n");

                string strHead = sb.ToString();

                // The head includes fileName, so its UTF-8 byte count, not its character count,
                // must go into ContentLength.
                byte[] head = Encoding.UTF8.GetBytes(strHead);     //注意编码格式，这一步最容易出错
                byte[] foot = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");     //这是最后的边界

                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                // ContentLength must equal exactly the bytes written: head, plus the whole file,
                // plus foot.
                long dataLength = head.Length + fs.Length + foot.Length;
                webRequest.ContentLength = dataLength; //写入请求内容的长度

                Stream requestStream = webRequest.GetRequestStream();
                requestStream.Write(head, 0, head.Length);

                // The buffer is at most 4096 bytes. An empty file gives a zero-length buffer, Read
                // returns 0, the loop ends at once, and the final report sends 0.
                byte[] buffer = new byte[Math.Min(4096, (int)fs.Length)];
                int bytesRead = 0;
                long fileLength = 0;
                int report_progress_index = 0;
                while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) != 0)
                {
                    requestStream.Write(buffer, 0, bytesRead);
                    fileLength += bytesRead;
                    // Reports only every tenth chunk to limit UI updates. For a 100000-byte file
                    // there are 25 reads, with reports at 40960 and 81920 and then 100000 after
                    // the loop.
                    if (++report_progress_index >= 10)
                    {
                        mBackgroundWorker.ReportProgress(SEND_FILE_PROGRESS, fileLength);
                        report_progress_index = 0;
                    }
                }
                fs.Close();
                // This final report makes the bar reach the full length even when the chunk count
                // is not a multiple of ten.
                mBackgroundWorker.ReportProgress(SEND_FILE_PROGRESS, fileLength);
                requestStream.Write(foot, 0, foot.Length);

                // GetResponse sends the completed request and waits for the server's reply.
                using (System.Net.WebResponse responses = webRequest.GetResponse())
                using (Stream responseStream = responses.GetResponseStream())
                using (StreamReader sr = new StreamReader(responseStream))
                {
                    String result = sr.ReadToEnd();
                    sr.Close();
                    responses.Close();

                    return result;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("uploadMsgFileToServer failed: ex = " + e.Message.ToString());
                // The exception is rethrown after logging, so the worker stops and
                // RunWorkerCompleted shows the error.
                throw;
            }
        }
    }
}
