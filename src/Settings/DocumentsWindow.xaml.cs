/*
 * Shows three lists of documents (organisation, group and user) in a draggable window, marks which
 * ones already exist locally, and downloads, opens or uploads them. The constructor starts a
 * background thread that fetches the lists into static fields on SettingsAPI and then binds them
 * on the UI thread. Downloads and uploads run as asynchronous delegate calls whose completion is
 * passed back through the Dispatcher, so every control update happens on the UI thread. A row's
 * isdownload text, compared against the localized NotDownLoad resource, together with its
 * downloadprecent string, decides whether a double-click downloads the file, waits, opens it or
 * resets the row.
 */
using EvsaNia.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;

namespace EvsaNia.Settings {
    /// <summary>
    /// DocumentsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentsWindow : Window {

        /// <summary>
        /// Id passed to SettingsAPI.getDocumentList when the lists are fetched; it is set once in
        /// the constructor.
        /// </summary>
        private string mUserId;
        private const string TAG = "[CYLANEX]Document:";
        /// <summary>
        /// Values passed as the selectList argument of SettingsAPI.DownloadDocument, telling it
        /// which of the three static lists the index refers to: 0 organisation, 1 group, 2 user.
        /// </summary>
        private const int ORG = 0;
        private const int GROUP = 1;
        private const int USER = 2;
        /// <summary>
        /// Matches SettingsAPI.DownloadDocument, so it can be run with BeginInvoke and finished
        /// with EndInvoke; the Boolean result decides whether the success path runs.
        /// </summary>
        private delegate Boolean DownloadDocumentHandle(int selectList, int index, string Webserver, string file_path, string file_name);
        /// <summary>
        /// Matches SettingsAPI.UploadDocument: server address, upload type ("org", "group" or
        /// "user"), bare file name and full path.
        /// </summary>
        private delegate Boolean UploadDocumentHandle(string web, string upload_field, string filename, string filepath);

        public DocumentsWindow(string Userid)
        {
            InitializeComponent();
            mUserId = Userid;
            // The fetch runs off the UI thread so the window can appear before the network call
            // returns; as a background thread it does not keep the process alive once the app
            // exits.
            Thread wThread = new Thread(InitListBoxView);
            wThread.IsBackground = true;
            wThread.Start();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// 初始化页面列表
        /// </summary>
        private void InitListBoxView() {
            // Runs on a worker thread, both from the constructor and after each successful upload.
            // The try covers only the fetch and the queuing of the UI work; the lambda runs later
            // on the UI thread, outside this catch.
            try {
                // Fills SettingsAPI.orgDocumentList, groupsDocumentList and userDocumentList,
                // which are read below once this call returns.
                SettingsAPI.getDocumentList(CylanexConfig.getDomainBean().php_restapi, mUserId);
                // FindResource, Title and the list boxes belong to the UI thread, so the marking
                // and binding are queued on the Dispatcher rather than done here.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    string title = FindResource("Documents") as string;
                    this.Title = title;
                    // A null or empty list is skipped entirely, so its list box keeps whatever it
                    // was bound to before; after an upload a list that comes back empty still
                    // shows the old rows.
                    if (SettingsAPI.orgDocumentList != null && SettingsAPI.orgDocumentList.Count!=0) {
                        foreach (DocumentBean bean in SettingsAPI.orgDocumentList) {
                            // A file already on disk is shown as downloaded with "100%", which is
                            // the value the double-click handlers need before they will open it; a
                            // missing file gets the NotDownLoad text and leaves downloadprecent as
                            // it is.
                            if (FileUtils.IsDocumentExisByUrl(bean.file_name)) {
                                bean.isdownload = FindResource("AlreadyDownLoad") as string;
                                bean.downloadprecent = "100%";
                            } else {
                                bean.isdownload = FindResource("NotDownLoad") as string;
                            }
                        }
                        // Clearing first forces WPF to rebind; assigning the same list instance
                        // again would not be seen as a change, so updated rows would not be shown.
                        Org_Documents_ListBox.DataContext = null;
                        Org_Documents_ListBox.DataContext = SettingsAPI.orgDocumentList;
                    }
                    if (SettingsAPI.groupsDocumentList != null && SettingsAPI.groupsDocumentList.Count != 0) {
                        foreach (DocumentBean bean in SettingsAPI.groupsDocumentList) {
                            if (FileUtils.IsDocumentExisByUrl(bean.file_name)) {
                                bean.isdownload = FindResource("AlreadyDownLoad") as string;
                                bean.downloadprecent = "100%";
                            } else {
                                bean.isdownload = FindResource("NotDownLoad") as string;
                            }
                        }
                        Group_Documents_ListBox.DataContext = null;
                        Group_Documents_ListBox.DataContext = SettingsAPI.groupsDocumentList;
                    }
                    if (SettingsAPI.userDocumentList != null && SettingsAPI.userDocumentList.Count != 0) {
                        foreach (DocumentBean bean in SettingsAPI.userDocumentList) {
                            if (FileUtils.IsDocumentExisByUrl(bean.file_name)) {
                                bean.isdownload = FindResource("AlreadyDownLoad") as string;
                                bean.downloadprecent = "100%";
                            } else {
                                bean.isdownload = FindResource("NotDownLoad") as string;
                            }
                        }
                        User_Documents_ListBox.DataContext = null;
                        User_Documents_ListBox.DataContext = SettingsAPI.userDocumentList;
                    }
                }));
            } catch (Exception e) {
                CylanexConstants.showLog("InitListBoxView failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Left-button drag anywhere that routes here moves the window, since it has no standard
        /// title bar to drag.
        /// </summary>
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                DragMove();
            }
        }

        /// <summary>
        /// Custom close and minimize buttons share this handler and are told apart by their Tag;
        /// any other tag does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            Button mButton = sender as Button;
            string mTag = mButton.Tag.ToString();
            if (mTag == "button_close")
            {
                Close();
            }
            else if (mTag == "button_min")
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            } 
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The lists are static and shared, so they are emptied when the window closes, and
            // SettingsUI.mDocumentsWindow is reset to null.
            SettingsAPI.orgDocumentList.Clear();
            SettingsAPI.groupsDocumentList.Clear();
            SettingsAPI.userDocumentList.Clear();
            SettingsUI.mDocumentsWindow = null;
        }

        /// <summary>
        /// The three toggles act as a mutually exclusive tab strip: checking one shows its list and
        /// unchecks and hides the other two.
        /// </summary>
        private void Toggle_Org_Click(object sender, RoutedEventArgs e) {
            if (Org_Documents.IsChecked == true) 
            {
                    Org_Documents_ListBox.Visibility = Visibility.Visible;
                    Group_Documents_ListBox.Visibility = Visibility.Hidden;
                    User_Documents_ListBox.Visibility = Visibility.Hidden;
                    Group_Documents.IsChecked = false;
                    User_Documents.IsChecked = false;
             }else
            {
                    // Unchecking the active toggle hides its list and no other list is shown,
                    // leaving the area empty.
                    Org_Documents_ListBox.Visibility = Visibility.Hidden;
            }
        }
        private void Toggle_Group_Click(object sender, RoutedEventArgs e) {

            if (Group_Documents.IsChecked == true)
            {
                Group_Documents_ListBox.Visibility = Visibility.Visible;
                Org_Documents_ListBox.Visibility = Visibility.Hidden;
                User_Documents_ListBox.Visibility = Visibility.Hidden;
                Org_Documents.IsChecked = false;
                User_Documents.IsChecked = false;
            }
            else
            {
                Group_Documents_ListBox.Visibility = Visibility.Hidden;
            }
        }
        private void Toggle_User_Click(object sender, RoutedEventArgs e) {

            if (User_Documents.IsChecked == true)
            {
                User_Documents_ListBox.Visibility = Visibility.Visible;
                Org_Documents_ListBox.Visibility = Visibility.Hidden;
                Group_Documents_ListBox.Visibility = Visibility.Hidden;
                Org_Documents.IsChecked = false;
                Group_Documents.IsChecked = false;
            }
            else
            {
                User_Documents_ListBox.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Starts the download of the selected organisation document; on success the open-folder
        /// button appears and the file is opened with its associated program.
        /// </summary>
        private void OrgDocument_Load(DocumentBean bean) {
            DownloadDocumentHandle handler = new DownloadDocumentHandle(SettingsAPI.DownloadDocument);
            // The index is read now and passed to the call, so it refers to the row that was
            // double-clicked even if the selection changes while downloading.
            int index = Org_Documents_ListBox.SelectedIndex;
            // The row is marked as downloaded before the download finishes. From then on, a
            // double-click goes down the already-downloaded path and shows NowLoading until
            // downloadprecent reads "100%".
            SettingsAPI.orgDocumentList[index].isdownload = FindResource("AlreadyDownLoad") as string;
            // Runs on the UI thread. EndInvoke gets DownloadDocument's Boolean and rethrows any
            // exception it raised; a false result leaves the row marked as downloaded without
            // opening anything.
            Action<IAsyncResult> resultFunction = ((asyncresult) => {
                Boolean result = handler.EndInvoke(asyncresult);
                if (result) {
                    OrgDocument_openfolder.Visibility = Visibility.Visible;
                    string url = FileUtils.getDocumentUrl(bean.file_name);
                    System.Diagnostics.Process p1 = new System.Diagnostics.Process();
                    p1.StartInfo.FileName = url;
                    p1.Start();
                }
            });
            // The completion callback runs off the UI thread, so it only forwards the IAsyncResult
            // to the Dispatcher at Background priority, where resultFunction can touch controls.
            AsyncCallback asyncresult = new AsyncCallback(asyResult => {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            });
            // The download address is new_php_restapi, while the list itself was fetched from
            // php_restapi.
            handler.BeginInvoke(ORG, index, CylanexConfig.getDomainBean().new_php_restapi, bean.file_path, bean.file_name, asyncresult, null);
        }

        /// <summary>
        /// Shows the open-folder button for any row whose isdownload text is not NotDownLoad, which
        /// includes rows that are still downloading.
        /// </summary>
        private void Org_Documents_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:Org_Documents_ListBox_SelectionChanged...");
            object _selectItem = Org_Documents_ListBox.SelectedItem;
            // SelectedItem is null when the selection is cleared, for example when DataContext is
            // reset to null during a refresh.
            if (_selectItem == null) {
                return;
            }
            DocumentBean _bean = _selectItem as DocumentBean;
            string isdownload = FindResource("NotDownLoad") as string;
            if (_bean.isdownload.Equals(isdownload)) {
                OrgDocument_openfolder.Visibility = Visibility.Hidden;
            } else {
                OrgDocument_openfolder.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Chooses one of four outcomes. NotDownLoad starts a download. Marked as downloaded with
        /// downloadprecent of, say, "45%" shows NowLoading and returns. "100%" with the file on
        /// disk opens it. "100%" without the file resets the row.
        /// </summary>
        private void Org_Documents_ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:Org_Documents_ListBox_MouseDoubleClick...");
            object _selectItem = Org_Documents_ListBox.SelectedItem;
            if (_selectItem == null) {
                return;
            }
            DocumentBean _bean = _selectItem as DocumentBean;
            string isdownload = FindResource("NotDownLoad") as string;
            if (_bean.isdownload.Equals(isdownload)) {
                OrgDocument_Load(_bean);
            } else {
                // Only the exact string "100%" counts as finished; any other value means the
                // download is treated as still running.
                if (!SettingsAPI.orgDocumentList[Org_Documents_ListBox.SelectedIndex].downloadprecent.Equals("100%")) {
                    string load = TryFindResource("NowLoading") as string;
                    MessageBox.Show(load);
                    return;
                }

                // The file is checked again at open time because it may have been deleted or moved
                // since the list was built.
                if (FileUtils.IsDocumentExisByUrl(_bean.file_name)) {
                    string url = FileUtils.getDocumentUrl(_bean.file_name);
                    System.Diagnostics.Process p1 = new System.Diagnostics.Process();
                    p1.StartInfo.FileName = url;
                    p1.Start();
                } else {
                    // Resetting to NotDownLoad and clearing the percentage means the next
                    // double-click starts a fresh download instead of trying to open the file
                    // again.
                    int index = Org_Documents_ListBox.SelectedIndex;
                    SettingsAPI.orgDocumentList[index].isdownload = FindResource("NotDownLoad") as string;
                    SettingsAPI.orgDocumentList[index].downloadprecent = "";
                    OrgDocument_openfolder.Visibility = Visibility.Hidden;
                    string damaged = FindResource("FileDamaged") as string;
                    MessageBox.Show(damaged);
                }
            }
        }

        /// <summary>
        /// The program to run comes from the Fileprocessfilename resource, and the local documents
        /// folder is passed as its argument, so what opens the folder depends on that resource
        /// value.
        /// </summary>
        private void OrgDocument_openfolder_Click(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:OrgDocument_openfolder_Click...");
            string url = FileUtils.getDocumentFolderUrl();
            System.Diagnostics.Process p1 = new System.Diagnostics.Process();
            p1.StartInfo.FileName = TryFindResource("Fileprocessfilename") as string;
            p1.StartInfo.Arguments = url;
            p1.Start();
        }

        /// <summary>
        /// Group version of the open-folder visibility rule: hidden only while the row's text
        /// equals NotDownLoad.
        /// </summary>
        private void Group_Documents_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:Group_Documents_ListBox_SelectionChanged...");
            object _selectItem = Group_Documents_ListBox.SelectedItem;
            if (_selectItem == null) {
                return;
            }
            DocumentBean _bean = _selectItem as DocumentBean;
            string isdownload = FindResource("NotDownLoad") as string;
            if (_bean.isdownload.Equals(isdownload)) {
                GroupDocument_openfolder.Visibility = Visibility.Hidden;
            } else {
                GroupDocument_openfolder.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same four outcomes as the organisation handler, using the group list, the group list box
        /// and the GROUP selector.
        /// </summary>
        private void Group_Documents_ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:Group_Documents_ListBox_MouseDoubleClick...");
            object _selectItem = Group_Documents_ListBox.SelectedItem;
            if (_selectItem == null) {
                return;
            }
            DocumentBean _bean = _selectItem as DocumentBean;
            string isdownload = FindResource("NotDownLoad") as string;
            if (_bean.isdownload.Equals(isdownload)) {
                GroupDocument_Load(_bean);
            } else {

                // The row is read by SelectedIndex from the static list, which matches the bound
                // item because the list box's DataContext is that same list.
                if (!SettingsAPI.groupsDocumentList[Group_Documents_ListBox.SelectedIndex].downloadprecent.Equals("100%")) {
                    string load = TryFindResource("NowLoading") as string;
                    MessageBox.Show(load);
                    return;
                }


                if (FileUtils.IsDocumentExisByUrl(_bean.file_name)) {
                    string url = FileUtils.getDocumentUrl(_bean.file_name);
                    System.Diagnostics.Process p1 = new System.Diagnostics.Process();
                    p1.StartInfo.FileName = url;
                    p1.Start();
                } else {
                    int index = Group_Documents_ListBox.SelectedIndex;
                    SettingsAPI.groupsDocumentList[index].isdownload = FindResource("NotDownLoad") as string;
                    SettingsAPI.groupsDocumentList[index].downloadprecent = "";
                    GroupDocument_openfolder.Visibility = Visibility.Hidden;
                    string damaged = FindResource("FileDamaged") as string;
                    MessageBox.Show(damaged);
                }
                
              }
        }

        /// <summary>
        /// Group download, the same as OrgDocument_Load: the row is marked first, the index is
        /// captured now, and on success the folder button appears and the file opens.
        /// </summary>
        private void GroupDocument_Load(DocumentBean bean) {
            DownloadDocumentHandle handler = new DownloadDocumentHandle(SettingsAPI.DownloadDocument);
            int index = Group_Documents_ListBox.SelectedIndex;
            SettingsAPI.groupsDocumentList[index].isdownload = FindResource("AlreadyDownLoad") as string;
            Action<IAsyncResult> resultFunction = (asyncresult) => {
                Boolean result = handler.EndInvoke(asyncresult);
                if (result) {
                    GroupDocument_openfolder.Visibility = Visibility.Visible;
                    string url = FileUtils.getDocumentUrl(bean.file_name);
                    System.Diagnostics.Process p1 = new System.Diagnostics.Process();
                    p1.StartInfo.FileName = url;
                    p1.Start();
                }
            };
            AsyncCallback asyncresult = new AsyncCallback(asyResult => {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            });
            // GROUP tells DownloadDocument to use groupsDocumentList for the index.
            handler.BeginInvoke(GROUP, index, CylanexConfig.getDomainBean().new_php_restapi, bean.file_path, bean.file_name, asyncresult, null);
        }

        /// <summary>
        /// Same folder-opening behaviour as the organisation and user buttons.
        /// </summary>
        private void GroupDocument_openfolder_Click(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:GroupDocument_openfolder_Click...");
            string url = FileUtils.getDocumentFolderUrl();
            System.Diagnostics.Process p1 = new System.Diagnostics.Process();
            p1.StartInfo.FileName = TryFindResource("Fileprocessfilename") as string;
            p1.StartInfo.Arguments = url;
            p1.Start();
        }

        /// <summary>
        /// User download follows the same pattern, but its success path only shows the open-folder
        /// button; the file is not opened automatically here.
        /// </summary>
        private void UserDocument_Load(DocumentBean bean) {
            DownloadDocumentHandle handler = new DownloadDocumentHandle(SettingsAPI.DownloadDocument);
            int index = User_Documents_ListBox.SelectedIndex;
            SettingsAPI.userDocumentList[index].isdownload = FindResource("AlreadyDownLoad") as string;
            // A false result from DownloadDocument leaves the row marked as downloaded, so the
            // double-click path then waits on downloadprecent as it does for the other lists.
            Action<IAsyncResult> resultFunction = (asyncresult) => {
                Boolean result = handler.EndInvoke(asyncresult);
                if (result) {
                    UserDocument_openfolder.Visibility = Visibility.Visible;
                }
            };
            AsyncCallback asyncresult = new AsyncCallback(asyResult => {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            });
            handler.BeginInvoke(USER, index, CylanexConfig.getDomainBean().new_php_restapi, bean.file_path, bean.file_name, asyncresult, null);
        }

        /// <summary>
        /// Same folder-opening behaviour as the organisation and group buttons.
        /// </summary>
        private void UserDocument_openfolder_Click(object sender, RoutedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:UserDocument_openfolder_Click...");
            string url = FileUtils.getDocumentFolderUrl();
            System.Diagnostics.Process p1 = new System.Diagnostics.Process();
            p1.StartInfo.FileName = TryFindResource("Fileprocessfilename") as string;
            p1.StartInfo.Arguments = url;
            p1.Start();
        }

        /// <summary>
        /// User version of the open-folder visibility rule.
        /// </summary>
        private void User_Documents_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:User_Documents_ListBox_SelectionChanged...");
            object _selectItem = User_Documents_ListBox.SelectedItem;
            if (_selectItem == null) {
                return;
            }
            DocumentBean _bean = _selectItem as DocumentBean;
            string isdownload = FindResource("NotDownLoad") as string;
            if (_bean.isdownload.Equals(isdownload)) {
                UserDocument_openfolder.Visibility = Visibility.Hidden;
            } else {
                UserDocument_openfolder.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same four outcomes as the other lists, using the user list box and the USER selector.
        /// </summary>
        private void User_Documents_ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            CylanexConstants.showLog("[CYLANEX]Document:User_Documents_ListBox_MouseDoubleClick...");
            object _selectItem = User_Documents_ListBox.SelectedItem;
            if (_selectItem == null) {
                return;
            }
            DocumentBean _bean = _selectItem as DocumentBean;
            string isdownload = FindResource("NotDownLoad") as string;
            if (_bean.isdownload.Equals(isdownload)) {
                UserDocument_Load(_bean);
            } else {

                // A downloaded user document still shows NowLoading until its percentage is
                // exactly "100%".
                if (!SettingsAPI.userDocumentList[User_Documents_ListBox.SelectedIndex].downloadprecent.Equals("100%")) {
                    string load = TryFindResource("NowLoading") as string;
                    MessageBox.Show(load);
                    return;
                }

                if (FileUtils.IsDocumentExisByUrl(_bean.file_name)) {
                    string url = FileUtils.getDocumentUrl(_bean.file_name);
                    System.Diagnostics.Process p1 = new System.Diagnostics.Process();
                    p1.StartInfo.FileName = url;
                    p1.Start();
                } else {
                    int index = User_Documents_ListBox.SelectedIndex;
                    SettingsAPI.userDocumentList[index].isdownload = FindResource("NotDownLoad") as string;
                    SettingsAPI.userDocumentList[index].downloadprecent = "";
                    UserDocument_openfolder.Visibility = Visibility.Hidden;
                    string damaged = FindResource("FileDamaged") as string;
                    MessageBox.Show(damaged);
                }
              
            }
        }

        /// <summary>
        /// Shared by the three upload buttons. It picks a local file, uploads it asynchronously as
        /// the type implied by the button's Name, and refetches all lists when the upload succeeds.
        /// </summary>
        private void docu_upload_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]Document:docu_upload_Click...");
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.RestoreDirectory = true;
            op.Filter = FindResource("settings_open_folder") as string;
            // The dialog result is not checked; a cancelled dialog is detected below by an empty
            // FileName.
            op.ShowDialog();

            // Returns without uploading when no file was chosen.
            if (string.IsNullOrEmpty(op.FileName))
            {
                return;
            }
            Button _button = sender as Button;
            string _buttonName = _button.Name.ToString();
            string _uploadtype = string.Empty;
            // Button names map to upload types: org_upload gives "org", group_upload "group",
            // user_upload "user". Any other name sends an empty type string.
            if (_buttonName == "org_upload")
            {
                _uploadtype = "org";
            }
            else if (_buttonName == "group_upload")
            {
                _uploadtype = "group";
            }
            else if (_buttonName == "user_upload")
            {
                _uploadtype = "user";
            }

            // The upload runs asynchronously like the downloads; its completion comes back through
            // the Dispatcher, where a failure shows upload_file_failed.
            UploadDocumentHandle handler = new UploadDocumentHandle(SettingsAPI.UploadDocument);
            Action<IAsyncResult> resultFunction = (asyncresult) =>
            {
                // On success a new background thread reruns InitListBoxView, so all three lists
                // are fetched, marked and bound again.
                Boolean result = handler.EndInvoke(asyncresult);
                if (!result)
                {
                    string mess = TryFindResource("upload_file_failed") as string;
                    MessageBox.Show(mess);
                }else
                    new Thread(InitListBoxView) { IsBackground = true }.Start();
            };
            // Forwards completion to the UI thread at Background priority, because resultFunction
            // may show a MessageBox.
            AsyncCallback asyncresult = new AsyncCallback(asyResult =>
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction, asyResult);
            });

            // SafeFileName is the chosen file's name without its folder, while FileName is the
            // full path, so the server receives the bare name and the local path is used to read
            // the file.
            handler.BeginInvoke(CylanexConfig.getDomainBean().new_php_restapi, _uploadtype, op.SafeFileName, op.FileName, asyncresult, null);
        }
    }
}
