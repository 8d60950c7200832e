/*
 * Stores and reads a per-user chat history in SQLite through static helpers. It covers two tables:
 * a conversation summary table and a message table. Every statement is built by string
 * concatenation, with text values passed through escapeSql and each query limited to one user id
 * column. addMessageItem links the two tables: it builds a summary from an incoming message
 * (contact name and head image from the company directory, preview text chosen by message type),
 * upserts it through addWhatsupBean, then inserts the message row. Readers copy DataTable rows
 * into WhatsupBean or MessageBean objects; some catch parse errors and return null or 0, while
 * others let them propagate. Call history lives in the message table and is selected by a fixed
 * list of six message-type codes.
 */
using EvsaNia.Contacts;
using EvsaNia.SqliteHelpers;
using EvsaNia.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
namespace EvsaNia.Messages
{
    /// <summary>
    /// A static data-access class with no fields, so calls share no in-memory state. Each method
    /// runs its own statement through SQLiteHelperUtils, and the rows in the database are the only
    /// thing that connects one call to the next.
    /// </summary>
    class MessageDAO
    {

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static String escapeSql(String value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal; for example
            // O'Neil becomes O''Neil. A null value becomes an empty literal, so a null argument
            // filters on '' rather than raising an error.
            return value == null ? "" : value.Replace("'", "''");
        }

        #region WhatsUp 会话列表
        /// <summary>
        /// 增加一个会话（Echat的会话主要是用于查询）
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="bean"></param>
        /// <returns></returns>
        public static bool addWhatsupBean(String userId, WhatsupBean bean)
        {
            // Without a contact id there is no key to match or insert on, so the method returns
            // false before it reads or writes anything.
            if (bean == null || String.IsNullOrEmpty(bean.opposite_user_id))
            {
                return false;
            }
            String sortKey = "";
            // A visitor record for this contact id overrides the name the caller passed: its
            // display name is used, or the raw contact id when that display name is the empty
            // string.
            EchatInfo visitorInfo = EchatDAO.getVistorInfoByCylanexId(bean.opposite_user_id);
            if (visitorInfo != null)
            {
                bean.opposite_user_name = visitorInfo.displayname == "" ? bean.opposite_user_id : visitorInfo.displayname;
            }
            try
            {
                // The sort key is built from the name as it stands after the visitor override. A
                // conversion failure is logged and leaves the key empty rather than stopping the
                // save.
                sortKey = EcanConvertToCh.convertToSortkey(bean.opposite_user_name);
            }
            catch (Exception)
            {
                LogUtils.error("ContactsDAO", "convert to sort key failed.");
            }
            // Upsert: a matching row is updated in place, otherwise a new row is inserted, so
            // repeated messages from one contact refresh a single summary instead of adding rows.
            // For meeting summaries the match also takes the name into account (see
            // isWhatsupExist).
            if (isWhatsupExist(userId,bean.summary_type, bean.opposite_user_id, bean.opposite_user_name))
            {
                // The update rewrites source, uuid, name and time. It overwrites the preview only
                // when a non-empty last_content is supplied, so a message with no preview text
                // keeps the earlier preview. Summary type, head image and sort key keep their
                // stored values on this path.
                String sql = "UPDATE " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME
                            + " SET " + SQLiteHelperUtils.WhatsUpSummaryTable.MSG_SOURCE + " = '" + escapeSql(bean.message_source) + "' ,"
                            + SQLiteHelperUtils.WhatsUpSummaryTable.UUID + " = '" + escapeSql(bean.uuid) + "' ,"
                            + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME + " = '" + escapeSql(bean.opposite_user_name) + "' ,"
                            + SQLiteHelperUtils.WhatsUpSummaryTable.UPDATE_TIME + " = '" + bean.update_time + "' "
                            + (!String.IsNullOrEmpty(bean.last_content) ? ", " + SQLiteHelperUtils.WhatsUpSummaryTable.LAST_CONTENT + " = '" + escapeSql(bean.last_content) + "' " : " ")
                            + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(bean.opposite_user_id) + "'";
                return SQLiteHelperUtils.executeSql(sql);
            }
            else
            {
                // Insert path: empty text fields become "" and an empty name falls back to the
                // contact id. Since the contact id was checked non-empty above, the new row always
                // has a non-empty name. The sort key is written only here.
                Dictionary<String, Object> values = new Dictionary<String, Object>();
                values[SQLiteHelperUtils.USER_ID] = userId;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.WHATS_UP_SUMMARY_TYPE] = bean.summary_type;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID] = bean.opposite_user_id;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME] = String.IsNullOrEmpty(bean.opposite_user_name) ? bean.opposite_user_id : bean.opposite_user_name;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_HEAD_IMAGE] = bean.opposite_head_image;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.UPDATE_TIME] = bean.update_time;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.LAST_CONTENT] = String.IsNullOrEmpty(bean.last_content) ? "" : bean.last_content;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.SORT_KEY] = String.IsNullOrEmpty(sortKey) ? "" : sortKey;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.MSG_SOURCE] = String.IsNullOrEmpty(bean.message_source) ? "" : bean.message_source;
                values[SQLiteHelperUtils.WhatsUpSummaryTable.UUID] = String.IsNullOrEmpty(bean.uuid) ? "" : bean.uuid;
                return SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME, values);
            }
        }

        /// <summary>
        /// 通过用户ID，聊天对象Id查询whatsup对象
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="opposite_user_id"></param>
        /// <returns></returns>
        public static WhatsupBean getWhatsupBeanByOppositeUserId(String userId, String opposite_user_id)
        {
            // The query runs outside the try block, so only the row-to-bean mapping below is
            // covered by the catch.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
            try
            {
                WhatsupBean bean = new WhatsupBean();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // int.Parse throws when the type column is not numeric; the catch logs that
                    // and returns null. update_time is not read back from the row and keeps the
                    // bean's default.
                    bean.summary_type = int.Parse(dt.Rows[0][SQLiteHelperUtils.WhatsUpSummaryTable.WHATS_UP_SUMMARY_TYPE].ToString());
                    bean.opposite_user_name = dt.Rows[0][SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME].ToString();
                    bean.opposite_user_id = dt.Rows[0][SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID].ToString();
                    bean.opposite_head_image = dt.Rows[0][SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_HEAD_IMAGE].ToString();
                    bean.last_content = dt.Rows[0][SQLiteHelperUtils.WhatsUpSummaryTable.LAST_CONTENT].ToString();
                    bean.message_source = dt.Rows[0][SQLiteHelperUtils.WhatsUpSummaryTable.MSG_SOURCE].ToString();
                    bean.uuid = dt.Rows[0][SQLiteHelperUtils.WhatsUpSummaryTable.UUID].ToString();
                    // Only the first matching row is mapped. A second row for the same user and
                    // contact would be ignored here.
                    return bean;
                }
                else
                {
                    // When no row matches, the result is null rather than an empty bean, so
                    // callers need a null check.
                    return null;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getWhatsupBeanByOppositeUserId failed, ex : " + e.Message.ToString());
                return null;
            }
        }
        /// <summary>
        /// The existence test that addWhatsupBean uses to choose between update and insert. A
        /// positive row id from executeScalar counts as found.
        /// </summary>
        public static bool isWhatsupExist(String userId,int summary_type, String opposite_user_id,String opposite_user_name)
        {
            // Meeting summaries must also match on name, so the same opposite id under a different
            // name counts as a separate conversation. Every other summary type matches on user id
            // and contact id alone.
            if (summary_type == SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MEETING)
            {
                int flag = SQLiteHelperUtils.executeScalar("SELECT " + SQLiteHelperUtils.ID + " FROM " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "' AND "+SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME+" = '"+escapeSql(opposite_user_name) + "'");
                return flag > 0;
            }
            else
            {
                int flag = SQLiteHelperUtils.executeScalar("SELECT " + SQLiteHelperUtils.ID + " FROM " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
                return flag > 0;
            }
        }

        /// <summary>
        /// Changes only the timestamp. Because getWhatsUpDataTable and syncUpdateWhatsupBean order
        /// by update time descending, this moves the conversation's position in that order. When no
        /// row matches, nothing changes.
        /// </summary>
        public static void updateWhatsupTime(String userId, String opposite_user_id, long time)
        {
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME
                + " SET " + SQLiteHelperUtils.WhatsUpSummaryTable.UPDATE_TIME + " = '" + time + "'"
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }

        /// <summary>
        /// Replaces the stored head image of one conversation and leaves name, time and preview
        /// untouched. When no row matches, nothing changes.
        /// </summary>
        public static void updateWhatsupHeadImage(String userId, String opposite_user_id, String head_image)
        {
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME
                + " SET " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_HEAD_IMAGE + " = '" + escapeSql(head_image) + "'"
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }

        /// <summary>
        /// Changes only the name column; the sort key keeps its old value. updateWhatsupBean is the
        /// variant that also recomputes the sort key.
        /// </summary>
        public static void updateWhatsupDisplayName(String userId, String opposite_user_id, String group_name)
        {
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME
               + " SET " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME + " = '" + escapeSql(group_name) + "'"
               + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }
        public static void updateWhatsupBean(String userId, String opposite_user_id, String name, String head_image)
        {
            // The sort key is recomputed from the new name so that searchWhatsup's sort-key match
            // follows the rename. If conversion throws, the failure is logged and an empty sort
            // key is written over the old one.
            String sortKey = "";
            try
            {
                sortKey = EcanConvertToCh.convertToSortkey(name);
            }
            catch (Exception)
            {
                LogUtils.error("ContactsDAO", "convert to sort key failed.");
            }
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME
                + " SET " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME + " = '" + escapeSql(name) + "',"
                + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_HEAD_IMAGE + " = '" + escapeSql(head_image) + "', "
                + SQLiteHelperUtils.WhatsUpSummaryTable.SORT_KEY + " = '" + escapeSql(sortKey) + "'  "
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }


        /// <summary>
        /// Returns every conversation of the user, most recently updated first, as a raw DataTable
        /// with all columns.
        /// </summary>
        public static DataTable getWhatsUpDataTable(String userId)
        {
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' ORDER BY " + SQLiteHelperUtils.WhatsUpSummaryTable.UPDATE_TIME + " DESC ");
        }

        /// <summary>
        /// 校验会话
        /// </summary>
        /// <param name="userId"></param>
        public static void syncUpdateWhatsupBean(String userId)
        {
            // Reconciles each stored conversation against the company directory, so names and head
            // images saved earlier pick up later directory changes.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' ORDER BY " + SQLiteHelperUtils.WhatsUpSummaryTable.UPDATE_TIME + " DESC ");

            // Returns at once when the query gives null or the user has no conversations.
            if (dt == null || !(dt.Rows.Count > 0))
            {
                return;
            }
            for (int k = 0, len = dt.Rows.Count; k < len; k++)
            {
                String opposite_user_id = dt.Rows[k][SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID].ToString();
                String name = dt.Rows[k][SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME].ToString();
                String head_image = dt.Rows[k][SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_HEAD_IMAGE].ToString();
                // Conversations whose contact is not in the company directory are left unchanged.
                // The rest are rewritten only when the name or head image differs, so unchanged
                // rows cost no UPDATE.
                CompanyUser u = ContactsDAO.getCompanyUserByUserId(userId, opposite_user_id);
                if (u != null)
                {
                    if (!u.display_name.Equals(name) || !u.head_image.Equals(head_image))
                    {
                        updateWhatsupBean(userId, opposite_user_id, u.display_name, u.head_image);
                    }
                }
            }
        }

        /// <summary>
        /// 删除whatsup记录
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="opposite_user_id"></param>
        public static bool removeWhatsupItem(String userId, String opposite_user_id)
        {
            // Removes only the summary row. The conversation's messages stay in the message table
            // unless clearMessageByUserId is also called.
            return SQLiteHelperUtils.executeSql("Delete FROM " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }

        /// <summary>
        /// 搜索会话
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        public static DataTable searchWhatsup(String userId, String search)
        {

            // Matches the search text as a substring of name, contact id or sort key, so a contact
            // can be found by the sort-key form of its name as well as by the name. The ORs are
            // wrapped in parentheses so the user filter applies to all three; for example,
            // searching "an" finds any of this user's conversations containing "an" in any of
            // those columns.
            String selection = SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND (" + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_NAME + " LIKE '%" + escapeSql(search) + "%' OR " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " LIKE '%" + escapeSql(search) + "%' OR " + SQLiteHelperUtils.WhatsUpSummaryTable.SORT_KEY + " LIKE '%" + escapeSql(search) + "%')";

            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.WhatsUpSummaryTable.TABLE_NAME + " WHERE " + selection + " COLLATE NOCASE");
        }
        #endregion


        #region  聊天消息

        public static void updateMessageRead(String userId, String opposite_user_id)
        {

            // Sets the read flag to 1 on every message of this conversation. The unread counters
            // below count rows where that flag is 0.
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.MessageTable.TABLE_NAME
               + " SET " + SQLiteHelperUtils.MessageTable.HAS_READ + " = '" + 1 + "'"
               + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.WhatsUpSummaryTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }

        public static int getMessageUnreadCount(String userId, String opposite_user_id)
        {
            // Fetches the unread rows of one conversation and returns how many came back; a null
            // table gives 0.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT " + SQLiteHelperUtils.MessageTable.HAS_READ
                + " FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "' AND " + SQLiteHelperUtils.MessageTable.HAS_READ + " = '" + 0 + "'");
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows.Count;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getUnreadCount failed, ex : " + e.Message.ToString());
                return 0;
            }
        }

        public static int getAllMessageUnreadCount(String userId)
        {
            // Same count as getMessageUnreadCount but across all of the user's conversations; for
            // example, 3 unread from one contact and 2 from another gives 5.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT " + SQLiteHelperUtils.MessageTable.HAS_READ
                + " FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                + SQLiteHelperUtils.MessageTable.HAS_READ + " = '" + 0 + "'");
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows.Count;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getAllMessageUnreadCount failed, ex : " + e.Message.ToString());
                return 0;
            }
        }

        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="id"></param>
        public static bool removeMessageItem(String userId, int id)
        {
            // Deletes one message by row id. The user filter stays in place, so a row with that id
            // under another account is not touched.
            return SQLiteHelperUtils.executeSql("Delete FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.ID + " = '" + id + "'");
        }


        /// <summary>
        /// 执行会话的时候删除聊天的消息记录
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="opposite_user_id"></param>
        /// <returns></returns>
        public static bool clearMessageByUserId(String userId, String opposite_user_id)
        {
            // Deletes the whole message history with one contact. The matching summary row is
            // removed separately by removeWhatsupItem.
            return SQLiteHelperUtils.executeSql("Delete FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }

        /// <summary>
        /// 删除来自web的聊天消息记录
        /// </summary>
        /// <param name="userId"></param>
        public static void clearEchatMessage(String userId)
        {
            // Deletes every message of the user whose source column holds the literal 'web',
            // across all contacts. Summary rows are not touched.
            SQLiteHelperUtils.executeSql("Delete FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                + SQLiteHelperUtils.MessageTable.MESSAGE_SOURCE + " = 'web'");
        }

        public static bool addMessageItem(String userId, MessageBean bean)
        {

            // The directory lookup uses the current user id from CylanexConfig, not the userId
            // argument. Name and head image fall back to the bare contact id and an empty image
            // when the contact is unknown.
            CompanyUser cUser = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), bean.opposite_user_id);
            WhatsupBean wb = new WhatsupBean();
            wb.opposite_head_image = cUser != null ? cUser.head_image : "";
            wb.opposite_user_id = bean.opposite_user_id;
            wb.opposite_user_name = cUser != null ? cUser.display_name : bean.opposite_user_id;
            // Summaries created from messages always use the message type, so isWhatsupExist
            // matches them on user id and contact id only, ignoring the name.
            wb.summary_type = SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE;
            wb.update_time = bean.create_time;
            // The preview is the text itself for text messages and a fixed marker string for
            // image, voice and file. Any other type leaves last_content at the bean default; when
            // that default is empty, addWhatsupBean keeps the earlier preview on update and stores
            // "" on insert.
            if (bean.message_type == MessageType.MSG_TYPE_TEXT)
            {
                wb.last_content = bean.message_content;
            }
            else if (bean.message_type == MessageType.MSG_TYPE_IMAGE)
            {
                wb.last_content = "cylanex_image";
            }
            else if (bean.message_type == MessageType.MSG_TYPE_VOICE)
            {
                wb.last_content = "cylanex_voice";
            }
            else if (bean.message_type == MessageType.MSG_TYPE_FILE)
            {
                wb.last_content = "cylanex_file";
            }
            wb.message_source = bean.msg_source;
            wb.uuid = bean.uuid;
            // The summary is upserted under the current user id, while the message row below uses
            // the userId argument. The summary's result is discarded, so the return value reflects
            // only the message insert.
            addWhatsupBean(CylanexConfig.getCurrentUserId(), wb);
            return addMessageItemByuserId(userId, bean);
        }

        /// <summary>
        /// Inserts one message row straight from the bean and does no duplicate check on message
        /// id; getMessagesBymsg_id is the lookup that tests for an existing one.
        /// </summary>
        public static bool addMessageItemByuserId(String userId, MessageBean bean)
        {
            Dictionary<String, Object> values = new Dictionary<String, Object>();
            values[SQLiteHelperUtils.USER_ID] = userId;
            values[SQLiteHelperUtils.MessageTable.MESSAGE_ID] = bean.message_id;
            values[SQLiteHelperUtils.MessageTable.MESSAGE_TYPE] = bean.message_type;
            values[SQLiteHelperUtils.MessageTable.MESSAGE_STATE] = bean.message_state;
            values[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID] = bean.opposite_user_id;
            values[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_NAME] = bean.opposite_user_name;
            values[SQLiteHelperUtils.MessageTable.OPPOSITE_HEAD_IMAGE] = bean.opposite_head_image;
            if (bean.message_type == MessageType.MSG_TYPE_VOICE)
            {
                // Voice messages keep their real content only in the initial state. In any other
                // state the content column gets the configured unread-voice placeholder, which
                // updateVoiceMessageLengthByAttachName can later replace with a length.
                if (bean.message_state == SQLiteHelperUtils.MessageTable.STATE_INIT)
                    values[SQLiteHelperUtils.MessageTable.MESSAGE_CONTENT] = bean.message_content;
                else
                    values[SQLiteHelperUtils.MessageTable.MESSAGE_CONTENT] = CylanexConfig.UNREAD_VOICE_MSG_CONTENT;
            }
            else
            {
                values[SQLiteHelperUtils.MessageTable.MESSAGE_CONTENT] = bean.message_content;
            }
            values[SQLiteHelperUtils.MessageTable.ATTACH_NAME] = bean.attach_name;
            values[SQLiteHelperUtils.MessageTable.SEND_ATTACH_NAME] = bean.send_attach_name;
            values[SQLiteHelperUtils.MessageTable.CREATE_TIME] = bean.create_time;
            values[SQLiteHelperUtils.MessageTable.LOCAL_FILE_PATH] = bean.local_file_path;
            values[SQLiteHelperUtils.MessageTable.HAS_READ] = bean.has_read;
            values[SQLiteHelperUtils.MessageTable.HAS_VIDEO] = bean.has_video;
            values[SQLiteHelperUtils.MessageTable.MESSAGE_SOURCE] = bean.msg_source;
            values[SQLiteHelperUtils.MessageTable.MEETING_DISPLAY_NAME] = bean.display_name;
            return SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.MessageTable.TABLE_NAME, values);
        }

        /// <summary>
        /// 查询消息是否存储
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="msg_id"></param>
        /// <returns></returns>
        public static bool getMessagesBymsg_id(String userId, String msg_id)
        {
            // Existence check by message id: a positive row id from executeScalar means the
            // message is already stored for this user.
            int type = SQLiteHelperUtils.executeScalar("SELECT " + SQLiteHelperUtils.ID + " FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.MESSAGE_ID + " = '" + escapeSql(msg_id) + "'");
            return type > 0 ? true : false;
        }

        /// <summary>
        /// 获取记录数
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="opposite_user_id"></param>
        /// <returns></returns>
        public static int getMessageContentCount(String userId, String opposite_user_id)
        {
            // Counts a conversation's messages by loading their ids and taking the row count.
            // getMessageContentDataTable uses this count to work out its paging offset.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT " + SQLiteHelperUtils.ID +
                " FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME +
                " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
            if (dt != null && dt.Rows != null)
            {
                return dt.Rows.Count;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// 查对方信息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="opposite_user_id"></param>
        /// <returns></returns>
        public static MessageBean getMessageByOppositeUserId(String userId, String opposite_user_id)
        {
            // The query has no ORDER BY, so the row taken as "last" is simply the last one in the
            // order the engine returns. Only name, contact id and meeting display name are filled;
            // null when there are no rows.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
            if (dt != null && dt.Rows.Count > 0)
            {
                MessageBean bean = new MessageBean();
                bean.opposite_user_name = dt.Rows[(dt.Rows.Count - 1)][SQLiteHelperUtils.MessageTable.OPPOSITE_USER_NAME].ToString();
                bean.opposite_user_id = dt.Rows[(dt.Rows.Count - 1)][SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID].ToString();
                bean.display_name = dt.Rows[(dt.Rows.Count - 1)][SQLiteHelperUtils.MessageTable.MEETING_DISPLAY_NAME].ToString();
                return bean;
            }
            return null;
        }


        /// <summary>
        /// 根据群组会话界面显示的消息获取对应的消息bean类
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public static MessageBean getMessageContentBylocalmsgid(String userId, String msgId)
        {
            // Looks up one message by its message id and copies the first match into a fully
            // filled bean; null when nothing matches. Parse errors are not caught here and
            // propagate to the caller.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.MESSAGE_ID + " = '" + escapeSql(msgId) + "'");
            MessageBean bean = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                bean = new MessageBean();
                bean.id = int.Parse(dt.Rows[0][SQLiteHelperUtils.ID].ToString());
                bean.attach_name = dt.Rows[0][SQLiteHelperUtils.MessageTable.ATTACH_NAME].ToString();
                bean.create_time = long.Parse(dt.Rows[0][SQLiteHelperUtils.MessageTable.CREATE_TIME].ToString());
                bean.display_name = dt.Rows[0][SQLiteHelperUtils.MessageTable.MEETING_DISPLAY_NAME].ToString();
                bean.has_read = int.Parse(dt.Rows[0][SQLiteHelperUtils.MessageTable.HAS_READ].ToString());
                bean.has_video = int.Parse(dt.Rows[0][SQLiteHelperUtils.MessageTable.HAS_VIDEO].ToString());
                bean.local_file_path = dt.Rows[0][SQLiteHelperUtils.MessageTable.LOCAL_FILE_PATH].ToString();
                bean.message_content = dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_CONTENT].ToString();
                bean.msg_source = dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_SOURCE].ToString();
                bean.message_id = dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_ID].ToString();
                bean.message_state = int.Parse(dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_STATE].ToString());
                bean.message_type = int.Parse(dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_TYPE].ToString());
                bean.opposite_head_image = dt.Rows[0][SQLiteHelperUtils.MessageTable.OPPOSITE_HEAD_IMAGE].ToString();
                bean.opposite_user_id = dt.Rows[0][SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID].ToString();
                bean.opposite_user_name = dt.Rows[0][SQLiteHelperUtils.MessageTable.OPPOSITE_USER_NAME].ToString();
                bean.send_attach_name = dt.Rows[0][SQLiteHelperUtils.MessageTable.SEND_ATTACH_NAME].ToString();
            }
            return bean;
        }


        /// <summary>
        /// 根据群组会话界面显示的消息
        /// </summary>  
        /// <param name="CurMessageList"></param>
        /// <param name="userId"></param>
        /// <param name="my_head_image"></param>
        /// <param name="opposite_user_id"></param>
        /// <param name="queryCount"></param>    
        public static void getMessageContentDataTable(ref ObservableCollection<MessageBean> CurMessageList, String userId, String my_head_image, String opposite_user_id, int queryCount)
        {
            // Fills the caller's list with the newest queryCount messages of one conversation,
            // oldest first. The list passed by ref is cleared and refilled in place rather than
            // replaced.
            int offset = 0;
            int count = getMessageContentCount(userId, opposite_user_id);
            // With no stored messages the method returns early and the list keeps its current
            // contents.
            if (!(count > 0))
                return;
            //防止数据库的记录说小于查询记录数
            if (count > queryCount)
                offset = count - queryCount;
            else
                queryCount = count;
            // offset skips the older rows. With 50 messages and queryCount 20, offset is 30 and
            // LIMIT 30,20 returns messages 31 to 50 in ascending time order. With 5 messages and
            // queryCount 20, queryCount drops to 5 and offset stays 0.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "' ORDER BY " + SQLiteHelperUtils.MessageTable.CREATE_TIME + " ASC LIMIT " + offset + "," + queryCount);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The list is cleared only after a non-empty result arrives, so a null or empty
                // query leaves its previous contents in place.
                CurMessageList.Clear();
                foreach (DataRow dr in dt.Rows)
                {
                    MessageBean msg = new MessageBean();
                    // A failed int.Parse or long.Parse partway through the loop throws out of the
                    // method, leaving the list partly refilled.
                    msg.id = int.Parse(dr[SQLiteHelperUtils.ID].ToString());
                    msg.attach_name = dr[SQLiteHelperUtils.MessageTable.ATTACH_NAME].ToString();
                    msg.create_time = long.Parse(dr[SQLiteHelperUtils.MessageTable.CREATE_TIME].ToString());
                    msg.display_name = dr[SQLiteHelperUtils.MessageTable.MEETING_DISPLAY_NAME].ToString();
                    msg.has_read = int.Parse(dr[SQLiteHelperUtils.MessageTable.HAS_READ].ToString());
                    msg.has_video = int.Parse(dr[SQLiteHelperUtils.MessageTable.HAS_VIDEO].ToString());
                    msg.local_file_path = dr[SQLiteHelperUtils.MessageTable.LOCAL_FILE_PATH].ToString();
                    msg.msg_source = dr[SQLiteHelperUtils.MessageTable.MESSAGE_SOURCE].ToString();
                    msg.message_content = dr[SQLiteHelperUtils.MessageTable.MESSAGE_CONTENT].ToString();
                    msg.message_id = dr[SQLiteHelperUtils.MessageTable.MESSAGE_ID].ToString();
                    msg.message_state = int.Parse(dr[SQLiteHelperUtils.MessageTable.MESSAGE_STATE].ToString());
                    msg.message_type = int.Parse(dr[SQLiteHelperUtils.MessageTable.MESSAGE_TYPE].ToString());
                    msg.opposite_head_image = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_HEAD_IMAGE].ToString();
                    msg.opposite_user_id = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID].ToString();
                    msg.opposite_user_name = dr[SQLiteHelperUtils.MessageTable.OPPOSITE_USER_NAME].ToString();
                    msg.send_attach_name = dr[SQLiteHelperUtils.MessageTable.SEND_ATTACH_NAME].ToString();
                    CurMessageList.Add(msg);
                }
            }
        }

        /// <summary>
        /// 校验消息状态
        /// </summary>
        public static void syncMessageState(String userId, String opposite_user_id)
        {
            List<String> msgId_list = new List<String>();

            // Selects this conversation's messages that are still in the initial state, oldest
            // first, to find those that have sat there too long.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.MESSAGE_STATE + " = '" + SQLiteHelperUtils.MessageTable.STATE_INIT + "' AND " + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "' ORDER BY " + SQLiteHelperUtils.MessageTable.CREATE_TIME + " ASC ");
            if (dt != null && dt.Rows.Count > 0)
            {
                long current_time = DateTime.Now.ToFileTime();

                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    long send_time = long.Parse(dt.Rows[k][SQLiteHelperUtils.MessageTable.CREATE_TIME].ToString());
                    // ToFileTime counts 100-nanosecond intervals, so if create_time uses the same
                    // unit, 300000000 is 30 seconds. For example, a message created 45 s ago
                    // differs by 450000000 and is marked as an error, while one created 10 s ago
                    // is left alone.
                    if (current_time - send_time > 300000000L)
                    {
                        String msgId = dt.Rows[k][SQLiteHelperUtils.MessageTable.MESSAGE_ID].ToString();
                        msgId_list.Add(msgId);
                    }
                }
            }

            if (msgId_list.Count > 0)
            {
                for (int k = 0; k < msgId_list.Count; k++)
                {
                    // Each stale message is switched to the error state with its own UPDATE, keyed
                    // by message id. updateMessageState returns early for empty or "0" ids.
                    updateMessageState(userId, msgId_list[k], SQLiteHelperUtils.MessageTable.STATE_ERROR);
                }
            }
        }



        /// <summary>
        /// 更改消息状态
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="msgId"></param>
        /// <param name="state"></param>
        public static bool updateMessageState(String userId, String msgId, int state)
        {
            // An empty or "0" message id is rejected with false before any SQL runs. Otherwise the
            // result is executeSql's, and every row of the user with that message id gets the new
            // state.
            if (String.IsNullOrEmpty(msgId) || msgId.Equals("0"))
            {
                return false;
            }
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.MessageTable.TABLE_NAME
               + " SET " + SQLiteHelperUtils.MessageTable.MESSAGE_STATE + " = '" + state + "'"
               + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND  " + SQLiteHelperUtils.MessageTable.MESSAGE_ID + " = '" + escapeSql(msgId) + "'");
        }


        /// <summary>
        /// 根据ID查询消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static MessageBean getMessageById(String userId, int id)
        {
            // Fills only state, type, content, contact id and attachment name; the other fields
            // keep their defaults. A parse failure is logged and yields null, and so does a
            // missing row.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.ID + " = '" + id + "'");
            try
            {
                MessageBean bean = new MessageBean();
                if (dt != null && dt.Rows.Count > 0)
                {
                    bean.message_state = int.Parse(dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_STATE].ToString());
                    bean.message_type = int.Parse(dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_TYPE].ToString());
                    bean.message_content = dt.Rows[0][SQLiteHelperUtils.MessageTable.MESSAGE_CONTENT].ToString();
                    bean.opposite_user_id = dt.Rows[0][SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID].ToString();
                    bean.attach_name = dt.Rows[0][SQLiteHelperUtils.MessageTable.ATTACH_NAME].ToString();
                    return bean;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getMessageById failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// 更新语音消息长度
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="attachName"></param>
        /// <param name="length"></param>
        public static void updateVoiceMessageLengthByAttachName(String userId, String attachName, String length)
        {
            // Matches on attachment name rather than row id, so every message of the user carrying
            // that attachment name gets the length string as its content.
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " SET " + SQLiteHelperUtils.MessageTable.MESSAGE_CONTENT + " = '" + escapeSql(length) + "'"
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.ATTACH_NAME + " = '" + escapeSql(attachName) + "'");
        }

        /// <summary>
        /// 更新本地的文件路径
        /// </summary>
        public static void updateMessageLocalFFilePathById(String userId, String localPath, int id)
        {
            // Stores a local file path on one message row, selected by row id within the user's
            // messages.
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " SET " + SQLiteHelperUtils.MessageTable.LOCAL_FILE_PATH + " = '" + escapeSql(localPath) + "'"
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.ID + " = '" + id + "'");
        }


        public static List<String> getMessageImageList(String userId,String oppositeUserId)
        {
            // Selects only state and the two attachment-name columns for this conversation's image
            // messages, which is all the name choice below needs.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT " + SQLiteHelperUtils.MessageTable.MESSAGE_STATE + ", " +
                SQLiteHelperUtils.MessageTable.ATTACH_NAME + ", " + SQLiteHelperUtils.MessageTable.SEND_ATTACH_NAME + " FROM "
                + SQLiteHelperUtils.MessageTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(oppositeUserId) + "' AND " + SQLiteHelperUtils.MessageTable.MESSAGE_TYPE + " = '"+MessageType.MSG_TYPE_IMAGE+"'");
            try
            {
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    List<String> list = new List<string>();
                    for(int k=0;k<dt.Rows.Count;k++)
                    {
                        String attach_name = "";
                        int state = int.Parse(dt.Rows[k][SQLiteHelperUtils.MessageTable.MESSAGE_STATE].ToString());
                        // Received images take their name from attach_name; every other state uses
                        // send_attach_name. Rows with an empty name are skipped, so the list can
                        // be empty even when image rows exist.
                        if (state == SQLiteHelperUtils.MessageTable.STATE_RECEIVED)
                        {
                            attach_name = dt.Rows[k][SQLiteHelperUtils.MessageTable.ATTACH_NAME].ToString();
                        }
                        else
                        {
                            attach_name = dt.Rows[k][SQLiteHelperUtils.MessageTable.SEND_ATTACH_NAME].ToString();
                        }
                        if (String.IsNullOrEmpty(attach_name))
                        {
                            continue;
                        }
                        list.Add(attach_name);
                    }
                    return list;
                }
                else
                {
                    // No image rows gives null rather than an empty list. A state that fails to
                    // parse is logged and also gives null.
                    return null;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getMessageImageList failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        #endregion

        #region 通讯录

        /// <summary>
        /// 查询message消息（Echat通讯录功能目的在于显示交谈过的好友）
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static DataTable getMessageDataTable(String userId)
        {
            // Returns every message of the user, newest first, with no filter on contact or type.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' ORDER BY " + SQLiteHelperUtils.MessageTable.CREATE_TIME + " DESC ");
        }

        /// <summary>
        /// 更新消息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="opposite_user_id"></param>
        /// <param name="name"></param>
        /// <param name="head_image"></param>
        public static void updateMessageItem(String userId, String opposite_user_id, String name, String head_image)
        {
            String sortKey = "";
            try
            {
                sortKey = EcanConvertToCh.convertToSortkey(name);
            }
            catch (Exception)
            {
                LogUtils.error("MessageDAO", "convert to sort key failed.");
            }
            // Every stored message with this contact takes the given name and head image.
            // Conversation summaries are updated separately by updateWhatsupBean.
            SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " SET " + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_NAME + " = '" + escapeSql(name) + "',"
                + SQLiteHelperUtils.MessageTable.OPPOSITE_HEAD_IMAGE + " = '" + escapeSql(head_image) + "'  "
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND " + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "'");
        }

        #endregion

        #region 呼叫历史

        /// <summary>
        /// 删除CallHistory消息
        /// </summary>
        /// <param name="userId"></param>
        public static bool removeCallMessages(String userId)
        {
            // Deletes all of the user's rows whose type is one of the six listed codes. The three
            // call-history queries below select the same six codes, so a change to the set has to
            // be made in all four places.
            return SQLiteHelperUtils.executeSql("Delete FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                + SQLiteHelperUtils.MessageTable.MESSAGE_TYPE + " IN (" + 11103 + ", " + 11105 + ", " + 11104 + ", " + 11100 + ", " + 11102 + ", " + 11101 + ")");
        }

        /// <summary>
        /// 获取Call的对话记录记录
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static DataTable getCallMessageContentDataTable(String userId)
        {
            // Returns all call rows of the user, newest first.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                + "' AND " + SQLiteHelperUtils.MessageTable.MESSAGE_TYPE
                + " IN (" + 11103 + ", " + 11105 + ", " + 11104 + ", " + 11100 + ", " + 11102 + ", " + 11101 + ")" + "  ORDER BY " + SQLiteHelperUtils.MessageTable.CREATE_TIME + " DESC ");
        }

        /// <summary>
        /// 获取Call的对话记录记录
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="opposite_user_id"></param>
        /// <returns></returns>
        public static DataTable getCallMessageContentDataTableByOppositeUserId(String userId, String opposite_user_id)
        {
            // Returns call rows with one contact, newest first.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId) + "' AND "
                + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " = '" + escapeSql(opposite_user_id) + "' AND "
                + SQLiteHelperUtils.MessageTable.MESSAGE_TYPE + " IN (" + 11103 + ", " + 11105 + ", " + 11104 + ", " + 11100 + ", " + 11102 + ", " + 11101 + ")"
                + "  ORDER BY " + SQLiteHelperUtils.MessageTable.CREATE_TIME + " DESC ");
        }



        /// <summary>
        /// 搜索h通话历史
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        public static DataTable SearchHistory(String userId, String search)
        {
            // Filters call rows by a substring of name or contact id, newest first. Unlike
            // searchWhatsup it does not match on a sort key, which the message table is not given
            // here.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MessageTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userId)
                + "' AND " + SQLiteHelperUtils.MessageTable.MESSAGE_TYPE + " IN (" + 11103 + ", " + 11105 + ", " + 11104 + ", " + 11100 + ", " + 11102 + ", " + 11101 + ")"
                + "  AND (" + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_NAME + " LIKE '%" + escapeSql(search) + "%' OR " + SQLiteHelperUtils.MessageTable.OPPOSITE_USER_ID + " LIKE '%" + escapeSql(search) + "%')"
                + "COLLATE NOCASE ORDER BY " + SQLiteHelperUtils.MessageTable.CREATE_TIME + " DESC ");
        }

        #endregion



    }
}
