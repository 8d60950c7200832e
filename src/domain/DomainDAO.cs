/*
 * Stores and reads one user's server settings in the local SQLite domain table through
 * SQLiteHelperUtils. saveDomain maps bean fields to column names and inserts a row. getDomainBean
 * selects rows by user id and fills a bean from the newest one. org_name is read back but never
 * written here, so it holds whatever that column already contains.
 */
using EvsaNia.SqliteHelpers;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EvsaNia.domain
{
    class DomainDAO
    {
        /// <summary>
        /// Inserts a row every time it is called, keyed by cylanex_id in the user-id column;
        /// getDomainBean reads only the most recently inserted matching row.
        /// </summary>
        public static void saveDomain(DomainBean bean)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();

            map.Add(SQLiteHelperUtils.USER_ID, bean.cylanex_id);
            map.Add(SQLiteHelperUtils.DomainTable.DOMAIN_ID, bean.domain_id);
            map.Add(SQLiteHelperUtils.DomainTable.DOMAIN_NAME, bean.name);
            map.Add(SQLiteHelperUtils.DomainTable.WEB, bean.web);
            map.Add(SQLiteHelperUtils.DomainTable.REST_API, bean.restapi);
            map.Add(SQLiteHelperUtils.DomainTable.PHP_REST_API, bean.php_restapi);
            map.Add(SQLiteHelperUtils.DomainTable.DOWNLOAD, bean.download);
            map.Add(SQLiteHelperUtils.DomainTable.NEW_PHP_REST_API, bean.new_php_restapi);
            map.Add(SQLiteHelperUtils.DomainTable.UIM, bean.uim);
            SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.DomainTable.TABLE_NAME, map);
        }

        public static DomainBean getDomainBean(string userId)
        {
            // Single quotes are doubled for the SQL literal, so "O'Neil" becomes "O''Neil". A null
            // id leaves safeUserId null, which joins as an empty string and matches rows whose id
            // is empty.
            string safeUserId = userId == null ? null : userId.Replace("'", "''");
            var sql = "SELECT * FROM " + SQLiteHelperUtils.DomainTable.TABLE_NAME + " WHERE "
              + SQLiteHelperUtils.USER_ID + " = '" + safeUserId + "' ORDER BY rowid DESC";
            var dt =SQLiteHelperUtils.getDataTable(sql);

            try
            {
                DomainBean domain = new DomainBean();
                // With no matching row, or no table, the method returns a bean whose fields are
                // all null rather than returning null.
                if (dt != null && dt.Rows.Count > 0)
                {
           
                    domain.cylanex_id = dt.Rows[0][SQLiteHelperUtils.USER_ID].ToString();
                    domain.domain_id = dt.Rows[0][SQLiteHelperUtils.DomainTable.DOMAIN_ID].ToString();
                    domain.org_name = dt.Rows[0][SQLiteHelperUtils.DomainTable.ORG_NAME].ToString();
                    domain.name = dt.Rows[0][SQLiteHelperUtils.DomainTable.DOMAIN_NAME].ToString();
                    domain.web = dt.Rows[0][SQLiteHelperUtils.DomainTable.WEB].ToString();
                    domain.restapi = dt.Rows[0][SQLiteHelperUtils.DomainTable.REST_API].ToString();
                    domain.php_restapi = dt.Rows[0][SQLiteHelperUtils.DomainTable.PHP_REST_API].ToString();
                    domain.download = dt.Rows[0][SQLiteHelperUtils.DomainTable.DOWNLOAD].ToString();
                    domain.new_php_restapi = dt.Rows[0][SQLiteHelperUtils.DomainTable.NEW_PHP_REST_API].ToString();
                    domain.uim = dt.Rows[0][SQLiteHelperUtils.DomainTable.UIM].ToString();
               
                }
                return domain;
            }
            catch (Exception ex)
            {
                Console.WriteLine("getDomainBean failed, ex : " + ex.Message.ToString());
            }
            // Null is returned only when reading a column throws, for example when a named column
            // is missing from the result.
            return null;
        }

    }
}
