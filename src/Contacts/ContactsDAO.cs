/*
 * Keeps a local SQLite copy of a company contact directory and answers lookups against it.
 * saveCompanyUserList replaces one owner's data in three tables: contacts (users, groups and
 * devices side by side), per-contact info entries such as phone or email, and contact-to-group
 * links. It first deletes the old rows through clearCompanyUser and then inserts the new ones in
 * one batch. The read methods build SQL text filtered by the same owner id and map result rows
 * onto CompanyUser, companygroup, companyContactslist or MemberInfoView objects, while the update
 * methods change status, agent state or edited fields in place. Group membership lookups read the
 * link table first and then resolve each id with getEasyCompanyUserByContactId. Most readers turn
 * a missing row or a parse failure into null, false or -1 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using EvsaNia.Meeting;
using EvsaNia.SqliteHelpers;
using EvsaNia.Utils;

namespace EvsaNia.Contacts
{
    /// <summary>
    /// All members are static. Each row in the three tables carries its owner's id in the USER_ID
    /// column, so the contact lists of different owners can share one database, and every statement
    /// here either filters on that column or stamps it.
    /// </summary>
    class ContactsDAO
    {
        /**
         * 转义SQL字符串中的单引号
         */
        private static string escapeSql(object value)
        {
            // Returns "" for null and otherwise doubles each single quote, so it's becomes it''s
            // and stays inside the surrounding '...' literal; every other character, including the
            // LIKE wildcards % and _, passes through unchanged.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /**
         * 保存通讯录列表
         */
        public static bool saveCompanyUserList(string userId, List<CompanyUser> userList, List<CompanyConnection> connectionList, string server)
        {
            // 清空本地列表
            if (!clearCompanyUser(userId))
            {
                // The owner's old rows are deleted first so the inserts below never duplicate
                // them. If any of the three deletes reports failure, nothing is inserted and the
                // method returns false.
                CylanexConstants.showLog("saveCompanyUserList failed, clear failed.");
                return false;
            }

            // Statements are only collected here and run together by commitExecuteTranscation at
            // the end, in this order: contact rows, then info rows, then group links.
            List<string> sqlList = new List<string>();

            // Info entries are gathered from every user while the contact rows are built, and they
            // are inserted only after all contact rows. Each entry keeps its own contact_id rather
            // than taking the id of the user it came from.
            List<CompanyUserInfo> CompanyUserInfoList = new List<CompanyUserInfo>();

            // 保存列表
            foreach (CompanyUser user in userList)
            {
                // Null entries in userList are skipped, but userList and connectionList
                // themselves, and the entries of connectionList, are dereferenced without a check,
                // so they must not be null.
                if(user == null)
                {
                    continue;
                }

                if(user.contact_info_list != null && user.contact_info_list.Count > 0)
                {
                    foreach (CompanyUserInfo contact in user.contact_info_list )
                    {
                        CompanyUserInfoList.Add(contact);
                    }
                }

                // The sort key starts empty and stays empty if convertToSortkey throws. The
                // failure is only logged, so the contact is still saved, and its empty key places
                // it before keyed contacts wherever the readers sort by sort key ascending.
                string sortKey="";
                try
                {
                    sortKey =EcanConvertToCh.convertToSortkey(user.display_name);
                } catch (Exception) {
    			LogUtils.error("ContactsDAO", "convert to sort key failed.");
                }
               

                //在线，通话  在线，响铃 在线，进线 在线占线  在线 在线离线 
                if(user.agent_status==1 && user.call_status==2)
                {
                    // Agent status is rewritten before storing, based on the pair of agent and
                    // call status. Agent 1 with call 2 or 3 becomes 2, agent 1 with call 1 stays
                    // 1, agent 2 becomes 3, agent 3 becomes 4, and any other combination is stored
                    // unchanged. Because this is an else-if chain tested on the original value, an
                    // input of 2 ends at 3 and is not moved on to 4.
                    user.agent_status=2;
                }else if(user.agent_status==1 && user.call_status==3)
                {
                    user.agent_status=2;
                }else if(user.agent_status==1 && user.call_status==1)
                {
                    user.agent_status=1;
                }else if(user.agent_status==2)
                {
                    // The new value is assigned onto the user object itself, so after this call
                    // the caller's list also holds the remapped agent status, not the value it
                    // passed in.
                    user.agent_status=3;
                }else if(user.agent_status==3)
                {
                    user.agent_status=4;
                }
                 

                // A non-empty head image path is stored with the server prefix in front, so
                // readers such as getHeadImageByUserId get server plus path back. An empty path
                // stays empty rather than becoming the bare server string.
                String head_image = string.IsNullOrEmpty(user.head_image) ? "" : server + user.head_image; 
                // The column list and the VALUES list must stay in the same order, with 25 entries
                // on each side, so adding or moving a column means changing both together. The
                // trailing numbers run 1 to 25 on the columns and 0 to 24 on the values, so value
                // n pairs with column n+1.
                string sql = "INSERT INTO " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + "("
                        + SQLiteHelperUtils.USER_ID + ","// 1
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + ","// 2
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + ","// 3
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_PARENT_ID + ","// 4
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_ID + ","// 5
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + ","// 6
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME + ","// 7
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_FIRST_NAME + ","// 8
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_LAST_NAME + ","// 9
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TITLE + ","// 10
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DEPARTMENT + ","// 11
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + ","// 12
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DESCRIPTION + ","// 13
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_EXT + ","// 14
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_PHONE + ","// 15
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + ","// 16
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_DEV_STATUS + ","// 17
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_DEV_NAME + ","// 18
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + ","// 19
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_ADMING_ID+ ","// 20
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS + ","// 21
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CALL_STATUS + ","// 22
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_QUEUN_ID + ","// 23
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_QUEUN_NAME + ","// 24
                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_SORT_KEY + ")"// 25
                        + " VALUES('" + escapeSql(userId) + "'"// 0
                        + ",'" + user.contact_type + "'"// 1
                        + ",'" + user.contact_id + "'"// 2
                        + ",'" + user.parent_id + "'"// 3
                        + ",'" + user.group_id + "'"// 4
                        + ",'" + (string.IsNullOrEmpty(user.contact_user_id) ? "" : escapeSql(user.contact_user_id)) + "'"// 5
                        + ",'" + (string.IsNullOrEmpty(user.display_name) ? "" : escapeSql(user.display_name)) + "'"//6
                        + ",'" + (string.IsNullOrEmpty(user.first_name) ? "" : escapeSql(user.first_name)) + "'"// 7
                        + ",'" + (string.IsNullOrEmpty(user.last_name) ? "" : escapeSql(user.last_name)) + "'"// 8
                        + ",'" + (string.IsNullOrEmpty(user.title) ? "" : escapeSql(user.title)) + "'"// 9
                        + ",'" + (string.IsNullOrEmpty(user.department) ? "" : escapeSql(user.department)) + "'"// 10
                        + ",'" + escapeSql(head_image) + "'"// 11
                        + ",'" + (string.IsNullOrEmpty(user.description) ? "" : escapeSql(user.description)) + "'"// 12
                        + ",'" + (string.IsNullOrEmpty(user.group_ext) ? "" : escapeSql(user.group_ext)) + "'"// 13
                        + ",'" + (string.IsNullOrEmpty(user.group_phone) ? "" : escapeSql(user.group_phone)) + "'"// 14
                        + ",'" + (string.IsNullOrEmpty(user.ext) ? "" : escapeSql(user.ext)) + "'"// 15
                        + ",'" + user.device_status + "'"// 16
                        + ",'" + (string.IsNullOrEmpty(user.device_name) ? "" : escapeSql(user.device_name)) + "'"// 17
                        + ",'" + user.status + "'"// 18
                        + ",'" + user.admin_id + "'"// 19
                        + ",'" + user.agent_status + "'"// 20
                        + ",'" + user.call_status + "'"// 21
                        + ",'" + escapeSql(user.queue_id) + "'"// 22
                        + ",'" + escapeSql(user.queue_name) + "'"// 23
                        + ",'" + escapeSql(sortKey) + "')" ;//24

                    sqlList.Add(sql);
            }

            foreach (CompanyUserInfo info in CompanyUserInfoList)
            {
                    // Each info row is written with its own contact_type, label and content, all
                    // passed through escapeSql. A null label or content is therefore stored as an
                    // empty string, and a user with no info entries adds no rows here.
                    string sql = "INSERT INTO " + SQLiteHelperUtils.CompanyUserInfoTable.TABLE_NAME + "("
                               + SQLiteHelperUtils.USER_ID + ","
                               + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_ID + ","
                               + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TYPE + ","
                               + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_LABEL + ","
                               + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TEXT + ")"
                               + " VALUES ('" + escapeSql(userId) + "','" + escapeSql(info.contact_id) + "','"
                               + escapeSql(info.contact_type) + "','" + escapeSql(info.label) + "','" + escapeSql(info.content) + "')";
                    
                    sqlList.Add(sql);
            }

            // 保存连线信息
            foreach (CompanyConnection connection in connectionList)
            {
                    // Each link row pairs a contact id with a group id. getCompanyGroupUserList
                    // reads these rows by group id, and getCompanyUserGroupList reads them by
                    // contact id.
                    string sql = "INSERT INTO " + SQLiteHelperUtils.CompanyGroupUserTable.TABLE_NAME + "("
                                + SQLiteHelperUtils.USER_ID + ","
                                + SQLiteHelperUtils.CompanyGroupUserTable.COMPANY_CONTACT_ID + ","
                                + SQLiteHelperUtils.CompanyGroupUserTable.COMPANY_GROUP_ID + ")"
                                + " VALUES ('" + escapeSql(userId) + "','" + escapeSql(connection.contact_id) + "','"
                                + escapeSql(connection.group_id) + "')";
                    
                    sqlList.Add(sql);
            }

            // This single call runs every insert gathered above, and its result is the method's
            // result. The deletes done by clearCompanyUser ran earlier as their own statements.
            return SQLiteHelperUtils.commitExecuteTranscation(sqlList);
        }

        /**
         * 清空通讯录
         */
        public static bool clearCompanyUser(string userId)
        {
            // Three separate deletes, one per table, each limited to the owner's rows.
            bool cleared = SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            // The non-short-circuit &= makes all three deletes run even after one of them fails.
            // The result is true only if every delete reported success.
            cleared &= SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.CompanyUserInfoTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            cleared &= SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.CompanyGroupUserTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            return cleared;
        }

        /// <summary>
        /// The COLLECTION_TYPE_* values choose the contact_type filter in getContactsDataTable.
        /// USER, GROUP and DEVICE map to the table's TYPE_* values, while ALL, or any value not
        /// listed, adds no type filter.
        /// </summary>
        public static readonly int COLLECTION_TYPE_ALL = 0;

        public static readonly int COLLECTION_TYPE_USER = 1;

        public static readonly int COLLECTION_TYPE_GROUP = 2;

        public static readonly int COLLECTION_TYPE_DEVICE = 3;

        /// <summary>
        /// The COLLECTION_STATUS_* values choose a contact-status filter. ONLINE accepts the
        /// mobile, hard-phone and all-online statuses; MOBILE_ONLINE accepts mobile or all-online;
        /// PHONE_ONLINE accepts hard-phone or all-online. ALL, or any other value, adds no filter.
        /// </summary>
        public static readonly int COLLECTION_STATUS_ALL = 0;

        public static readonly int COLLECTION_STATUS_ONLINE = 1;

        public static readonly int COLLECTION_STATUS_MOBILE_ONLINE = 2;

        public static readonly int COLLECTION_STATUS_PHONE_ONLINE = 3;

        /**
         * 读取通讯录列表
         */
        public static DataTable getContactsDataTable(String userId, int type, int status)
        {
            // A null or empty owner id returns null without touching the database, so callers must
            // handle null separately from an empty table.
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            string strWhereStr = SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'";

            // Example: type COLLECTION_TYPE_USER with status COLLECTION_STATUS_MOBILE_ONLINE
            // builds owner = id AND type = TYPE_USER AND status IN (STATUS_MOBILE_ONLINE,
            // STATUS_ALL_ONLINE).
            if (type == COLLECTION_TYPE_USER)
            {
                strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE
                        + " = '" + SQLiteHelperUtils.CompanyUserTable.TYPE_USER + "'";
            }
            else if (type == COLLECTION_TYPE_GROUP)
            {
                strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE
                        + " = '" + SQLiteHelperUtils.CompanyUserTable.TYPE_GROUP + "'";
            }
            else if (type == COLLECTION_TYPE_DEVICE)
            {
                strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE
                        + " = '" + SQLiteHelperUtils.CompanyUserTable.TYPE_DEVICE + "'";

            }

            // The status filter is skipped for group listings, so a group query returns every
            // group whatever its status value.
            if (type != COLLECTION_TYPE_GROUP)
            {
                if (status == COLLECTION_STATUS_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE + ","
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
                else if (status == COLLECTION_STATUS_MOBILE_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
                else if (status == COLLECTION_STATUS_PHONE_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
            }
            // Rows come back ordered by stored agent status ascending and then by sort key. With
            // the remap in saveCompanyUserList, agent 1 rows come before agent 2, 3 and 4 rows.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CALL_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_QUEUN_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_QUEUN_NAME + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME
                    + " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                    + " WHERE " + strWhereStr + " ORDER BY "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS + " ASC ,"
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS + " ASC ,"
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_SORT_KEY + " ASC ");

            return table;
        }

        /// <summary>
        /// Converts a contact table, such as the one from getContactsDataTable, into companygroup
        /// objects row by row. Nothing here catches exceptions, so a non-numeric or empty type, id
        /// or status aborts the whole conversion with an exception.
        /// </summary>
        public  static List<companygroup>  dataTableTolist(DataTable table)
        {
            List<companygroup> list = new List<companygroup>();

            // A null table and a table with no rows both give an empty list, never null.
            if (table != null && table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    companygroup grouplist = new companygroup();
                    // Columns are looked up by literal names, which must equal the names the query
                    // selected through the SQLiteHelperUtils constants; a mismatch throws when the
                    // column is read.
                    grouplist.contact_type = int.Parse(table.Rows[i]["Company_Contact_Type"].ToString());
                    grouplist.contact_id = int.Parse(table.Rows[i]["Company_Contact_ID"].ToString());
                    grouplist.Status = int.Parse(table.Rows[i]["Company_Contact_Status"].ToString());  
                    grouplist.head_image= table.Rows[i]["Company_Contact_Head_Image"].ToString();
                    grouplist.display_name = table.Rows[i]["Company_Contact_Display_Name"].ToString();

                    list.Add(grouplist);
                }
            }

            return list;
        }

        /**
         * 读取通讯录列表
         */
        public static ObservableCollection<companyContactslist> getContactslistDataTable(String userId, int type, int status,int group_id)
        {
            // A null or empty owner id returns null before any query runs.
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            string strWhereStr = SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'";

                // Unlike getContactsDataTable, this method always restricts results to user-type
                // contacts in the given group, and the type argument only decides whether the
                // status filter below applies. Example: group_id 12 with COLLECTION_STATUS_ALL
                // returns all users in group 12 with no status condition.
                strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE
                        + " = '" + SQLiteHelperUtils.CompanyUserTable.TYPE_USER + "'";
                strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_ID
                        + " = '" + group_id + "'";

            if (type != COLLECTION_TYPE_GROUP)
            {
                if (status == COLLECTION_STATUS_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE + ","
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
                else if (status == COLLECTION_STATUS_MOBILE_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
                else if (status == COLLECTION_STATUS_PHONE_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
            }
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME
                    + " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                    + " WHERE " + strWhereStr + " ORDER BY "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_SORT_KEY + " ASC ");

            // A null table from the helper returns null, while a query with no matches returns an
            // empty collection.
            if (table == null)
                return null;

            // DataView re-sorts the rows by contact status, highest first, and ToTable copies them
            // out in that order. The final list is therefore ordered by status rather than by the
            // SQL sort key.
            DataView dv = table.DefaultView;
            dv.Sort = "Company_Contact_Status Desc";
            DataTable sortedDt = dv.ToTable();

            ObservableCollection<companyContactslist> list = new ObservableCollection<companyContactslist>();

            // With no matching rows the caller gets an empty collection rather than null.
            if (sortedDt == null || sortedDt.Rows.Count <= 0)
            {
                return list;
            }

            // int.Parse on type, id and status throws for empty or non-numeric values, and nothing
            // in this method catches that exception.
            for(int i = 0;i<sortedDt.Rows.Count;i++)
            {
                companyContactslist grouplist = new companyContactslist();
                grouplist.Company_Contact_Type = int.Parse(sortedDt.Rows[i]["Company_Contact_Type"].ToString());
                grouplist.Company_Contact_ID = int.Parse(sortedDt.Rows[i]["Company_Contact_ID"].ToString());
                grouplist.Company_Contact_Status = int.Parse(sortedDt.Rows[i]["Company_Contact_Status"].ToString());
                 grouplist.Company_Contact_User_ID= sortedDt.Rows[i]["Company_Contact_User_ID"].ToString();
                 grouplist.Company_Ext_Number = sortedDt.Rows[i]["Company_Ext_Number"].ToString();
                grouplist.Company_Contact_Head_Image= sortedDt.Rows[i]["Company_Contact_Head_Image"].ToString();
                grouplist.Company_Contact_Display_Name = sortedDt.Rows[i]["Company_Contact_Display_Name"].ToString();

                list.Add(grouplist);
            }

            return list;
        }

        /// <summary>
        /// Uses the same filters as getContactslistDataTable but matches on contact user id instead
        /// of group. After sorting by status descending, only the first row is mapped, so when
        /// several user rows share that id, the one with the highest status is returned.
        /// </summary>
        public static companyContactslist getContactByEasiioid(String userId, int type, int status,string cylanex_id)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            string strWhereStr = SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'";

            strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE
                    + " = '" + SQLiteHelperUtils.CompanyUserTable.TYPE_USER + "'";
            strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID
                                    + " = '" + escapeSql(cylanex_id) + "'";

            if (type != COLLECTION_TYPE_GROUP)
            {
                if (status == COLLECTION_STATUS_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE + ","
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
                else if (status == COLLECTION_STATUS_MOBILE_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
                else if (status == COLLECTION_STATUS_PHONE_ONLINE)
                {
                    strWhereStr = strWhereStr + " AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " IN ("
                            + SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE + "," + SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE + ")";
                }
            }
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME
                    + " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                    + " WHERE " + strWhereStr + " ORDER BY "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_SORT_KEY + " ASC ");

            if (table == null)
                return null;

            DataView dv = table.DefaultView;
            dv.Sort = "Company_Contact_Status Desc";
            DataTable sortedDt = dv.ToTable();

            // No match returns null here, unlike getContactslistDataTable, which returns an empty
            // collection.
            if (sortedDt == null || sortedDt.Rows.Count <= 0)
            {
                return null;
            }

            companyContactslist grouplist = new companyContactslist();
            grouplist.Company_Contact_Type = int.Parse(sortedDt.Rows[0]["Company_Contact_Type"].ToString());
            grouplist.Company_Contact_ID = int.Parse(sortedDt.Rows[0]["Company_Contact_ID"].ToString());
            grouplist.Company_Contact_Status = int.Parse(sortedDt.Rows[0]["Company_Contact_Status"].ToString());
            grouplist.Company_Contact_User_ID = sortedDt.Rows[0]["Company_Contact_User_ID"].ToString();
            grouplist.Company_Ext_Number = sortedDt.Rows[0]["Company_Ext_Number"].ToString();
            grouplist.Company_Contact_Head_Image = sortedDt.Rows[0]["Company_Contact_Head_Image"].ToString();
            grouplist.Company_Contact_Display_Name = sortedDt.Rows[0]["Company_Contact_Display_Name"].ToString();

            return grouplist;
        }
        /**
         * 获取自己
         */
        public static DataTable getMyselfUserTable(String userId)
        {
            // Selects the owner's own contact row, identified as the row whose contact user id
            // equals the owner id. The caller gets the raw table, which is empty when the owner is
            // not in the directory.
            return SQLiteHelperUtils.getDataTable("SELECT " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + "," +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + "," +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + "," +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + "," +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + "," +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + "," +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME +
                    " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " +
                    SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(userId) + "'");
        }

        /**
         * 获取
         */
        public static int getContactStatusByContactId(String userId, int contactId)
        {
            // Returns the stored contact status for one contact id, or -1 when no row matches or
            // the value cannot be parsed.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS +
                    " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " +
                    SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + " = '" + contactId + "'");

            try
            {
                if (table != null && table.Rows.Count > 0)
                {
                    // Only the first matching row is read.
                    return int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS].ToString());
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        public static int getContactStatusByUserId(String userId, string contact_user_id)
        {
            // Works like getContactStatusByContactId but is keyed by contact user id. It returns
            // -1 when there is no row or the status cannot be parsed.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT " +
                     SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS +
                    " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " +
                    SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(contact_user_id) + "'");

            try
            {
                if (table != null && table.Rows.Count > 0)
                {
                    return int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS].ToString());
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /**
         * 是否可用
         */
        public static bool isContactAvailableByCylanexId(String userId, string contact_user_id)
        {
            // A contact counts as available when both the stored agent status and the stored call
            // status equal 1. For rows written by saveCompanyUserList, a stored agent status of 1
            // comes from an input agent status of 1 with a call status other than 2 or 3.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS +
                    "," + SQLiteHelperUtils.CompanyUserTable.COMPANY_CALL_STATUS +
                    " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " +
                    SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(contact_user_id) + "'");

            try
            {
                if (table != null && table.Rows.Count > 0)
                {
                    int agstatus = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS].ToString());
                    int callstatus = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CALL_STATUS].ToString());
                    return (agstatus==1 &&  callstatus==1) ;
                }
                return false;
            }
            catch (Exception)
            {
                // A missing row, unparsable values or any exception all answer false, so false
                // also covers a contact that is not in the directory.
                return false;
            }
        }

        /**
         * 是否可用
         */
        public static bool isContactAvailableByExt(String userId, string ext)
        {
            // Applies the same test as isContactAvailableByCylanexId but matches on extension
            // number. When several rows share an extension, only the first returned row decides.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS +
                    "," + SQLiteHelperUtils.CompanyUserTable.COMPANY_CALL_STATUS +
                    " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " +
                    SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + " = '" + escapeSql(ext) + "'");

            try
            {
                if (table != null && table.Rows.Count > 0)
                {
                    int agstatus = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS].ToString());
                    int callstatus = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CALL_STATUS].ToString());
                    return (agstatus == 1 && callstatus == 1);
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /**
         * 是否存在
         */
        public static bool isContactExists(String userId, string contact_user_id)
        {
            // True when at least one of the owner's rows has that contact user id. A failure
            // during the check answers false.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID +
                    " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " +
                    SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " +
                    SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(contact_user_id) + "'");

            try
            {
                if (table != null && table.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /**
         * 更新通讯录状态
         */
        public static bool updateCompanyUserStatus(string userId, List<CompanyUserStatus> statusList)
        {
            // Returns false without writing anything when the owner id is empty or the list is
            // null or empty.
            if (string.IsNullOrEmpty(userId) || statusList == null || statusList.Count <= 0 )
            {
                return false;
            }

            List<string> sqls = new List<string>();
            for (int i = 0; i < statusList.Count; i++)
            {
                CompanyUserStatus data = statusList[i];
                // Each entry becomes one UPDATE matched on contact id within the owner's rows. An
                // entry whose id matches no row updates nothing.
                string sql = "UPDATE " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                           + " SET " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + " = '" + escapeSql(data.status)
                           + "' WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                           + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + " = '" + escapeSql(data.contactId) + "'";
                sqls.Add(sql);
            }

            // All of the updates are handed to one transaction call, and its result is returned.
            return SQLiteHelperUtils.commitExecuteTranscation(sqls);
        }

         
        /**
         * 座席状态
         */
        public static bool updateAgentStatus(string userId, string easiioid,int state)
        {
            // The state is written exactly as given, without the agent/call remapping that
            // saveCompanyUserList applies, so callers must pass the value already in its stored
            // form. Every owner row with that contact user id is updated.
            string sql = "UPDATE " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                       + " SET " + SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS + " = '" + state
                       + "' WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                       + "' AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(easiioid) + "'";

            return SQLiteHelperUtils.executeSql(sql);
        }

        /**
         * 读取连线信息
         */
        public static List<CompanyUser> getCompanyGroupUserList(String userId, int contactId)
        {
            // Reads link rows by group id, so contactId here is the group's contact id and the
            // result holds that group's members.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyGroupUserTable.TABLE_NAME
                                                                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                                                                + SQLiteHelperUtils.CompanyGroupUserTable.COMPANY_GROUP_ID + " = '" + contactId + "'");

            try
            {
                // Member ids are collected first and resolved afterwards, with one
                // getEasyCompanyUserByContactId query per id. Members that have no contact row are
                // left out.
                List<long> mContactIdList = new List<long>();

                List<CompanyUser> mUserList = new List<CompanyUser>();
                // A null table or zero rows leaves the id list empty, and the method then returns
                // an empty list.
                if (table != null && table.Rows.Count > 0)
                {
                    int len = table.Rows.Count;
                    for (int i = 0; i < len; i++)
                    {
                        long id = long.Parse(table.Rows[i][SQLiteHelperUtils.CompanyGroupUserTable.COMPANY_CONTACT_ID].ToString());
                        mContactIdList.Add(id);
                    }
                }

                foreach (long id in mContactIdList )
                {
                    CompanyUser user = getEasyCompanyUserByContactId(userId, (int )id);
                    if(user != null)
                    {
                        mUserList.Add(user);
                    }
                }

                return mUserList;
            } catch (Exception e) {
                // Any parse or lookup exception is logged and turns the whole result into null,
                // whereas a group with no members gives an empty list.
                CylanexConstants.showLog("getCompanyGroupUserList failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        /**
         * 根据组号读取连线信息
         */
        public static List<CompanyUser> getCompanyUserGroupList(String userId, int contactId)
        {
            // Works in the reverse direction: link rows are read by contact id, and each group id
            // found is resolved as a contact row, because groups are stored in the same table as
            // users.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyGroupUserTable.TABLE_NAME
                                                            + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                                                            + SQLiteHelperUtils.CompanyGroupUserTable.COMPANY_CONTACT_ID + " = '" + contactId + "'");


            try
            {
                List<CompanyUser> mUserList = new List<CompanyUser>();
                List<long> mGroupIdList = new List<long>();
                if (table != null && table.Rows.Count > 0)
                {
                    int len = table.Rows.Count;
                    for (int i = 0; i < len; i++)
                    {
                        long id = long.Parse(table.Rows[i][SQLiteHelperUtils.CompanyGroupUserTable.COMPANY_GROUP_ID].ToString());
                        mGroupIdList.Add(id);
                    }
                }

                foreach (long id in mGroupIdList)
                {
                    CompanyUser user = getEasyCompanyUserByContactId(userId, (int)id);
                    if (user != null)
                    {
                        mUserList.Add(user);
                    }
                }

                return mUserList;
            }
            catch (Exception e)
            {
                // Returns null on an exception and an empty list when the contact belongs to no
                // group.
                CylanexConstants.showLog("getCompanyUserGroupList failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        /**
         * 根据电话号码查找联系人信息
         */
        public static CompanyUser getCompanyUserByPhone(String userId, String phone)
        {
            // Matches any info row whose text equals the given value exactly, whatever its type or
            // label, and uses only the first such row. A differently formatted number therefore
            // finds nothing.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_ID
                                                            + " FROM " + SQLiteHelperUtils.CompanyUserInfoTable.TABLE_NAME + " WHERE "
                                                            + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                                                            + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TEXT + " = '" + escapeSql(phone) + "'");
            try
            {
                // -1 marks not found, and a stored contact id below zero is treated the same way.
                int contactId = -1;
                if (table != null && table.Rows.Count > 0)
                {
                    contactId = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_ID].ToString());
                }
                if (contactId < 0)
                {
                    return null;
                }

                // The lightweight lookup is used, so the returned user has no title, department,
                // status or info list.
                return getEasyCompanyUserByContactId(userId, contactId);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getCompanyUserByPhone failed, e : " + e.Message.ToString());
                return null;
            }
        }



        /**
         * 读取联系人信息
         */
        public static CompanyUser getEasyCompanyUserByContactId(String userId, int contactId)
        {
            // A lightweight read that fills only type, id, display name, head image and contact
            // user id; the id is taken from the argument rather than from the row.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                                                    + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                                                    + "' AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + " = '" + contactId + "'");

            try
            {
                // The object is created before the row check but is returned only when a row
                // exists; otherwise the method returns null.
                CompanyUser user = new CompanyUser();
                if (table != null && table.Rows.Count > 0)
                {
                    user.contact_type = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE].ToString());
                    user.contact_id = contactId;
                    user.display_name = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME].ToString();
                    user.head_image = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE].ToString();
                    user.contact_user_id = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();
                    return user;
                }
                return null;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getEasyCompanyUserByContactId failed, ex : " + e.Message.ToString());
                return null;
            }
        }


        /**
         * 读取联系人信息
         */
        public static CompanyUser getCompanyUserByContactId(String userId, int contactId)
        {
            // A full read of one contact plus its info entries, done as two queries in sequence.
            // It returns null when the contact row is missing or when any parse other than the
            // admin id fails.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                                                    + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                                                    + "' AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + " = '" + contactId + "'");

            try
            {
                CompanyUser user = new CompanyUser();
                if (table != null && table.Rows.Count > 0)
                {
                    user.contact_type = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE].ToString());
                    user.contact_id = contactId;
                    try
                    {
                        // A failure to parse the admin id is logged on its own, admin_id keeps its
                        // default, and the remaining fields are still read.
                        user.admin_id = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_ADMING_ID].ToString());
                    } catch (Exception error ) {
                        CylanexConstants.showLog("getCompanyUserByContactId read admin id failed, e : " + error.Message.ToString());
                        
                    }
                    user.display_name = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME].ToString();
                    user.head_image = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE].ToString();
                    user.contact_user_id = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();
                    user.title = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TITLE].ToString();
                    user.department = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DEPARTMENT].ToString();
                    user.description = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DESCRIPTION].ToString();
                    user.device_name = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_DEV_NAME].ToString();
                    // Status is parsed the same way as the type, so an empty status column fails
                    // the whole read through the outer catch.
                    user.status = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS].ToString());
                    user.group_ext = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_EXT].ToString();
                    user.ext = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER].ToString();
                }
                else
                {
                    return null;
                }

                // Info entries come from a second query on the info table using the same owner and
                // contact id. A contact with no entries gets an empty list, not null.
                List<CompanyUserInfo> infoList = new List<CompanyUserInfo>();

                DataTable customerTable = SQLiteHelperUtils.getDataTable("SELECT * FROM " +
                                        SQLiteHelperUtils.CompanyUserInfoTable.TABLE_NAME
                                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                                        + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_ID + " = '" + contactId + "'");
                if (customerTable != null && customerTable.Rows.Count > 0)
                {
                    int len = customerTable.Rows.Count;
                    for (int i = 0; i < len; i++)
                    {
                        CompanyUserInfo info = new CompanyUserInfo();
                        // The info contact type is parsed as an integer, so a non-numeric stored
                        // type fails the whole read through the outer catch.
                        info.contact_type = int.Parse(customerTable.Rows[i][SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TYPE].ToString());
                        info.label = customerTable.Rows[i][SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_LABEL].ToString();
                        info.content = customerTable.Rows[i][SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TEXT].ToString();

                        infoList.Add(info);
                    }
                }
                user.contact_info_list = infoList;

                return user;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getCompanyUserByContactId failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        /**
         * 更新通讯录
         */
        public static bool updateCompanyUserByContactId(String userId, int contactId, System.Collections.Generic.IDictionary<String, string> parameters)
        {
            // parameters must contain the keys firstname, lastname, mobile and email; a missing
            // key throws from the indexer, and the catch returns false. The display name becomes
            // the first and last name joined by one space, so Ann and Lee give Ann Lee. The mobile
            // update touches only phone-type info rows labelled mobile, while the email update
            // touches every email-type row of the contact. The three updates run as separate
            // statements.
            try
            {
                // 更新通讯录姓名
                bool b1 = SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " SET " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME + " = '" + escapeSql(parameters["firstname"]) + " " + escapeSql(parameters["lastname"]) + "' WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + " = '" + contactId + "'");

                // 更新通讯录信息
                bool b2 = SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.CompanyUserInfoTable.TABLE_NAME + " SET " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TEXT + " = '" + escapeSql(parameters["mobile"]) + "' WHERE " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_ID + " = '" + contactId + "' AND " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_LABEL + " = 'mobile' AND " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TYPE + " = '" + SQLiteHelperUtils.CompanyUserInfoTable.TYPE_PHONE + "'");

                // 更新通讯录邮箱
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.CompanyUserInfoTable.TABLE_NAME + " SET " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TEXT + " = '" + escapeSql(parameters["email"]) + "' WHERE " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_ID + " = '" + contactId + "' AND " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.CompanyUserInfoTable.CONTACT_TYPE + " = '" + SQLiteHelperUtils.CompanyUserInfoTable.TYPE_EMAIL + "'");
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("updateCompanyUserByContactId failed, ex : " + e.Message.ToString());
                return false;
            }
        }

        /**
         * 读取联系人信息
         */
        public static CompanyUser getCompanyUserByUserId(String userId, String contactUserId)
        {
            // Matches the given value against either the contact user id or the extension number,
            // so one argument serves both kinds of lookup; the first matching row wins.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                                                    + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                                                    + "' AND (" + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(contactUserId)
                                                    + "' OR " + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + " = '" + escapeSql(contactUserId) + "')");

            try
            {
                CompanyUser user = new CompanyUser();
                if (table != null && table.Rows.Count > 0)
                {
                    user.contact_type = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE].ToString());
                    // Here the contact id is read from the row, because the lookup key is the user
                    // id or extension rather than the id.
                    user.contact_id = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID].ToString());
                    try
                    {
                        user.admin_id = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_ADMING_ID].ToString());
                    } catch (Exception error ) {
                        CylanexConstants.showLog("getCompanyUserByContactId read admin id failed, e : " + error.Message.ToString());
    			
                    }
                    user.display_name = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME].ToString();
                    user.head_image = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE].ToString();
                    user.contact_user_id = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();
                    user.title = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TITLE].ToString();
                    user.department = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DEPARTMENT].ToString();
                    user.description = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DESCRIPTION].ToString();
                    user.device_name = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_DEV_NAME].ToString();
                    user.status = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS].ToString());
                    user.group_ext = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_EXT].ToString();
                    return user;
                }
                return null;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getCompanyUserByUserId failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        

        /**
         * 读取联系人信息
         */
        public static MemberInfoView getCompanyUserListByUserId(String userId, string contact_userid_str)
        {
            // Exact match on contact user id. The display name falls back to the contact user id
            // when the stored name is empty; for example, an empty name for id u100 shows as u100.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                                                    + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                                                    + "' AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(contact_userid_str)
                                                    + "' " );

            try
            {
                if (table != null && table.Rows.Count > 0)
                {
                    MemberInfoView userView = new MemberInfoView();
                    userView.member_user_id = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();
                    userView.head_image = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE].ToString();
                    userView.display_name = string.IsNullOrEmpty(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME].ToString()) ?
                        userView.member_user_id : table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME].ToString();
                        return userView;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getCompanyUserListByUserId failed, ex : " + e.Message.ToString());
            }
            // Reached both when no row matches and after a logged exception, so null covers both
            // cases.
            return null;
        }
        /**
         * 读取联系人信息
         */
        public static CompanyUser getCompanyUserByExtId(String userId, String contactUserId)
        {
            // Uses the same field mapping as getCompanyUserByUserId but matches on extension
            // number only.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                                                    + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                                                    + "' AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + " = '" + escapeSql(contactUserId) + "'");
            try
            {
                CompanyUser user = new CompanyUser();
                if (table != null && table.Rows.Count > 0)
                {
                    user.contact_type = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE].ToString());
                    user.contact_id = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID].ToString());
                    try
                    {
                        user.admin_id = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_ADMING_ID].ToString());
                    }
                    catch (Exception error)
                    {
                        CylanexConstants.showLog("getCompanyUserByContactId read admin id failed, e : " + error.Message.ToString());

                    }
                    user.display_name = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME].ToString();
                    user.head_image = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE].ToString();
                    user.contact_user_id = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID].ToString();
                    user.title = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TITLE].ToString();
                    user.department = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DEPARTMENT].ToString();
                    user.description = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DESCRIPTION].ToString();
                    user.device_name = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_DEV_NAME].ToString();
                    user.status = int.Parse(table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS].ToString());
                    user.group_ext = table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_GROUP_EXT].ToString();
                    return user;
                }
                return null;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getCompanyUserByUserId failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        /**
         * 模糊搜索
         */
        public static DataTable searchContacts(String userId, String search)
        {
            // Each of the four columns is tested with LIKE '%term%', so an empty term becomes '%%'
            // and matches all of the owner's rows. A % or _ inside the term still acts as a
            // wildcard, because escapeSql only doubles quotes.
            string whereStr = SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND ("
                 + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME + " LIKE '%" + escapeSql(search) + "%' OR "
                 + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " LIKE '%" + escapeSql(search) + "%' OR "
                 + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + " LIKE '%" + escapeSql(search) + "%' OR "
                 + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_SORT_KEY + " LIKE '%" + escapeSql(search) + "%')";

            // No ORDER BY is given, unlike getContactsDataTable, so rows arrive in whatever order
            // SQLite returns them.
            return SQLiteHelperUtils.getDataTable("SELECT "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_AGENT_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CALL_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_QUEUN_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_QUEUN_NAME + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME
                    + " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                    + " WHERE " + whereStr + " COLLATE NOCASE");
        }

        /**
         * 模糊搜索 只搜人名
         */
        public static DataTable searchContactsOnlyUser(String userId, String search)
        {
            // The same search as searchContacts, limited to user-type contacts and without agent,
            // call or queue columns in the result.
            string whereStr = SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                     + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + " = '"
                     + SQLiteHelperUtils.CompanyUserTable.TYPE_USER + "'  AND ("
                     + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME + " LIKE '%" + escapeSql(search) + "%' OR "
                     + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " LIKE '%" + escapeSql(search) + "%' OR "
                     + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + " LIKE '%" + escapeSql(search) + "%' OR "
                     + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_SORT_KEY + " LIKE '%" + escapeSql(search) + "%')";

            return SQLiteHelperUtils.getDataTable("SELECT "
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_STATUS + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_EXT_NUMBER + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + ","
                    + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME
                    + " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME
                    + " WHERE " + whereStr + " COLLATE NOCASE");
        }


        /**
         * 读取他人头像
         */
        public static string getHeadImageByUserId(String userId, string contact_user_id)
        {
            // Returns the stored head image string, which saveCompanyUserList saved with the
            // server prefix in front. It returns null when the contact is unknown or the read
            // fails.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT " +
                SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE +
                " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " +
                SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " +
                SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + escapeSql(contact_user_id) + "'");

            try
            {
                // Only the first row's image is used if the contact user id appears more than
                // once.
                if (table != null && table.Rows.Count > 0)
                {
                    return table.Rows[0][SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE].ToString();
                }
                return null;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getHeadImageByUserId failed, e : " + e.Message.ToString());
                return null;
            }
        }

        /**
         * 是否存在部门信息
         */
        public static bool hasCompanyGroup(String userId)
        {
            // True when the owner has at least one group row whose parent id is '0'; an empty
            // result or a failure gives false.
            DataTable table = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE "
                                                                        + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                                                                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_TYPE + " = '"
                                                                        + SQLiteHelperUtils.CompanyUserTable.TYPE_GROUP + "' AND "
                                                                        + SQLiteHelperUtils.CompanyUserTable.COMPANY_PARENT_ID + " = '0'");
            try
            {
                if (table != null && table.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("hasCompanyGroup failed, ex : " + e.Message.ToString());
                return false;
            }
        }

    }
}
