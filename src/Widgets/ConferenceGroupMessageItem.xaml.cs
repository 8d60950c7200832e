/*
 * Shows one group or conference chat row and acts on it, reading every value from the DataRowView
 * set as its DataContext. Each handler reads the row again when clicked and returns quietly if the
 * DataContext is not a DataRowView. Voice notes open a player window, a double-click on either
 * image opens a viewer, and the download button asks for a save path before starting a download
 * window. The open buttons hand the row's local file path, or its folder, to the shell.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvsaNia.Conference;
using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;

namespace EvsaNia.Widgets {
    /// <summary>
    /// ConferenceGroupMessageItem.xaml 的交互逻辑
    /// </summary>
    public partial class ConferenceGroupMessageItem : UserControl {
        public ConferenceGroupMessageItem() {
            InitializeComponent();
        }
        
        private void ReceiveButtonHeadImage_Click(object sender, RoutedEventArgs e) {
            try {
            }catch(Exception ex){
                CylanexConstants.showLog("ConferenceGroupMessageItem ReceiveButtonHeadImage_Click failed, ex = " + ex.Message.ToString());
            }
        }

        private void SendButtonHeadImage_Click(object sender, RoutedEventArgs e) {
            try {
            }catch(Exception ex){
                CylanexConstants.showLog("ConferenceGroupMessageItem SendButtonHeadImage_Click failed, ex = " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Hands the row's attachment, used as the voice file path, and its group uuid to a new
        /// player window, shown without blocking the chat list.
        /// </summary>
        private void ReceiveMessageVoiceButton_Click(object sender, RoutedEventArgs e) {
            object cm = this.DataContext;
            DataRowView drv = cm as DataRowView;
            if (drv == null) {
                return;
            }
            DataRow dataRow = drv.Row;
            string path = dataRow[SQLiteHelperUtils.ConferenceChatTable.CHAT_ATTACHMENT].ToString();

            MessageVoicePlayer win = new MessageVoicePlayer(path, dataRow[SQLiteHelperUtils.ConferenceChatTable.GROUP_UUID].ToString());
            win.Show();
        }

        private void SendMessageVoiceButton_Click(object sender, RoutedEventArgs e) {
        }

        private void ReceiveImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Only the second click of a double-click opens the viewer; single clicks do nothing.
            if (2 == e.ClickCount) {
                showImageViewer();
            }
        }

        private void SendImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (2 == e.ClickCount) {
                showImageViewer();
            }
        }

        /// <summary>
        /// The sent and received image handlers both call this, so both open the same viewer for
        /// the row's group uuid and attachment. CHAT_STATE must parse as an int, or int.Parse
        /// throws before the window opens.
        /// </summary>
        private void showImageViewer() {
            object cm = this.DataContext;
            DataRowView drv = cm as DataRowView;
            if (drv == null) {
                return;
            }
            DataRow dataRow = drv.Row;
            string uuid = dataRow[SQLiteHelperUtils.ConferenceChatTable.GROUP_UUID].ToString();
            int state = int.Parse(dataRow[SQLiteHelperUtils.ConferenceChatTable.CHAT_STATE].ToString());
            string attachment = dataRow[SQLiteHelperUtils.ConferenceChatTable.CHAT_ATTACHMENT].ToString();
            ConferenceMessageImageViewScreen win = new ConferenceMessageImageViewScreen(uuid, attachment);
            win.Show();
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e) {
            object cm = this.DataContext;
            DataRowView drv = cm as DataRowView;
            if (drv == null) {
                return;
            }
            DataRow dataRow = drv.Row;
            // The numeric columns are parsed from their string form, so a null or non-numeric cell
            // throws here, before any dialog appears.
            int database_id = int.Parse(dataRow[SQLiteHelperUtils.ID].ToString());
            string uuid = dataRow[SQLiteHelperUtils.ConferenceChatTable.GROUP_UUID].ToString();
            string cylanex_id = dataRow[SQLiteHelperUtils.ConferenceChatTable.CYLANEX_ID].ToString();
            int state = int.Parse(dataRow[SQLiteHelperUtils.ConferenceChatTable.CHAT_STATE].ToString());
            int type = int.Parse(dataRow[SQLiteHelperUtils.ConferenceChatTable.CHAT_TYPE].ToString());
            string content = dataRow[SQLiteHelperUtils.ConferenceChatTable.CHAT_CONTENT].ToString();
            string attachment = dataRow[SQLiteHelperUtils.ConferenceChatTable.CHAT_ATTACHMENT].ToString();


            // File messages take their name and type from the content and their server location
            // from the attachment; text messages download only when the content describes a shared
            // server file; any other type does nothing.
            if (type == MessageType.MSG_TYPE_FILE ) {
                // The attachment is split at fixed offsets: the first 10 characters are the user
                // id, index 10 is skipped, and the rest is the server name, so "0123456789/a.doc"
                // gives "0123456789" and "a.doc"; Substring throws for anything shorter than 11
                // characters.
                string user_id = attachment.Substring(0, 10);
                string file_server_name = attachment.Substring(11);

                MessageFileBean msgFileBean = MessageFileUtils.getLocalFileBeanByContent(content);
                msgFileBean.file_server_name = file_server_name;
                msgFileBean.file_user_id = user_id;
                // Flags the bean as a group or conference file and records the row's database id
                // before it reaches the download window.
                msgFileBean.is_conf_or_group = true;
                msgFileBean.database_id = database_id;

                var sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.FileName = msgFileBean.file_name;
                sfd.DefaultExt = msgFileBean.file_type;
                sfd.Filter = "All(*.*)|*.*";

                // A cancelled or closed dialog returns false and nothing is downloaded; only an
                // accepted path reaches the download window, together with the group uuid and an
                // empty last argument.
                bool? result = sfd.ShowDialog();
                string sfdLocalPath = string.Empty;

                if (result == true) {
                    sfdLocalPath = sfd.FileName;
                    MessageFileDownloadWindow progressWin = new MessageFileDownloadWindow(msgFileBean, sfdLocalPath, uuid, "");
                    progressWin.Show();//开始下载
                }else {
                    return;
                }
                
            }else if (type == MessageType.MSG_TYPE_TEXT ) {
                // A server-shared file is described entirely by the content, so the bean comes
                // from the content alone and the attachment is not read.
                if (MessageFileUtils.isShareServerFileContent(content)) {
                    MessageFileBean msgFileBean = MessageFileUtils.getServerFileBeanByContent(content);
                    msgFileBean.is_conf_or_group = true;
                    msgFileBean.database_id = database_id;

                    var sfd = new Microsoft.Win32.SaveFileDialog();
                    sfd.FileName = msgFileBean.file_name;
                    sfd.DefaultExt = msgFileBean.file_type;
                    sfd.Filter = "All(*.*)|*.*";

                    bool? result = sfd.ShowDialog();
                    string sfdLocalPath = string.Empty;

                    if (result == true) {
                        sfdLocalPath = sfd.FileName;
                        MessageFileDownloadWindow progressWin = new MessageFileDownloadWindow(msgFileBean, sfdLocalPath, uuid, "");
                        progressWin.Show();//开始下载
                    } else {
                        return;
                    }
                }
            }
            
        }

        private void OpenFileButton_Click(object sender, RoutedEventArgs e) {
            try {
                object cm = this.DataContext;
                DataRowView drv = cm as DataRowView;
                if (drv == null) {
                    return;
                }
                DataRow dataRow = drv.Row;
                // Process.Start on a file path opens it with the program the shell associates with
                // it; a missing file shows the localized file_not_exist text instead, and any
                // exception's message appears in a message box.
                string local_path = dataRow[SQLiteHelperUtils.ConferenceChatTable.LOCAL_FILE_PATH].ToString();
                if (File.Exists(local_path)) {
                    System.Diagnostics.Process.Start(local_path);
                } else {
                    MessageBox.Show(Application.Current.TryFindResource("file_not_exist") as string);
                };
            } catch (Exception error) {
                MessageBox.Show(error.Message.ToString());
            }
        }

        private void OpenFolderButton_Click(object sender, RoutedEventArgs e) {
            try {
                object cm = this.DataContext;
                DataRowView drv = cm as DataRowView;
                if (drv == null) {
                    return;
                }
                DataRow dataRow = drv.Row;
                string local_path = dataRow[SQLiteHelperUtils.ConferenceChatTable.LOCAL_FILE_PATH].ToString();
                // Cuts the path at its last backslash, so C:\files\a.doc gives C:\files; a path
                // with no backslash makes LastIndexOf return -1, Substring throws, and the catch
                // below shows the error.
                string dic = local_path.Substring(0, local_path.LastIndexOf("\\"));

                if (Directory.Exists(dic)) {
                    System.Diagnostics.Process.Start(dic);
                } else {
                    MessageBox.Show(Application.Current.TryFindResource("folder_not_exist") as string);
                }
            } catch (Exception error) {
                MessageBox.Show(error.Message.ToString());
            }
        }
    }
}
