using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using EvsaNia.Contacts;
using EvsaNia.domain;
using EvsaNia.SqliteHelpers;
using EvsaNia.User;
using EvsaNia.user;
using Xunit;
using Table = EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class ContactsTests
    {
        // Logs the account in and loads its company directory as the home screen does.
        private static string loadDirectory(string account, string password, out DomainBean domain)
        {
            string userId = Backend.LogIn(account, password);
            domain = DomainDAO.getDomainBean(userId);
            Assert.True(GetCompanyUser.getCompanyUser(domain.php_restapi, domain.new_php_restapi, userId));
            return userId;
        }

        [Fact]
        public void CompanyDirectoryFillsTheContactTables()
        {
            DomainBean domain;
            string alice = loadDirectory("alice", "alice-pass", out domain);

            DataTable users = ContactsDAO.getContactsDataTable(alice, ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL);
            Assert.Equal(new[] { "Alice Lee", "Bob Chan", "Carol Wu", "Dan Ho" },
                users.Rows.Cast<DataRow>().Select(r => r[Table.COMPANY_CONTACT_DISPLAY_NAME].ToString()).OrderBy(n => n));
            DataTable groups = ContactsDAO.getContactsDataTable(alice, ContactsDAO.COLLECTION_TYPE_GROUP, ContactsDAO.COLLECTION_STATUS_ALL);
            Assert.Equal("Sales", groups.Rows[0][Table.COMPANY_CONTACT_DISPLAY_NAME].ToString());
            Assert.True(ContactsDAO.hasCompanyGroup(alice));
            Assert.Equal(new[] { "7881000001", "7881000002" }, ContactsDAO.getCompanyGroupUserList(alice, 10).Select(u => u.contact_user_id));
            // The contacts tab's "not in a group" bucket.
            Assert.Equal(new[] { "7881000003", "7881000004" }, ContactsDAO.getContactslistDataTable(alice, ContactsDAO.COLLECTION_TYPE_USER,
                ContactsDAO.COLLECTION_STATUS_ALL, -1).Select(c => c.Company_Contact_User_ID).OrderBy(id => id));

            CompanyUser bob = ContactsDAO.getCompanyUserByUserId(alice, "1002");
            Assert.Equal("7881000002", bob.contact_user_id);
            Assert.Equal("Sales", ContactsDAO.getCompanyUserGroupList(alice, bob.contact_id).Single().display_name);
            Assert.Equal("Carol Wu", ContactsDAO.getCompanyUserByPhone(alice, "13800000003").display_name);
            Assert.Equal("Carol Wu", ContactsDAO.searchContacts(alice, "CAR").Rows.Cast<DataRow>().Single()[Table.COMPANY_CONTACT_DISPLAY_NAME]);
        }

        [Fact]
        public void AnIncompleteDirectoryEntryKeepsTheEntriesAfterIt()
        {
            string alice = Backend.LogIn();
            // The first group comes without a description, the first link without a user.
            string directory = "{'response':{'status':'ok','users':[{'id':'5','firstname':'Eve','lastname':'Ng','userid':'7881000005',"
                + "'department':'','headimage':'','title':'','group_id':'21'}],'groups':["
                + "{'id':'20','parent_group_id':'0','name':'Support','ext':'','phone':'','head_image':'','admin_id':'1'},"
                + "{'id':'21','parent_group_id':'0','name':'Ops','description':'','ext':'','phone':'','head_image':'','admin_id':'1'}],"
                + "'usergroups':[{'group_id':'21'},{'user_id':'5','group_id':'21'}]}}";

            Assert.True(ContactsUtils.parseCompanyUserAndSaveToDB(alice, directory, "http://127.0.0.1/"));
            DataTable groups = ContactsDAO.getContactsDataTable(alice, ContactsDAO.COLLECTION_TYPE_GROUP, ContactsDAO.COLLECTION_STATUS_ALL);
            Assert.Equal("Ops", groups.Rows.Cast<DataRow>().Single()[Table.COMPANY_CONTACT_DISPLAY_NAME]);
            Assert.Equal("7881000005", ContactsDAO.getCompanyGroupUserList(alice, 21).Single().contact_user_id);
        }

        [Fact]
        public void PresenceSyncUpdatesContactStatus()
        {
            DomainBean domain;
            string alice = loadDirectory("alice", "alice-pass", out domain);

            Assert.True(GetCompanyUserStatus.getCompanyUserStatus(domain.php_restapi, alice));
            Assert.Equal(Table.STATUS_MOBILE_ONLINE, ContactsDAO.getContactStatusByUserId(alice, alice));
            Assert.Equal(Table.STATUS_HARDPHONE_ONLINE, ContactsDAO.getContactStatusByUserId(alice, "7881000003"));

            // carol logs in on the app as well.
            Assert.NotNull(UserUtils.getTokenInfo(LoginAPI.login("carol", "carol-pass", domain.restapi)));
            Assert.True(GetCompanyUserStatus.getCompanyUserStatus(domain.php_restapi, alice));
            Assert.Equal(Table.STATUS_ALL_ONLINE, ContactsDAO.getContactStatusByUserId(alice, "7881000003"));
        }

        [Fact]
        public void EditingOwnProfileUpdatesServerUserRowAndContact()
        {
            DomainBean domain;
            string dan = loadDirectory("dan", "dan-pass", out domain);
            int contactId = ContactsDAO.getCompanyUserByUserId(dan, dan).contact_id;
            var form = new Dictionary<string, string>
            {
                { "cylanex_id", dan }, { "firstname", "Daniel" }, { "lastname", "Ho" }, { "email", "daniel@example.com" },
                { "mobile", "13900000004" }, { "acfp_phone", "1001" }, { "acfp_flag", "2" },
            };

            Assert.True(ContactsAPI.UpdateUserInfo(domain.php_restapi, form, dan, contactId));
            UserInfo info = UserDAO.getUserInfoByUserId(dan);
            Assert.Equal(new[] { "Daniel", "daniel@example.com", "13900000004", "2" }, new[] { info.firstname, info.email, info.mobile, info.acfp_flag });
            Assert.Equal("Daniel Ho", ContactsDAO.getCompanyUserByContactId(dan, contactId).display_name);
            Assert.Equal("Daniel Ho", ContactsDAO.getCompanyUserByPhone(dan, "13900000004").display_name);

            // The contact window's photo upload, as its click handler sends it.
            string photo = Path.GetTempFileName();
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0, 0xFF });
            Assert.Equal(ContactsUtils.RET_UPLOAD_HEADIMAGE, ContactsAPI.uploadheadImageToSever(domain.php_restapi, dan, "0", "me.png", photo));

            // The server kept the changes: the next profile fetch brings them back, and the login list shows the photo from the web host.
            Assert.True(GetUserInfo.getUserInfo(domain.php_restapi, dan));
            info = UserDAO.getUserInfoByUserId(dan);
            Assert.Equal("daniel@example.com", info.email);
            Assert.Matches("^headimages/" + dan + "/\\d+\\.png$", info.userPhoto);
            string url = UserDAO.getLoginUserList().Single(u => u.userId == dan).userPhoto;
            Assert.Equal(File.ReadAllBytes(photo), new WebClient().DownloadData(url));
        }

        [Fact]
        public void SecondaryAccountsAreAddedUpdatedAndDeleted()
        {
            string alice = Backend.LogIn();
            string newphp = DomainDAO.getDomainBean(alice).new_php_restapi;
            var bean = new SecondaryAccBean
            {
                userid = alice, primary_cylanex_id = alice, phone = "5550001", sip_authid = "5550001", sip_passwd = "pw",
                sip_realm = "sip.example.com", host = "sip.example.com", transport = "UDP", port = "5060",
            };

            Assert.True(ContactsAPI.addUserSecondary(newphp, bean));
            SecondaryAccBean saved = UserDAO.getUserSecondaryAccList(alice).Single();
            Assert.Equal(new[] { "5550001", "sip.example.com", "5060" }, new[] { saved.phone, saved.sip_realm, saved.port });
            Assert.Equal("5550001", UserDAO.getUserSecondaryAcc(alice, saved.account_id).phone);

            saved.port = "5070";
            Assert.True(ContactsAPI.updateUserSecondary(newphp, saved));
            Assert.True(ContactsAPI.getUserSecondaryList(newphp, alice));
            Assert.Equal("5070", UserDAO.getUserSecondaryAccList(alice).Single().port);

            Assert.True(ContactsAPI.deleteUserSecondary(newphp, alice, "5550001"));
            Assert.Null(UserDAO.getUserSecondaryAccList(alice));
        }
    }
}
