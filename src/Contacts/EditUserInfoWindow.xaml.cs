/*
 * Runs one dialog in two modes chosen by the constructor: editing a user's profile and
 * call-transfer setting, or adding or changing a secondary SIP account. Window_Loaded reads the
 * mode from Type and fills the matching grid. The init methods also set the edit button's label,
 * and editButton_Click later compares that label against the same resource strings to pick the
 * save, add or update routine. Each routine posts to ContactsAPI. On error it shows a failure
 * message and stays open; on success it raises its event and closes. A shared one-second
 * DispatcherTimer hides validation tips after they appear.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using EvsaNia.user;
using EvsaNia.Widgets;
using EvsaNia.Messages;
using EvsaNia.Settings;

namespace EvsaNia.Contacts
{
    public partial class EditUserInfoWindow : Window
    {
        private string mUserId;

        /// <summary>
        /// Mode values kept in Type; the profile mode is 0, which is also Type's initial value.
        /// </summary>
        private int EDIT_USER_INFO_UPDATE = 0;

        private int EDIT_USER_INFO_ADD_SEC_ACC = 1;

        private int Type = 0;
        private const string TAG = "[CYLANEX]EditUserInfoWindow:";

        /// <summary>
        /// Created on the first edit click and reused after that; stopped and dropped when the
        /// window closes.
        /// </summary>
        private DispatcherTimer mDispatcherTimer;

        /// <summary>
        /// Set only by the call-queue constructor and handed back to Listener after a profile save
        /// and again on close.
        /// </summary>
        private CallQueueEditWindow mCallQueueEditWindow;

        private EditButton_ClickListener Listener;

        /// <summary>
        /// Contact id passed to ContactsAPI.UpdateUserInfo; it stays 0 when the window is built
        /// with the call-queue constructor.
        /// </summary>
        private int mmContactId;

        /// <summary>
        /// Null means secondary-account mode adds a new account; non-null means it edits this one,
        /// which is replaced by the saved copy on success.
        /// </summary>
        private SecondaryAccBean mSecondaryAccBean;

        public interface EditButton_ClickListener
        {
            void EditButton_Click(CallQueueEditWindow callQueueEditWindow);
        }

        public delegate void updateUserInfoHandler();
        public event updateUserInfoHandler updateUserInfohandler;

        public delegate void SecondaryAccHandler();
        public event SecondaryAccHandler SecAcchandler;

        /// <summary>
        /// Secondary-account mode: pass null to add an account, or an existing bean to edit it.
        /// </summary>
        public EditUserInfoWindow(string userid, SecondaryAccBean bean)
        {
            this.InitializeComponent();
            mUserId = userid;
            mSecondaryAccBean = bean;
            Type = EDIT_USER_INFO_ADD_SEC_ACC;
        }

        public EditUserInfoWindow(string userid, int ContactId)
        {
            this.InitializeComponent();
            mUserId = userid;
            mmContactId = ContactId;
            Type = EDIT_USER_INFO_UPDATE;
        }

        public EditUserInfoWindow(string userid, CallQueueEditWindow callQueueEditWindow, EditButton_ClickListener listener)
        {
            this.InitializeComponent();
            mUserId = userid;
            mCallQueueEditWindow = callQueueEditWindow;
            Listener = listener;
            Type = EDIT_USER_INFO_UPDATE;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog(TAG + "EditUserInfo...");
            if (Type == EDIT_USER_INFO_UPDATE)
            {
                init_update_View();
            }
            else if (Type == EDIT_USER_INFO_ADD_SEC_ACC)
            {
                if (mSecondaryAccBean == null)
                    init_add_secondary_account_view();
                else
                    init_update_secondary_account_view();
            }
        }

        private void init_update_secondary_account_view()
        {
            string window_title_text = this.FindResource("contact_info_secondary_account") as string;
            this.Title = window_title_text + "-" + this.TryFindResource("contact_info_update_secondary_account");
            window_title.Text = window_title_text;

            EditUserInfoGrid.Visibility = System.Windows.Visibility.Hidden;
            AddSecondaryAccGrid.Visibility = System.Windows.Visibility.Visible;

            editButton.Content = this.FindResource("contact_info_update_secondary_account") as string;

            // The phone is shown but locked, so an update keeps the existing number while every
            // other field can change.
            phoneTextbox.IsReadOnly = true;
            phoneTextbox.Text = mSecondaryAccBean.phone;

            sip_authidTextbox.Text = mSecondaryAccBean.sip_authid;
            sip_passwdTextbox.Text = mSecondaryAccBean.sip_passwd;
            sip_realmTextbox.Text = mSecondaryAccBean.sip_realm;
            hostTextbox.Text = mSecondaryAccBean.host;
            transportTextbox.Text = mSecondaryAccBean.transport;
            portTextbox.Text = mSecondaryAccBean.port;

        }

        /// <summary>
        /// The secondary fields keep their XAML defaults, since there is no bean to copy from.
        /// </summary>
        private void init_add_secondary_account_view()
        {
            string window_title_text = this.FindResource("contact_info_secondary_account") as string;
            this.Title = window_title_text + "-" + this.TryFindResource("contact_info_add_secondary_account");
            window_title.Text = window_title_text;

            EditUserInfoGrid.Visibility = System.Windows.Visibility.Hidden;
            AddSecondaryAccGrid.Visibility = System.Windows.Visibility.Visible;

            editButton.Content = this.FindResource("contact_info_add_secondary_account") as string;
        }

        private void init_update_View()
        {

            EvsaNia.user.UserInfo mUserInfo = UserDAO.getUserInfoByUserId(mUserId);

            // With no stored profile the method stops before setting the title, grids, button
            // label or fields.
            if (mUserInfo == null)
            {
                return;
            }

            string window_title_text = this.FindResource("UpdateUserinfo") as string;
            this.Title = window_title_text + "-" + mUserInfo.displayName;
            window_title.Text = window_title_text;


            EditUserInfoGrid.Visibility = System.Windows.Visibility.Visible;
            AddSecondaryAccGrid.Visibility = System.Windows.Visibility.Hidden;

            editButton.Content = this.FindResource("save") as string;


            firstnameTextbox.Text = mUserInfo.firstname;
            lastnameTextbox.Text = mUserInfo.lastname;
            mobileTextbox.Text = mUserInfo.mobile;
            emailTextbox.Text = mUserInfo.email;
            TransferphoneTextbox.Text = mUserInfo.acfp_phone;

            // Maps the stored transfer flag to a list position: "0" to 0, "2" to 1, "3" to 2, "4"
            // to 3, "6" to 4 and "7" to 5. Any other flag falls back to position 0. updateUserinfo
            // maps back using the selected item's text, not its index.
            if (mUserInfo.acfp_flag.Equals("0"))
            {
                Transfer_Type_ComoBox.SelectedIndex = 0;
            }
            else if (mUserInfo.acfp_flag.Equals("2"))
            {
                Transfer_Type_ComoBox.SelectedIndex = 1;
            }
            else if (mUserInfo.acfp_flag.Equals("3"))
            {
                Transfer_Type_ComoBox.SelectedIndex = 2;
            }
            else if (mUserInfo.acfp_flag.Equals("4"))
            {
                Transfer_Type_ComoBox.SelectedIndex = 3;
            }
            else if (mUserInfo.acfp_flag.Equals("6"))
            {
                Transfer_Type_ComoBox.SelectedIndex = 4;
            }
            else if (mUserInfo.acfp_flag.Equals("7"))
            {
                Transfer_Type_ComoBox.SelectedIndex = 5;
            }
            else
            {
                Transfer_Type_ComoBox.SelectedIndex = 0;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stopping the timer keeps a Tick from firing after the window has closed.
            if (mDispatcherTimer != null)
            {
                mDispatcherTimer.Stop();
                mDispatcherTimer = null;
            }

            // Runs on every close, including the one that follows a successful profile save, which
            // has already notified the listener once.
            if (Listener != null)
            {
                Listener.EditButton_Click(mCallQueueEditWindow);
            }
            // Both static references on ContactInfoWindow are cleared whichever mode this window
            // was in.
            ContactInfoWindow.mEditUserInfoWindow = null;
            ContactInfoWindow.mSecondaryAccWindow = null;
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, so presses of other buttons are ignored instead
            // of letting it throw.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Shared by the custom title-bar buttons, which are told apart by their Tag text.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string tag = btn.Tag.ToString();
            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The label set by the init methods decides the action: the save text runs the profile
            // update, and the two secondary-account texts run add or update.
            string content = btn.Content.ToString();

            if (mDispatcherTimer == null)
            {
                mDispatcherTimer = new DispatcherTimer();
                mDispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
                mDispatcherTimer.Tick += new EventHandler(timer_Tick);
            }

            if (content.Equals(this.FindResource("save") as string))
            {
                // Blank fields pass and only filled ones are checked; the first failing check
                // shows its tip and stops the save.
                if (!string.IsNullOrEmpty(mobileTextbox.Text) && !UserUtils.isPhoneNumber(mobileTextbox.Text))
                {
                    // The mobile tip sits beside the mobile box at top 67; the transfer-phone
                    // check below reuses the same tip moved to top 127.
                    Thickness margin = new Thickness(120, 67, 0, 0);
                    Editmobile_tips.Margin = margin;
                    Editmobile_tips.Visibility = System.Windows.Visibility.Visible;
                    mDispatcherTimer.Start();
                    return;
                }
                else if (!string.IsNullOrEmpty(emailTextbox.Text) && !UserUtils.isEmail(emailTextbox.Text))
                {
                    Editemail_tips.Visibility = System.Windows.Visibility.Visible;
                    mDispatcherTimer.Start();
                    return;
                }
                else if (!string.IsNullOrEmpty(TransferphoneTextbox.Text) && !UserUtils.isPhoneNumber(TransferphoneTextbox.Text))
                {
                    Thickness margin = new Thickness(120, 127, 0, 0);
                    Editmobile_tips.Margin = margin;
                    Editmobile_tips.Visibility = System.Windows.Visibility.Visible;
                    mDispatcherTimer.Start();
                    return;
                }

                updateUserinfo();
            }
            else if (content.Equals(this.FindResource("contact_info_add_secondary_account") as string))
            {
                addSecondaryAccount();
            }
            else if (content.Equals(this.FindResource("contact_info_update_secondary_account") as string))
            {
                updateSecondaryAccount();
            }
        }

        // 定时消息
        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer acts once per start, so each tip stays visible for about one second until
            // this hides it again.
            mDispatcherTimer.Stop();
            Editmobile_tips.Visibility = System.Windows.Visibility.Hidden;
            Editemail_tips.Visibility = System.Windows.Visibility.Hidden;
            EditPhone_tips.Visibility = System.Windows.Visibility.Hidden;
        }

        private void updateSecondaryAccount()
        {
            // Does nothing without a bean, which is the case in add mode.
            if (mSecondaryAccBean != null)
            {
                // A fresh bean is built so the stored one is replaced only after the server
                // accepts the change. Identity fields and create_time are copied, and update_time
                // is stamped with local time in yyyy-MM-dd HH:mm:ss form.
                SecondaryAccBean bean = new SecondaryAccBean();
                bean.primary_cylanex_id = mSecondaryAccBean.primary_cylanex_id;
                bean.userid = mSecondaryAccBean.userid;
                bean.create_time = mSecondaryAccBean.create_time;
                bean.update_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                bean.account_id = mSecondaryAccBean.account_id;

                bean.phone = phoneTextbox.Text;
                bean.sip_authid = sip_authidTextbox.Text;
                bean.sip_passwd = sip_passwdTextbox.Text;
                bean.sip_realm = sip_realmTextbox.Text;
                bean.host = hostTextbox.Text;
                bean.transport = transportTextbox.Text;
                bean.port = portTextbox.Text;

                // Secondary accounts go to the new_php_restapi base, while profile updates use
                // php_restapi.
                bool ret = ContactsAPI.updateUserSecondary(CylanexConfig.getDomainBean().new_php_restapi, bean);
                // On failure the window stays open with the typed values, so the user can retry.
                if (!ret)
                {
                    string failed = this.FindResource("contact_info_update_secondary_account_failed") as string;
                    MessageBoxUI.Show(failed);
                    return;
                }

                mSecondaryAccBean = bean;
                SecAcchandler();

                this.Close();
            }
        }

        private void addSecondaryAccount()
        {
            // Both the owner id and primary_cylanex_id come from mUserId; account_id and
            // update_time are left unset for a new account.
            SecondaryAccBean bean = new SecondaryAccBean();
            bean.userid = mUserId;
            bean.primary_cylanex_id = mUserId;
            bean.phone = phoneTextbox.Text;
            bean.sip_authid = sip_authidTextbox.Text;
            bean.sip_passwd = sip_passwdTextbox.Text;
            bean.sip_realm = sip_realmTextbox.Text;
            bean.host = hostTextbox.Text;
            bean.transport = transportTextbox.Text;
            bean.port = portTextbox.Text;
            bean.create_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            

            bool ret = ContactsAPI.addUserSecondary(CylanexConfig.getDomainBean().new_php_restapi, bean);
            if (!ret)
            {
                string failed = this.FindResource("contact_info_add_secondary_account_failed") as string;
                MessageBoxUI.Show(failed);
                return;
            }

            SecAcchandler();

            this.Close();
        }

        private void updateUserinfo()
        {
            IDictionary<string, string> parms = new Dictionary<string, string>();
            // Every text field is sent, whether empty or not.
            parms.Add("cylanex_id", mUserId);
            parms.Add("firstname", firstnameTextbox.Text);
            parms.Add("lastname", lastnameTextbox.Text);
            parms.Add("email", emailTextbox.Text);
            parms.Add("mobile", mobileTextbox.Text);
            parms.Add("acfp_phone", TransferphoneTextbox.Text);
            // The flag is chosen by comparing the shown item's text with the six
            // EditUserInfo_Transfer_Type resources; if none matches, no acfp_flag key is sent.
            if (Transfer_Type_ComoBox.SelectionBoxItem.ToString().Equals(this.FindResource("EditUserInfo_Transfer_Type1") as string))
            {
                parms.Add("acfp_flag", "0");
            }
            else if (Transfer_Type_ComoBox.SelectionBoxItem.ToString().Equals(this.FindResource("EditUserInfo_Transfer_Type2") as string))
            {
                parms.Add("acfp_flag", "2");
            }
            else if (Transfer_Type_ComoBox.SelectionBoxItem.ToString().Equals(this.FindResource("EditUserInfo_Transfer_Type3") as string))
            {
                parms.Add("acfp_flag", "3");
            }
            else if (Transfer_Type_ComoBox.SelectionBoxItem.ToString().Equals(this.FindResource("EditUserInfo_Transfer_Type4") as string))
            {
                parms.Add("acfp_flag", "4");
            }
            else if (Transfer_Type_ComoBox.SelectionBoxItem.ToString().Equals(this.FindResource("EditUserInfo_Transfer_Type5") as string))
            {
                parms.Add("acfp_flag", "6");
            }
            else if (Transfer_Type_ComoBox.SelectionBoxItem.ToString().Equals(this.FindResource("EditUserInfo_Transfer_Type6") as string))
            {
                parms.Add("acfp_flag", "7");
            }

            // Profile saves pass mmContactId, which is 0 unless the contact-id constructor set it.
            bool ret = ContactsAPI.UpdateUserInfo(CylanexConfig.getDomainBean().php_restapi, parms, mUserId, mmContactId);
            if (!ret)
            {
                string failed = this.FindResource("UpdateUserinfoFailed") as string;
                MessageBoxUI.Show(failed);
                return;
            }

            // On success the listener is notified, then any updateUserInfohandler subscribers, and
            // the window closes.
            if (Listener != null)
            {
                Listener.EditButton_Click(mCallQueueEditWindow);
            }


            updateUserInfohandler?.Invoke();
            this.Close();
        }
    }

}
