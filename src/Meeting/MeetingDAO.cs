/*
 * Stores meetings and their invited members in two local SQLite tables through SQLiteHelperUtils,
 * each row keyed by the user id and, for members, the meeting key. Most statements are built as
 * SQL text with string values passed through escapeSql, while addInviteMemberItem and
 * addMeetingItem hand a column-to-value dictionary to addNewItem. saveMeetingMember replaces a
 * meeting's whole member list, addInviteMemberItem and removeInviteMemberItem change single
 * members, and updateMeetingInviteACK records a member's reply. getMeetingItemByInMeetingType
 * turns the last matching meeting row back into a MeetingBean.
 */
using EvsaNia.Conference;
using EvsaNia.SqliteHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;

namespace EvsaNia.Meeting
{
    class MeetingDAO
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static String escapeSql(String value)
        {
            // Doubling each single quote keeps the value inside its quoted SQL literal, so it's
            // becomes it''s; a null comes back as null, which string concatenation turns into an
            // empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        //// <summary>
        /// 保存meeting member
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static bool saveMeetingMember(ObservableCollection<CreateNewConfOrGroupChatScreen.SelectedContacts> mInviteMemberlist
            , String userid, String meetingkey)
        {
            // 清空之前的成员
            if (!clearMeetingMember(userid,meetingkey))
            {
                // If the old members cannot be deleted, nothing is inserted, so the stored list is
                // never a mix of old and new rows.
                CylanexConstants.showLog("saveMeetingInfo failed, clear failed.");
                return false;
            }

            // The clear has already run, so a null or empty list leaves the meeting with no stored
            // members and still returns false.
            if(mInviteMemberlist == null || mInviteMemberlist.Count<=0) return false;

            // One INSERT per contact is collected and the whole list goes to
            // commitExecuteTranscation in a single call, whose result is returned; each new member
            // starts with invite ack InviteStatus.DEFAULT.
            List<string> sqlLsit = new List<string>();
            foreach (CreateNewConfOrGroupChatScreen.SelectedContacts contact in mInviteMemberlist)
            {

                String sql = "INSERT INTO " + SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME
                    + "(" + SQLiteHelperUtils.USER_ID + ","
                    + SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY + ","
                    + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_USER_ID + ","
                    + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_HEAD_IMAGE + ","
                    + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_DISPLAY_NAME + ","
                    + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_INVITE_ACK + ")"
                    + " VALUES ('" + escapeSql(userid) + "','" + escapeSql(meetingkey) + "','" 
                    + escapeSql(contact.selected_contact_user_id) + "','" + escapeSql(contact.selected_contact_head_image) 
                    + "','" + escapeSql(contact.selected_contact_display_name) + "','" + (int)InviteStatus.DEFAULT + "')";
                sqlLsit.Add(sql);
            }

            return SQLiteHelperUtils.commitExecuteTranscation(sqlLsit);
        }

        /// <summary>
        /// 清空meeting member
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static bool clearMeetingMember(String userid, String meetingkey)
        {
            // Deletes every member row for this user and meeting key; saveMeetingMember only goes
            // on to insert when this returns true.
            return SQLiteHelperUtils.executeSql
                        ("DELETE FROM " + SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userid) + "'" 
                        + " AND " + SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY+ " = '" + escapeSql(meetingkey) + "'");
        }

        /// <summary>
        /// 添加一个Meeting Invite Contact
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="meetingkey"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        public static bool addInviteMemberItem(String userid, String meetingkey, CreateNewConfOrGroupChatScreen.SelectedContacts contact)
        {
            // Checks for a row with the same user, meeting and participant; any id above zero
            // means the member is already stored, so the method returns true without inserting a
            // duplicate.
            int iResult = SQLiteHelperUtils.executeScalar("SELECT " + SQLiteHelperUtils.ID + " FROM " + SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME + " WHERE "
                + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userid) + "' AND " + SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY + " = '" + escapeSql(meetingkey) + "' AND "
                + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_USER_ID + " = '" + escapeSql(contact.selected_contact_user_id) +"'");
            if (iResult > 0)
                return true;

            // The insert goes through addNewItem with a dictionary of column values instead of SQL
            // text, so escapeSql is not applied to these values.
            Dictionary<string, object> argsDic = new Dictionary<string, object>();
            argsDic[SQLiteHelperUtils.USER_ID] = userid;
            argsDic[SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY] = meetingkey;
            argsDic[SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_USER_ID] = contact.selected_contact_user_id;
            argsDic[SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_HEAD_IMAGE] = contact.selected_contact_head_image;
            argsDic[SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_DISPLAY_NAME] = contact.selected_contact_display_name;
            argsDic[SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_INVITE_ACK] = (int)InviteStatus.DEFAULT;
            return SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME, argsDic);
        }

        /// <summary>
        /// 移除一个Meeting Invite Contact
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="meetingkey"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        public static bool removeInviteMemberItem(String userid, String meetingkey, CreateNewConfOrGroupChatScreen.SelectedContacts contact)
        {
            // Deletes only the rows for this contact's participant id; other members of the
            // meeting stay.
            return SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID 
                + " = '" + escapeSql(userid) + "' AND " + SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY + " = '" + escapeSql(meetingkey) 
                + "' AND " + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_USER_ID + " = '" + escapeSql(contact.selected_contact_user_id) + "'");
        }

        /// <summary>
        /// 获取Meeting邀请的联系人
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="meetingkey"></param>
        /// <returns></returns>
        public static DataTable getMeetingInviteUnknownMembers(String userid, String meetingkey)
        {
            // Runs the same query as getMeetingMember: every member row for this user and meeting
            // key, as a DataTable.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME + " WHERE " 
                + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userid) + "'"
                + " AND " + SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY + " = '" + escapeSql(meetingkey) + "'");
        }

        /// <summary>
        /// 获取Meeting member
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="meetingkey"></param>
        /// <returns></returns>
        public static DataTable getMeetingMember(String userid, String meetingkey)
        {
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME + " WHERE "
                + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userid) + "'" + " AND " + SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY + " = '" + escapeSql(meetingkey) + "'");
            return dt;
        }

        /// <summary>
        /// 更新联系人invite状态
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="meetingkey"></param>
        /// <param name="contact_user_id"></param>
        /// <param name="invite_ack"></param>
        /// <returns></returns>
        public static bool updateMeetingInviteACK(String userid, String meetingkey, String contact_user_id, int invite_ack)
        {
            // invite_ack is written as a quoted integer; only rows matching user, meeting key and
            // participant id all three are changed.
            return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.MeetingMemberTable.TABLE_NAME + " SET "
                + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_INVITE_ACK + " = '" + invite_ack
                + "' WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escapeSql(userid) + "'" 
                + " AND " + SQLiteHelperUtils.MeetingMemberTable.MEETING_KEY + " = '" + escapeSql(meetingkey) + "'"
                + " AND " + SQLiteHelperUtils.MeetingMemberTable.PARTICIPANTS_USER_ID + " = '" + escapeSql(contact_user_id) + "'");
        }

        /// <summary>
        /// 添加Meeting
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="bean"></param>
        /// <returns></returns>
        public static bool addMeetingItem(String userid, MeetingBean bean)
        {
            // Adds a new row on every call without checking for an existing one, so repeated joins
            // add rows and getMeetingItemByInMeetingType reads the last.
            Dictionary<string, object> argsDic = new Dictionary<string, object>();
            argsDic[SQLiteHelperUtils.USER_ID] = userid;
            argsDic[SQLiteHelperUtils.MeetingTable.IN_MEETING_TYPE] = bean.in_meeting_type;
            argsDic[SQLiteHelperUtils.MeetingTable.MEETING_KEY] = bean.meeting_key;
            argsDic[SQLiteHelperUtils.MeetingTable.DISPLAY_NAME] = bean.display_name;
            return SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.MeetingTable.TABLE_NAME, argsDic);
        }

        /// <summary>
        /// 根据in_meeting_type获取Meeting
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="in_meeting_type"></param>
        /// <returns></returns>
        public static MeetingBean getMeetingItemByInMeetingType(String userid, int in_meeting_type)
        {
            // The query has no ORDER BY, so the last row is the last one in the order SQLite
            // returns them.
            DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.MeetingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                + escapeSql(userid) + "' AND " + SQLiteHelperUtils.MeetingTable.IN_MEETING_TYPE + " = '" + in_meeting_type + "'");
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    MeetingBean bean = new MeetingBean();
                    // Only key and display name are copied back; in_meeting_type is left at 0 in
                    // the returned bean.
                    bean.meeting_key = dt.Rows[dt.Rows.Count - 1][SQLiteHelperUtils.MeetingTable.MEETING_KEY].ToString();
                    bean.display_name = dt.Rows[dt.Rows.Count - 1][SQLiteHelperUtils.MeetingTable.DISPLAY_NAME].ToString();
                    return bean;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getMeetingItemByUserid failed,ex=" + e.Message.ToString());
            }
            // null when no row matches, no table comes back, or reading a column throws.
            return null;
        }
    }
}
