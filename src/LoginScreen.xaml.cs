using EvsaNia.domain;
using EvsaNia.Meeting;
using EvsaNia.Sockets;
using EvsaNia.SqliteHelpers;
using EvsaNia.User;
using EvsaNia.user;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia
{
    /// <summary>
    /// LoginScreen.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        private const string TAG = "[CYLANEX]LoginWindow";
        private bool mIsLogout = false;

        public LoginWindow() : this(false)
        {
        }

        public LoginWindow(bool isLogout)
        {
            InitializeComponent();
            mIsLogout = isLogout;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FileUtils.initFiles();
            SQLiteHelperUtils.initDatabase();
            string meetingkey = CylanexConfig.getTemporaryMeetingkey();
            if (!string.IsNullOrEmpty(meetingkey))
            {
                MeetingKeyTextBlock.Text = meetingkey;
                LoginPanel.Visibility = Visibility.Collapsed;
                MeetingPanel.Visibility = Visibility.Visible;
                return;
            }
            initAccounts(!mIsLogout);
        }

        // 临时会议结束，回到登录界面
        public void ExitTempMeeting()
        {
            TemporaryJoinMeeting.closeTempMeeting();
            CylanexConfig.setTemporaryMeetingkey(string.Empty);
            MeetingPanel.Visibility = Visibility.Collapsed;
            LoginPanel.Visibility = Visibility.Visible;
            initAccounts(false);
            Show();
            Activate();
        }

        private void initAccounts(bool autoLogin)
        {
            try
            {
                if (CylanexConstants.Ldap_Login)
                {
                    LdapDevUserInfo ldapUser = UserDAO.getLoginLdapUserId();
                    if (ldapUser == null) return;
                    AccountComboBox.Text = ldapUser.ldap_userId;
                    setLoginStatus(ldapUser.loginStatus, ldapUser.ldap_password);
                }
                else
                {
                    ObservableCollection<LoginUserInfo> users = UserDAO.getLoginUserList();
                    AccountComboBox.ItemsSource = users;
                    if (users.Count <= 0) return;
                    AccountComboBox.SelectedIndex = 0;
                }
                if (autoLogin && AutoLoginCheckBox.IsChecked == true)
                {
                    startLogin();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "initAccounts failed, ex : " + ex.Message);
            }
        }

        private void setLoginStatus(int loginStatus, string password)
        {
            bool remember = loginStatus != UserInfo.USER_LOGIN_STATUS_NULL;
            PasswordBox.Password = remember ? password : "";
            RememberCheckBox.IsChecked = remember;
            AutoLoginCheckBox.IsChecked = loginStatus == UserInfo.USER_LOGIN_STATUS_AUTO_LOGIN;
        }

        private void AccountComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoginUserInfo user = AccountComboBox.SelectedItem as LoginUserInfo;
            if (user == null) return;
            try
            {
                UserInfo info = UserDAO.getLoginInfo(user.userId);
                setLoginStatus(info.loginSetting, info.userPassword);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "getLoginInfo failed, ex : " + ex.Message);
                setLoginStatus(UserInfo.USER_LOGIN_STATUS_NULL, "");
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender == AutoLoginCheckBox && AutoLoginCheckBox.IsChecked == true)
                RememberCheckBox.IsChecked = true;
            if (sender == RememberCheckBox && RememberCheckBox.IsChecked != true)
                AutoLoginCheckBox.IsChecked = false;
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            startLogin();
        }

        private void startLogin()
        {
            string account = AccountComboBox.Text.Trim();
            string password = PasswordBox.Password;
            if (string.IsNullOrEmpty(account))
            {
                MessageBoxUI.Show(TryFindResource("login_account_empty") as string, MessageBoxCaption.Warning);
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                MessageBoxUI.Show(TryFindResource("login_password_empty") as string, MessageBoxCaption.Warning);
                return;
            }
            int loginStatus = AutoLoginCheckBox.IsChecked == true ? UserInfo.USER_LOGIN_STATUS_AUTO_LOGIN
                : RememberCheckBox.IsChecked == true ? UserInfo.USER_LOGIN_STATUS_REMEMBER : UserInfo.USER_LOGIN_STATUS_NULL;
            LoginButton.IsEnabled = false;
            Thread thread = new Thread(() =>
            {
                string userId;
                string error = CylanexConstants.Ldap_Login ? ldapLogin(account, password, loginStatus, out userId)
                    : login(account, password, loginStatus, out userId);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoginButton.IsEnabled = true;
                    if (error != null)
                    {
                        MessageBoxUI.Show(TryFindResource(error) as string, MessageBoxCaption.Error);
                        return;
                    }
                    new HomeScreen(userId, false).Show();
                    Close();
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }

        // A WebException status name (other than an HTTP error status) or null means no reply came.
        private static bool isNetworkError(string reply)
        {
            WebExceptionStatus status;
            return reply == null || (Enum.TryParse(reply, out status) && status != WebExceptionStatus.ProtocolError);
        }

        // Returns the resource key of the error, or null once the account is logged in and saved.
        internal static string login(string account, string password, int loginStatus, out string userId)
        {
            userId = null;
            try
            {
                int domaintype = DomainUtils.getDomainTypeByLoginStr(account);
                string domaininfo = LoginAPI.getDomainInfo(account, domaintype);
                if (isNetworkError(domaininfo)) return "login_network_error";
                List<DomainBean> domains = DomainUtils.parserDomains(domaininfo);
                if (domains == null || domains.Count <= 0)
                {
                    CylanexConstants.showLog(TAG, "login getDomainInfo failed. ");
                    return "login_account_not_exist";
                }
                DomainBean domain = domains[0];
                DomainDAO.saveDomain(domain);
                string login_res = LoginAPI.login(account, password, domain.restapi);
                if (isNetworkError(login_res)) return "login_network_error";
                UserInfo userinfo = UserUtils.getTokenInfo(login_res);
                if (userinfo == null)
                {
                    CylanexConstants.showLog(TAG, "login getTokenInfo failed. ");
                    return "login_failed";
                }
                CylanexConfig.setAccessToken(userinfo.accessToken);

                string provisioninfo = LoginAPI.getProvisionInfo(domain.restapi);
                if (isNetworkError(provisioninfo)) return "login_network_error";
                ProvisionInfo provision = UserUtils.getProvisionInfo(provisioninfo);
                if (provision == null)
                {
                    CylanexConstants.showLog(TAG, "login getProvisionInfo failed. ");
                    return "login_provision_failed";
                }

                string cylanex_id = provision.phone;
                string codecsInfo = LoginAPI.getSipCodec(cylanex_id, domain.php_restapi);
                UserUtils.parseSipCodecAndSave(cylanex_id, codecsInfo);

                userinfo.userName = account;
                userinfo.userPassword = UserUtils.Encrypt(password, CylanexConstants.PASSWORD_AES_KEY);
                UserDAO.deleteLoginUserInfo(cylanex_id);
                UserDAO.saveUserInfo(userinfo, cylanex_id, UserInfo.USER_AGENT_STATUS_ONLINE, loginStatus, Guid.NewGuid().ToString(), UserInfo.IS_NOT_TEMPORARY_JOIN_MEETING);
                UserDAO.saveProvision(provision);
                UserDAO.updateCurrentUserId(cylanex_id);
                WebSocketsAPI.setUimUrl(domain.uim);
                userId = cylanex_id;
                return null;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "login Exception =" + ex.ToString());
                return "login_failed";
            }
        }

        internal static string ldapLogin(string account, string password, int loginStatus, out string userId)
        {
            userId = null;
            try
            {
                string devKey = CylanexConstants.LDAP_DEVELOPER_KEY;
                string domaininfo = LdapDevLoginAPI.getLdapDomainByDevKey(devKey);
                if (isNetworkError(domaininfo)) return "login_network_error";
                DomainBean domain = DomainUtils.parserLdapDomain(domaininfo);
                if (domain == null) return "login_ldap_failed";
                if (isNetworkError(LdapDevLoginAPI.createUserByDevKey(domain.new_php_restapi, devKey, account, password))) return "login_network_error";
                string devUserInfo = DevLoginAPI.getDevUserInfo(devKey, password, account, domain.php_restapi);
                if (isNetworkError(devUserInfo)) return "login_network_error";
                DevUserInfo devUser = UserUtils.parseDevUserInfo(devUserInfo);
                if (devUser == null) return "login_ldap_failed";

                DevAccount devAccount = new DevAccount();
                devAccount.developer_key = devKey;
                devAccount.token = password;
                devAccount.account = account;
                CylanexConfig.setDevAccount(devAccount);
                UserDAO.updateCurrentLdapUserId(account, UserUtils.Encrypt(password, CylanexConstants.PASSWORD_AES_KEY), UserInfo.USER_LOGIN_STATUS_NULL);
                string error = login(devUser.cylanex_id, devUser.password, UserInfo.USER_LOGIN_STATUS_NULL, out userId);
                if (error == null) UserDAO.updateLdaploginStatus(loginStatus, account);
                return error;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "ldapLogin Exception =" + ex.ToString());
                return "login_ldap_failed";
            }
        }

        private void JoinMeetingButton_Click(object sender, RoutedEventArgs e)
        {
            string meetingkey = CylanexConfig.getTemporaryMeetingkey();
            string displayName = DisplayNameTextBox.Text.Trim();
            JoinMeetingButton.IsEnabled = false;
            Thread thread = new Thread(() =>
            {
                int ret = TemporaryJoinMeeting.TemJoinMeeting(meetingkey, displayName, this);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    JoinMeetingButton.IsEnabled = true;
                    if (ret == TemporaryJoinMeeting.JOIN_SUCCESS)
                        Hide();
                    else
                        MessageBoxUI.Show(TryFindResource("login_join_meeting_failed") as string, MessageBoxCaption.Error);
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
