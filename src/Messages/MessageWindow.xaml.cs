/*
 * Runs a one-to-one chat window: it loads the conversation from the local message store in pages,
 * sends text, image, voice and file messages, and keeps the bound list in step with each send
 * result. Text, image and voice sends share one path: a MessageBean row is saved in STATE_INIT and
 * shown at once, then a JSON payload goes to sendMessageByAPI, whose callback stores STATE_SENT or
 * STATE_ERROR and refreshes the row through updateMessageList. Image and voice sends first encrypt
 * a local copy and upload it, and stop with STATE_ERROR when the upload returns null. Store
 * lookups and network sends in initView, geteChatCommonContent and sendMessageByAPI run on pool
 * threads, and image and file sends on background threads, posting their UI work back through the
 * Dispatcher; voice sends run on the UI thread. UpdateMessageList is shared by all of these paths,
 * and the recording fields set by startRecord are read by sendVoiceMessage and stopRecord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data;
using System.IO;
using System.Threading;

using EvsaNia.Contacts;
using EvsaNia.ScreenShot;
using EvsaNia.Call;
using Microsoft.Win32;
using EvsaNia.SqliteHelpers;
using EvsaNia.Model;
using EvsaNia.Utils;
using EvsaNia.Http;
using EvsaNia.http;
using EvsaNia.Echat;
using EvsaNia.domain;
using EvsaNia.user;
using EvsaNia.Widgets;
using wy.malTask.Client;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace EvsaNia.Messages
{
    /// <summary>
    ///  MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        private const string TAG = "[CYLANEX]MessageWindow:";
        /// <summary>
        /// Page size for history: the first load asks for 5 rows, and each scroll to the top asks
        /// for 5 more than are already shown, e.g. 5 shown gives a query for 10, then 15.
        /// </summary>
        private const int QUERY_COUNT = 5; //每次查询的消息数量

        /// <summary>
        /// Id of the signed-in account; every DAO call in this window is scoped by it, except the
        /// state updates in sendMessageByAPI's callback.
        /// </summary>
        private string mUserId;
        /// <summary>
        /// Source tag from the caller, copied into text and image messages; the voice path sets no
        /// msg_source.
        /// </summary>
        private string mMseeageSource;
        /// <summary>
        /// Own avatar URL, null until initView's dispatched work sets it and empty when the account
        /// has no photo; it is passed to every history query.
        /// </summary>
        private string mMyHeadImage;
        private string mOppositeUserId;
        /// <summary>
        /// Copied into the uuid field of outgoing text and image JSON.
        /// </summary>
        private string mUUid;
        private DomainBean mDomainBean;
        private ProvisionInfo mProvisionInfo;
        /// <summary>
        /// Stays -1 until initView finds the peer in the contacts store; MainHeadPhotoView_Click
        /// uses it to find or open a contact info window.
        /// </summary>
        private int mContactId = -1;

        /// <summary>
        /// Looked up once in the constructor, only to choose the window title.
        /// </summary>
        private CompanyUser mOppositeUser;

        /// <summary>
        /// Last image path picked for sending; the parameterless sendImageMessage reads it, and a
        /// successful thumbnail clears it.
        /// </summary>
        private string mSendImagePath = null;

        /// <summary>
        /// One-shot timer that hides the empty-message tip; it is created in Window_Loaded, so
        /// sendMessage's empty-input path relies on the window having loaded.
        /// </summary>
        private DispatcherTimer mDispatcherTimer;

        /// <summary>
        /// The ListBox's ItemsSource; history queries refill it by ref, and because it drives the
        /// control it is only changed on the UI thread.
        /// </summary>
        private ObservableCollection<MessageBean> UpdateMessageList;

        /// <summary>
        /// Ticks once a second while a recording runs; null whenever no recording is active.
        /// </summary>
        private DispatcherTimer recordTimer;
        /// <summary>
        /// These three are set together by startRecord: the generated voice file name, its
        /// "userId:name" key, and the local path derived from that key.
        /// </summary>
        private string recordfilepath;
        private string recordfilename;
        private string recordurl;
        /// <summary>
        /// Recording start in FILETIME units (100-nanosecond intervals), read by RecordTimer_Tick.
        /// </summary>
        private long mStartTime = 0L;

        public string getOppositeUserId()
        {
            return mOppositeUserId;
        }

        /// <summary>
        /// Reloads one message by its local id from the store and applies it to the bound list:
        /// UPDATE copies state, content and local file path onto the matching item, REMOVE drops
        /// it, ADD appends the reloaded row. Any stops at the first item whose message_id matches,
        /// so only one item is touched. When the store has no row for the id nothing changes, but
        /// the list still scrolls to its last item if it has any.
        /// </summary>
        public void updateMessageList(int control_type, string local_msg_id)
        {
            MessageBean bean = MessageDAO.getMessageContentBylocalmsgid(mUserId, local_msg_id);
            // Update and remove need existing items, so they are skipped on an empty list; add is
            // checked separately below so the first message of a conversation can still be
            // appended.
            if (bean != null && UpdateMessageList.Count > 0)
            {
                if (control_type == MessageType.MSG_CONTROL_UPDATE) //更新消息内容
                {
                    UpdateMessageList.Any(x =>
                    {
                        if (x.message_id == local_msg_id)
                        {
                            x.message_state = bean.message_state;
                            x.message_content = bean.message_content;
                            x.local_file_path = bean.local_file_path;
                            return true;
                        }
                        else
                            return false;
                    });
                }
                else if (control_type == MessageType.MSG_CONTROL_REMOVE) //删除item
                {
                    UpdateMessageList.Any(x =>
                    {
                        if (x.message_id == local_msg_id)
                        {
                            UpdateMessageList.Remove(x);
                            return true;
                        }
                        else
                            return false;
                    });
                }
            }
            if (bean != null)
            {
                if (control_type == MessageType.MSG_CONTROL_ADD)
                {
                    UpdateMessageList.Add(bean);
                }
            }

            // Selecting the last item and scrolling to it keeps the newest message in view after
            // every kind of change.
            if (UpdateMessageList.Count > 0)
            {
                MessageContentListBox.SelectedIndex = UpdateMessageList.Count - 1;
                MessageContentListBox.ScrollIntoView(MessageContentListBox.SelectedItem);
            }
        }

        public void receiveNewMessage(string msg_id)
        {
            // Marking the peer's messages read before reloading the row means a message that
            // arrives while this window is open is stored as read; the window is then flashed so
            // the user notices it.
            MessageDAO.updateMessageRead(mUserId, mOppositeUserId);
            updateMessageList(MessageType.MSG_CONTROL_ADD, msg_id);
            this.FlashWindow(3u);
        }

        #region FQA popup 事件

        /**
         * FQA Popup中listbox双击选中
         */
        private void FQAListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]MessageWindow:FQAListBox_MouseDoubleClick...");
            try
            {
                // Double-click with nothing selected is ignored.
                object selectedItem = FQAListBox.SelectedItem;
                if (selectedItem == null)
                    return;
                // Items are DataRowView because the list's DataContext is a DataTable from
                // CommonContentDAO; the picked row's Answer column is put into the input box for
                // editing, not sent.
                DataRowView dataRowView = (DataRowView)selectedItem;
                DataRow dataRow = dataRowView.Row;
                if (dataRow == null)
                    return;
                SendMessageTextBox.Text = dataRow[SQLiteHelperUtils.FQATable.Answer].ToString();
                FQA_Popup.IsOpen = false;
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "FQAListBox_MouseDoubleClick failed, ex : " + ex.Message.ToString());
            }
        }

        /**
         * 获取常用语数据
         */
        public delegate bool GeteChatCommonContentHandler(string userId);
        /// <summary>
        /// Clears the account's cached common content, then runs the common content API call on a
        /// pool thread through delegate BeginInvoke. When it completes, the callback posts to the
        /// Dispatcher at Background priority and rebinds the FQA, company file and answer lists
        /// from the local store. The API's bool result is not read, so the three lists are rebound
        /// from whatever the store holds after the call, whatever that result was.
        /// </summary>
        private void geteChatCommonContent()
        {
            // Clearing happens before the fetch starts, so until the callback rebinds, the store
            // holds no common content for this account.
            CommonContentDAO.clearCommonContent(mUserId);
            CylanexConstants.showLog("[CYLANEX]MessageWindow:geteChatCommonContent...");
            GeteChatCommonContentHandler GeteChatCommonContentDelegate = new GeteChatCommonContentHandler(EchatApi.geteChatCommonContent);
            Action<IAsyncResult> resultFunction = asyncresult =>
            {
                FQAListBox.DataContext = CommonContentDAO.getFQAListTable(mUserId);
                CompanyFilesListBox.DataContext = CommonContentDAO.getCompanyFilesListTable(mUserId);
                AnswersListBox.DataContext = CommonContentDAO.getAnswerListTable(mUserId);
            };
            AsyncCallback asyCallbackGeteChatCommonContent = delegate(IAsyncResult asyResult)
            {
                // The completion callback runs on a pool thread, so the list rebinding must be
                // marshalled to the UI thread.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    resultFunction, asyResult);
            };
            UserInfo userInfo = UserDAO.getUserInfoByUserId(mUserId);
            GeteChatCommonContentDelegate.BeginInvoke(mUserId,
                asyCallbackGeteChatCommonContent, null);
        }
        #endregion 

        #region CompanyFiles popup 事件

        private void CompanyFilesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]MessageWindow:ContactsListBox_MouseDoubleClick...");
            try
            {
                // With nothing selected, dataRowView is null and reading Row throws; the catch
                // below logs it and the popup stays open.
                object selectedItem = CompanyFilesListBox.SelectedItem;
                DataRowView dataRowView = (DataRowView)selectedItem;
                DataRow dataRow = dataRowView.Row;
                if (dataRow == null)
                    return;
                // The selected file's URL column goes into the input box as text; nothing is
                // uploaded from here.
                SendMessageTextBox.Text = dataRow[SQLiteHelperUtils.CompanyFilesTable.Fileurl].ToString();
                CompanyFiles_Popup.IsOpen = false;
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "ContactsListBox_MouseDoubleClick failed, ex : " + ex.Message.ToString());
            }
        }
        #endregion

        #region FQA Answers Compoments

        //文本内容更改
        private void FQATextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]MessageWindow:FQATextBox_TextChanged...");
            // Non-empty text filters the FQA table through the DAO on every keystroke; clearing
            // the box reloads the full table.
            TextBox fileNameSearchTextBox = sender as TextBox;
            if (!string.IsNullOrEmpty(fileNameSearchTextBox.Text))
            {
                FQAListBox.DataContext = CommonContentDAO.getFQAListTableByAnswer(mUserId, fileNameSearchTextBox.Text);
            }
            else
            {
                FQAListBox.DataContext = CommonContentDAO.getFQAListTable(mUserId);
            }
        }
        #endregion

        #region CompanyFiles Compoments
        //文本内容更改
        private void FilesTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]MessageWindow:FilesTextBox_TextChanged...");
            // Same pattern for company files: a non-empty box filters by file name, an empty one
            // restores the full list.
            TextBox fileNameSearchTextBox = sender as TextBox;
            if (!string.IsNullOrEmpty(fileNameSearchTextBox.Text))
            {
                CompanyFilesListBox.DataContext = CommonContentDAO.getCompanyListTableByFileName(mUserId, fileNameSearchTextBox.Text);
            }
            else
            {
                CompanyFilesListBox.DataContext = CommonContentDAO.getCompanyFilesListTable(mUserId);
            }
        }

        #endregion

        #region Answers Compoments
        //文本内容更改
        private void AnswersTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]MessageWindow:AnswersTextBox_TextChanged...");
            // Same pattern for answers: a non-empty box filters by answer text, an empty one
            // restores the full list.
            TextBox fileNameSearchTextBox = sender as TextBox;
            if (!string.IsNullOrEmpty(fileNameSearchTextBox.Text))
            {
                AnswersListBox.DataContext = CommonContentDAO.getAnswerListTableByAnswer(mUserId, fileNameSearchTextBox.Text);
            }
            else
            {
                AnswersListBox.DataContext = CommonContentDAO.getAnswerListTable(mUserId);
            }
        }


        /**
         * FQA Popup中listbox双击选中
         */
        private void AnswersListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]MessageWindow:AnswersListBox_MouseDoubleClick...");
            try
            {
                // A double-click with no selection returns before the cast.
                object selectedItem = AnswersListBox.SelectedItem;
                if (selectedItem == null)
                    return;
                DataRowView dataRowView = (DataRowView)selectedItem;
                DataRow dataRow = dataRowView.Row;
                if (dataRow == null)
                    return;
                // Copies the chosen answer into the input box and closes the popup; the user still
                // sends it with the Send button.
                SendMessageTextBox.Text = dataRow[SQLiteHelperUtils.AnswerTable.Answer].ToString();
                Answers_Popup.IsOpen = false;
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "AnswersListBox_MouseDoubleClick failed, ex : " + ex.Message.ToString());
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Stores the ids, loads the domain, provisioning and peer records for the account, binds
        /// the empty list and starts the common content fetch. History is not loaded here;
        /// Window_Loaded calls initView, which loads it after the avatar URL is known.
        /// </summary>
        public MessageWindow(string userId, string oppositeUserId, string msg_source, string uuid)
        {
            InitializeComponent();
            mUserId = userId;
            mOppositeUserId = oppositeUserId;
            mUUid = uuid;
            mMseeageSource = msg_source;
            mDomainBean = DomainDAO.getDomainBean(mUserId);
            mProvisionInfo = UserDAO.getProvisionInfo(mUserId);
            mOppositeUser = ContactsDAO.getCompanyUserByUserId(mUserId, mOppositeUserId);
            if (mOppositeUser != null)
            {
                // The title falls back to the raw peer id when the contact has no display name;
                // with no contact record the title stays as the XAML sets it.
                this.Title = string.IsNullOrEmpty(mOppositeUser.display_name) ? mOppositeUserId : mOppositeUser.display_name;
            }
            UpdateMessageList = new ObservableCollection<MessageBean>();
            // Binding the collection once lets later Add and Remove calls and the DAO's ref refill
            // show up without rebinding.
            MessageContentListBox.ItemsSource = UpdateMessageList;
            // Registered with handledEventsToo set to true so TextBox_DragOver still runs after
            // the TextBox has marked DragOver handled itself, letting it set the file-drop effect.
            SendMessageTextBox.AddHandler(DragOverEvent, new DragEventHandler(TextBox_DragOver), true);

            geteChatCommonContent();
        }

        #endregion





        /// <summary>
        /// Pages in older history. VerticalChange below zero limits this to upward scrolls and
        /// VerticalOffset at or below zero to reaching the very top. The DAO refills
        /// UpdateMessageList by ref with QUERY_COUNT more rows than are shown, e.g. 10 shown gives
        /// a query for 15. The query runs in a later dispatcher operation, and the progress view is
        /// hidden again once it returns.
        /// </summary>
        private void scroll_changed(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange < 0)
            {
                if (UpdateMessageList.Count > 0 && e.VerticalOffset <= 0)
                {
                    loadProgressView.Visibility = Visibility.Visible;

                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MessageDAO.getMessageContentDataTable(ref UpdateMessageList, mUserId, mMyHeadImage, mOppositeUserId, QUERY_COUNT + UpdateMessageList.Count);
                        loadProgressView.Visibility = Visibility.Collapsed;
                    }));
                }
            }
        }

        #region 窗口生命周期
        //窗口加载
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // initView starts the background load of the profile, contact and first page of
            // history.
            initView();
            if (CylanexConstants.VIDEO_OPEN)
            {
                ContactsVideoButton.Visibility = Visibility.Visible;
            }
            else
            {
                ContactsVideoButton.Visibility = Visibility.Collapsed;
            }

            // The interval is how long the empty-message tip stays visible; timer_Tick stops the
            // timer, so each Start gives one tick.
            mDispatcherTimer = new DispatcherTimer();
            mDispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
            mDispatcherTimer.Tick += new EventHandler(timer_Tick);
            // Focus is deferred to Background priority, so it runs after dispatcher work queued at
            // higher priority during loading.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                Keyboard.Focus(SendMessageTextBox);
            }));
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per Start from sendMessage.
            mDispatcherTimer.Stop();
            SendMessageTips.Visibility = Visibility.Hidden;
        }

        //窗口关闭
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unregisters this window under its peer id in the shared registry before it closes.
            CylanexConfig.removeMessageWindow(mOppositeUserId);
        }

        //窗口拖动
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove may only be called while the left button is down, which this check
                // ensures.
                this.DragMove();
            }
        }

        /// 设置窗口
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button eButton = sender as Button;
            // Tag strings from the XAML pick the action; any other tag is ignored, and a button
            // without a Tag would throw on ToString.
            string str_tag = eButton.Tag.ToString();
            if (eButton.Tag.ToString() == "button_close")
            {
                this.Close();
            }
            else if (eButton.Tag.ToString() == "button_min")
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        #endregion

        #region 逻辑方法

        /// <summary>
        /// Binds each toolbar button to a ButtonView wrapping its pack-URI icon, then moves the
        /// store reads off the UI thread. The background Action syncs message state and loads the
        /// own profile and the peer contact, then posts the UI work at SystemIdle priority, the
        /// lowest the Dispatcher runs, so it waits behind other pending work. That posted work sets
        /// mMyHeadImage before calling initMessageContentListBox because the history query takes
        /// the avatar URL as an argument.
        /// </summary>
        private void initView()
        {
            BitmapImage FQAImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_q_a.png"));
            FQAButton.DataContext = new ButtonView(FQAImage);
            BitmapImage callImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_call_nor.png"));
            ContactsCallButton.DataContext = new ButtonView(callImage);

            BitmapImage videoImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_video_nor.png"));
            ContactsVideoButton.DataContext = new ButtonView(videoImage);

            BitmapImage pictureImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_image_nor.png"));
            ContactsImageButton.DataContext = new ButtonView(pictureImage);

            BitmapImage fileImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_file_nor_new.png"));
            ContactsFileButton.DataContext = new ButtonView(fileImage);

            BitmapImage recordImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_record_nor.png"));
            ContactsRecordButton.DataContext = new ButtonView(recordImage);

            BitmapImage takePictureImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_takepicture_nor_new.png"));
            ContactsTakePictureButton.DataContext = new ButtonView(takePictureImage);

            BitmapImage screenShotImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_screen_shot_nor.png"));
            ContactsScreenShotButton.DataContext = new ButtonView(screenShotImage);

            BitmapImage answerImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_chatting.png"));
            AnswerButton.DataContext = new ButtonView(answerImage);

            BitmapImage companyFileImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_company_files.png"));
            CompanyFileButton.DataContext = new ButtonView(companyFileImage);

            BitmapImage videoMeetingImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_whatsup_head_video_meeting.png"));
            VideoMeetingButton.DataContext = new ButtonView(videoMeetingImage);

            Action myAsync = () =>
            {
                // These store reads run on the pool thread; their results are captured by the
                // lambda below and only used on the UI thread.
                MessageDAO.syncMessageState(mUserId, mOppositeUserId);
                UserInfo myUserInfo = UserDAO.getUserInfoByUserId(mUserId);
                CompanyUser user = ContactsDAO.getCompanyUserByUserId(mUserId, mOppositeUserId);
                //通过opposite获取用户信息
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (myUserInfo != null)
                    {
                        // An account without a photo gets an empty URL rather than null; otherwise
                        // the URL is built from the domain's web address loaded in the
                        // constructor.
                        mMyHeadImage = string.IsNullOrEmpty(myUserInfo.userPhoto) ? "" : FileHttpConstants.getCompanyUserHeadImage(mDomainBean.web, myUserInfo.userPhoto);
                        MyDefaultPhotoView.DataContext = new HeadImageModel(mMyHeadImage);
                    }
                    if (user != null)
                    {
                        // From here on MainHeadPhotoView_Click opens the info window for this
                        // contact id instead of -1.
                        mContactId = user.contact_id;
                        ContactNameTextBlock.Visibility = Visibility.Visible;
                        ContactInfoTextBlock.Visibility = Visibility.Visible;
                        ContactStatusImgage.Visibility = Visibility.Visible;
                        ContactStatusTextBlock.Visibility = Visibility.Visible;
                        if (string.IsNullOrEmpty(user.display_name))
                        {
                            ContactNameTextBlock.Text = mOppositeUserId;
                        }
                        else
                        {
                            ContactNameTextBlock.Text = user.display_name;
                        }

                        // A peer whose id starts with "788" or is exactly four characters long
                        // gets the id label, presence icon and text, and enabled send, video and
                        // image buttons; any other contact shows the raw id as info, hides
                        // presence and has those three buttons disabled.
                        if (mOppositeUserId.StartsWith("788") || (mOppositeUserId.Length == 4))
                        {
                            // The id label prefix is a localized string resource.
                            String userName = this.FindResource("head_user_id") as string;
                            ContactInfoTextBlock.Text = userName + " " + mOppositeUserId;
                            ContactStatusImgage.Source = ContactsUtils.getCompanyUserStatusImg(user.status);
                            ContactStatusTextBlock.Text = ContactsUtils.getCompanyUserStatus(user.status);
                            ContactStatusImgage.Visibility = Visibility.Visible;
                            ContactStatusTextBlock.Visibility = Visibility.Visible;
                            SendButton.IsEnabled = true;
                            ContactsVideoButton.IsEnabled = true;
                            ContactsImageButton.IsEnabled = true;
                        }
                        else
                        {
                            ContactInfoTextBlock.Text = mOppositeUserId;
                            ContactStatusImgage.Visibility = Visibility.Hidden;
                            ContactStatusTextBlock.Visibility = Visibility.Hidden;
                            SendButton.IsEnabled = false;
                            ContactsVideoButton.IsEnabled = false;
                            ContactsImageButton.IsEnabled = false;
                        }

                        MainHeadPhotoView.DataContext = new HeadImageModel(user.head_image);
                    }
                    else
                    {
                        // With no contact record the peer is looked up as a visitor; a missing
                        // visitor record shows the raw id and hides the status.
                        EchatInfo echatInfo = EchatDAO.getVistorInfoByCylanexId(mOppositeUserId);
                        ContactNameTextBlock.Text = echatInfo != null ? echatInfo.displayname : mOppositeUserId;
                        if (echatInfo != null)
                        {
                            ContactStatusImgage.Source = ContactsUtils.getVistorHeadImage(echatInfo.status);
                            ContactStatusTextBlock.Text = ContactsUtils.getEChatUserStatus(echatInfo.status);
                        }
                        else
                        {
                            ContactStatusImgage.Visibility = Visibility.Hidden;
                            ContactStatusTextBlock.Visibility = Visibility.Hidden;
                        }

                        ContactNameTextBlock.Visibility = Visibility.Visible;
                        ContactInfoTextBlock.Visibility = Visibility.Hidden;
                        // Visitors start with send, video and image disabled, and only ids
                        // starting with "788" re-enable them below.
                        SendButton.IsEnabled = false;
                        ContactsVideoButton.IsEnabled = false;
                        ContactsImageButton.IsEnabled = false;
                        if (mOppositeUserId.StartsWith("788"))
                        {
                            SendButton.IsEnabled = true;
                            ContactsVideoButton.IsEnabled = true;
                            ContactsImageButton.IsEnabled = true;
                        }
                    }
                    // Runs last so the history query gets the avatar URL set above.
                    initMessageContentListBox(true);
                }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
            };
            // Delegate BeginInvoke runs the lookups on a pool thread and returns at once, so the
            // window stays responsive while they run.
            myAsync.BeginInvoke(null, null);
        }

        /// <summary>
        /// Listener handed to each ContactInfoWindow: when one closes, the first entry in the
        /// shared list with that contact id is removed, so MainHeadPhotoView_Click opens a fresh
        /// window next time. It returns early when the list getter yields null.
        /// </summary>
        class CloseContactInfoListener : ContactInfoWindow.OnCloseContactInfoWindowListener
        {
            public void onCloseContactInfoWindow(int contactId)
            {
                if (CylanexConfig.getContactInfoWindowList() == null)
                {
                    return;
                }
                for (int i = 0; i < CylanexConfig.getContactInfoWindowList().Count; i++)
                {
                    int valI = CylanexConfig.getContactInfoWindowList()[i].getContactId();
                    if (valI == contactId)
                    {
                        CylanexConfig.getContactInfoWindowList().RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps one contact info window per contact id: an open one for mContactId is brought to
        /// the front, otherwise a new one is shown and added to the shared list with a listener
        /// that removes it on close. Until initView finds the contact, mContactId is -1 and the
        /// window opens with that id.
        /// </summary>
        private void MainHeadPhotoView_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < CylanexConfig.getContactInfoWindowList().Count; i++)
            {
                int valI = CylanexConfig.getContactInfoWindowList()[i].getContactId();
                if (valI == mContactId)
                {
                    CylanexConfig.getContactInfoWindowList()[i].Activate();
                    return;
                }
            }
            ContactInfoWindow contactInfoWindow = new ContactInfoWindow(mUserId, mContactId, new CloseContactInfoListener());
            contactInfoWindow.Show();
            CylanexConfig.addContactInfoWindow(contactInfoWindow);
        }


        //将新的消息item添加到listbox中
        private void updateMessageItemUI(MessageBean bean)
        {
            // Appends the in-memory bean as given, without reloading it from the store as
            // updateMessageList does, then scrolls to the newest row.
            UpdateMessageList.Add(bean);
            if (UpdateMessageList != null && UpdateMessageList.Count > 0)
            {
                MessageContentListBox.SelectedIndex = UpdateMessageList.Count - 1;
                MessageContentListBox.ScrollIntoView(MessageContentListBox.SelectedItem);
            }
        }

        private void sendMessage()
        {
            // Text send: an empty box shows the tip for one second and returns without saving
            // anything.
            string messageContent = SendMessageTextBox.Text.ToString();
            CylanexConstants.showLog("sendMessage...content = " + messageContent);
            if (string.IsNullOrEmpty(messageContent))
            {
                SendMessageTips.Visibility = Visibility.Visible;
                mDispatcherTimer.Start();
                return;
            }
            // A new GUID string is the local message id that links the stored row, the list item,
            // the JSON and the later state update.
            Guid guid = Guid.NewGuid();
            string local_msg_id = guid.ToString();
            MessageBean bean = new MessageBean();
            bean.message_id = local_msg_id;
            bean.message_content = messageContent;
            bean.message_state = SQLiteHelperUtils.MessageTable.STATE_INIT;
            bean.message_type = MessageType.MSG_TYPE_TEXT;
            bean.opposite_user_id = mOppositeUserId;
            bean.opposite_user_name = "";
            bean.opposite_head_image = "";
            bean.attach_name = "";
            bean.msg_source = mMseeageSource;
            // The same create_time is copied into the JSON below, so the stored row and the sent
            // payload carry one timestamp.
            bean.create_time = MessageUtils.getNetDatetime();
            bean.has_read = 1;

            // The row is saved and shown in STATE_INIT before any network call, so it appears at
            // once and sendMessageByAPI's callback can find it later by id.
            MessageDAO.addMessageItem(mUserId, bean);
            updateMessageItemUI(bean);

            MessageJSONBean msgBean = new MessageJSONBean();
            msgBean.is_group_chat = false;
            msgBean.msg_type = MessageType.MSG_TYPE_TEXT;
            msgBean.msg_content = messageContent;
            msgBean.local_msg_id = local_msg_id;
            msgBean.is_group_conference = false;
            msgBean.to_user_id = mOppositeUserId;
            msgBean.from_user_id = mUserId;
            msgBean.file_name = "";
            msgBean.msg_source = mMseeageSource;
            msgBean.uuid = mUUid;
            msgBean.create_time = bean.create_time;
            msgBean.type = MessageType.MSG_TYPE_FRIEND;
            string msgJSON = string.Empty;
            // The JSON builder and the transport in sendMessageByAPI branch on the same
            // OPEN_WEBSOCKET_LISTENER flag, so the payload format always matches the channel.
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
                msgJSON = MessageJSONUtils.createWebSocketMessageJSON(local_msg_id, msgBean);
            else
                msgJSON = MessageJSONUtils.createMessageJSON(local_msg_id, msgBean);
            // The box is cleared only after its text was captured above, and before the
            // asynchronous send starts.
            SendMessageTextBox.Text = "";
            sendMessageByAPI(msgJSON, local_msg_id.ToString());
        }

        /// <summary>
        /// Typed delegate used with Dispatcher.Invoke by the image and voice senders, which pass
        /// the bean as its single argument.
        /// </summary>
        delegate void UpdateMessageContentListBox(MessageBean bean);

        private void updateMessageContentListBoxInThread(MessageBean bean)
        {
            updateMessageItemUI(bean);
        }

        /// <summary>
        /// Runs on the thread started by ContactsFileButton_Click with the chosen path as its
        /// object argument. It builds one MessageFileBean and opens MessageFileSendWindow on the UI
        /// thread, and the send itself starts from that window. A missing path returns quietly; a
        /// read failure is logged and returns.
        /// </summary>
        private void sendFileMessage(object o)
        {
            string fileName = o.ToString();
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return;
            }
            List<MessageFileBean> filesList;
            filesList = new List<MessageFileBean>();
            try
            {
                MessageFileBean fileBean = new MessageFileBean();
                // The whole file is read only to count its bytes, which formatFileSize turns into
                // display text.
                long temp = File.ReadAllBytes(fileName).Length;
                fileBean.file_path = fileName;
                fileBean.file_kind = 1;
                // The name is the text after the last backslash and the suffix the text after the
                // last dot; with no dot LastIndexOf gives -1, so e.g. C:\data\README yields the
                // whole path as suffix.
                string tempFileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
                string suffix = fileName.Substring(fileName.LastIndexOf(".") + 1);
                fileBean.file_name = tempFileName;
                // The server-side name is generated from the suffix alone, separate from the
                // display file_name.
                fileBean.file_server_name = MessageUtils.createMessageFileName(suffix);

                fileBean.file_size = MessageFileUtils.formatFileSize(temp);
                fileBean.file_type = suffix;
                fileBean.file_type_int = MessageFileUtils.getFileTypeIntByStr(suffix);

                filesList.Add(fileBean);

            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "sendFileMessage failed, ex : " + ex.Message.ToString());
                return;
            }

            // The send window must be created on the UI thread, so it is posted from this
            // background thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageFileSendWindow messageFileSendWindow = new MessageFileSendWindow(mOppositeUserId,
                                                                                        filesList,false,false);
                messageFileSendWindow.Show();
            }));

        }

        private void sendImageMessage()
        {
            // Sends whatever path was last stored; a null or empty path makes the overload below
            // return at once.
            sendImageMessage(mSendImagePath);
        }

        /// <summary>
        /// Runs on a background thread started by sendPicture or ContactsImageButton_Click. In
        /// order it makes a thumbnail, encrypts it with a seed built from the account and file
        /// name, saves and shows the row, writes the encrypted copy, uploads, and sends the JSON.
        /// The row exists before the upload, so a failed upload can mark it STATE_ERROR and refresh
        /// it in the list.
        /// </summary>
        private void sendImageMessage(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                return;
            }
            //1、首先生成一个缩略图
            string filename = MessageUtils.createMessageImageName();
            // downReqUrl has the form "<userId>:<filename>"; it picks the local thumbnail path and
            // is stored on the row as send_attach_name.
            string downReqUrl = mUserId + ":" + filename;
            String destpath = FileUtils.getMsgImageFilePathByUrl(downReqUrl);
            CylanexConstants.showLog("sendImageMessage...filename = " + filename + ", destpath = " + destpath);
            bool result = ImageUtils.makeThumbnail(imagePath, destpath);
            if (result == false)
            {
                CylanexConstants.showLog("Send Image Failed, thumbnail failed.");
                return;
            }
            // Cleared only after a successful thumbnail; a failed thumbnail returns earlier and
            // leaves the path in place.
            mSendImagePath = null;
            //2.将缩略图加密后拷贝到去加密目录EncryptedMsgRoot目录下
            String seed = AESUtils.createSeed(mUserId, filename);
            Stream stream = FileUtils.fileToStream(destpath);
            byte[] bytes = FileUtils.streamToBytes(stream);
            byte[] encryptBytes = AESUtils.getEncryptBytes(seed, bytes);
            Stream encryptStream = FileUtils.bytesToStream(encryptBytes);
            Guid guid = Guid.NewGuid();
            string local_msg_id = guid.ToString();
            MessageBean bean = new MessageBean();
            bean.message_id = local_msg_id;
            bean.message_content = "";
            bean.message_state = SQLiteHelperUtils.MessageTable.STATE_INIT;
            bean.message_type = MessageType.MSG_TYPE_IMAGE;
            bean.opposite_user_id = mOppositeUserId;
            bean.opposite_user_name = "";
            bean.opposite_head_image = "";
            bean.attach_name = "";
            bean.send_attach_name = downReqUrl;
            bean.create_time = MessageUtils.getNetDatetime();
            bean.has_read = 1;

            MessageDAO.addMessageItem(mUserId, bean);

            // Invoke waits until the row is in the list, so a failed upload below can find it by
            // id.
            this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, new UpdateMessageContentListBox(this.updateMessageContentListBoxInThread), bean);

            // The encrypted copy is written before the upload is attempted.
            FileUtils.streamToFile(encryptStream, FileUtils.getEncryptedMsgFilePath(filename));

            // A null response counts as failure: the row is marked STATE_ERROR and refreshed on
            // the UI thread, and no JSON is sent.
            String response = HttpWebResponseUtility.uploadMsgFileToServer(filename, mUserId, MessageType.MSG_TYPE_IMAGE);
            if (response == null)
            {
                MessageDAO.updateMessageState(mUserId, local_msg_id, SQLiteHelperUtils.MessageTable.STATE_ERROR);
                this.Dispatcher.BeginInvoke(new Action(() => updateMessageList(MessageType.MSG_CONTROL_UPDATE, local_msg_id)));
                return;
            }

            CylanexConstants.showLog("sendImageMessage upload image, response = " + response);

            MessageJSONBean msgBean = new MessageJSONBean();
            msgBean.is_group_chat = false;
            msgBean.msg_type = MessageType.MSG_TYPE_IMAGE;
            msgBean.msg_content = "";
            msgBean.local_msg_id = local_msg_id;
            msgBean.is_group_conference = false;
            msgBean.to_user_id = mOppositeUserId;
            // The JSON carries the bare generated name, without the "userId:" prefix.
            msgBean.file_name = filename;
            msgBean.from_user_id = mUserId;
            msgBean.create_time = bean.create_time;
            msgBean.msg_source = mMseeageSource;
            msgBean.uuid = mUUid;
            msgBean.type = MessageType.MSG_TYPE_FRIEND;
            string msgJSON = string.Empty;
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
                msgJSON = MessageJSONUtils.createWebSocketMessageJSON(local_msg_id, msgBean);
            else
                msgJSON = MessageJSONUtils.createMessageJSON(local_msg_id, msgBean);
            sendMessageByAPI(msgJSON, local_msg_id.ToString());
        }
        #endregion

        #region 按钮事件

        private void Video_Meeting_Click(object sender, RoutedEventArgs e)
        {
        }

        //公司文件
        private void CompanyFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the popup bound in geteChatCommonContent; a double-click there fills the input
            // box.
            CompanyFiles_Popup.IsOpen = true;
        }

        //常用语
        private void AnswersButton_Click(object sender, RoutedEventArgs e)
        {
            Answers_Popup.IsOpen = true;
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            sendMessage();
            // Focus returns to the input box so typing can go on after clicking Send.
            Keyboard.Focus(SendMessageTextBox);
        }

        private void FQAButton_Click(object sender, RoutedEventArgs e)
        {
            FQA_Popup.IsOpen = true;
        }

        #endregion

        #region 右侧框内对话框

        //更新右侧对话框
        private void initMessageContentListBox(bool needShowLast)
        {
            // First history load: the DAO refills UpdateMessageList by ref with the latest
            // QUERY_COUNT messages for this peer.
            MessageDAO.getMessageContentDataTable(ref UpdateMessageList, mUserId, mMyHeadImage, mOppositeUserId, QUERY_COUNT);
            if (needShowLast && UpdateMessageList.Count > 0)
            {
                MessageContentListBox.SelectedIndex = UpdateMessageList.Count - 1;
                MessageContentListBox.ScrollIntoView(MessageContentListBox.SelectedItem);
                // The paging handler is registered only here, after a non-empty first load with
                // needShowLast set, so a conversation with no stored history gets no scroll
                // paging.
                MessageContentListBox.AddHandler(ScrollViewer.ScrollChangedEvent,new ScrollChangedEventHandler(scroll_changed), true);
            }
        }

        //双击右侧对话框
        private void ReceiveButtonHeadImage_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region 发送截屏文件


        private void SendButtonHeadImage_Click(object sender, RoutedEventArgs e)
        {

        }


        public void sendPicture(string imgpath)
        {
            try
            {
                if (!string.IsNullOrEmpty(imgpath))
                {
                    CylanexConstants.showLog("take picture : " + imgpath);
                    mSendImagePath = imgpath;
                    // The thread captures imgpath itself, so a later pick that overwrites
                    // mSendImagePath doesn't change which image this thread sends; running in the
                    // background keeps thumbnailing, encryption and upload off the UI thread.
                    Thread sendTakePicture = new Thread(() => sendImageMessage(imgpath));
                    sendTakePicture.IsBackground = true;
                    sendTakePicture.Name = "Send Image Thread";
                    sendTakePicture.Start();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("sendTakePicture failed, ex : " + ex.Message.ToString());
            }
        }

        #endregion

        #region 发送本地照片

        private void ContactsTakePictureButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the camera window closes; a picture it takes arrives through
            // sendPicture.
            MessageVideoRecord messageVideoRecord = new MessageVideoRecord();
            messageVideoRecord.sendImageEvent += new MessageVideoRecord.TakePictureEventHandler(sendPicture);
            messageVideoRecord.ShowDialog();
        }

        #endregion

        #region 发送截屏

        private void ContactsScreenShotButton_Click(object sender, RoutedEventArgs e)
        {
            // The whole screen is captured first and WindowCopy then shows it for selection; its
            // result also comes back through sendPicture.
            var image = CopyHelper.CopyFromScreen();
            System.Windows.Media.ImageSource imageSource = CopyHelper.BitMapToImageSource(image);
            WindowCopy wc = new WindowCopy(imageSource);
            wc.screenShotEvent += new WindowCopy.ScreenShotEventHandler(sendPicture);
            wc.ShowDialog();
        }

        #endregion

        #region 发送图片

        private void ContactsImageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strOpenFile = this.FindResource("image") as string;
                // The filter label is a localized resource joined to fixed jpg and png patterns,
                // e.g. label "Image" gives "Image(*.jpg,*.png)|*.jpg;*.png".
                string type = strOpenFile + "(*.jpg,*.png)|*.jpg;*.png";
                string fileName = OpenFileDialog(type);
                if (!string.IsNullOrEmpty(fileName))
                {
                    CylanexConstants.showLog("Select image : " + fileName);
                    mSendImagePath = fileName;
                    // Sends on a background thread with the captured file name, like sendPicture.
                    Thread sendImageThread = new Thread(() => sendImageMessage(fileName));
                    sendImageThread.IsBackground = true;
                    sendImageThread.Name = "Send Image Thread";
                    sendImageThread.Start();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("ContactsImageButton_Click failed, ex : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is cancelled because
        /// FileName stays empty; every caller checks with IsNullOrEmpty.
        /// </summary>
        public string OpenFileDialog(string _filetype)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.RestoreDirectory = true;
            fileDialog.Filter = _filetype;
            fileDialog.ShowDialog();
            return fileDialog.FileName;
        }


        #endregion

        #region 发送语音

        private void ContactsCallButton_Click(object sender, RoutedEventArgs e)
        {
            // No new call is started if one with this peer already exists.
            if (CylanexConfig.hasSameCallInfo(mOppositeUserId))
                return;
            string errmsg = string.Empty;
            // Same call as the video button with the second argument false; makecall reports
            // problems by writing text into errmsg, which is shown when non-empty.
            CallUtils.makecall(1, false, mOppositeUserId, false, null,ref errmsg);
            if (!string.IsNullOrEmpty(errmsg))
                MessageBoxUI.Show(errmsg);
        }

        #endregion

        #region 发送视频

        private void ContactsVideoButton_Click(object sender, RoutedEventArgs e)
        {
            if (CylanexConfig.hasSameCallInfo(mOppositeUserId))
                return;
            string errmsg = string.Empty;
            // Same call as the audio button with the second argument true.
            CallUtils.makecall(1, true, mOppositeUserId, false, null,ref errmsg);
            if (!string.IsNullOrEmpty(errmsg))
                MessageBoxUI.Show(errmsg);
        }

        #endregion

        #region 右键菜单
        /*
         * 右键菜单 
         */
        private void MessageMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menu = sender as MenuItem;
                // Only the delete item is handled; other menu items fall through.
                if (menu.Name.Equals("MessageMenuDelete"))
                {
                    object selectedItem = MessageContentListBox.SelectedItem;
                    if (selectedItem == null)
                        return;
                    MessageBean bean = (MessageBean)selectedItem;
                    // The numeric id removes the store record, while the GUID message_id is what
                    // finds the list item.
                    int id = bean.id;
                    // The list is updated before the store row is deleted, because
                    // updateMessageList reloads the message by id and changes nothing once it is
                    // gone.
                    updateMessageList(MessageType.MSG_CONTROL_REMOVE, bean.message_id);
                    MessageDAO.removeMessageItem(mUserId, id);
                }
            }
            catch (Exception ioe)
            {
                CylanexConstants.showLog("MessageMenu_Click failed : " + ioe.Message.ToString());
            }
        }

        #endregion

        #region 录制语音

        private void SendMessageTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(SendMessageTextBox);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Each activation marks the peer's messages read, so ones that arrived while the
            // window was in the background count as read once it gains focus.
            MessageDAO.updateMessageRead(mUserId, mOppositeUserId);
        }

        /// <summary>
        /// 文件拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_DragOver(object sender, DragEventArgs e)
        {
            // Only file drops get a drop effect; anything else is refused with None.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.All;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = false;
        }

        private void TextBox_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Dropped files go through the same builder as files pasted from the clipboard.
                sendfileMessagehelp(e.Data);
            }
        }

        /// <summary>
        /// Sends a prepared JSON payload to the peer over the transport chosen by
        /// OPEN_WEBSOCKET_LISTENER, running it on a pool thread through delegate BeginInvoke. The
        /// completion callback posts to the Dispatcher at Background priority; there EndInvoke
        /// returns the bool result, the row for localMsgId is set to STATE_SENT or STATE_ERROR, and
        /// updateMessageList refreshes the item in the list.
        /// </summary>
        private void sendMessageByAPI(string message, string localMsgId)
        {
            CylanexConstants.showLog(TAG, "sendMessage message : " + message);
            SendMessage handler;
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
                handler = new SendMessage(MessageAPI.sendSocketMessage);
            else
                handler = new SendMessage(MessageAPI.sendMessage);
            Action<IAsyncResult> resultFunction = asyncresult =>
            {
                bool result = handler.EndInvoke(asyncresult);
                if (result)
                {
                    // The state is written under the current user id from the shared config, not
                    // under mUserId.
                    MessageDAO.updateMessageState(CylanexConfig.getCurrentUserId(), localMsgId, SQLiteHelperUtils.MessageTable.STATE_SENT);
                }
                else
                {
                    MessageDAO.updateMessageState(CylanexConfig.getCurrentUserId(), localMsgId, SQLiteHelperUtils.MessageTable.STATE_ERROR);
                }
                updateMessageList(MessageType.MSG_CONTROL_UPDATE, localMsgId);
            };
            AsyncCallback asyMergeContacts = delegate(IAsyncResult asyResult)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    resultFunction, asyResult);
            };

            handler.BeginInvoke(mOppositeUserId, message, asyMergeContacts, null);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing also stops any recording and deletes its file; after a voice send
            // recordfilepath is null, and File.Exists(null) returns false, so nothing is deleted.
            DialpadNewUI.closeAllDialpadNewUI();
            stopRecord();
        }


        private void ContactsFileButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The whole dialog filter string comes from a localized resource.
                string strOpenFile = this.FindResource("settings_open_folder") as string;

                String type = strOpenFile;
                string fileName = OpenFileDialog(type);
                if (!string.IsNullOrEmpty(fileName))
                {
                    CylanexConstants.showLog("Select File : " + fileName);
                    // ParameterizedThreadStart passes the path as object, which is why
                    // sendFileMessage takes an object parameter.
                    Thread sendImageThread = new Thread(new ParameterizedThreadStart(sendFileMessage));
                    sendImageThread.IsBackground = true;
                    sendImageThread.Name = "Send File Thread";
                    sendImageThread.Start(fileName);
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("ContactsImageButton_Click failed, ex : " + ex.Message.ToString());
            }
        }


        //拖拽发送单个文件多个文件

        private void sendfileMessagehelp(IDataObject obj)
        {
            try
            {
                // FileDrop data is an array of paths; when the data object holds no file list,
                // e.g. only a bitmap, GetData returns null and the method returns.
                String[] filepathList = (string[])obj.GetData(System.Windows.DataFormats.FileDrop);
                if (filepathList == null || filepathList.Length == 0)
                {
                    return;
                }
                List<MessageFileBean> filesList;
                filesList = new List<MessageFileBean>();
                // Each path is checked and read on its own: folders fail File.Exists, unreadable
                // files hit the inner catch, and both are skipped without dropping the rest.
                for (int i = 0; i < filepathList.Length; i++)
                {
                    //查看是否是文件
                    try
                    {
                        String fileName = filepathList[i].ToString();
                        if (!File.Exists(fileName))
                        {
                            continue;
                        }
                        MessageFileBean fileBean = new MessageFileBean();
                        long temp = File.ReadAllBytes(fileName).Length;
                        fileBean.file_path = fileName;
                        fileBean.file_kind = 1;
                        string tempFileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
                        string suffix = fileName.Substring(fileName.LastIndexOf(".") + 1);
                        fileBean.file_name = tempFileName;
                        fileBean.file_server_name = MessageUtils.createMessageFileName(suffix);

                        fileBean.file_size = MessageFileUtils.formatFileSize(temp);
                        fileBean.file_type = suffix;
                        fileBean.file_type_int = MessageFileUtils.getFileTypeIntByStr(suffix);

                        filesList.Add(fileBean);

                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                // The send window opens only when at least one usable file remains; this method
                // runs on the UI thread, unlike sendFileMessage.
                if (filesList.Count > 0)
                {
                    MessageFileSendWindow messageFileSendWindow = new MessageFileSendWindow(mOppositeUserId,
                                                                                            filesList,false,false);
                    messageFileSendWindow.Show();
                }
            }
            catch
            {
                CylanexConstants.showLog(TAG, "sendfileMessage error.");
            }
        }

        /// <summary>
        /// 文本框右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            string tag = menu.Tag.ToString();
            if (tag.Equals("copy"))
            {
                this.SendMessageTextBox.Copy();
            }
            else if (tag.Equals("cut"))
            {
                this.SendMessageTextBox.Cut();
            }
            else if (tag.Equals("paste"))
            {
                // Paste inserts text when the clipboard has any; otherwise the clipboard is tried
                // as a file list and sent through the file window.
                if (System.Windows.Clipboard.ContainsText())
                    this.SendMessageTextBox.Paste();
                else
                {
                    sendfileMessagehelp(System.Windows.Clipboard.GetDataObject());
                }
            }
        }

        /// <summary>
        /// 文本框右键菜单根据选中设置复制和剪切是否可用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //单独设置右键是否可用
            if (String.IsNullOrEmpty(SendMessageTextBox.SelectedText))
            {
                // Copy and cut need a selection; paste is enabled whenever a clipboard data object
                // exists, even one with neither text nor files.
                textbox_copy.IsEnabled = false;
                textbox_cut.IsEnabled = false;
            }
            else
            {
                textbox_copy.IsEnabled = true;
                textbox_cut.IsEnabled = true;
            }
            if (System.Windows.Clipboard.GetDataObject() == null)
            {
                textbox_paste.IsEnabled = false;
            }
            else
                textbox_paste.IsEnabled = true;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //文本框处理 Shift+Enter换行
            if (e.Key == Key.Return
                    && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                // Shift+Enter replaces any selection with a newline and moves the caret past it;
                // marking it handled stops the TextBox from processing that key as well.
                this.SendMessageTextBox.SelectedText = Environment.NewLine;
                this.SendMessageTextBox.Select(this.SendMessageTextBox.SelectionStart + Environment.NewLine.Length, 0);
                e.Handled = true;
            }

            // Ctrl+V is taken over so a clipboard holding files opens the file window instead of
            // pasting; Modifiers must be exactly Control, so Ctrl+Shift+V doesn't match.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control &&
                    e.Key == System.Windows.Input.Key.V)
            {
                if (System.Windows.Clipboard.ContainsText())
                    this.SendMessageTextBox.Paste();
                else
                {
                    sendfileMessagehelp(System.Windows.Clipboard.GetDataObject());
                }
                e.Handled = true;
            }
        }

        private void ContactsRecordButton_Click(object sender, RoutedEventArgs e)
        {
            Button recordButton = sender as Button;
            // One handler serves three buttons told apart by Tag: record starts a recording, send
            // stops and sends it, cancel stops it and deletes the file.
            string tag = recordButton.Tag.ToString();
            if (tag.Equals("record"))
            {
                startRecord();
            }
            else if (tag.Equals("send"))
            {
                sendVoiceMessage(recordfilename, recordurl, recordfilepath);
            }
            else if (tag.Equals("cancel"))
            {
                stopRecord();
            }
        }

        /// <summary>
        /// Stops the tick timer and the native recorder, turns the returned length into display
        /// text, then follows the image path: encrypt, save and show the row, write the encrypted
        /// copy, upload and send the JSON. It runs on the UI thread, from the send button or from
        /// RecordTimer_Tick at the 60-second limit, so the upload call blocks the window while it
        /// runs.
        /// </summary>
        private void sendVoiceMessage(string recfilename, string recurl, string recfilepath)
        {
            if (recordTimer != null)
            {
                recordTimer.Stop();
                recordTimer = null;
            }
            ContactsRecordButton.IsEnabled = true;
            RecordGrid.Visibility = Visibility.Collapsed;
            int recordLength = PJSIPFunc.media_foundation_stop_record();
            // The recorder's return value is treated as milliseconds, e.g. 12500 becomes 12
            // seconds by integer division before formatting.
            int recordSeconds = recordLength / 1000;
            string voiceTime = SecondsConvertToString.ConvertToString(recordSeconds);
            // The recorder is stopped before this check, so even with no file name the recording
            // ends.
            if (string.IsNullOrEmpty(recfilename))
                return;
            string filename = recfilename;
            string downReqUrl = recurl;
            string destpath = recfilepath;
            // Clearing recordfilepath keeps a later stopRecord, e.g. from Window_Closed, from
            // deleting the file being sent.
            recordfilepath = null;
            CylanexConstants.showLog("sendImageMessage...filename = " + filename + ", destpath = " + destpath);
            String seed = AESUtils.createSeed(mUserId, filename);
            Stream stream = FileUtils.fileToStream(destpath);
            byte[] bytes = FileUtils.streamToBytes(stream);
            byte[] encryptBytes = AESUtils.getEncryptBytes(seed, bytes);
            Stream encryptStream = FileUtils.bytesToStream(encryptBytes);
            Guid guid = Guid.NewGuid();
            string local_msg_id = guid.ToString();
            MessageBean bean = new MessageBean();
            bean.message_id = local_msg_id;
            // For voice rows message_content holds the formatted duration shown in the list, while
            // the JSON's msg_content stays empty.
            bean.message_content = voiceTime;
            bean.message_state = SQLiteHelperUtils.MessageTable.STATE_INIT;
            bean.message_type = MessageType.MSG_TYPE_VOICE;
            bean.opposite_user_id = mOppositeUserId;
            bean.opposite_user_name = "";
            bean.opposite_head_image = "";
            // Both attach names hold the "userId:name" key; every caller passes recordurl as
            // recurl, so the two match.
            bean.attach_name = recordurl;
            bean.send_attach_name = downReqUrl;
            bean.create_time = MessageUtils.getNetDatetime();
            bean.has_read = 1;

            MessageDAO.addMessageItem(mUserId, bean);

            this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, new UpdateMessageContentListBox(this.updateMessageContentListBoxInThread), bean);

            FileUtils.streamToFile(encryptStream, FileUtils.getEncryptedMsgFilePath(filename));

            String response = HttpWebResponseUtility.uploadMsgFileToServer(filename, mUserId, MessageType.MSG_TYPE_VOICE);
            if (response == null)
            {
                // As with images, a null upload response marks the row STATE_ERROR and sends no
                // JSON.
                MessageDAO.updateMessageState(mUserId, local_msg_id, SQLiteHelperUtils.MessageTable.STATE_ERROR);
                this.Dispatcher.BeginInvoke(new Action(() => updateMessageList(MessageType.MSG_CONTROL_UPDATE, local_msg_id)));
                return;
            }

            CylanexConstants.showLog("sendVoiceMessage upload voice, response = " + response);

            MessageJSONBean msgBean = new MessageJSONBean();
            msgBean.is_group_chat = false;
            msgBean.msg_type = MessageType.MSG_TYPE_VOICE;
            msgBean.msg_content = "";
            msgBean.local_msg_id = local_msg_id;
            msgBean.is_group_conference = false;
            msgBean.to_user_id = mOppositeUserId;
            msgBean.file_name = filename;
            msgBean.from_user_id = mUserId;
            msgBean.create_time = bean.create_time;
            msgBean.type = MessageType.MSG_TYPE_FRIEND;
            string msgJSON = string.Empty;
            if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
                msgJSON = MessageJSONUtils.createWebSocketMessageJSON(local_msg_id, msgBean);
            else
                msgJSON = MessageJSONUtils.createMessageJSON(local_msg_id, msgBean);
            sendMessageByAPI(msgJSON, local_msg_id.ToString());
        }

        /// <summary>
        /// Generates a voice file name, its "userId:name" key and local path, and starts the native
        /// recorder writing there. A result of 0 means success: the record button is disabled, the
        /// record panel shown, a one-second timer started and the start time kept. Any other result
        /// shows the localized failure message, though the three recording fields stay set.
        /// </summary>
        private void startRecord()
        {
            RecordTimeTextblock.Text = "00:00";
            recordfilename = MessageUtils.createMessageVoiceName();
            recordurl = mUserId + ":" + recordfilename;
            recordfilepath = FileUtils.getMsgVoiceFilePathByUrl(recordurl);
            CylanexConstants.showLog("sendVoiceMessage...filename = " + recordfilename + ", destpath = " + recordfilepath);
            int result = PJSIPFunc.media_foundation_start_record(recordfilepath);
            if (result == 0)
            {
                ContactsRecordButton.IsEnabled = false;
                RecordGrid.Visibility = Visibility.Visible;
                recordTimer = new DispatcherTimer();
                recordTimer.Tick += new EventHandler(RecordTimer_Tick);
                recordTimer.Interval = TimeSpan.FromSeconds(1);
                recordTimer.Start();
                mStartTime = DateTime.Now.ToFileTime();
            }
            else
            {
                MessageBoxUI.Show(this.TryFindResource("message_content_recording_failed") as string);
            }
        }

        /// <summary>
        /// Discards a recording: stops the timer and the recorder, restores the button and panel,
        /// and deletes the partial file if recordfilepath still names one.
        /// </summary>
        private void stopRecord()
        {
            if (recordTimer != null)
            {
                recordTimer.Stop();
                recordTimer = null;
            }
            ContactsRecordButton.IsEnabled = true;
            RecordGrid.Visibility = Visibility.Collapsed;
            PJSIPFunc.media_foundation_stop_record();
            if (File.Exists(recordfilepath))
            {
                File.Delete(recordfilepath);
            }
        }

        private void RecordTimer_Tick(object sender, EventArgs e)
        {
            long startTime = mStartTime;
            // FILETIME counts 100-nanosecond intervals, so dividing by 10,000,000 gives whole
            // seconds, e.g. 125,000,000 gives 12.
            long elapsed = DateTime.Now.ToFileTime() - startTime;
            long seconds = elapsed / 10000000L;
            string timeText = SecondsConvertToString.ConvertToString(seconds);
            RecordTimeTextblock.Text = timeText;
            // At 60 seconds the recording is sent automatically; sendVoiceMessage stops this
            // timer, so it fires only once.
            if (seconds >= 60L)
            {
                sendVoiceMessage(recordfilename, recordurl, recordfilepath);
            }
        }


        /// <summary>
        /// Signature both transport methods fit: peer id and JSON in, success flag out;
        /// sendMessageByAPI runs it asynchronously and reads the flag with EndInvoke.
        /// </summary>
        public delegate bool SendMessage(string toUserId, string message);


        #endregion

    }
}
