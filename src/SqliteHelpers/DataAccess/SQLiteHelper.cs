using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace EvsaNia.SqliteHelpers.DataAccess
{
    /// <summary>
    /// Runs statements on the connection of the command it is given.
    /// </summary>
    public class SQLiteHelper
    {
        private SQLiteCommand cmd;

        public SQLiteHelper(SQLiteCommand command)
        {
            cmd = command;
        }

        public void BeginTransaction()
        {
            cmd.Transaction = cmd.Connection.BeginTransaction();
        }

        public void Commit()
        {
            cmd.Transaction.Commit();
            cmd.Transaction = null;
        }

        public void Execute(string sql)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar(string sql)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            return cmd.ExecuteScalar();
        }

        public DataTable Select(string sql)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            DataTable dt = new DataTable();
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
            {
                da.Fill(dt);
            }
            return dt;
        }

        public void Insert(string tableName, Dictionary<string, object> dic)
        {
            StringBuilder cols = new StringBuilder();
            StringBuilder values = new StringBuilder();
            cmd.Parameters.Clear();
            int i = 0;
            foreach (KeyValuePair<string, object> kv in dic)
            {
                if (i > 0)
                {
                    cols.Append(",");
                    values.Append(",");
                }
                cols.Append("`" + kv.Key + "`");
                values.Append("@v" + i);
                cmd.Parameters.AddWithValue("@v" + i, kv.Value);
                i++;
            }
            cmd.CommandText = "INSERT INTO `" + tableName + "`(" + cols + ") VALUES (" + values + ")";
            cmd.ExecuteNonQuery();
        }

        public void CreateTable(SQLiteTable table)
        {
            StringBuilder sb = new StringBuilder("CREATE TABLE IF NOT EXISTS `" + table.TableName + "`(");
            for (int i = 0; i < table.Columns.Count; i++)
            {
                SQLiteColumn col = table.Columns[i];
                if (i > 0)
                {
                    sb.Append(",");
                }
                sb.Append(getColumnDefinition(col));
                // A table has one key: its leading column, when that column asks for one.
                if (i == 0 && col.PrimaryKey)
                {
                    sb.Append(" PRIMARY KEY");
                    if (col.AutoIncrement && col.ColDataType == ColType.Integer)
                    {
                        sb.Append(" AUTOINCREMENT");
                    }
                }
                if (col.NotNull)
                {
                    sb.Append(" NOT NULL");
                }
                sb.Append(getDefault(col));
            }
            sb.Append(")");
            Execute(sb.ToString());
        }

        /// <summary>
        /// Creates the table when it is absent, else adds the columns of the definition that the
        /// stored table lacks; existing columns and rows stay as they are.
        /// </summary>
        public void UpdateTableStructure(string tableName, SQLiteTable table)
        {
            DataTable info = Select("PRAGMA table_info(`" + tableName + "`)");
            if (info.Rows.Count == 0)
            {
                CreateTable(table);
                return;
            }
            HashSet<string> existing = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in info.Rows)
            {
                existing.Add(row["name"].ToString());
            }
            foreach (SQLiteColumn col in table.Columns)
            {
                if (!existing.Contains(col.ColumnName))
                {
                    // SQLite can add a NOT NULL column only together with a default.
                    string notNull = (col.NotNull && col.DefaultValue != null) ? " NOT NULL" : "";
                    Execute("ALTER TABLE `" + tableName + "` ADD COLUMN " + getColumnDefinition(col) + notNull + getDefault(col));
                }
            }
        }

        private static string getColumnDefinition(SQLiteColumn col)
        {
            return "`" + col.ColumnName + "` " + (col.ColDataType == ColType.Integer ? "INTEGER" : "TEXT");
        }

        private static string getDefault(SQLiteColumn col)
        {
            if (col.DefaultValue == null || (col.PrimaryKey && col.AutoIncrement))
            {
                return "";
            }
            return " DEFAULT '" + col.DefaultValue.Replace("'", "''") + "'";
        }
    }
}
