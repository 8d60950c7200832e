/*
 * Builds a contact tile with a head image and name, laid out in one of three ways depending on the
 * constructor used: with a status dot, plain, or as a secondary account showing its phone number
 * and a delete badge. Both the head image and the badge send clicks to one handler that branches
 * on the button's Tag. The head image opens contact details, reusing a window that is already
 * open. The badge deletes the secondary account on the server, drops saved auto-login and restarts
 * the application. Open windows are tracked in shared static state, which CloseContactInfoListener
 * keeps in step when a details window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EvsaNia.Model;
using EvsaNia;

using EvsaNia.PJSIP;
using System.Windows.Threading;
using System.Threading;
using EvsaNia.Contacts;

namespace EvsaNia.Widgets
{
    /// <summary>
    /// HeadNameItem.xaml 的交互逻辑
    /// </summary>
    public partial class HeadNameItem : UserControl
    {
        private String mUserId;
        private String mName;
        private int mContactId;
        private String mHeadImage;
        /// <summary>
        /// Stays 0 unless the status constructor sets it.
        /// </summary>
        int mstatus = 0;

        /// <summary>
        /// Non-null only for a secondary-account tile; the click handler uses this to open the
        /// secondary-account window instead of the contact details window.
        /// </summary>
        private SecondaryAccBean mSecondaryAccBean;

        private OnDeleteSecondaryAccItemListener deleteSecondaryAccListener;

        public HeadNameItem(String userId, int contactId, String name, String image, int status)
        {
            InitializeComponent();

            mUserId = userId;
            mContactId = contactId;
            mName = name;
            mHeadImage = image;
            mstatus = status;
            initview();
        }

        /// <summary>
        /// Calls initView with a capital V, which sets no status, unlike initview.
        /// </summary>
        public HeadNameItem(String userId, int contactId, String name, String image)
        {
            InitializeComponent();
            mUserId = userId;
            mContactId = contactId;
            mName = name;
            mHeadImage = image;
            initView();
        }

         /// <summary>
         /// bean must be non-null because its userid is read at once. The listener is told when the
         /// account is removed or changed.
         /// </summary>
         public HeadNameItem(SecondaryAccBean bean, String name, String image, int contactId, OnDeleteSecondaryAccItemListener listener)
        {
            InitializeComponent();

            mUserId = bean.userid;
            mSecondaryAccBean = bean;
            mName = name;
            mHeadImage = image;
            mContactId = contactId;
            deleteSecondaryAccListener = listener;

            initSecondaryView();
        }

        private void initSecondaryView()
        {
            NameTextBlock.Text = mName;

            secondaryAccGrid.Visibility = System.Windows.Visibility.Visible;
            // Setting this attached property fires the template trigger that makes the delete
            // badge visible.
            ButtonHeadImage.SetValue(DpProperty.AttachProperty.IsDeleteItemEnabledProperty, true);

            // A null or empty image name reaches HeadImageModel as an empty string.
            string image = string.IsNullOrEmpty(mHeadImage) ? "" : mHeadImage;
            ButtonHeadImage.DataContext = new HeadImageModel(image);

            secondaryAccGrid.DataContext = new Secondary(mSecondaryAccBean.phone);
        }

        private void initview()
        {
            StatusGrid.Visibility = System.Windows.Visibility.Visible;
            NameTextBlock.Text = mName;

            string image = string.IsNullOrEmpty(mHeadImage) ? "" : mHeadImage;
            ButtonHeadImage.DataContext = new HeadImageModel(image);

            StatusGrid.DataContext = new Status(mstatus);


        }

        private void initView()
        {
            NameTextBlock.Text = mName;
            string image = string.IsNullOrEmpty(mHeadImage) ? "" : mHeadImage;
            ButtonHeadImage.DataContext = new HeadImageModel(image);
        }

        /// <summary>
        /// Both template buttons call this handler. Their Tag must be set, because a null Tag
        /// throws on ToString.
        /// </summary>
        private void ButtonHeadImage_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string tag = btn.Tag.ToString();

            if (tag.Equals("headimage"))
            {
                if (mSecondaryAccBean != null)
                {
                    // Only one secondary-account window exists at a time, held in a static field.
                    // A second click restores it if it is minimized, or focuses it otherwise.
                    if (EvsaNia.Contacts.ContactInfoWindow.mSecondaryAccWindow == null)
                    {

                        EvsaNia.Contacts.ContactInfoWindow.mSecondaryAccWindow = new EvsaNia.Contacts.EditUserInfoWindow(mUserId, mSecondaryAccBean);
                        EvsaNia.Contacts.ContactInfoWindow.mSecondaryAccWindow.SecAcchandler += SecAcchandle;
                        EvsaNia.Contacts.ContactInfoWindow.mSecondaryAccWindow.Show();
                    }
                    else
                    {
                        if (EvsaNia.Contacts.ContactInfoWindow.mSecondaryAccWindow.WindowState == System.Windows.WindowState.Minimized)
                            EvsaNia.Contacts.ContactInfoWindow.mSecondaryAccWindow.WindowState = System.Windows.WindowState.Normal;
                        else
                            EvsaNia.Contacts.ContactInfoWindow.mSecondaryAccWindow.Focus();
                    }

                }
                else
                {
                    // Details windows are kept one per contact id. An open one is activated;
                    // otherwise a new window is shown and registered, and its close listener
                    // removes it from the list.
                    for (int i = 0; i < CylanexConfig.getContactInfoWindowList().Count; i++)
                    {
                        int contactId = CylanexConfig.getContactInfoWindowList()[i].getContactId();

                        if (contactId == mContactId)
                        {
                            CylanexConfig.getContactInfoWindowList()[i].Activate();
                            return;
                        }
                    }

                    EvsaNia.Contacts.ContactInfoWindow window = new EvsaNia.Contacts.ContactInfoWindow(mUserId, mContactId, new CloseContactInfoListener());
                    window.Show();
                    CylanexConfig.addContactInfoWindow(window);
                }

            }
            else if (tag.Equals("deleteSecondary"))
            {
                // Deletes the secondary account on the server through the domain's REST address,
                // identified by the primary account id and the secondary phone number.
                bool isok = ContactsAPI.deleteUserSecondary(CylanexConfig.getDomainBean().new_php_restapi, mSecondaryAccBean.primary_cylanex_id, mSecondaryAccBean.phone);

                if (!isok)
                {
                    string result = this.FindResource("contact_info_delete_secondary_account_failed") as string;
                    MessageBoxUI.Show(result);
                    return;
                }
                else
                {
                    string result = this.FindResource("secondary_account_delete_and_register") as string;
                    MessageBoxUI.Show(result);

                    //循环推送登录消息
                    PriorityQueue.clear();
                    // The queue is cleared first, so this type 6 message is the only one pending.
                    PJSIPMsg pjsip_msg = new PJSIPMsg();
                    pjsip_msg.type = 6;
                    PriorityQueue.push(pjsip_msg);

                    // Blocks the calling thread for half a second before the local login status is
                    // changed.
                    Thread.Sleep(500);

                    //更新本地登出状态信息
                    int login_status = EvsaNia.user.UserDAO.getloginStatusByuserId(mUserId);
                    // An auto-login status is lowered to remember-only for this user; other
                    // statuses are left as they are.
                    if (login_status == EvsaNia.user.UserInfo.USER_LOGIN_STATUS_AUTO_LOGIN)
                    {
                        EvsaNia.user.UserDAO.updateloginStatus(EvsaNia.user.UserInfo.USER_LOGIN_STATUS_REMEMBER, mUserId);
                    }

                    // Restart starts a new instance and Shutdown ends this one. The listener below
                    // is notified only after shutdown has been requested.
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();

                    if (deleteSecondaryAccListener != null)
                    {
                        deleteSecondaryAccListener.SecondaryAccHandle(mContactId);
                        return;
                    }
                   
                }
            }
        }

        /// <summary>
        /// Data context for the status dot; holds the status code given to the constructor.
        /// </summary>
        public class Status
        {
            private int _mstatus;

            public Status(int status)
            {
                _mstatus = status;
            }

            public int mstatus
            {
                get { return _mstatus; }
                set { _mstatus = value; }
            }
        }

        /// <summary>
        /// Data context for the phone number shown under a secondary-account tile, bound through
        /// its phone property.
        /// </summary>
        public class Secondary {
            private string _phone;

            public Secondary(string pphone)
            {
                _phone = pphone;
            }

            public string phone
            {
                get{return _phone;}
                set { _phone = value; }
            }
        }

        public interface OnDeleteSecondaryAccItemListener {

            void SecondaryAccHandle(int local_contactId);
    
        }

        /// <summary>
        /// Subscribed to the secondary-account window's SecAcchandler, so a change made there
        /// reaches the listener with this tile's contact id.
        /// </summary>
        private void SecAcchandle() {
            if (deleteSecondaryAccListener != null)
            {
                deleteSecondaryAccListener.SecondaryAccHandle(mContactId);
            }
        }

        /// <summary>
        /// Removes only the first registered window whose contact id matches, and does nothing when
        /// the list is null.
        /// </summary>
        private class CloseContactInfoListener : EvsaNia.Contacts.ContactInfoWindow.OnCloseContactInfoWindowListener
        {
            public void onCloseContactInfoWindow(int contactId)
            {
                if (CylanexConfig.getContactInfoWindowList() == null)
                {
                    return;
                }

                for (int i = 0; i < CylanexConfig.getContactInfoWindowList().Count; i++)
                {
                    int local_contactId = CylanexConfig.getContactInfoWindowList()[i].getContactId();

                    if (local_contactId == contactId)
                    {
                        CylanexConfig.getContactInfoWindowList().RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }
}
