/*
 * Shows one contact's details, loading the contact from local storage by the owner's user id and
 * the contact id, then switching between a person, group or device layout by the contact's type.
 * For a person it also lists the groups the contact is in and the user's secondary accounts. From
 * a person it can open an edit window and a secondary-account window; both are held in static
 * fields, so every instance shares one of each. Edits come back through handlers that reload the
 * view, and adding a secondary account ends with an application restart. Head-image uploads run on
 * a worker thread and report back through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using EvsaNia.Model;
using EvsaNia.SqliteHelpers;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System.Web.Script.Serialization;
using System.ComponentModel;
using EvsaNia.http;
using EvsaNia;
using EvsaNia.Widgets;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using EvsaNia.PJSIP;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using EvsaNia.domain;
using EvsaNia.user;
using System.Net.NetworkInformation;

namespace EvsaNia.Contacts
{
    /// <summary>
    /// ContactInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContactInfoWindow : Window
    {
        /// <summary>
        /// Owner id passed as the first key to every DAO lookup and to the upload call in this
        /// class.
        /// </summary>
        private string mUserId;

        /// <summary>
        /// Returned by getContactId so the delete listener can find the window showing a given
        /// contact.
        /// </summary>
        private int mContactId;

        /// <summary>
        /// Set only in Window_Loaded when the global edit flag is on; UpdateHeadImage_Click does
        /// nothing while it is false.
        /// </summary>
        private bool mUpdateheadimage = false;

        /// <summary>
        /// Loaded by initView; if the lookup returns null, the window closes.
        /// </summary>
        private CompanyUser mCompanyUser;

        private DomainBean mDomainBean;

        /// <summary>
        /// May be null; only Window_Closing uses it.
        /// </summary>
        private OnCloseContactInfoWindowListener mOnCloseContactInfoWindowListener;

        /// <summary>
        /// Static, so every ContactInfoWindow shares it. A null check before creating it keeps at
        /// most one edit window open, and any contact window that closes also closes it.
        /// </summary>
        public static EditUserInfoWindow mEditUserInfoWindow;

        /// <summary>
        /// Shared across instances in the same way as mEditUserInfoWindow, for the window that adds
        /// a secondary account.
        /// </summary>
        public static EditUserInfoWindow mSecondaryAccWindow;
        
        /// <summary>
        /// Only stores the ids and the listener. Nothing is read from storage until Window_Loaded
        /// runs initView.
        /// </summary>
        public ContactInfoWindow(string userId, int contactId,OnCloseContactInfoWindowListener listener)
        {
            InitializeComponent();
            this.mUserId = userId;
            this.mContactId = contactId;
            this.mOnCloseContactInfoWindowListener = listener;
        }

        public int getContactId()
        {
            return this.mContactId;
        }

        /// <summary>
        /// Tells the listener first, then closes the shared child windows and clears the static
        /// fields. Because the fields are static, closing any contact window also closes child
        /// windows opened from another one.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (this.mOnCloseContactInfoWindowListener != null)
            {
                this.mOnCloseContactInfoWindowListener.onCloseContactInfoWindow(this.mContactId);
            }

            if (mSecondaryAccWindow != null)
            {
                mSecondaryAccWindow.Close();
                mSecondaryAccWindow = null;
            }

            if (mEditUserInfoWindow != null)
            {
                mEditUserInfoWindow.Close();
                mEditUserInfoWindow = null;
            }
        }

        /// <summary>
        /// DragMove throws unless the left button is down, so the button state is checked first.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }

        }

        /// <summary>
        /// Handles the title-bar buttons by their Tag; a Tag other than "button_close" or
        /// "button_min" is ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var tag_button = sender as Button;
            var args = tag_button.Tag.ToString();
            if (tag_button.Tag.ToString() == "button_close")
            {
                Close();
            }
            else if (tag_button.Tag.ToString() == "button_min")
            {
                WindowState = WindowState.Minimized;
            }

        }
        
        /// <summary>
        /// Uses up the global edit flag by resetting it to false. Only the first window loaded
        /// after the flag is set shows the edit button and allows head-image uploads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (CylanexConfig.mIsCanEditUserInfo == true)
            {
                this.mUpdateheadimage = true;
                EditUserInfoButton.Visibility = Visibility.Visible;
                CylanexConfig.mIsCanEditUserInfo = false;
            }

            initView();
        }

        /// <summary>
        /// Also runs again through updateUserinfo after an edit, to refresh the window. A contact
        /// type other than user, group or device leaves all three grids at their XAML visibility.
        /// </summary>
        private void initView()
        {
            this.mCompanyUser = ContactsDAO.getCompanyUserByContactId(this.mUserId, this.mContactId);
            if (this.mCompanyUser == null)
            {
                Close();
                return;
            }

            // Builds the title from a localized prefix plus the display name, joined by " - ".
            String userinfo_title = this.FindResource("contact_info_window_title") as string;
            Title = userinfo_title + " - " + this.mCompanyUser.display_name;

            mDomainBean = DomainDAO.getDomainBean(this.mUserId);

            ContactNameTextBlock.Text = this.mCompanyUser.display_name;
            MainHeadPhotoView.DataContext = new HeadImageModel(this.mCompanyUser.head_image);
          
            // Only person contacts get the secondary-account panel filled.
            if (this.mCompanyUser.contact_type == SQLiteHelperUtils.CompanyUserTable.TYPE_USER)
            {
                initContactInfoView();

                initSecondaryAccount();
            }
            else if (this.mCompanyUser.contact_type == SQLiteHelperUtils.CompanyUserTable.TYPE_GROUP)
            {
                initContactGroupView();
            }
            else if (this.mCompanyUser.contact_type == SQLiteHelperUtils.CompanyUserTable.TYPE_DEVICE)
            {
                initContactDeviceView();
            }
        }

        /// <summary>
        /// Shows only the person grid, then copies the profile fields into it.
        /// </summary>
        private void initContactInfoView()
        {
            ContactInfoGrid.Visibility = Visibility.Visible;
            ContactGroupGrid.Visibility = Visibility.Collapsed;
            ContactDeviceGrid.Visibility = Visibility.Collapsed;

            ContactInfoTitleText.Text = this.mCompanyUser.title;
            ContactInfoDepartmentText.Text = this.mCompanyUser.department;
            ContactInfoUserIdText.Text = this.mCompanyUser.contact_user_id;
            ContactInfoExtText.Text = this.mCompanyUser.ext;

            if (this.mCompanyUser.contact_info_list != null && this.mCompanyUser.contact_info_list.Count > 0)
            {
                // Later entries overwrite earlier ones, so the last email, phone or mobile entry
                // in the list is the one shown. Phone labels other than exactly "phone" or
                // "mobile" are not shown.
                foreach (CompanyUserInfo item in this.mCompanyUser.contact_info_list)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    if (item.contact_type == SQLiteHelperUtils.CompanyUserInfoTable.TYPE_EMAIL)
                    {
                        ContactInfoEmailText.Text = item.content;
                    }
                    else if (item.contact_type == SQLiteHelperUtils.CompanyUserInfoTable.TYPE_PHONE)
                    {
                        if (item.label.Equals("phone"))
                        {
                            ContactInfoPhoneText.Text = item.content;
                        }
                        else if (item.label.Equals("mobile"))
                        {
                            ContactInfoMobileText.Text = item.content;
                        }
                    }

                }
            }

            // The group panel is never cleared. While an edit window is open, for example when
            // initView reruns from its update handler, the panel is left as it is rather than
            // filled a second time.
            if (mEditUserInfoWindow == null)
            {
                List<CompanyUser> list = ContactsDAO.getCompanyUserGroupList(this.mUserId, this.mContactId);
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        // Groups without a display name get no item.
                        if (item == null || String.IsNullOrEmpty(item.display_name))
                        {
                            continue;
                        }

                        // A null head image becomes "" before it is passed to the item.
                        String head_image = String.IsNullOrEmpty(item.head_image) ? "" : item.head_image;
                            HeadNameItem Item = new HeadNameItem(this.mUserId, item.contact_id, item.display_name, head_image);
                            ContactInfoUserGroupPanel.Children.Add(Item);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the group's description and extension, then adds one item per member. Members come
        /// from the user collection with every status, filtered by this group's contact id.
        /// </summary>
        private void initContactGroupView()
        {
            ContactGroupDescriptionText.Text = this.mCompanyUser.description;
            ContactGroupExtText.Text = this.mCompanyUser.group_ext;
            
            ContactInfoGrid.Visibility = Visibility.Collapsed;
            ContactGroupGrid.Visibility = Visibility.Visible;
            ContactDeviceGrid.Visibility = Visibility.Collapsed;

            ObservableCollection<companyContactslist> collection = ContactsDAO.getContactslistDataTable(this.mUserId,
                        ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL, this.mContactId);
            if (collection != null && collection.Count > 0)
            {
                foreach (var user in collection)
                {
                    // Members without a display name are skipped; each member's status is passed
                    // to the item.
                    if (user == null || String.IsNullOrEmpty(user.Company_Contact_Display_Name))
                    {
                        continue;
                    }
                    String head_image = String.IsNullOrEmpty(user.Company_Contact_Head_Image) ? "" : user.Company_Contact_Head_Image;
                    HeadNameItem item = new HeadNameItem(this.mUserId, user.Company_Contact_ID, user.Company_Contact_Display_Name, head_image, user.Company_Contact_Status);
                    ContactGroupUserPanel.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Devices show only their user id and device name; no lists are built.
        /// </summary>
        private void initContactDeviceView()
        {
            ContactDevUserIdText.Text = this.mCompanyUser.contact_user_id;
            ContactDevNameText.Text = this.mCompanyUser.device_name;

            ContactInfoGrid.Visibility = Visibility.Collapsed;
            ContactGroupGrid.Visibility = Visibility.Collapsed;
            ContactDeviceGrid.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Handles two Tags. "update" opens the contact editor, and "add_secondary_account" opens a
        /// blank secondary-account editor. If the window already exists, it is restored when
        /// minimized and focused otherwise, so a second copy is never opened.
        /// </summary>
        private void UserInfoButton_Click(object sender, RoutedEventArgs e)
        {
            var tag_button = sender as Button;
            if (tag_button == null) return;
            var args = tag_button.Tag.ToString();
            if (tag_button.Tag.ToString().Equals("update"))
            {
                if (mEditUserInfoWindow == null)
                {
                    mEditUserInfoWindow = new EditUserInfoWindow(this.mUserId, this.mContactId);
                    // After a save, updateUserinfo reloads this window's view.
                    mEditUserInfoWindow.updateUserInfohandler += updateUserinfo;
                    mEditUserInfoWindow.Show();
                }
                else
                {
                    if (mEditUserInfoWindow.WindowState == WindowState.Minimized)
                    {
                        mEditUserInfoWindow.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        mEditUserInfoWindow.Focus();
                    }
                }
            }
            else if (tag_button.Tag.ToString().Equals("add_secondary_account"))
            {
                if (mSecondaryAccWindow == null)
                {
                    // The null cast selects the SecondaryAccBean overload, which opens the editor
                    // for a new account instead of for this contact.
                    mSecondaryAccWindow = new EditUserInfoWindow(this.mUserId, (SecondaryAccBean)null);
                    mSecondaryAccWindow.SecAcchandler += SecAcchandle;
                    mSecondaryAccWindow.Show();
                }
                else
                {
                    if (mSecondaryAccWindow.WindowState == WindowState.Minimized)
                    {
                        mSecondaryAccWindow.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        mSecondaryAccWindow.Focus();
                    }
                }
            }

        }
        
        /// <summary>
        /// Each secondary-account item gets this as its delete callback. It walks the global window
        /// list and, for every window whose contact id matches, rebuilds that window's
        /// secondary-account panel and shows the update message. Two windows on the same contact
        /// are both refreshed.
        /// </summary>
        public class OnDeleteSecondaryAccListener : HeadNameItem.OnDeleteSecondaryAccItemListener
        {
            public void SecondaryAccHandle(int local_contactId)
            {
                for (int i = 0; i < CylanexConfig.getContactInfoWindowList().Count; i++)
                {
                    int m_contactId = CylanexConfig.getContactInfoWindowList()[i].getContactId();
                    if (m_contactId == local_contactId)
                    {
                        CylanexConfig.getContactInfoWindowList()[i].initSecondaryAccount();
                        CylanexConfig.getContactInfoWindowList()[i].updateSuccess();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the panel before filling it, so repeated calls from the delete listener don't
        /// duplicate items. Each account's phone is looked up as a contact user id to get a name
        /// and image, with empty strings when there is no match. Each item carries mContactId so
        /// the delete callback can find this window.
        /// </summary>
        public void initSecondaryAccount()
        {
            List<SecondaryAccBean> list = UserDAO.getUserSecondaryAccList(this.mUserId);
            SecondaryAccountPanel.Children.Clear();
            if (list != null && list.Count > 0)
            {
                foreach (SecondaryAccBean item in list)
                {
                    CompanyUser user = ContactsDAO.getCompanyUserByUserId(this.mUserId, item.phone);
                    String display_name = string.Empty, head_image = string.Empty;
                    if (user != null)
                    {
                        display_name = String.IsNullOrEmpty(user.display_name) ? "" : user.display_name;
                        head_image = String.IsNullOrEmpty(user.head_image) ? "" : user.head_image;
                    }
                    HeadNameItem Item = new HeadNameItem(item, display_name, head_image, mContactId, new OnDeleteSecondaryAccListener());
                    
                    SecondaryAccountPanel.Children.Add(Item);
                }
            }
        }

        /// <summary>
        /// Shows the localized message for an updated secondary account.
        /// </summary>
        public void updateSuccess()
        {
            String deleteText = this.FindResource("secondary_account_update_and_register") as string;

            MessageBoxUI.Show(deleteText);
        }

        /// <summary>
        /// 如果是在PJSIP非注册的状态情况下添加了辅助帐号，请考虑重启应用程序
        /// </summary>
        private void SecAcchandle()
        {
            // Rebuilds the account list and shows the confirmation before the restart sequence
            // below.
            initSecondaryAccount();

            String deleteText = this.FindResource("secondary_account_add_and_register") as string;

            MessageBoxUI.Show(deleteText);

            //Restart Application
            PriorityQueue.clear();
            PJSIPMsg pjsipMsg = new PJSIPMsg();
            pjsipMsg.type = 6;
            PriorityQueue.push(pjsipMsg);
            // Blocks the UI thread for 500 ms. This gives the queue's consumer time to act before
            // the login status is changed and the process restarts.
            Thread.Sleep(500);

            // An auto-login status is downgraded to remember, so the restarted instance does not
            // log in by itself; other statuses are left unchanged.
            int login_status = UserDAO.getloginStatusByuserId(this.mUserId);
            if (login_status == UserInfo.USER_LOGIN_STATUS_AUTO_LOGIN)
            {
                UserDAO.updateloginStatus(UserInfo.USER_LOGIN_STATUS_REMEMBER, this.mUserId);
            }
            // Restart starts a new instance; Shutdown then ends this one.
            System.Windows.Forms.Application.Restart();
            App.Current.Shutdown();
        }

        /// <summary>
        /// Subscribed to the edit window's update event; it reloads everything from storage.
        /// </summary>
        private void updateUserinfo()
        {
            this.initView();
        }

        /// <summary>
        /// Raised with the local file path only after a successful upload. The null-conditional
        /// invoke handles the case where nobody subscribes.
        /// </summary>
        public event Upload uploadevent;
        
        /// <summary>
        /// 上传头像 由于可能存在速度慢 会产生卡顿感 所以采用异步线程
        /// </summary>
        private void UpdateHeadImage_Click(object sender, RoutedEventArgs e)
        {
            // Only windows opened while the edit flag was on can upload.
            if (!mUpdateheadimage)
            {
                return;
            }
            var obatindstring = this.FindResource("obtain_image") as string;
            OpenFileDialog openfiledialog = new OpenFileDialog();//打开文件对话框实例
            openfiledialog.RestoreDirectory = true;
            openfiledialog.Filter = obatindstring + "(*.bmp,*.jpg,*.jpeg,*.gif,*.png)|*.bmp;*.jpg;*.jpeg;*.gif;*.png";
            // The dialog result is ignored; a cancelled dialog leaves FileName empty, and the
            // check below catches that.
            openfiledialog.ShowDialog();
            if (!String.IsNullOrEmpty(openfiledialog.FileName))
            {
                LoadingHeadImage.Visibility = Visibility.Visible;
                // Wrapping the static method in a delegate lets BeginInvoke run the upload on a
                // thread-pool thread, keeping the UI responsive.
                UploadHeadImage handler = ContactsAPI.uploadheadImageToSever;
                Action<IAsyncResult> resultFunction = (asyncresult) =>
                    {
                        // EndInvoke returns the server text, or rethrows an exception raised by
                        // the upload.
                        String retString = handler.EndInvoke(asyncresult);

                        LoadingHeadImage.Visibility = Visibility.Collapsed;
                        // Success means an exact match with ContactsUtils.RET_UPLOAD_HEADIMAGE;
                        // any other response text shows the failure message.
                        if (retString.Equals(ContactsUtils.RET_UPLOAD_HEADIMAGE))
                        {
                            // Shows the local file that was picked, not a copy fetched back from
                            // the server.
                            MainHeadPhotoView.DataContext = new HeadImageModel(openfiledialog.FileName);
                            this.uploadevent?.Invoke(openfiledialog.FileName);
                        }
                        else
                        {
                            String failString = this.TryFindResource("upload_image_failed") as string;
                            MessageBoxUI.Show(failString);
                        }
                    };

                // The callback runs on the worker thread. It hands resultFunction to the
                // dispatcher because that function touches UI elements.
                AsyncCallback asyResult = asyncResult =>
                                              {
                                                  this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                                              resultFunction, asyncResult);
                                              };

                // The server base comes from the global domain bean; the group id is always "0"
                // here.
                handler.BeginInvoke(CylanexConfig.getDomainBean().php_restapi, this.mUserId, "0", openfiledialog.SafeFileName, openfiledialog.FileName, asyResult, null);
            }
           
        }
        /// <summary>
        /// Signature of uploadevent; the argument is the uploaded file's local path.
        /// </summary>
        public delegate void Upload(string filePath);

        /// <summary>
        /// Matches ContactsAPI.uploadheadImageToSever, so that method can be assigned to it and run
        /// with BeginInvoke.
        /// </summary>
        public delegate string UploadHeadImage(string server, string userid, string groupid, string filename, string filepath);

        /// <summary>
        /// Implemented by whoever opens the window; it gets the contact id when the window closes.
        /// </summary>
        public interface OnCloseContactInfoWindowListener
        {
            void onCloseContactInfoWindow(int contactId);
        }
    }
}
