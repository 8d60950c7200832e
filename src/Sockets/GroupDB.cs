/*
 * Stores each user's chat groups in the local SQLite group table and reads them back, with every
 * statement filtered by both user id and group id so the same group can be held separately per
 * user. GroupBean carries one row. GroupDAO builds SQL text by putting values inside single-quoted
 * literals after escapeSql doubles their quotes, then hands that text to SQLiteHelperUtils.
 * saveGroupBean replaces a row by deleting and then inserting, and also adds a recent-chat entry
 * through MessageDAO. addNewGroup inserts only when isGroupExist finds nothing and otherwise falls
 * back to updateGroupBean. The readers rebuild beans from DataTable rows and return null when a
 * query or a row conversion fails.
 */
using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;

namespace EvsaNia.Sockets
{
    /// <summary>
    /// Plain holder for one group row as written to or read from the group table; the two times are
    /// longs, so readers must parse them back from the stored column text.
    /// </summary>
    public class GroupBean
    {
        public String group_id { get; set; }
        /// <summary>
        /// updateGroupBean writes this, but both insert paths store group_id in the UUID column
        /// instead, and addGroupWhatsup uses group_id as the recent-chat entry's opposite id.
        /// </summary>
        public String uuid { get; set; }
        public String create_by { get; set; }
        public String name { get; set; }
        public String members { get; set; }
        public long create_time { get; set; }
        public String action { get; set; }
        public long modify_time { get; set; }
        public String modify_by { get; set; }
        public String head_image { get; set; }
    }

    class GroupDAO
    {
        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' SQL literal, e.g. O'Brien
        /// becomes O''Brien; null passes through, and concatenating null into the SQL text yields
        /// the empty literal ''.
        /// </summary>
        private static String escapeSql(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Replaces any stored copy of the group for this user, and the delete first keeps repeated
        /// saves from leaving duplicate rows. Returns false without touching the database when the
        /// bean or its group_id is missing; otherwise the result reflects only the insert, not the
        /// delete or the recent-chat entry.
        /// </summary>
        public static bool saveGroupBean(String userId, GroupBean bean)
        {
            if (bean == null || String.IsNullOrEmpty(bean.group_id))
            {
                return false;
            }

            deleteGroup(userId, bean.group_id);

            Dictionary<String, Object> dicData = new Dictionary<String, Object>();
            dicData[SQLiteHelperUtils.USER_ID] = userId;
            dicData[SQLiteHelperUtils.GroupTable.GROUP_ID] = bean.group_id;
            dicData[SQLiteHelperUtils.GroupTable.UUID] = bean.group_id;
            dicData[SQLiteHelperUtils.GroupTable.NAME] = bean.name;
            dicData[SQLiteHelperUtils.GroupTable.MEMBERS] = bean.members;
            dicData[SQLiteHelperUtils.GroupTable.CREATE_BY] = bean.create_by;
            dicData[SQLiteHelperUtils.GroupTable.CREATE_TIME] = bean.create_time;
            dicData[SQLiteHelperUtils.GroupTable.MODIFY_BY] = bean.modify_by;
            dicData[SQLiteHelperUtils.GroupTable.MODIFY_TIME] = bean.modify_time;
            dicData[SQLiteHelperUtils.GroupTable.GROUP_HEAD_IMAGE] = bean.head_image;
            // The recent-chat entry is added before the insert, so it is recorded even if the
            // insert then fails.
            addGroupWhatsup(userId, bean);

            return SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.GroupTable.TABLE_NAME, dicData);
        }

        /// <summary>
        /// Builds a group-chat summary for the recent-chats list from the bean: its time is the
        /// group's create_time, its title is the group name and last_content is a fixed marker
        /// string rather than a real message. Saving it and the result returned come from
        /// MessageDAO.addWhatsupBean.
        /// </summary>
        public static bool addGroupWhatsup(String userId, GroupBean bean)
        {
            if (bean == null || String.IsNullOrEmpty(bean.group_id))
            {
                return false;
            }
            WhatsupBean sumBean = new WhatsupBean();
            sumBean.update_time = bean.create_time;
            sumBean.summary_type = SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_GROUP_CHAT;
            sumBean.opposite_user_name = bean.name;
            sumBean.opposite_user_id = bean.group_id;
            sumBean.last_content = "cylanex_group_chat";
            sumBean.opposite_head_image = bean.head_image;

            return MessageDAO.addWhatsupBean(userId, sumBean);
        }

        /// <summary>
        /// Inserts only when no row exists for this user and group id. If a row exists, it is
        /// overwritten through updateGroupBean and false is returned, so false can also mean the
        /// group already existed and was updated. Unlike saveGroupBean, this adds no recent-chat
        /// entry.
        /// </summary>
        public static bool addNewGroup(String userId, GroupBean bean)
        {
            if (bean == null || String.IsNullOrEmpty(bean.group_id))
            {
                return false;
            }

            if (isGroupExist(userId, bean.group_id))
            {
                updateGroupBean(userId, bean);
                return false;
            }
            Dictionary<String, Object> dicData = new Dictionary<String, Object>();
            dicData[SQLiteHelperUtils.USER_ID] = userId;
            dicData[SQLiteHelperUtils.GroupTable.GROUP_ID] = bean.group_id;
            dicData[SQLiteHelperUtils.GroupTable.UUID] = bean.group_id;
            dicData[SQLiteHelperUtils.GroupTable.NAME] = bean.name;
            dicData[SQLiteHelperUtils.GroupTable.MEMBERS] = bean.members;
            dicData[SQLiteHelperUtils.GroupTable.CREATE_BY] = bean.create_by;
            dicData[SQLiteHelperUtils.GroupTable.CREATE_TIME] = bean.create_time;
            dicData[SQLiteHelperUtils.GroupTable.MODIFY_BY] = bean.modify_by;
            dicData[SQLiteHelperUtils.GroupTable.MODIFY_TIME] = bean.modify_time;
            dicData[SQLiteHelperUtils.GroupTable.GROUP_HEAD_IMAGE] = bean.head_image;

            return SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.GroupTable.TABLE_NAME, dicData);
        }

        /// <summary>
        /// Returns every group stored for the user, or an empty list when there are none. Returns
        /// null when the query gives no table or any row fails to convert: a time column that does
        /// not parse as a long (a null column turns into an empty string) throws and discards the
        /// whole list.
        /// </summary>
        public static List<GroupBean> getGroupViewListByUserId(String userId)
        {
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.GroupTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'");
            try
            {
                if (dt != null)
                {
                    List<GroupBean> resultList = new List<GroupBean>();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        GroupBean msgBean = new GroupBean();
                        msgBean.head_image = "cylanex_group_chat_head_image";
                        msgBean.group_id = dt.Rows[i][SQLiteHelperUtils.GroupTable.GROUP_ID].ToString();
                        msgBean.uuid = dt.Rows[i][SQLiteHelperUtils.GroupTable.UUID].ToString();
                        msgBean.name = dt.Rows[i][SQLiteHelperUtils.GroupTable.NAME].ToString();
                        msgBean.members = dt.Rows[i][SQLiteHelperUtils.GroupTable.MEMBERS].ToString();
                        msgBean.create_by = dt.Rows[i][SQLiteHelperUtils.GroupTable.CREATE_BY].ToString();
                        msgBean.create_time = long.Parse(dt.Rows[i][SQLiteHelperUtils.GroupTable.CREATE_TIME].ToString());
                        msgBean.modify_by = dt.Rows[i][SQLiteHelperUtils.GroupTable.MODIFY_BY].ToString();
                        msgBean.modify_time = long.Parse(dt.Rows[i][SQLiteHelperUtils.GroupTable.MODIFY_TIME].ToString());
                        msgBean.head_image = dt.Rows[i][SQLiteHelperUtils.GroupTable.GROUP_HEAD_IMAGE].ToString();

                        resultList.Add(msgBean);
                    }
                    return resultList;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getGroupViewList failed, ex : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Overwrites every column except the keys of the row matched by user id and group_id, so
        /// the bean must not be null. Times are written as quoted text, which the readers later
        /// parse with long.Parse. When no row matches, nothing changes; the result is whatever
        /// executeSql reports.
        /// </summary>
        public static bool updateGroupBean(String userId, GroupBean bean)
        {
            String strSql = "UPDATE " + SQLiteHelperUtils.GroupTable.TABLE_NAME +
                            " SET " + SQLiteHelperUtils.GroupTable.UUID + " = '" + escapeSql(bean.uuid) + "'," +
                            SQLiteHelperUtils.GroupTable.NAME + " = '" + escapeSql(bean.name) + "'," +
                            SQLiteHelperUtils.GroupTable.MEMBERS + " = '" + escapeSql(bean.members) + "'," +
                            SQLiteHelperUtils.GroupTable.CREATE_BY + " = '" + escapeSql(bean.create_by) + "'," +
                            SQLiteHelperUtils.GroupTable.CREATE_TIME + " = '" + bean.create_time + "'," +
                            SQLiteHelperUtils.GroupTable.MODIFY_BY + " = '" + escapeSql(bean.modify_by) + "'," +
                            SQLiteHelperUtils.GroupTable.MODIFY_TIME + " = '" + bean.modify_time + "'," +
                            SQLiteHelperUtils.GroupTable.GROUP_HEAD_IMAGE + " = '" + escapeSql(bean.head_image) + "'" +
                            " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'" +
                            " AND " + SQLiteHelperUtils.GroupTable.GROUP_ID + " = '" + escapeSql(bean.group_id) + "'";
            return SQLiteHelperUtils.executeSql(strSql);
        }

        /// <summary>
        /// Changes only the member list and head image of the one matching row, leaving the name
        /// and times as they were.
        /// </summary>
        public static bool updateGroupMembersByGroup_id(String userId, String group_id, String members, String head_image)
        {
            String strSql = "UPDATE " + SQLiteHelperUtils.GroupTable.TABLE_NAME +
                " SET " + SQLiteHelperUtils.GroupTable.MEMBERS + " = '" + escapeSql(members) + "'," +
                SQLiteHelperUtils.GroupTable.GROUP_HEAD_IMAGE + " = '" + escapeSql(head_image) + "'" +
                " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'" +
                " AND " + SQLiteHelperUtils.GroupTable.GROUP_ID + " = '" + escapeSql(group_id) + "'";
            return SQLiteHelperUtils.executeSql(strSql);
        }

        /// <summary>
        /// Renames the group for this user only; other users' rows with the same group id are
        /// untouched.
        /// </summary>
        public static bool updateGroupNameByGroup_id(String userId, String group_id, String group_name)
        {
            String strSql = "UPDATE " + SQLiteHelperUtils.GroupTable.TABLE_NAME +
                " SET " + SQLiteHelperUtils.GroupTable.NAME + " = '" + escapeSql(group_name) + "'" +
                " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'" +
                " AND " + SQLiteHelperUtils.GroupTable.GROUP_ID + " = '" + escapeSql(group_id) + "'";
            return SQLiteHelperUtils.executeSql(strSql);
        }

        /// <summary>
        /// Selects the id column of matching rows and treats a value above zero from executeScalar
        /// as existing; addNewGroup relies on this user and group pair check.
        /// </summary>
        public static bool isGroupExist(String userId, String group_id)
        {
            String strSql = "SELECT " + SQLiteHelperUtils.ID
                + " FROM " + SQLiteHelperUtils.GroupTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'"
                + " AND " + SQLiteHelperUtils.GroupTable.GROUP_ID + " = '" + escapeSql(group_id) + "'";
            int count = SQLiteHelperUtils.executeScalar(strSql);
            return count > 0;
        }

        /// <summary>
        /// Removes the row for this user and group id. The executeSql result is dropped, so callers
        /// such as saveGroupBean cannot tell whether anything was deleted.
        /// </summary>
        public static void deleteGroup(String userId, String group_id)
        {
            String strSql = "DELETE FROM " + SQLiteHelperUtils.GroupTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'"
                + " AND " + SQLiteHelperUtils.GroupTable.GROUP_ID + " = '" + escapeSql(group_id) + "'";
            SQLiteHelperUtils.executeSql(strSql);
        }

        /// <summary>
        /// Returns the first matching row as a bean, or null when nothing matches, the query gives
        /// no table, or a time column does not parse.
        /// </summary>
        public static GroupBean getGroupByGroupId(String userId, String group_id)
        {
            DataTable resultTable = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.GroupTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "'"
                + " AND " + SQLiteHelperUtils.GroupTable.GROUP_ID + " = '" + escapeSql(group_id) + "'");

            try
            {
                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                    GroupBean group = new GroupBean();
                    group.group_id = resultTable.Rows[0][SQLiteHelperUtils.GroupTable.GROUP_ID].ToString();
                    group.uuid = resultTable.Rows[0][SQLiteHelperUtils.GroupTable.UUID].ToString();
                    group.name = resultTable.Rows[0][SQLiteHelperUtils.GroupTable.NAME].ToString();
                    group.members = resultTable.Rows[0][SQLiteHelperUtils.GroupTable.MEMBERS].ToString();
                    group.create_by = resultTable.Rows[0][SQLiteHelperUtils.GroupTable.CREATE_BY].ToString();
                    group.create_time = long.Parse(resultTable.Rows[0][SQLiteHelperUtils.GroupTable.CREATE_TIME].ToString());
                    group.modify_by = resultTable.Rows[0][SQLiteHelperUtils.GroupTable.MODIFY_BY].ToString();
                    group.modify_time = long.Parse(resultTable.Rows[0][SQLiteHelperUtils.GroupTable.MODIFY_TIME].ToString());
                    group.head_image = resultTable.Rows[0][SQLiteHelperUtils.GroupTable.GROUP_HEAD_IMAGE].ToString();

                    return group;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getUnreadCount failed, ex : " + e.Message.ToString());
                return null;
            }
        }

    }

}
