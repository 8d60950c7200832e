using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;
using EvsaNia.SqliteHelpers.DataAccess;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using ConfTab = EvsaNia.SqliteHelpers.SQLiteHelperUtils.ConferenceTable;
using MemberTab = EvsaNia.SqliteHelpers.SQLiteHelperUtils.ConferenceMemberTable;
using ChatTab = EvsaNia.SqliteHelpers.SQLiteHelperUtils.ConferenceChatTable;

namespace EvsaNia.Conference
{
    class ConferenceDAO
    {
        private const string TAG = "[CYLANEX]ConferenceDAO";

        /// <summary>
        /// Runs one statement with its values bound as @p0, @p1 ...; returns the rows of a query,
        /// an empty table for other statements, or null when it fails.
        /// </summary>
        private static DataTable run(string sql, params object[] args)
        {
            try
            {
                SQLiteConnection conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + i, args[i]);
                    }
                    DataTable dt = new DataTable();
                    if (!sql.StartsWith("SELECT"))
                    {
                        cmd.ExecuteNonQuery();
                        return dt;
                    }
                    using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
                    {
                        da.Fill(dt);
                    }
                    return dt;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "run failed, ex : " + ex.Message + ", sql = " + sql);
                return null;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        private static string whereUser(string extra)
        {
            return " WHERE " + SQLiteHelperUtils.USER_ID + " = @p0 AND " + extra;
        }

        #region conference
        public static bool isConferenceExist(string userId, string groupUUID)
        {
            DataTable dt = run("SELECT " + SQLiteHelperUtils.ID + " FROM " + ConfTab.TABLE_NAME + whereUser(ConfTab.GROUP_UUID + " = @p1"), userId, groupUUID);
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Replaces the stored conference, its members when the bean carries them, and its entry in
        /// the conversation list.
        /// </summary>
        public static void saveConferenceBean(string userId, ConferenceBean bean)
        {
            if (bean == null || string.IsNullOrEmpty(bean.group_uuid))
            {
                return;
            }
            run("DELETE FROM " + ConfTab.TABLE_NAME + whereUser(ConfTab.GROUP_UUID + " = @p1"), userId, bean.group_uuid);
            long time = MessageUtils.getNetDatetime();
            Dictionary<string, object> values = new Dictionary<string, object>();
            values[SQLiteHelperUtils.USER_ID] = userId;
            values[ConfTab.GROUP_UUID] = bean.group_uuid;
            values[ConfTab.CYLANEX_ID] = bean.host_user_id;
            values[ConfTab.DIALIN_NUMBER] = bean.dialin_number;
            values[ConfTab.HOST_ACCESS] = bean.host_access;
            values[ConfTab.GUEST_ACCESS] = bean.guest_access;
            values[ConfTab.CONF_NAME] = bean.conf_name;
            values[ConfTab.CONF_ID] = bean.conf_id;
            values[ConfTab.TYPE] = bean.type;
            values[ConfTab.RECURRING] = bean.recurring.ToString();
            values[ConfTab.PASSWORD] = bean.password;
            values[ConfTab.SERVER_CONF_NAME] = bean.server_conf_name;
            values[ConfTab.IS_GROUP_CHAT] = bean.is_group_chat ? ConfTab.IS_GROUP_CHAT_GROUP_CHAT : ConfTab.NOT_GROUP_CHAT_GROUP_CHAT;
            values[ConfTab.HAS_VIDEO] = bean.has_video ? 1 : 0;
            values[ConfTab.CREATE_TIME] = time;
            SQLiteHelperUtils.addNewItem(ConfTab.TABLE_NAME, values);

            if (bean.member_list != null)
            {
                run("DELETE FROM " + MemberTab.TABLE_NAME + whereUser(MemberTab.GROUP_UUID + " = @p1"), userId, bean.group_uuid);
                foreach (ConferenceMember member in bean.member_list)
                {
                    Dictionary<string, object> m = new Dictionary<string, object>();
                    m[SQLiteHelperUtils.USER_ID] = userId;
                    m[MemberTab.GROUP_UUID] = bean.group_uuid;
                    m[MemberTab.CYLANEX_ID] = member.cylanex_id;
                    m[MemberTab.DISPLAY_NAME] = member.display_name;
                    m[MemberTab.PHONE_NUMBER] = member.phone_number;
                    m[MemberTab.HEAD_IMAGE] = member.head_image;
                    m[MemberTab.EMAIL] = member.email;
                    m[MemberTab.STATE] = member.state;
                    m[MemberTab.USER_TYPE] = member.user_type;
                    m[MemberTab.IS_GROUP_CHAT] = member.is_group_chat;
                    m[MemberTab.IS_MUTE] = MemberTab.MUTE_STATE_UNMUTE;
                    m[MemberTab.IS_VIDEO] = MemberTab.VIDEO_CLOSE;
                    SQLiteHelperUtils.addNewItem(MemberTab.TABLE_NAME, m);
                }
            }

            WhatsupBean whatsup = new WhatsupBean();
            whatsup.opposite_user_id = bean.group_uuid;
            whatsup.opposite_user_name = bean.conf_name;
            whatsup.update_time = time;
            if (bean.is_group_chat)
            {
                whatsup.summary_type = SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_GROUP_CHAT;
                whatsup.last_content = WhatsupBean.LAST_CONTENT_FOR_GROUP_CHAT;
                whatsup.opposite_head_image = WhatsupBean.WHATS_UP_IMAGE_FOR_GROUP_CHAT;
            }
            else
            {
                whatsup.summary_type = SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_CONFERENCE;
                whatsup.last_content = bean.has_video ? WhatsupBean.LAST_CONTENT_FOR_VIDEO_CONFERENCE : WhatsupBean.LAST_CONTENT_FOR_VOICE_CONFERENCE;
                whatsup.opposite_head_image = bean.has_video ? WhatsupBean.WHATS_UP_IMAGE_FOR_VIDEO_CONFERENCE : WhatsupBean.WHATS_UP_IMAGE_FOR_VOICE_CONFERENCE;
            }
            MessageDAO.addWhatsupBean(userId, whatsup);
        }

        public static ConferenceBean getConferenceByGroupUUID(string userId, string groupUUID)
        {
            DataTable dt = run("SELECT * FROM " + ConfTab.TABLE_NAME + whereUser(ConfTab.GROUP_UUID + " = @p1"), userId, groupUUID);
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            try
            {
                DataRow row = dt.Rows[0];
                ConferenceBean bean = new ConferenceBean();
                bean.group_uuid = row[ConfTab.GROUP_UUID].ToString();
                bean.host_user_id = row[ConfTab.CYLANEX_ID].ToString();
                bean.dialin_number = row[ConfTab.DIALIN_NUMBER].ToString();
                bean.host_access = row[ConfTab.HOST_ACCESS].ToString();
                bean.guest_access = row[ConfTab.GUEST_ACCESS].ToString();
                bean.conf_name = row[ConfTab.CONF_NAME].ToString();
                bean.conf_id = row[ConfTab.CONF_ID].ToString();
                bean.type = row[ConfTab.TYPE].ToString();
                int recurring;
                int.TryParse(row[ConfTab.RECURRING].ToString(), out recurring);
                bean.recurring = recurring;
                bean.password = row[ConfTab.PASSWORD].ToString();
                bean.server_conf_name = row[ConfTab.SERVER_CONF_NAME].ToString();
                bean.is_group_chat = toInt(row[ConfTab.IS_GROUP_CHAT]) == ConfTab.IS_GROUP_CHAT_GROUP_CHAT;
                bean.has_video = toInt(row[ConfTab.HAS_VIDEO]) == 1;
                return bean;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "getConferenceByGroupUUID failed, ex : " + ex.Message);
                return null;
            }
        }

        public static void updateLastestConfOrGroupTime(string userId, string groupUUID, long time)
        {
            run("UPDATE " + ConfTab.TABLE_NAME + " SET " + ConfTab.CREATE_TIME + " = @p2" + whereUser(ConfTab.GROUP_UUID + " = @p1"), userId, groupUUID, time);
        }

        public static DataTable getConferenceMemberTable(string userId, string groupUUID)
        {
            return run("SELECT * FROM " + MemberTab.TABLE_NAME + whereUser(MemberTab.GROUP_UUID + " = @p1")
                + " ORDER BY " + MemberTab.USER_TYPE + ", " + SQLiteHelperUtils.ID, userId, groupUUID);
        }
        #endregion

        #region chat
        public static void saveConferenceChat(string userId, ConferenceChatBean bean)
        {
            if (bean == null)
            {
                return;
            }
            Dictionary<string, object> values = new Dictionary<string, object>();
            values[SQLiteHelperUtils.USER_ID] = userId;
            values[ChatTab.GROUP_UUID] = bean.group_uuid;
            values[ChatTab.CYLANEX_ID] = bean.cylanex_id;
            values[ChatTab.DISPLAY_NAME] = bean.display_name;
            values[ChatTab.HEAD_IMAGE] = bean.head_image;
            values[ChatTab.CHAT_CONTENT] = bean.chat_content;
            values[ChatTab.CHAT_ATTACHMENT] = bean.chat_attachment;
            values[ChatTab.CHAT_TYPE] = bean.chat_type;
            values[ChatTab.CHAT_STATE] = bean.chat_state;
            values[ChatTab.CHAT_LOCAL_ID] = bean.chat_local_id.ToString();
            values[ChatTab.UPDATE_TIME] = bean.update_time;
            values[ChatTab.HAS_READ] = bean.has_read;
            values[ChatTab.IS_GROUP_CHAT] = bean.is_group_chat;
            values[ChatTab.LOCAL_FILE_PATH] = bean.local_file_path;
            values[ChatTab.FROM_USER_ID] = bean.from_user_id;
            values[ChatTab.TO_USER_ID] = bean.to_user_id;
            values[ChatTab.NOTIFY_TYPE] = bean.notify_type;
            SQLiteHelperUtils.addNewItem(ChatTab.TABLE_NAME, values);
        }

        /// <summary>
        /// Stores a chat line that came from the server; its create_time is its local id, which is
        /// what checkConferenceChatBychat_local_id looks for.
        /// </summary>
        public static void saveReceivedConferenceChat(string userId, MessageJSONBean json)
        {
            if (json == null)
            {
                return;
            }
            ConferenceChatBean bean = new ConferenceChatBean();
            bean.group_uuid = string.IsNullOrEmpty(json.to_group_uuid) ? json.to_user_id : json.to_group_uuid;
            bean.cylanex_id = json.from_user_id;
            bean.from_user_id = json.from_user_id;
            bean.display_name = string.IsNullOrEmpty(json.displayname) ? json.from_user_id : json.displayname;
            bean.head_image = json.head_image;
            bean.chat_content = json.msg_content;
            bean.chat_attachment = string.IsNullOrEmpty(json.file_name) ? "" : json.from_user_id + ":" + json.file_name;
            bean.chat_type = json.msg_type;
            bean.chat_state = ChatTab.STATE_RECEIVED;
            bean.update_time = json.create_time;
            bean.chat_local_id = json.create_time;
            bean.has_read = userId.Equals(json.from_user_id) ? ChatTab.READ : ChatTab.UNREAD;
            bean.is_group_chat = json.is_group_chat ? ChatTab.IS_GROUP_CHAT_GROUP_CHAT : ChatTab.NOT_GROUP_CHAT_GROUP_CHAT;
            saveConferenceChat(userId, bean);
        }

        public static bool checkConferenceChatBychat_local_id(string userId, long localId)
        {
            DataTable dt = run("SELECT " + SQLiteHelperUtils.ID + " FROM " + ChatTab.TABLE_NAME + whereUser(ChatTab.CHAT_LOCAL_ID + " = @p1"), userId, localId.ToString());
            return dt != null && dt.Rows.Count > 0;
        }

        public static ConferenceChatBean getConferenceChatBychat_local_id(string userId, long localId)
        {
            DataTable dt = run("SELECT * FROM " + ChatTab.TABLE_NAME + whereUser(ChatTab.CHAT_LOCAL_ID + " = @p1"), userId, localId.ToString());
            return dt == null || dt.Rows.Count == 0 ? null : toChatBean(dt.Rows[0]);
        }

        /// <summary>
        /// Fills the list with the newest count lines of the group, oldest first.
        /// </summary>
        public static void getGroupContentDataTable(ref ObservableCollection<ConferenceChatBean> list, string userId, string groupUUID, int count)
        {
            DataTable dt = run("SELECT * FROM (SELECT * FROM " + ChatTab.TABLE_NAME + whereUser(ChatTab.GROUP_UUID + " = @p1")
                + " ORDER BY " + ChatTab.UPDATE_TIME + " DESC, " + SQLiteHelperUtils.ID + " DESC LIMIT @p2) ORDER BY "
                + ChatTab.UPDATE_TIME + ", " + SQLiteHelperUtils.ID, userId, groupUUID, count);
            if (dt == null)
            {
                return;
            }
            list.Clear();
            foreach (DataRow row in dt.Rows)
            {
                ConferenceChatBean bean = toChatBean(row);
                if (bean != null)
                {
                    list.Add(bean);
                }
            }
        }

        public static List<string> getConferenceMessageImageList(string userId, string groupUUID)
        {
            List<string> images = new List<string>();
            DataTable dt = run("SELECT " + ChatTab.CHAT_ATTACHMENT + " FROM " + ChatTab.TABLE_NAME + whereUser(ChatTab.GROUP_UUID + " = @p1 AND "
                + ChatTab.CHAT_TYPE + " = @p2") + " ORDER BY " + ChatTab.UPDATE_TIME + ", " + SQLiteHelperUtils.ID, userId, groupUUID, MessageType.MSG_TYPE_IMAGE);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    images.Add(row[0].ToString());
                }
            }
            return images;
        }

        public static void updateConferenceChatLocalFilePathById(string userId, string localFilePath, int id)
        {
            run("UPDATE " + ChatTab.TABLE_NAME + " SET " + ChatTab.LOCAL_FILE_PATH + " = @p1" + whereUser(SQLiteHelperUtils.ID + " = @p2"), userId, localFilePath, id);
        }

        public static void updateConferenceChatState(string userId, long localId, int state)
        {
            run("UPDATE " + ChatTab.TABLE_NAME + " SET " + ChatTab.CHAT_STATE + " = @p2" + whereUser(ChatTab.CHAT_LOCAL_ID + " = @p1"), userId, localId.ToString(), state);
        }

        public static void updateUnreadConferenceGroupChatAsRead(string userId, string groupUUID)
        {
            run("UPDATE " + ChatTab.TABLE_NAME + " SET " + ChatTab.HAS_READ + " = @p2" + whereUser(ChatTab.GROUP_UUID + " = @p1"), userId, groupUUID, ChatTab.READ);
        }

        public static int getAllUnreadConfAndGroupChatCount(string userId)
        {
            DataTable dt = run("SELECT COUNT(*) FROM " + ChatTab.TABLE_NAME + whereUser(ChatTab.HAS_READ + " = @p1"), userId, ChatTab.UNREAD);
            return dt == null || dt.Rows.Count == 0 ? 0 : Convert.ToInt32(dt.Rows[0][0]);
        }

        public static void deleteSingleGroupChat(string userId, long localId)
        {
            run("DELETE FROM " + ChatTab.TABLE_NAME + whereUser(ChatTab.CHAT_LOCAL_ID + " = @p1"), userId, localId.ToString());
        }

        public static void deleteAllGroupChat(string userId, string groupUUID)
        {
            run("DELETE FROM " + ChatTab.TABLE_NAME + whereUser(ChatTab.GROUP_UUID + " = @p1"), userId, groupUUID);
        }

        /// <summary>
        /// Deletes every chat line of the conversation; the conference itself stays.
        /// </summary>
        public static void deleteConferenceGroupAllContent(string userId, string groupUUID)
        {
            deleteAllGroupChat(userId, groupUUID);
        }

        private static ConferenceChatBean toChatBean(DataRow row)
        {
            try
            {
                ConferenceChatBean bean = new ConferenceChatBean();
                bean.group_uuid = row[ChatTab.GROUP_UUID].ToString();
                bean.cylanex_id = row[ChatTab.CYLANEX_ID].ToString();
                bean.display_name = row[ChatTab.DISPLAY_NAME].ToString();
                bean.head_image = row[ChatTab.HEAD_IMAGE].ToString();
                bean.chat_content = row[ChatTab.CHAT_CONTENT].ToString();
                bean.chat_attachment = row[ChatTab.CHAT_ATTACHMENT].ToString();
                bean.chat_type = toInt(row[ChatTab.CHAT_TYPE]);
                bean.chat_state = toInt(row[ChatTab.CHAT_STATE]);
                bean.chat_local_id = long.Parse(row[ChatTab.CHAT_LOCAL_ID].ToString());
                bean.update_time = row[ChatTab.UPDATE_TIME] == DBNull.Value ? 0 : Convert.ToInt64(row[ChatTab.UPDATE_TIME]);
                bean.has_read = toInt(row[ChatTab.HAS_READ]);
                bean.is_group_chat = toInt(row[ChatTab.IS_GROUP_CHAT]);
                bean.local_file_path = row[ChatTab.LOCAL_FILE_PATH].ToString();
                bean.from_user_id = row[ChatTab.FROM_USER_ID].ToString();
                bean.to_user_id = row[ChatTab.TO_USER_ID].ToString();
                bean.notify_type = toInt(row[ChatTab.NOTIFY_TYPE]);
                return bean;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "toChatBean failed, ex : " + ex.Message);
                return null;
            }
        }

        private static int toInt(object value)
        {
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }
        #endregion
    }
}
