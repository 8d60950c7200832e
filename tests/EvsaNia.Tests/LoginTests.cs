using System.Data;
using System.IO;
using System.Linq;
using EvsaNia.domain;
using EvsaNia.SqliteHelpers;
using EvsaNia.SqliteHelpers.DataAccess;
using EvsaNia.User;
using EvsaNia.user;
using Xunit;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class LoginTests
    {
        [Fact]
        public void LoginStoresDomainTokenProvisionAndCodecs()
        {
            string userId = Backend.LogIn();

            Assert.Equal("7881000001", userId);
            Assert.Equal(userId, UserDAO.getLoginUserId());
            Assert.False(string.IsNullOrEmpty(CylanexConfig.getAccessToken()));
            Assert.StartsWith(Backend.Url, DomainDAO.getDomainBean(userId).restapi);
            Assert.Equal("sip-alice", UserDAO.getProvisionInfo(userId).sip_passwd);
            Assert.Equal(2, UserDAO.getSipCodecList(userId).Count);
        }

        [Fact]
        public void LoginFailuresGiveTheKeysTheWindowShows()
        {
            Backend.LogIn();
            string userId;

            Assert.Equal("login_failed", LoginWindow.login("alice", "wrong", UserInfo.USER_LOGIN_STATUS_NULL, out userId));
            Assert.Equal("login_account_not_exist", LoginWindow.login("nobody", "x", UserInfo.USER_LOGIN_STATUS_NULL, out userId));
            // erin's domain names a server that doesn't answer.
            Assert.Equal("login_network_error", LoginWindow.login("erin", "erin-pass", UserInfo.USER_LOGIN_STATUS_NULL, out userId));
            Assert.Null(userId);
            Assert.Equal("7881000001", UserDAO.getLoginUserId());
        }

        [Fact]
        public void IdentifierChoosesTheLoginType()
        {
            Assert.Equal(DomainUtils.LOGIN_TYPE_CYLANEX_ID, DomainUtils.getDomainTypeByLoginStr("7881000001"));
            Assert.Equal(DomainUtils.LOGIN_TYPE_CYLANEX_ID, DomainUtils.getDomainTypeByLoginStr("7991234567"));
            Assert.Equal(DomainUtils.LOGIN_TYPE_EMAIL, DomainUtils.getDomainTypeByLoginStr("alice.lee@example.com"));
            Assert.Equal(DomainUtils.LOGIN_TYPE_PHONE, DomainUtils.getDomainTypeByLoginStr("13800000001"));
            Assert.Equal(DomainUtils.LOGIN_TYPE_PHONE, DomainUtils.getDomainTypeByLoginStr("8613800000001"));
            Assert.Equal(DomainUtils.LOGIN_TYPE_USER_NAME, DomainUtils.getDomainTypeByLoginStr("alice"));
            Assert.Equal(DomainUtils.LOGIN_TYPE_USER_NAME, DomainUtils.getDomainTypeByLoginStr("alice7991234567"));
        }

        [Fact]
        public void RememberedAccountsKeepEncryptedPasswordAndLoginStatus()
        {
            Backend.LogIn();
            string bob;
            Assert.Null(LoginWindow.login("bob@example.com", "bob-pass", UserInfo.USER_LOGIN_STATUS_AUTO_LOGIN, out bob));

            Assert.Equal(new[] { bob, "7881000001" }, UserDAO.getLoginUserList().Select(u => u.userId));
            string stored = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.UserInfoTable.TABLE_NAME).Rows
                .Cast<DataRow>().Single(r => r[SQLiteHelperUtils.USER_ID].ToString() == bob)[SQLiteHelperUtils.UserInfoTable.PASSWORD].ToString();
            Assert.NotEqual("bob-pass", stored);
            UserInfo info = UserDAO.getLoginInfo(bob);
            Assert.Equal("bob-pass", info.userPassword);
            Assert.Equal(UserInfo.USER_LOGIN_STATUS_AUTO_LOGIN, info.loginSetting);
            Assert.Equal(bob, UserDAO.getUserInfoByUserName("bob@example.com").userId);

            // Logging in again replaces the account's row and moves it to the top.
            string alice;
            Assert.Null(LoginWindow.login("alice", "alice-pass", UserInfo.USER_LOGIN_STATUS_REMEMBER, out alice));
            Assert.Equal(new[] { alice, bob }, UserDAO.getLoginUserList().Select(u => u.userId));
            Assert.Equal(alice, UserDAO.getLoginUserId());

            Assert.True(UserDAO.updateloginStatus(UserInfo.USER_LOGIN_STATUS_NULL, bob));
            Assert.Equal(UserInfo.USER_LOGIN_STATUS_NULL, UserDAO.getloginStatusByuserId(bob));
            Assert.Equal("", UserUtils.Decrypt(UserUtils.Encrypt("", CylanexConstants.PASSWORD_AES_KEY), CylanexConstants.PASSWORD_AES_KEY));
        }

        [Fact]
        public void LdapLoginCreatesTheUserOnceAndRemembersTheLdapAccount()
        {
            File.Delete(config.DataSourcePath);
            SQLiteHelperUtils.initDatabase();
            string userId, again;

            Assert.Null(LoginWindow.ldapLogin("frank.ldap", "ldap-pass", UserInfo.USER_LOGIN_STATUS_REMEMBER, out userId));
            Assert.Equal(userId, UserDAO.getLoginUserId());
            LdapDevUserInfo ldap = UserDAO.getLoginLdapUserId();
            Assert.Equal(new[] { "frank.ldap", "ldap-pass" }, new[] { ldap.ldap_userId, ldap.ldap_password });
            Assert.Equal(UserInfo.USER_LOGIN_STATUS_REMEMBER, ldap.loginStatus);

            Assert.Null(LoginWindow.ldapLogin("frank.ldap", "ldap-pass", UserInfo.USER_LOGIN_STATUS_NULL, out again));
            Assert.Equal(userId, again);
            Assert.Equal("login_ldap_failed", LoginWindow.ldapLogin("frank.ldap", "wrong", UserInfo.USER_LOGIN_STATUS_NULL, out again));
        }

        [Fact]
        public void ReloginTakesTheNewTokenForTheRequestsThatFollow()
        {
            string alice = Backend.LogIn();
            string oldToken = CylanexConfig.getAccessToken();

            // The home screen's re-login (network state clicked): stored id and password, new token, new provisioning.
            Backend.RunHandler(typeof(HomeScreen), "mReloginBackgroundWorker_DoWork", new object[] { null, null });

            string newToken = UserDAO.getUserInfoByUserId(alice).accessToken;
            Assert.NotEqual(oldToken, newToken);
            Assert.Equal(newToken, CylanexConfig.getAccessToken());
            Assert.Equal("sip-alice", UserUtils.getProvisionInfo(LoginAPI.getProvisionInfo(DomainDAO.getDomainBean(alice).restapi)).sip_passwd);
        }

        [Fact]
        public void OwnProfileAndDigitMapAreFetchedIntoTheUserRow()
        {
            string dan = Backend.LogIn("dan", "dan-pass");
            string php = DomainDAO.getDomainBean(dan).php_restapi;

            Assert.True(GetUserInfo.getUserInfo(php, dan));
            UserInfo info = UserDAO.getUserInfoByUserId(dan);
            Assert.Equal("1004", info.extNumber);
            Assert.Equal(dan, info.cylanexPhone);
            Assert.Equal("1", info.org_id);
            Assert.Equal("4", info.contactId);
            Assert.Equal("9", UserDAO.getDigitmap(dan).digitmap_0);

            Assert.True(UserDAO.updateUserDigitmap(dan, new Orgdigitmap()));
            Assert.True(GetUserInfo.getsysUserInfo(php, dan));
            Assert.Equal("9", UserDAO.getDigitmap(dan).digitmap_0);
        }
    }
}
