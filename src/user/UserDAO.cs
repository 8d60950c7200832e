/*
 * Stores and reads the local SQLite records behind login: the single current-user row, the single
 * LDAP login row, per-user profile rows, SIP provisioning, SIP codec lists and secondary SIP
 * accounts. Every method is static and builds its SQL by string concatenation, usually passing
 * string arguments through escapeSql. The SQL is then handed to SQLiteHelperUtils.executeSql,
 * getDataTable, addNewItem or commitExecuteTranscation. Readers copy DataTable columns into domain
 * objects one by one and differ in what they return when nothing matches: some return null, others
 * an empty object or an empty list. Profile rows are inserted by saveUserInfo and later filled in
 * by the update methods, which match on the user id column, so an update that runs before that
 * insert changes no rows.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvsaNia.SqliteHelpers;
using EvsaNia.domain;
using EvsaNia.Http;
using EvsaNia.Contacts;
using EvsaNia.User;

namespace EvsaNia.user
{
    /// <summary>
    /// Has no instance state: the only field is CUSTOM_SIP_USER_ID and every method is static, so
    /// callers use it without constructing it, and all storage work is delegated to
    /// SQLiteHelperUtils.
    /// </summary>
    class UserDAO
    {
        /// <summary>
        /// User id value under which saveCustomProvision stores, and deleteCustomProvision removes,
        /// the custom SIP provisioning row, keeping it apart from the rows keyed by phone number;
        /// passing it to getProvisionInfo reads that row back.
        /// </summary>
        public static String CUSTOM_SIP_USER_ID = "cylanex_custom_sip"; 

        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil, which SQL reads back as O'Neil. Null stays null, and concatenating null
        /// in C# adds nothing, so a null argument ends up as the empty literal ''.
        /// </summary>
        private static String escapeSql(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps CurrentUserTab at one row: all existing rows are deleted before the new id is
        /// inserted, so getLoginUserId, which reads row 0, sees this id. The two statements are
        /// separate executeSql calls whose results are ignored, so a failed insert leaves the table
        /// empty and getLoginUserId then returns null.
        /// </summary>
        public static void updateCurrentUserId(String userId)
        {
            CylanexConstants.showLog("updateCurrentUserId userId = " + userId);
            SQLiteHelperUtils.executeSql("DELETE FROM " + "CurrentUserTab");
            SQLiteHelperUtils.executeSql("INSERT INTO " + "CurrentUserTab" + " ("
                + "userId"
            + ") " + "VALUES ('" + escapeSql(userId) + "')");
        }

        /// <summary>
        /// Returns the user id from the first row of CurrentUserTab, or null when getDataTable
        /// gives no table or the table has no rows.
        /// </summary>
        public static String getLoginUserId()
        {
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM " + "CurrentUserTab");
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    return dataTable.Rows[0][SQLiteHelperUtils.USER_ID].ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the list of users who have logged in, newest first, for a login picker. For each
        /// user id it reads name, photo and last login time, and turns the photo into a full URL
        /// when a domain record exists for that user. Returns an empty collection when there are no
        /// rows.
        /// </summary>
        public static ObservableCollection<LoginUserInfo> getLoginUserList()
        {
            ObservableCollection<LoginUserInfo> users = new ObservableCollection<LoginUserInfo>();
            // GROUP BY collapses the several profile rows one user id can have into one row per
            // id. In SQLite the other columns of a grouped row come from one of the rows in that
            // group, and the ordering then sorts the groups by that row's LAST_LOGIN_TIME, highest
            // first.
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * " +
               " FROM " + SQLiteHelperUtils.UserInfoTable.TABLE_NAME +
               " GROUP BY " + SQLiteHelperUtils.USER_ID + 
               " ORDER BY " + SQLiteHelperUtils.UserInfoTable.LAST_LOGIN_TIME + " DESC");
           try {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            LoginUserInfo info = new LoginUserInfo();
                            // A NULL column comes back as DBNull, whose ToString gives an empty
                            // string, so missing names or photos become "" here rather than null.
                            info.userId = dataTable.Rows[i][SQLiteHelperUtils.USER_ID].ToString();
                            info.userName = dataTable.Rows[i][SQLiteHelperUtils.UserInfoTable.USER_NAME].ToString();
                            info.userPhoto = dataTable.Rows[i][SQLiteHelperUtils.UserInfoTable.HEAD_IMAGE].ToString();

                            // The domain record is looked up by the same user id; when none exists
                            // the photo is left as the raw stored value instead of a URL.
                            DomainBean domainBean = DomainDAO.getDomainBean(info.userId);
                            if (domainBean != null)
                            {
                                // An empty stored photo stays "" so no URL is built for a user
                                // without a picture; otherwise the domain's web value and the
                                // stored photo name are combined by
                                // FileHttpConstants.getCompanyUserHeadImage.
                                String headimageUrl = string.IsNullOrEmpty(info.userPhoto) ? "" : FileHttpConstants.getCompanyUserHeadImage(domainBean.web, info.userPhoto);
                                info.userPhoto = headimageUrl;
                            }

                            // The stored value is the long written by saveUserInfo from
                            // DateTime.ToFileTime. A NULL or non-numeric value makes long.Parse
                            // throw, which aborts the whole list rather than skipping that user.
                            info.logintime = long.Parse(dataTable.Rows[i][SQLiteHelperUtils.UserInfoTable.LAST_LOGIN_TIME].ToString());
                            users.Add(info);
                        }

                    }
                }
                return users;
            }
            catch (Exception ex)
            {
                // Any failure while reading rows propagates to the caller; no partial list is
                // returned.
                throw ex;
            }
        }

        /// <summary>
        /// Removes every profile row for the user id, so all logins saved for it drop out of
        /// getLoginUserList. Returns executeSql's result.
        /// </summary>
        public static bool deleteLoginUserInfo(String userId)
        {
            bool ret = SQLiteHelperUtils.executeSql("DELETE FROM " 
                    + SQLiteHelperUtils.UserInfoTable.TABLE_NAME 
                    + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            return ret;
        }

        /// <summary>
        /// Replaces the single LDAP login row, the same way updateCurrentUserId does for
        /// CurrentUserTab: delete all rows, then insert one. Both statements run separately with
        /// their results ignored.
        /// </summary>
        public static void updateCurrentLdapUserId(String userName, String password, int loginStatus)
        {
            CylanexConstants.showLog("updateCurrentLdapUserName userName = " + userName);
            SQLiteHelperUtils.executeSql("DELETE FROM " + "CurrentLdapUserTab");
            // The password is written exactly as passed in, and getLoginLdapUserId later runs it
            // through UserUtils.Decrypt, so the value stored here must be in the form that Decrypt
            // accepts. loginStatus is an int and goes in unquoted.
            SQLiteHelperUtils.executeSql("INSERT INTO " + "CurrentLdapUserTab" + " ("
                + "ldap_userId" + ", " + "ldap_password" + ", " + "login_status"
                + ") " + "VALUES ('" + escapeSql(userName) + "','" + escapeSql(password) + "'," + loginStatus + ")");
        }

        /// <summary>
        /// Returns the first LDAP row with its password decrypted, or null when there is no table
        /// or no row. A new object is built before the check but is only returned when a row
        /// exists.
        /// </summary>
        public static LdapDevUserInfo getLoginLdapUserId()
        {
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM " + "CurrentLdapUserTab");
            LdapDevUserInfo info = new LdapDevUserInfo();
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    info.ldap_userId =  dataTable.Rows[0][SQLiteHelperUtils.LDAP_USER_ID].ToString();
                    // The password column is passed through UserUtils.Decrypt with the
                    // PASSWORD_AES_KEY constant before it reaches the caller.
                    info.ldap_password = UserUtils.Decrypt(dataTable.Rows[0]["ldap_password"].ToString(), CylanexConstants.PASSWORD_AES_KEY);
                    // No try block surrounds this parse, so a NULL or non-numeric login_status
                    // throws straight out of the method.
                    info.loginStatus = int.Parse(dataTable.Rows[0]["login_status"].ToString());

                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Changes the status only on the LDAP row whose id matches; the number is written as a
        /// quoted literal, e.g. 1 becomes '1'. Returns executeSql's result.
        /// </summary>
        public static Boolean updateLdaploginStatus(int loginStatus, String ldap_userId)
        {
            return SQLiteHelperUtils.executeSql("UPDATE " + "CurrentLdapUserTab" + " SET " + "login_status" + "='" + loginStatus + "' "
                 + "WHERE " + SQLiteHelperUtils.LDAP_USER_ID + "='" + escapeSql(ldap_userId) + "'");
        }

        /// <summary>
        /// Adds one profile row for a login from the UserInfo plus the passed statuses, uuid and
        /// temporary flag. Columns such as display name, contact id, STUN/TURN and digitmap are not
        /// set here; updateUserInfo and the other update methods fill them in later by user id.
        /// </summary>
        public static void saveUserInfo(UserInfo info, String userId, 
            int agentStatus, int loginStatus, String uuid, int isTemporary)
        {
            Dictionary<String, Object> values = new Dictionary<string, object>();
            values[SQLiteHelperUtils.USER_ID] = userId;
            values[SQLiteHelperUtils.UserInfoTable.USER_NAME] = info.userName;
            // The password is stored as held in info, while the profile readers pass this column
            // through UserUtils.Decrypt, so info.userPassword must already be in the form Decrypt
            // accepts.
            values[SQLiteHelperUtils.UserInfoTable.PASSWORD] = info.userPassword;
            values[SQLiteHelperUtils.UserInfoTable.AGENT_STATUS] = agentStatus;
            values[SQLiteHelperUtils.UserInfoTable.LOGIN_STATUS] = loginStatus;
            // ToFileTime counts 100-nanosecond ticks since 1601 in UTC, so values grow over time
            // and getLoginUserList's descending sort puts the latest login first; one second adds
            // 10,000,000.
            values[SQLiteHelperUtils.UserInfoTable.LAST_LOGIN_TIME] = DateTime.Now.ToFileTime();
            values[SQLiteHelperUtils.UserInfoTable.REFRESH_TOKEN] = info.refreshToken;
            values[SQLiteHelperUtils.UserInfoTable.ACCESS_TOKEN] = info.accessToken;
            values[SQLiteHelperUtils.UserInfoTable.LOGIN_UUID] = uuid;
            values[SQLiteHelperUtils.UserInfoTable.TEMPORARY_USER] = isTemporary;
            

            // Values go in through the dictionary, not through escapeSql, because addNewItem
            // receives column names and values separately.
            SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.UserInfoTable.TABLE_NAME, values);
        }

        /// <summary>
        /// Adds a SIP provisioning row for a provisioned phone number.
        /// </summary>
        public static void saveProvision(ProvisionInfo info)
        {
            Dictionary<String, Object> values = new Dictionary<string, object>();
            // The row's user id column is set to the phone number, so getProvisionInfo finds this
            // row only when it is given that phone number as its userId.
            values[SQLiteHelperUtils.USER_ID] = info.phone;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PASSWORD] = info.sip_passwd;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PHONE] = info.phone;
            values[SQLiteHelperUtils.ProvisionTable.SIP_AUTHID] = info.sip_authid;
            values[SQLiteHelperUtils.ProvisionTable.SIP_USER_NAME] = info.username;
            values[SQLiteHelperUtils.ProvisionTable.SIP_REALM] = info.sip_realm;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST0] = info.sip_proxies_host0;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT0] = info.sip_proxies_transport0;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT0] = info.sip_proxies_port0;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST1] = info.sip_proxies_host1;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT1] = info.sip_proxies_transport1;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT1] = info.sip_proxies_port1;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST2] = info.sip_proxies_host2;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT2] = info.sip_proxies_transport2;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT2] = info.sip_proxies_port2;
            values[SQLiteHelperUtils.ProvisionTable.IS_USE_CUSTOM_SIP] = info.is_use_custom_sip;

            SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.ProvisionTable.TABLE_NAME, values);
        }

        /// <summary>
        /// Adds the custom SIP provisioning row. It copies the same fields as saveProvision, but
        /// keys the row by CUSTOM_SIP_USER_ID instead of the phone number.
        /// </summary>
        public static void saveCustomProvision(ProvisionInfo info)
        {
            Dictionary<String, Object> values = new Dictionary<string, object>();

            // The fixed key lets deleteCustomProvision remove exactly the custom rows and lets
            // getProvisionInfo(CUSTOM_SIP_USER_ID) read them.
            values[SQLiteHelperUtils.USER_ID] = CUSTOM_SIP_USER_ID;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PASSWORD] = info.sip_passwd;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PHONE] = info.phone;
            values[SQLiteHelperUtils.ProvisionTable.SIP_AUTHID] = info.sip_authid;
            values[SQLiteHelperUtils.ProvisionTable.SIP_USER_NAME] = info.username;
            values[SQLiteHelperUtils.ProvisionTable.SIP_REALM] = info.sip_realm;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST0] = info.sip_proxies_host0;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT0] = info.sip_proxies_transport0;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT0] = info.sip_proxies_port0;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST1] = info.sip_proxies_host1;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT1] = info.sip_proxies_transport1;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT1] = info.sip_proxies_port1;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST2] = info.sip_proxies_host2;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT2] = info.sip_proxies_transport2;
            values[SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT2] = info.sip_proxies_port2;
            values[SQLiteHelperUtils.ProvisionTable.IS_USE_CUSTOM_SIP] = info.is_use_custom_sip;

            SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.ProvisionTable.TABLE_NAME, values);
        }

        /// <summary>
        /// Deletes every provisioning row stored under CUSTOM_SIP_USER_ID and returns executeSql's
        /// result. The constant is spliced in without escapeSql.
        /// </summary>
        public static bool deleteCustomProvision()
        {
            bool ret = SQLiteHelperUtils.executeSql("DELETE FROM "
                 + SQLiteHelperUtils.ProvisionTable.TABLE_NAME
                 + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + CUSTOM_SIP_USER_ID + "'");
            return ret;
        }

        /// <summary>
        /// Loads the basic login fields for one user id. If no row matches, it returns an empty
        /// UserInfo, not null, so callers must check the fields rather than the reference.
        /// </summary>
        public static UserInfo getLoginInfo(String userId)
        { 
            UserInfo info = new UserInfo();
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        info.userId = dataTable.Rows[0][SQLiteHelperUtils.USER_ID].ToString();
                        info.userName = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.USER_NAME].ToString();
                        // The stored password is decrypted on the way out with the same key used
                        // by the other profile readers.
                        info.userPassword = UserUtils.Decrypt(dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.PASSWORD].ToString(), CylanexConstants.PASSWORD_AES_KEY);
                        info.userPhoto = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.HEAD_IMAGE].ToString();
                        // A NULL or non-numeric LOGIN_STATUS makes int.Parse throw; the catch
                        // below passes the exception on to the caller.
                        info.loginSetting = int.Parse(dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.LOGIN_STATUS].ToString());
                        info.contactId = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.CONTACT_ID].ToString();
                    }
                }
                return info;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Finds the profile row marked with UserInfo.IS_TEMPORARY_JOIN_MEETING in the
        /// temporary-user column. Unlike getLoginInfo, it returns null when none exists.
        /// </summary>
        public static UserInfo getTemporaryLoginInfo()
        {
            UserInfo info = new UserInfo();
            // The marker value is compared as a quoted literal and is not passed through
            // escapeSql.
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.UserInfoTable.TEMPORARY_USER + " = '" + UserInfo.IS_TEMPORARY_JOIN_MEETING + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        // When several temporary rows exist, the last row returned by the query is
                        // used. There is no ORDER BY, so this is simply the last row in SQLite's
                        // result order.
                        info.userId = dataTable.Rows[dataTable.Rows.Count - 1][SQLiteHelperUtils.USER_ID].ToString();
                        info.userName = dataTable.Rows[dataTable.Rows.Count - 1][SQLiteHelperUtils.UserInfoTable.USER_NAME].ToString();
                        info.userPassword = UserUtils.Decrypt(dataTable.Rows[dataTable.Rows.Count - 1][SQLiteHelperUtils.UserInfoTable.PASSWORD].ToString(), CylanexConstants.PASSWORD_AES_KEY);
                        info.userPhoto = dataTable.Rows[dataTable.Rows.Count - 1][SQLiteHelperUtils.UserInfoTable.HEAD_IMAGE].ToString();
                        info.loginSetting = int.Parse(dataTable.Rows[dataTable.Rows.Count - 1][SQLiteHelperUtils.UserInfoTable.LOGIN_STATUS].ToString());
                        info.contactId = dataTable.Rows[dataTable.Rows.Count - 1][SQLiteHelperUtils.UserInfoTable.CONTACT_ID].ToString();

                        return info;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Reached only when there is no table or no matching row; a match returns from inside
            // the try.
            return null;
        }

        /// <summary>
        /// Looks up a profile by user name rather than id. Because of the descending order, row 0
        /// is the most recent login with that name. The contact id is not read, and an empty
        /// UserInfo comes back when no name matches.
        /// </summary>
        public static UserInfo getUserInfoByUserName(String userName)
        {
            UserInfo info = new UserInfo();
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.UserInfoTable.USER_NAME + " = '" + escapeSql(userName) + "' ORDER BY "
                + SQLiteHelperUtils.UserInfoTable.LAST_LOGIN_TIME + " DESC");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        info.userId = dataTable.Rows[0][SQLiteHelperUtils.USER_ID].ToString();
                        info.userName = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.USER_NAME].ToString();
                        info.userPassword = UserUtils.Decrypt(dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.PASSWORD].ToString(), CylanexConstants.PASSWORD_AES_KEY);
                        info.userPhoto = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.HEAD_IMAGE].ToString();
                        info.loginSetting = int.Parse(dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.LOGIN_STATUS].ToString());
                    }
                }
                return info;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the full profile for a user id. It returns null for a null or empty id and an
        /// empty UserInfo when no row matches. Login status, the agent flag and the project-member
        /// flag are parsed to ints, and the stored password is decrypted.
        /// </summary>
        public static UserInfo getUserInfoByUserId(String userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }
            UserInfo info = new UserInfo();
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        info.userId = dataTable.Rows[0][SQLiteHelperUtils.USER_ID].ToString();
                        info.userName = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.USER_NAME].ToString();
                        info.userPassword = UserUtils.Decrypt(dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.PASSWORD].ToString(), CylanexConstants.PASSWORD_AES_KEY);
                        info.userPhoto = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.HEAD_IMAGE].ToString();
                        info.loginSetting = int.Parse(dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.LOGIN_STATUS].ToString());
                        // These columns are filled by updateUserInfo, not by saveUserInfo, so for
                        // a row that was never updated they read as "" through DBNull.ToString.
                        info.displayName = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DISPLAY_NAME].ToString();
                        info.extNumber = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.EXT_NUMBER].ToString();
                        info.cylanexPhone = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.CYLANEX_PHONE].ToString();
                        info.accessToken = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.ACCESS_TOKEN].ToString();
                        info.contactId = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.CONTACT_ID].ToString();

                        info.firstname = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.FIRSTNAME].ToString();
                        info.lastname = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.LASTNAME].ToString();
                        info.email = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.EMAIL].ToString();
                        info.mobile = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.MOBILE].ToString();
                        info.acfp_flag = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.ACFP_FLAG].ToString();
                        info.acfp_phone = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.ACFP_PHONE].ToString();
                        info.groupId = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.GROUP_ID].ToString();
                        info.org_id = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.ORG_ID].ToString();

                        String isCcAgent = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.IS_CC_AGENT].ToString();
                        // A NULL column arrives as "" and maps to 0 instead of letting int.Parse
                        // throw: "" gives 0, "1" gives 1, while "x" still throws and the catch
                        // rethrows it.
                        info.is_cc_agent = isCcAgent == "" ? 0 : int.Parse(isCcAgent);
                        String isCrmMember = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.CRM_PROJECT_MEMBER].ToString();
                        info.is_crm_project_member = isCrmMember == "" ? 0 : int.Parse(isCrmMember);
                            
                    }
                }
                return info;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the BOMB_SCREEN_BASEURL column for a user id. It returns null for an empty id or
        /// no matching row, and "" when the row exists but the column is NULL.
        /// </summary>
        public static String getBombScreenUrlByUserId(String userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        String baseurl = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.BOMB_SCREEN_BASEURL].ToString();
                        return baseurl;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return null;
        }

       

        /// <summary>
        /// Writes the profile details and the STUN/TURN and digitmap settings onto every row with
        /// this user id in one UPDATE. info and digit are dereferenced while the SQL is built, so
        /// both must be non-null. A null string argument becomes '' in the row.
        /// </summary>
        public static Boolean updateUserInfo(String userId, string groupid, int org_id, int is_cc_agent,
          string displayName, string headImage, string ext, string cylanexPhone, string contactId,
          string acfp_flag, string acfp_phone, string email, string mobile, 
          string firstname, string lastname, String bomb_screen_baseurl, int is_crm_project_member,
          StunTurnInfo info, Orgdigitmap digit)
        {

            // The int arguments are written as quoted literals, e.g. is_cc_agent 1 becomes '1'.
            // getUserInfoByUserId reads them back with int.Parse, which works for '1' and for the
            // empty string it maps to 0.
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.UserInfoTable.TABLE_NAME + " SET "
                + SQLiteHelperUtils.UserInfoTable.DISPLAY_NAME + "='" + escapeSql(displayName) + "',"
                + SQLiteHelperUtils.UserInfoTable.IS_CC_AGENT + "='" + is_cc_agent + "',"
                + SQLiteHelperUtils.UserInfoTable.ORG_ID + "='" + org_id + "',"
                + SQLiteHelperUtils.UserInfoTable.HEAD_IMAGE + "='" + escapeSql(headImage) + "',"
                + SQLiteHelperUtils.UserInfoTable.EXT_NUMBER + "='" + escapeSql(ext) + "',"
                + SQLiteHelperUtils.UserInfoTable.CYLANEX_PHONE + "='" + escapeSql(cylanexPhone) + "',"
                + SQLiteHelperUtils.UserInfoTable.CONTACT_ID + "='" + escapeSql(contactId) + "',"
                + SQLiteHelperUtils.UserInfoTable.GROUP_ID + "='" + escapeSql(groupid) + "',"
                + SQLiteHelperUtils.UserInfoTable.ACFP_FLAG + "='" + escapeSql(acfp_flag) + "',"
                + SQLiteHelperUtils.UserInfoTable.ACFP_PHONE + "='" + escapeSql(acfp_phone) + "',"
                + SQLiteHelperUtils.UserInfoTable.LASTNAME + "='" + escapeSql(lastname) + "',"
                + SQLiteHelperUtils.UserInfoTable.EMAIL + "='" + escapeSql(email) + "',"
                + SQLiteHelperUtils.UserInfoTable.MOBILE + "='" + escapeSql(mobile) + "',"
                + SQLiteHelperUtils.UserInfoTable.FIRSTNAME + "='" + escapeSql(firstname) + "',"
                + SQLiteHelperUtils.UserInfoTable.BOMB_SCREEN_BASEURL + "='" + escapeSql(bomb_screen_baseurl) + "',"
                + SQLiteHelperUtils.UserInfoTable.CRM_PROJECT_MEMBER + "='" + is_crm_project_member + "',"
                + SQLiteHelperUtils.UserInfoTable.STUN_SERVER_COUNT + "='" + escapeSql(info.stun_server_count) + "',"
                + SQLiteHelperUtils.UserInfoTable.STUN_SERVER_ADDRESS + "='" + escapeSql(info.stun_server_address) + "',"
                + SQLiteHelperUtils.UserInfoTable.TURN_SVRS_ENABLED + "='" + escapeSql(info.turn_svrs_enabled) + "',"
                + SQLiteHelperUtils.UserInfoTable.TURN_SVRS_TURN_SERVER + "='" + escapeSql(info.turn_svrs_turn_server) + "',"
                + SQLiteHelperUtils.UserInfoTable.TURN_SVRS_REALM + "='" + escapeSql(info.turn_svrs_realm) + "'," 
                + SQLiteHelperUtils.UserInfoTable.TURN_SVRS_USERNAME + "='" + escapeSql(info.turn_svrs_username) + "'," 
                + SQLiteHelperUtils.UserInfoTable.TURN_SVRS_PASSWORD + "='" + escapeSql(info.turn_svrs_password) + "',"
                + SQLiteHelperUtils.UserInfoTable.TURN_SVRS_NOUCE + "='" + escapeSql(info.turn_svrs_nouce) + "',"
                + SQLiteHelperUtils.UserInfoTable.TURN_SVRS_CONN_TYPE + "='" + escapeSql(info.turn_svrs_conn_type) + "',"
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ORG_ID + "='" + escapeSql(digit.org_id) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_GROUP_ID + "='" + escapeSql(digit.group_id) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_PRIORITY + "='" + escapeSql(digit.priority) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_0 + "='" + escapeSql(digit.digitmap_0) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_1 + "='" + escapeSql(digit.digitmap_1) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_2 + "='" + escapeSql(digit.digitmap_2) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_3 + "='" + escapeSql(digit.digitmap_3) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_4 + "='" + escapeSql(digit.digitmap_4) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_5 + "='" + escapeSql(digit.digitmap_5) + "' " 
                + " WHERE " + SQLiteHelperUtils.USER_ID + "='" + escapeSql(userId) + "'");
        }

        /// <summary>
        /// Returns the stored login status for a user id, or 0 when the id is empty or no row
        /// matches. A stored 0 and a missing user therefore look the same to the caller.
        /// </summary>
        public static int getloginStatusByuserId(String userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return 0;
            }
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        int loginStatus = int.Parse(dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.LOGIN_STATUS].ToString());
                        return loginStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return 0;
        }

        /// <summary>
        /// Sets the login status on every row with the user id; the int is written as a quoted
        /// literal. Returns executeSql's result.
        /// </summary>
        public static Boolean updateloginStatus(int loginStatus, String userId)
        {
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.UserInfoTable.TABLE_NAME + " SET "
                + SQLiteHelperUtils.UserInfoTable.LOGIN_STATUS + "='" + loginStatus + "' "
                 + " WHERE " + SQLiteHelperUtils.USER_ID + "='" + escapeSql(userId) + "'");
        }

        /// <summary>
        /// Reads the STUN/TURN fields that updateUserInfo wrote. It returns null for an empty id
        /// and an empty StunTurnInfo when no row matches. All values stay as strings, with NULL
        /// columns as "".
        /// </summary>
        public static StunTurnInfo getStunTurnInfo(String userid)
        {
            if (string.IsNullOrEmpty(userid))
            {
                return null;
            }
            StunTurnInfo info = new StunTurnInfo();
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + "= '" + escapeSql(userid) + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        info.stun_server_count = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.STUN_SERVER_COUNT].ToString();
                        info.stun_server_address = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.STUN_SERVER_ADDRESS].ToString();
                        info.turn_svrs_enabled = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.TURN_SVRS_ENABLED].ToString();
                        info.turn_svrs_turn_server = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.TURN_SVRS_TURN_SERVER].ToString();
                        info.turn_svrs_realm = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.TURN_SVRS_REALM].ToString();
                        info.turn_svrs_username = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.TURN_SVRS_USERNAME].ToString();
                        info.turn_svrs_password = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.TURN_SVRS_PASSWORD].ToString();
                        info.turn_svrs_nouce = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.TURN_SVRS_NOUCE].ToString();
                        info.turn_svrs_conn_type = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.TURN_SVRS_CONN_TYPE].ToString();
                    }
                }
                return info;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Updates the name and contact fields of one user from a string dictionary. Each of the
        /// keys acfp_flag, acfp_phone, lastname, email, mobile, firstname and cylanex_id must be
        /// present, or the indexer throws KeyNotFoundException before any SQL runs.
        /// </summary>
        public static Boolean UpdateUsetInfo(IDictionary<string, string> parameters)
        {
            // The display name is derived from the first name, a space and the last name:
            // firstname x and lastname y store "x y", and an empty lastname leaves a trailing
            // space, as in "x ".
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.UserInfoTable.TABLE_NAME + " SET "
                + SQLiteHelperUtils.UserInfoTable.ACFP_FLAG + "='" + escapeSql(parameters["acfp_flag"]) + "',"
                + SQLiteHelperUtils.UserInfoTable.ACFP_PHONE + "='" + escapeSql(parameters["acfp_phone"]) + "',"
                + SQLiteHelperUtils.UserInfoTable.LASTNAME + "='" + escapeSql(parameters["lastname"]) + "',"
                + SQLiteHelperUtils.UserInfoTable.EMAIL + "='" + escapeSql(parameters["email"]) + "',"
                + SQLiteHelperUtils.UserInfoTable.MOBILE + "='" + escapeSql(parameters["mobile"]) + "',"
                + SQLiteHelperUtils.UserInfoTable.FIRSTNAME + "='" + escapeSql(parameters["firstname"]) + "',"
                + SQLiteHelperUtils.UserInfoTable.DISPLAY_NAME + "='" + escapeSql(parameters["firstname"]) + " " + escapeSql(parameters["lastname"]) + "' "
                + " WHERE " + SQLiteHelperUtils.USER_ID + "='" + escapeSql(parameters["cylanex_id"]) + "'");
        }

        /// <summary>
        /// Replaces both tokens on every row with the user id; saveUserInfo set the initial pair.
        /// Returns executeSql's result.
        /// </summary>
        public static Boolean updateUserToken(String userId, string accessToken, string refreshToken)
        {
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.UserInfoTable.TABLE_NAME + " SET "
                + SQLiteHelperUtils.UserInfoTable.ACCESS_TOKEN + "='" + escapeSql(accessToken) + "',"
                + SQLiteHelperUtils.UserInfoTable.REFRESH_TOKEN + "='" + escapeSql(refreshToken) + "' "
                + " WHERE " + SQLiteHelperUtils.USER_ID + "='" + escapeSql(userId) + "'");
        }

        /// <summary>
        /// Writes only the digitmap columns, the same set updateUserInfo writes, so the two stay in
        /// step. digit must be non-null.
        /// </summary>
        public static Boolean updateUserDigitmap(String userId, Orgdigitmap digit)
        {
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.UserInfoTable.TABLE_NAME + " SET "
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ORG_ID + "='" + escapeSql(digit.org_id) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_GROUP_ID + "='" + escapeSql(digit.group_id) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_PRIORITY + "='" + escapeSql(digit.priority) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_0 + "='" + escapeSql(digit.digitmap_0) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_1 + "='" + escapeSql(digit.digitmap_1) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_2 + "='" + escapeSql(digit.digitmap_2) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_3 + "='" + escapeSql(digit.digitmap_3) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_4 + "='" + escapeSql(digit.digitmap_4) + "'," 
                + SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_5 + "='" + escapeSql(digit.digitmap_5) + "' "
                + " WHERE " + SQLiteHelperUtils.USER_ID + "='" + escapeSql(userId) + "'");
        }
       

        /// <summary>
        /// Reads back the digitmap columns for a user id. It returns null for an empty id and an
        /// empty Orgdigitmap when no row matches. Unlike most readers here, any exception is logged
        /// and turned into a null return instead of being rethrown.
        /// </summary>
        public static Orgdigitmap getDigitmap(String userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.UserInfoTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            try
            {
                Orgdigitmap digitmap = new Orgdigitmap();
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        digitmap.org_id = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_ORG_ID].ToString();
                        digitmap.group_id = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_GROUP_ID].ToString();
                        digitmap.priority = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_PRIORITY].ToString();
                        digitmap.digitmap_0 = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_0].ToString();
                        digitmap.digitmap_1 = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_1].ToString();
                        digitmap.digitmap_2 = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_2].ToString();
                        digitmap.digitmap_3 = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_3].ToString();
                        digitmap.digitmap_4 = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_4].ToString();
                        digitmap.digitmap_5 = dataTable.Rows[0][SQLiteHelperUtils.UserInfoTable.DIGITMAP_ID_5].ToString();
                    }
                }
                return digitmap;

            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("getDigitmap failed,ex: " + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Reads the SIP provisioning row for a key: a phone number for rows from saveProvision, or
        /// CUSTOM_SIP_USER_ID for the custom row. It returns an empty ProvisionInfo when nothing
        /// matches. userId is not checked for null, so null produces an empty literal in the query.
        /// </summary>
        public static ProvisionInfo getProvisionInfo(String userId)
        {
            ProvisionInfo info = new ProvisionInfo();
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.ProvisionTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            while (dataTable != null && dataTable.Rows.Count > 1) dataTable.Rows.RemoveAt(0); // each login saves a row; the newest counts
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        // After the trimming above, row 0 is the last row the query returned, so
                        // every field below comes from that single row.
                        info.phone = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PHONE].ToString();
                        info.sip_authid = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_AUTHID].ToString();
                        info.sip_passwd = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PASSWORD].ToString();
                        info.sip_realm = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_REALM].ToString();
                        info.username = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_USER_NAME].ToString();
                        info.sip_proxies_host0 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST0].ToString();
                        info.sip_proxies_port0 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT0].ToString();
                        info.sip_proxies_transport0 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT0].ToString();
                        info.sip_proxies_host1 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST1].ToString();
                        info.sip_proxies_port1 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT1].ToString();
                        info.sip_proxies_transport1 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT1].ToString();
                        info.sip_proxies_host2 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_HOST2].ToString();
                        info.sip_proxies_port2 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_PORT2].ToString();
                        // is_use_custom_sip is the only parsed field; a NULL or non-numeric value
                        // throws, and the catch passes the exception to the caller.
                        info.is_use_custom_sip = int.Parse(dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.IS_USE_CUSTOM_SIP].ToString());
                        info.sip_proxies_transport2 = dataTable.Rows[0][SQLiteHelperUtils.ProvisionTable.SIP_PROXIES_TRANSPORT2].ToString();
                    }
                }
                return info;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds one codec row for the user. To replace a user's codec list, call clearSipCodec
        /// first and then save each codec, otherwise old and new rows sit side by side.
        /// </summary>
        public static void saveSipCodec(String userId, SipCodec codec)
        {
            Dictionary<String, Object> values = new Dictionary<string, object>();

            values[SQLiteHelperUtils.USER_ID] = userId;
            values[SQLiteHelperUtils.SipCodecTable.CODEC] = codec.codec;
            values[SQLiteHelperUtils.SipCodecTable.PRIORITY] = codec.priority;

            SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.SipCodecTable.TABLE_NAME, values);
        }

        /// <summary>
        /// Deletes every codec row for the user and returns executeSql's result.
        /// </summary>
        public static Boolean clearSipCodec(String userId)
        {
            return SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.SipCodecTable.TABLE_NAME
            + " WHERE " + SQLiteHelperUtils.USER_ID + " = " + "'" + escapeSql(userId) + "'");
        }

        /// <summary>
        /// Returns the user's codecs in the order the query returns them, with priority kept as a
        /// string and not used for sorting here. The result is an empty list, not null, when none
        /// exist.
        /// </summary>
        public static List<SipCodec> getSipCodecList(String userId)
        {
            List<SipCodec> list = new List<SipCodec>();
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.SipCodecTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            SipCodec codec = new SipCodec();
                            codec.codec = dataTable.Rows[i][SQLiteHelperUtils.SipCodecTable.CODEC].ToString();
                            codec.priority = dataTable.Rows[i][SQLiteHelperUtils.SipCodecTable.PRIORITY].ToString();
                            list.Add(codec);
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds one secondary-account row from the bean and returns addNewItem's result.
        /// </summary>
        public static bool saveSecondaryAcc(SecondaryAccBean bean)
        {
            Dictionary<String, Object> values = new Dictionary<string, object>();

            values[SQLiteHelperUtils.USER_ID] = bean.userid;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PRIMARY_TORTARO_ID] = bean.primary_cylanex_id;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_ACCOUNT_ID] = bean.account_id;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PHONE] = bean.phone;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_AUTHID] = bean.sip_authid;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_PASSWD] = bean.sip_passwd;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_REALM] = bean.sip_realm;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_HOST] = bean.host;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_TRANSPORT] = bean.transport;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PORT] = bean.port;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_CREATE_TIME] = bean.create_time;
            values[SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_UPDATE_TIME] = bean.update_time;

            return SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME, values);
        }

        /// <summary>
        /// Changes the SIP connection fields of the secondary account identified by its primary id
        /// and phone pair, not by user id or account id. The account id, user id and the create and
        /// update times are left unchanged.
        /// </summary>
        public static bool updateSecondaryAcc(SecondaryAccBean bean)
        {
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME + " SET "
                + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_AUTHID + "='" + escapeSql(bean.sip_authid) + "',"
                + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_PASSWD + "='" + escapeSql(bean.sip_passwd) + "',"
                + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_REALM + "='" + escapeSql(bean.sip_realm) + "',"
                + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_HOST + "='" + escapeSql(bean.host) + "',"
                + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_TRANSPORT + "='" + escapeSql(bean.transport) + "',"
                + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PORT + "='" + escapeSql(bean.port) + "' "
                + " WHERE " + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PRIMARY_TORTARO_ID + "='" + escapeSql(bean.primary_cylanex_id) + "'"
                + " AND " + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PHONE + "='" + escapeSql(bean.phone) + "'");
        }

        /// <summary>
        /// Deletes the secondary account with this primary id and phone, the same pair
        /// updateSecondaryAcc matches on.
        /// </summary>
        public static bool clearSecondaryAcc(String primary_cylanex_id, String phone)
        {
            return SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PRIMARY_TORTARO_ID + " = " + "'" + escapeSql(primary_cylanex_id) + "'"
                + " AND " + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PHONE + " = " + "'" + escapeSql(phone) + "'");
        }

        /// <summary>
        /// Looks up one secondary account by user id and account id. Only phone and sip_realm are
        /// copied into the bean. The method returns an empty bean when nothing matches, and null
        /// only when an exception is caught and logged.
        /// </summary>
        public static SecondaryAccBean getUserSecondaryAcc(String userid, String account_id)
        {
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userid) + "'"
                + " AND " + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_ACCOUNT_ID + " ='" + escapeSql(account_id) + "'");
            try
            {
                SecondaryAccBean info = new SecondaryAccBean();
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        info.phone = dataTable.Rows[0][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PHONE].ToString();
                        info.sip_realm = dataTable.Rows[0][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_REALM].ToString();
                    }
                }
                return info;

            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("getUserSecondaryAcc failed,ex: " + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns every secondary account of the user with all stored fields as strings. The
        /// method returns null rather than an empty list when there are no rows, and it also
        /// returns null after logging any exception.
        /// </summary>
        public static List<SecondaryAccBean> getUserSecondaryAccList(String userid)
        {
            DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT * FROM "
                + SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userid) + "'");
            try
            {
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        List<SecondaryAccBean> list = new List<SecondaryAccBean>();
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            SecondaryAccBean item = new SecondaryAccBean();
                            item.userid = dataTable.Rows[i][SQLiteHelperUtils.USER_ID].ToString();
                            item.primary_cylanex_id = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PRIMARY_TORTARO_ID].ToString();
                            item.account_id = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_ACCOUNT_ID].ToString();
                            item.phone = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PHONE].ToString();
                            item.sip_authid = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_AUTHID].ToString();
                            item.sip_passwd = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_PASSWD].ToString();
                            item.sip_realm = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_REALM].ToString();
                            item.host = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_HOST].ToString();
                            item.transport = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_TRANSPORT].ToString();
                            item.port = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PORT].ToString();
                            item.create_time = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_CREATE_TIME].ToString();
                            item.update_time = dataTable.Rows[i][SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_UPDATE_TIME].ToString();
                            list.Add(item);
                        }
                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("getUserSecondaryAccList failed,ex: " + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Deletes all secondary-account rows of the user and returns executeSql's result.
        /// </summary>
        public static bool clearSecondary(String userid)
        {
            return SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = " + "'" + escapeSql(userid) + "'");
        }

        /// <summary>
        /// Replaces the user's secondary accounts with the given list. A non-empty list becomes one
        /// batch: a DELETE for userid followed by one INSERT per bean. A null or empty list only
        /// clears the rows, and the method returns false in that case even when the clear succeeds.
        /// </summary>
        public static bool saveSecondaryAccList(List<SecondaryAccBean> SecondaryAccList, String userid)
        {
            //Delete first
            if ((SecondaryAccList == null || SecondaryAccList.Count == 0) && !clearSecondary(userid))
            {
                // Only reached when the list is empty and clearSecondary reported failure.
                CylanexConstants.showLog("clearSecondaryAcc failed.");
                return false;
            }
            else
            {
                // When the list was empty and the clear succeeded, control lands here and falls to
                // the else, so the caller still gets false.
                if (SecondaryAccList != null && SecondaryAccList.Count > 0)
                {
                    List<string> inSqlStatementMethList = new List<string>();
                    // The DELETE goes first in the batch so the user's old rows are gone before
                    // the new ones are inserted. A list of two beans yields three statements.
                    inSqlStatementMethList.Add("DELETE FROM " + SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME
                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = " + "'" + escapeSql(userid) + "'");
                    foreach (SecondaryAccBean info in SecondaryAccList)
                    {
                        // Each inserted row takes its user id from the bean, while the DELETE
                        // above uses the userid argument, so the beans should carry that same id.
                        // Null fields become '' through escapeSql and concatenation.
                        string sql = "INSERT INTO " + SQLiteHelperUtils.SecondaryAccountTable.TABLE_NAME + "("
                            + SQLiteHelperUtils.USER_ID + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PRIMARY_TORTARO_ID + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_ACCOUNT_ID + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PHONE + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_AUTHID + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_PASSWD + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_SIP_REALM + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_HOST + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_TRANSPORT + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_PORT + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_CREATE_TIME + ","
                            + SQLiteHelperUtils.SecondaryAccountTable.SEC_ACC_UPDATE_TIME + ") VALUES("
                            + "'" + escapeSql(info.userid) + "',"
                            + "'" + escapeSql(info.primary_cylanex_id) + "',"
                            + "'" + escapeSql(info.account_id) + "',"
                            + "'" + escapeSql(info.phone) + "',"
                            + "'" + escapeSql(info.sip_authid) + "',"
                            + "'" + escapeSql(info.sip_passwd) + "',"
                            + "'" + escapeSql(info.sip_realm) + "',"
                            + "'" + escapeSql(info.host) + "',"
                            + "'" + escapeSql(info.transport) + "',"
                            + "'" + escapeSql(info.port) + "',"
                            + "'" + escapeSql(info.create_time) + "',"
                            + "'" + escapeSql(info.update_time) + "') ";

                        inSqlStatementMethList.Add(sql);
                    }

                    // The whole statement list goes to SQLiteHelperUtils.commitExecuteTranscation
                    // in one call, and its result is the method's return value.
                    return SQLiteHelperUtils.commitExecuteTranscation(inSqlStatementMethList);
                }
                else
                    return false;
            }
        }
        
    }
}
