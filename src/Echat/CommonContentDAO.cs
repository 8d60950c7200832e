/*
 * Caches a user's common content in local SQLite tables. FAQ entries, answers and company files
 * each get a save method that inserts one row per item, a getter for all of the user's rows and a
 * substring search. Every statement is built as text, with each string value passed through escape
 * and wrapped in single quotes, then run through SQLiteHelperUtils. The save methods only insert,
 * so rows already present stay unless clearCommonContent removes them first.
 */
using System;
using System.Collections.Generic;

using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;

using System.Data;
using System.Data.SQLite;

namespace EvsaNia.Echat
{
    class CommonContentDAO
    {
        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal; for example,
        /// it's becomes it''s. Null becomes an empty string, so a null field is stored as '' rather
        /// than NULL.
        /// </summary>
        private static string escape(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }

        // 清空通用应答
        public static bool clearCommonContent(string userId)
        {
            // Deletes the user's rows from the FAQ, answer and company-file tables in that order;
            // the method returns true whatever the three deletes report.
            SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.FQATable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "'");
            SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.AnswerTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "'");
            SQLiteHelperUtils.executeSql("DELETE FROM " + SQLiteHelperUtils.CompanyFilesTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "'");

            return true;
        }

        public static bool saveFQAList(string userId, List<FQAinfo> dataList)
        {
            // A failed insert does not stop the loop: later items are still tried, and the method
            // returns false at the end if any insert failed. An empty list returns true.
            bool allSaved = true;
            foreach (FQAinfo data in dataList)
            {
                // Null entries are skipped and do not count as failures.
                if (data == null)
                    continue;

                // id and org_id go through Convert.ToString, so an id of 12 is written as '12'.
                string sql = "INSERT INTO " + SQLiteHelperUtils.FQATable.TABLE_NAME + "(" +
                    SQLiteHelperUtils.USER_ID + "," +
                    SQLiteHelperUtils.FQATable.Id + "," +
                    SQLiteHelperUtils.FQATable.OrgId + "," +
                    SQLiteHelperUtils.FQATable.Question + "," +
                    SQLiteHelperUtils.FQATable.Answer + "," +
                    SQLiteHelperUtils.FQATable.CreateTime + "," +
                    SQLiteHelperUtils.FQATable.UpdateTime +
                    ") VALUES('" +
                    escape(userId) + "','" +
                    escape(Convert.ToString(data.id)) + "','" +
                    escape(Convert.ToString(data.org_id)) + "','" +
                    escape(data.question) + "','" +
                    escape(data.answer) + "','" +
                    escape(data.create_time) + "','" +
                    escape(data.update_time) + "') ";

                bool ret =  SQLiteHelperUtils.executeSql(sql);
                if (!ret)
                    allSaved = false;
            }

            return allSaved;
        }

        public static DataTable getFQAListTable(string userId)
        {
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.FQATable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "'");
        }

        public static DataTable getFQAListTableByAnswer(string userId, string answer)
        {
            // Matches rows whose answer or question contains the search text anywhere, as LIKE
            // '%text%'. An empty or null search text matches every row of the user.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.FQATable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "' AND (" + SQLiteHelperUtils.FQATable.Answer + " LIKE '%" + escape(answer) + "%' OR " + SQLiteHelperUtils.FQATable.Question + " LIKE '%" + escape(answer) + "%')");
        }

        public static bool saveAnswerList(string userId, List<CommentInfo> dataList)
        {
            bool allSaved = true;
            foreach (CommentInfo data in dataList)
            {
                if (data == null)
                    continue;

                // Here id and org_id are appended directly as ints, which gives the same quoted
                // digits as in saveFQAList.
                string sql = "INSERT INTO " + SQLiteHelperUtils.AnswerTable.TABLE_NAME + "(" +
                    SQLiteHelperUtils.USER_ID + "," +
                    SQLiteHelperUtils.AnswerTable.Id + "," +
                    SQLiteHelperUtils.AnswerTable.OrgId + "," +
                    SQLiteHelperUtils.AnswerTable.Type + "," +
                    SQLiteHelperUtils.AnswerTable.Answer + "," +
                    SQLiteHelperUtils.AnswerTable.CreateTime + "," +
                    SQLiteHelperUtils.AnswerTable.UpdateTime +
                    ") VALUES('" +
                    escape(userId) + "','" +
                    data.id + "','" +
                    data.org_id + "','" +
                    escape(data.type) + "','" +
                    escape(data.answer) + "','" +
                    escape(data.create_time) + "','" +
                    escape(data.update_time) + "') ";

                if (!SQLiteHelperUtils.executeSql(sql))
                    allSaved = false;
            }

            return allSaved;
        }

        public static DataTable getAnswerListTable(string userId)
        {
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.AnswerTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "'");
        }

        public static DataTable getAnswerListTableByAnswer(string userId, string answer)
        {
            // Only the answer column is searched, unlike the FAQ search, which also checks the
            // question.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.AnswerTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "' AND " + SQLiteHelperUtils.AnswerTable.Answer + " LIKE '%" + escape(answer) + "%'");
        }

        /// <summary>
        /// Follows the same per-item rules as saveFQAList: nulls are skipped, every item is tried,
        /// and the result is false if any insert failed.
        /// </summary>
        public static bool saveCompanyFilesList(string userId, List<CompanyFileInfo> dataList)
        {
            bool allSaved = true;
            foreach (CompanyFileInfo data in dataList)
            {
                if (data == null)
                    continue;

                string sql = "INSERT INTO " + SQLiteHelperUtils.CompanyFilesTable.TABLE_NAME + "(" +
                    SQLiteHelperUtils.USER_ID + "," +
                    SQLiteHelperUtils.CompanyFilesTable.Id + "," +
                    SQLiteHelperUtils.CompanyFilesTable.OrgId + "," +
                    SQLiteHelperUtils.CompanyFilesTable.Name + "," +
                    SQLiteHelperUtils.CompanyFilesTable.Desc + "," +
                    SQLiteHelperUtils.CompanyFilesTable.Filename + "," +
                    SQLiteHelperUtils.CompanyFilesTable.Fileurl + "," +
                    SQLiteHelperUtils.CompanyFilesTable.Keywords + "," +
                    SQLiteHelperUtils.CompanyFilesTable.CreateTime + "," +
                    SQLiteHelperUtils.CompanyFilesTable.UpdateTime +
                    ") VALUES('" +
                    escape(userId) + "','" +
                    data.id + "','" +
                    data.org_id + "','" +
                    escape(data.name) + "','" +
                    escape(data.desc) + "','" +
                    escape(data.filename) + "','" +
                    escape(data.fileurl) + "','" +
                    escape(data.keywords) + "','" +
                    escape(data.create_time) + "','" +
                    escape(data.update_time) + "') ";

                if (!SQLiteHelperUtils.executeSql(sql))
                    allSaved = false;
            }

            return allSaved;
        }

        public static DataTable getCompanyFilesListTable(string userId)
        {
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyFilesTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "'");
        }

        public static DataTable getCompanyListTableByFileName(string userId, string filename)
        {
            // Searches only the stored file name; name, description and keywords are not matched.
            return SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.CompanyFilesTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + escape(userId) + "' AND " + SQLiteHelperUtils.CompanyFilesTable.Filename + " LIKE '%" + escape(filename) + "%'");
        }
    }
}
