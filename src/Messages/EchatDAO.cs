/*
 * Stores and reads per-user Echat visitor rows in the SQLite table EChatTable.TABLE_NAME, with
 * every row scoped by the USER_ID column imported from SQLiteHelperUtils. Each statement is built
 * as a string: every value goes through escapeSql and is wrapped in single quotes, then the
 * statement is run by SQLiteHelperUtils.executeSql, getDataTable or commitExecuteTranscation.
 * saveEchatUserList can call clearEchat first so that a full list replaces the stored one.
 * updateUserStatus, updateUserStatusByCylanexId and setEchatUserOffline change status and agent on
 * rows already saved. Reads come back either as a DataTable or as a partly filled EchatInfo.
 */
using EvsaNia.Contacts;
using EvsaNia.SqliteHelpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static EvsaNia.SqliteHelpers.SQLiteHelperUtils;

namespace EvsaNia.Messages
{
    class EchatDAO
    {
        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Null becomes an empty string, and non-string values such as
        /// numbers are first turned into text with ToString.
        /// </summary>
        private static String escapeSql(Object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Deletes every row for this user id; the result is whatever executeSql reports.
        /// </summary>
        public static bool clearEchat(String userId)
        {
            return SQLiteHelperUtils.executeSql("DELETE FROM " + EChatTable.TABLE_NAME + " WHERE " + USER_ID + " = '" + escapeSql(userId) + "'");
        }

        /// <summary>
        /// Returns the columns in the order listed here, for this user only, with rows sorted by
        /// Status descending so that larger status values come first; the table is passed on
        /// exactly as getDataTable returns it.
        /// </summary>
        public static DataTable getEchatUserListTable(String userId)
        {
            DataTable userTable = SQLiteHelperUtils.getDataTable("SELECT "
                + EChatTable.Id + ","
                + EChatTable.UUID + ","
                + EChatTable.MSG_SOURCE + ","
                + EChatTable.Nickname + ","
                + EChatTable.Headimgurl + ","
                + EChatTable.Time + ","
                + EChatTable.Status + ","
                + EChatTable.Country + ","
                + EChatTable.CountryCode + ","
                + EChatTable.Region + ","
                + EChatTable.Province + ","
                + EChatTable.City + ","
                + EChatTable.Url + ","
                + EChatTable.Agent + ","
                + EChatTable.DisPlayName + ","
                + EChatTable.Duration
                + " FROM " + EChatTable.TABLE_NAME
                + " WHERE " + USER_ID + " = '" + escapeSql(userId)
                + "' ORDER BY " + EChatTable.Status + " DESC " );
            return userTable;
        }

        /// <summary>
        /// With needClear true, the user's rows are deleted first; if that fails, nothing is
        /// inserted and false is returned. Null entries are skipped. Each remaining user is
        /// inserted by its own statement, and a failed insert is reported but does not stop the
        /// loop. The result is therefore false if any insert failed and true otherwise, including
        /// for an empty list. All values, numbers included, are stored as quoted text.
        /// </summary>
        public static bool saveEchatUserList(String userId, List<EchatInfo> userList,bool needClear)
        {
            if (needClear)
            {
                if (!EchatDAO.clearEchat(userId))
                {
                    CylanexConstants.showLog("saveEchatUserList failed, clear failed.");
                    return false;
                }
            }

            bool saved = true;
            foreach (EchatInfo user in userList)
            {
                if (user == null)
                {
                    continue;
                }
                string sql = "INSERT INTO " + EChatTable.TABLE_NAME + "("
                   + USER_ID + ","
                    + EChatTable.Id + ","
                    + EChatTable.UUID + ","
                    + EChatTable.MSG_SOURCE + ","
                    + EChatTable.Nickname + ","
                    + EChatTable.Headimgurl + ","
                    + EChatTable.Time + ","
                    + EChatTable.Status + ","
                    + EChatTable.Country + ","
                    + EChatTable.CountryCode + ","
                    + EChatTable.Region + ","
                    + EChatTable.Province + ","
                    + EChatTable.City + ","
                    + EChatTable.Url + ","
                    + EChatTable.Agent + ","
                    + EChatTable.DisPlayName + ","
                    + EChatTable.Duration
                       + ") VALUES('"
                       + escapeSql(userId) + "','"
                       + escapeSql(user.id) + "','"
                       + escapeSql(user.uuid) + "','"
                       + escapeSql(user.msg_source) + "','"
                       + escapeSql(user.nickname) + "','"
                       + escapeSql(user.headimgurl) + "','"
                       + escapeSql(user.time) + "','"
                       + escapeSql(user.status) + "','"
                       + escapeSql(user.country) + "','"
                       + escapeSql(user.countryCode) + "','"
                       + escapeSql(user.region) + "','"
                       + escapeSql(user.province) + "','"
                       + escapeSql(user.city) + "','"
                       + escapeSql(user.url) + "','"
                       + escapeSql(user.agent) + "','"
                       + escapeSql(user.displayname) + "','"
                       + escapeSql(user.duration) + "') "
                    ;
                if (!SQLiteHelperUtils.executeSql(sql))
                {
                    CylanexConstants.showLog("saveEchatUserList failed, insert failed.");
                    saved = false;
                }
            }
            return saved;
        }

        /**
         * Check this user exists or not
         */
        public static bool isContactExists(String userId, String contact_user_id)
        {
            // Looks for a row with this user id and contact id. A null table, a table with no
            // rows, or any exception raised while reading it all give false.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT " + EChatTable.Id
                + " FROM " + EChatTable.TABLE_NAME
                + " WHERE " + USER_ID + " = '" + escapeSql(userId)
                + "' AND " + EChatTable.Id + " = '" + escapeSql(contact_user_id) + "'");
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false without touching the database when userId is empty or the list is null or
        /// empty. Otherwise one UPDATE per entry sets Status on the row matching userId and the
        /// entry's id, and all the statements go together to commitExecuteTranscation, whose result
        /// is returned. Entries are not null-checked here, so each one must be non-null.
        /// </summary>
        public static bool updateUserStatus(String userId, List<EchatInfo> statusList)
        {
            if (string.IsNullOrEmpty(userId) || statusList == null || statusList.Count <= 0)
            {
                return false;
            }

            List<String> transcationSqls = new List<string>();

            for (int i = 0; i < statusList.Count; i++)
            {
                EchatInfo info = statusList[i];
                String sql = "UPDATE "
                    + EChatTable.TABLE_NAME + " SET "
                    + EChatTable.Status + " = '"
                    + escapeSql(info.status) + "' WHERE "
                    + USER_ID + " = '"
                    + escapeSql(userId) + "' AND "
                    + EChatTable.Id + " = '"
                    + escapeSql(info.id) + "'"
                    ;
                transcationSqls.Add(sql);
            }

            return SQLiteHelperUtils.commitExecuteTranscation(transcationSqls);
        }

        /// <summary>
        /// Marks the row for this user and contact id with CompanyUserTable.VISITOR_STATUS_ONLINE
        /// and records the given agent on it.
        /// </summary>
        public static bool updateUserStatusByCylanexId(String userId, String cylanexId ,String agent)
        {
            String sql = "UPDATE "
                + EChatTable.TABLE_NAME + " SET "
                + EChatTable.Status + " =  '"
                + CompanyUserTable.VISITOR_STATUS_ONLINE + "'" 
				+ " ," + EChatTable.Agent + " =  '" + escapeSql(agent)  + "'" 
				+ "  WHERE "
                + USER_ID + " = '"
                + escapeSql(userId) + "' AND "
                + EChatTable.Id + " = '"
                + escapeSql(cylanexId) + "'"
                ;
            return SQLiteHelperUtils.executeSql(sql);
        }

        /// <summary>
        /// Sets every row of this user to VISITOR_STATUS_OFFLINE and empties Agent; this is the
        /// counterpart of updateUserStatusByCylanexId.
        /// </summary>
        public static bool setEchatUserOffline(String userId)
        {
            String sql = "UPDATE " + EChatTable.TABLE_NAME + " SET " + EChatTable.Status + " = '" + CompanyUserTable.VISITOR_STATUS_OFFLINE + "' , " + EChatTable.Agent + " =  ''  WHERE " + USER_ID + " = '" + escapeSql(userId) + "'";
            return SQLiteHelperUtils.executeSql(sql);
        }

        /// <summary>
        /// Matches on Id alone, not on USER_ID, and reads only the first row found. Only country
        /// code, city, province, agent, status and display name are filled in, and null is returned
        /// when nothing matches. Status must parse as an integer; otherwise Int32.Parse throws and
        /// the exception is rethrown to the caller.
        /// </summary>
        public static EchatInfo getVistorInfoByCylanexId(String cylanexId)
        {
            EchatInfo chatInfo = new EchatInfo();
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + EChatTable.TABLE_NAME + " WHERE " + EChatTable.Id + " = '" + escapeSql(cylanexId) + "'");
            try
            {
                if(dt != null && dt.Rows.Count > 0)
                {
                    chatInfo.countryCode = dt.Rows[0][EChatTable.CountryCode].ToString();
                    chatInfo.city = dt.Rows[0][EChatTable.City].ToString();
                    chatInfo.province = dt.Rows[0][EChatTable.Province].ToString();
                    chatInfo.agent = dt.Rows[0][EChatTable.Agent].ToString();
                    chatInfo.status = Int32.Parse(dt.Rows[0][EChatTable.Status].ToString());
                    chatInfo.displayname = dt.Rows[0][EChatTable.DisPlayName].ToString();
                    
                    return chatInfo;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        
    }
}
