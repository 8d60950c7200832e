/*
 * Stores outbound call tasks per user in a local SQLite table through SQLiteHelperUtils. Each SQL
 * statement is built as text, with the user id and phone number quoted as literals. Tasks are
 * saved as a list, counted up with updateCallTime, and removed singly by phone or all at once.
 * They are read back either as a raw DataTable or as callTask objects. deleteByPhone and
 * updateCallTime return true whatever executeSql reports, so callers get no failure signal from them.
 */
using EvsaNia.SqliteHelpers;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvsaNia.Call
{
    class CallTaskDao
    {
        /** 转义 SQL 字符串中的单引号 */
        private static string escape(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal: it's becomes
            // it''s. Null stays null, and concatenating null adds nothing, so a null user id
            // matches rows whose user id is empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /** 清空数据库中任务 */
        public static bool clear(string userId)
        {
            // Removes every task of this user only; rows of other users are left.
            string sql3 = "DELETE FROM " + SQLiteHelperUtils.CallTaskTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = " + "'" + escape(userId) + "'";
            bool successBoolean = SQLiteHelperUtils.executeSql(sql3);
            return successBoolean;
        }

        /** 删除某一任务*/
        public static bool deleteByPhone(string userId, string phone)
        {
            // A phone listed twice for the user deletes both rows.
            string sql3 = "DELETE FROM " + SQLiteHelperUtils.CallTaskTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = " + "'" + escape(userId) + "'"
                + " And " +SQLiteHelperUtils.CallTaskTable.PhoneNumber+" ="+"'"+escape(phone)+"' ";
            bool successBoolean = SQLiteHelperUtils.executeSql(sql3);
            return true;
        }

        /** 更新任务中已呼叫次数*/
        public static bool updateCallTime(string userId,string phone ,int count)
        {
            // count is written inside quotes, e.g. 3 becomes '3'; it is an int, so no escaping is
            // needed. Every row of this user with that phone gets the same count.
            string sql3 = "UPDATE "+ SQLiteHelperUtils.CallTaskTable.TABLE_NAME+
                " SET "+SQLiteHelperUtils.CallTaskTable.AlreadyCallTimes+" ="+"'"+count+"'"
                +" WHERE "+SQLiteHelperUtils.USER_ID+" = "+"'"+escape(userId)+"'"
                +" And "+SQLiteHelperUtils.CallTaskTable.PhoneNumber+" ="+"'"+escape(phone)+"' ";
            bool successBoolean = SQLiteHelperUtils.executeSql(sql3);
            return true;
        }

        /** 保存任务列表 list */
        public static bool saveCallTaskList(string userId, List<callTask> dataList)
        {
            List<String> sqlStringList = new List<String>();
            bool allSaved = true;
            // Null entries are skipped. Each bean becomes its own INSERT, passed to executeSql
            // straight away. Nothing checks for rows already present, so saving the same list
            // twice issues the same inserts twice.
            foreach (callTask bean in dataList)
            {
                if (bean == null)
                    continue;

                    // Column order in the list matches the value order below; numeric fields are
                    // quoted too, and the text fields go through escape.
                    string sql3 = "INSERT INTO " + SQLiteHelperUtils.CallTaskTable.TABLE_NAME 
                        + "(" + SQLiteHelperUtils.USER_ID 
                        + "," + SQLiteHelperUtils.CallTaskTable.Id
                        + "," + SQLiteHelperUtils.CallTaskTable.OrgId
                        + "," + SQLiteHelperUtils.CallTaskTable.GroupId
                        + "," + SQLiteHelperUtils.CallTaskTable.UserId
                        + "," + SQLiteHelperUtils.CallTaskTable.CompanyName
                        + "," + SQLiteHelperUtils.CallTaskTable.Name
                        + "," + SQLiteHelperUtils.CallTaskTable.Position
                        + "," + SQLiteHelperUtils.CallTaskTable.PhoneNumber
                        + "," + SQLiteHelperUtils.CallTaskTable.UserLevel
                        + "," + SQLiteHelperUtils.CallTaskTable.AlreadyCallTimes
                        + ")"
                        + " VALUES ("
                        + "'" + escape(userId)
                        + "','" + bean.id
                        + "','" + bean.org_id
                        + "','" + bean.group_id
                        + "','" + bean.user_id
                        + "','" + escape(bean.company_name)
                        + "','" + escape(bean.name)
                        + "','" + escape(bean.position)
                        + "','" + escape(bean.phone_number)
                        + "','" + bean.user_level
                        + "','" + bean.already_call_times 
                        + "') ";
                    bool successBoolean = SQLiteHelperUtils.executeSql(sql3);
                    if (!successBoolean)
                        allSaved = false;
                }
          
            return allSaved;
        }


        public static DataTable getCallTaskListTable(string userId)
        {
            // Returns the table as SQLiteHelperUtils builds it, without conversion.
            string sql = "SELECT * FROM " + SQLiteHelperUtils.CallTaskTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = " + "'" + escape(userId) + "'";
            DataTable dt = SQLiteHelperUtils.getDataTable(sql);
            return dt;
        }

        public static List<callTask> getCallTaskList(string userId)
        {
            List<callTask> retList = new List<callTask>();
            string sql = "SELECT * FROM " + SQLiteHelperUtils.CallTaskTable.TABLE_NAME
                + " WHERE " + SQLiteHelperUtils.USER_ID + " = " + "'" + escape(userId) + "'";
            DataTable dt = SQLiteHelperUtils.getDataTable(sql);
            // A null table or no rows gives an empty list, never null.
            if (dt != null && dt.Rows.Count > 0)
            {
                 foreach (DataRow dr in dt.Rows)
                 {
                     callTask bean = new callTask();
                     // int.Parse needs each numeric column to hold digits; an empty or non-numeric
                     // value throws FormatException, which is not caught here.
                     bean.id = int.Parse(dr[SQLiteHelperUtils.CallTaskTable.Id].ToString());
                     bean.org_id = int.Parse(dr[SQLiteHelperUtils.CallTaskTable.OrgId].ToString());
                     bean.group_id = int.Parse(dr[SQLiteHelperUtils.CallTaskTable.GroupId].ToString());
                     bean.user_id = int.Parse(dr[SQLiteHelperUtils.CallTaskTable.UserId].ToString());
                     bean.company_name = dr[SQLiteHelperUtils.CallTaskTable.CompanyName].ToString();
                     bean.name = dr[SQLiteHelperUtils.CallTaskTable.Name].ToString();
                     bean.position = dr[SQLiteHelperUtils.CallTaskTable.Position].ToString();
                     bean.phone_number = dr[SQLiteHelperUtils.CallTaskTable.PhoneNumber].ToString();
                     bean.user_level = int.Parse(dr[SQLiteHelperUtils.CallTaskTable.UserLevel].ToString());
                     bean.already_call_times = int.Parse(dr[SQLiteHelperUtils.CallTaskTable.AlreadyCallTimes].ToString());
                     retList.Add(bean);
                 }
            }
            return retList;

        }

    }
}
