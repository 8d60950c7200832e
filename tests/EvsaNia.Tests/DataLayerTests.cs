using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using EvsaNia.Contacts;
using EvsaNia.domain;
using EvsaNia.MonitorCams;
using EvsaNia.SqliteHelpers;
using EvsaNia.SqliteHelpers.DataAccess;
using EvsaNia.user;
using Xunit;
using Cams = EvsaNia.SqliteHelpers.SQLiteHelperUtils.MonitorCamsInfoTable;

namespace EvsaNia.Tests
{
    public class DataLayerTests
    {
        // Each test starts from an empty database file.
        public DataLayerTests()
        {
            File.Delete(config.DataSourcePath);
        }

        private static List<string> names(string sql)
        {
            return SQLiteHelperUtils.getDataTable(sql).Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToList();
        }

        // The cameras table as an older version of the app left it: without the cam_rtsp column.
        private static void createOldCamsTable()
        {
            SQLiteHelperUtils.executeSql("CREATE TABLE " + Cams.TABLE_NAME + " (" + SQLiteHelperUtils.USER_ID + " TEXT PRIMARY KEY)");
            SQLiteHelperUtils.addNewItem(Cams.TABLE_NAME, new Dictionary<string, object> { { SQLiteHelperUtils.USER_ID, "u1" } });
        }

        [Fact]
        public void InitDatabaseCreatesEveryTableOnAnEmptyFile()
        {
            List<string> defined = typeof(SQLiteHelperUtils).GetNestedTypes()
                .Select(t => t.GetMethod("getTable")).Where(m => m != null)
                .Select(m => ((SQLiteTable)m.Invoke(null, null)).TableName).ToList();

            SQLiteHelperUtils.initDatabase();

            Assert.NotEmpty(defined);
            Assert.Subset(new HashSet<string>(names("SELECT name FROM sqlite_master WHERE type='table'")), new HashSet<string>(defined));
        }

        [Fact]
        public void InitDatabaseAgainKeepsRows()
        {
            SQLiteHelperUtils.initDatabase();
            CamsDAO.saveCamsInfo("rtsp://10.0.0.1:554/a", "u1");

            SQLiteHelperUtils.initDatabase();

            Assert.Equal("rtsp://10.0.0.1:554/a", CamsDAO.getCamsRtsp("u1"));
        }

        [Fact]
        public void NewerVersionAddsMissingColumnsAndKeepsRows()
        {
            createOldCamsTable();

            SQLiteHelperUtils.initDatabase();

            Assert.Contains(Cams.CAM_RTSP, names("PRAGMA table_info(" + Cams.TABLE_NAME + ")"));
            Assert.Equal(1, SQLiteHelperUtils.executeScalar("SELECT COUNT(*) FROM " + Cams.TABLE_NAME));
            Assert.Equal(int.Parse(config.DataSourceVersion), SQLiteHelperUtils.executeScalar("PRAGMA user_version"));
        }

        [Fact]
        public void CurrentVersionLeavesTablesAsTheyAre()
        {
            createOldCamsTable();
            SQLiteHelperUtils.executeSql("PRAGMA user_version = " + int.Parse(config.DataSourceVersion));

            SQLiteHelperUtils.initDatabase();

            Assert.DoesNotContain(Cams.CAM_RTSP, names("PRAGMA table_info(" + Cams.TABLE_NAME + ")"));
        }

        [Fact]
        public void FailingStatementInTransactionLeavesNoRows()
        {
            SQLiteHelperUtils.initDatabase();
            string table = SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME;

            bool ok = SQLiteHelperUtils.commitExecuteTranscation(new List<string> {
                "INSERT INTO " + table + " DEFAULT VALUES",
                "INSERT INTO NoSuchTab DEFAULT VALUES" });

            Assert.False(ok);
            Assert.Equal(0, SQLiteHelperUtils.executeScalar("SELECT COUNT(*) FROM " + table));
        }

        private static SecondaryAccBean account(string userId, string phone)
        {
            return new SecondaryAccBean { userid = userId, primary_cylanex_id = userId, phone = phone, sip_realm = "o'realm" };
        }

        [Fact]
        public void SavingSecondaryAccountsReplacesOnlyThatUsersList()
        {
            SQLiteHelperUtils.initDatabase();
            UserDAO.saveSecondaryAccList(new List<SecondaryAccBean> { account("u1", "201"), account("u1", "202") }, "u1");
            UserDAO.saveSecondaryAccList(new List<SecondaryAccBean> { account("u2", "301") }, "u2");

            Assert.True(UserDAO.saveSecondaryAccList(new List<SecondaryAccBean> { account("u1", "203") }, "u1"));

            List<SecondaryAccBean> u1 = UserDAO.getUserSecondaryAccList("u1");
            Assert.Equal(new[] { "203" }, u1.Select(a => a.phone));
            Assert.Equal("o'realm", u1[0].sip_realm);
            Assert.Equal(new[] { "301" }, UserDAO.getUserSecondaryAccList("u2").Select(a => a.phone));
        }

        [Fact]
        public void SavingTheDomainAgainReadsTheNewSettings()
        {
            SQLiteHelperUtils.initDatabase();
            DomainDAO.saveDomain(new DomainBean { cylanex_id = "u1", restapi = "http://old/" });
            DomainDAO.saveDomain(new DomainBean { cylanex_id = "u1", restapi = "http://new/" });
            Assert.Equal("http://new/", DomainDAO.getDomainBean("u1").restapi);
        }

        [Fact]
        public void SavingCamerasOverwritesThatUsersRow()
        {
            SQLiteHelperUtils.initDatabase();
            CamsDAO.saveCamsInfo("rtsp://10.0.0.1:554/a", "u1");
            CamsDAO.saveCamsInfo("rtsp://10.0.0.2:554/b", "u2");

            CamsDAO.saveCamsInfo("rtsp://10.0.0.1:554/a,rtsp://10.0.0.3:554/c", "u1");

            Assert.Equal("rtsp://10.0.0.1:554/a,rtsp://10.0.0.3:554/c", CamsDAO.getCamsRtsp("u1"));
            Assert.Equal("rtsp://10.0.0.2:554/b", CamsDAO.getCamsRtsp("u2"));
        }
    }
}
