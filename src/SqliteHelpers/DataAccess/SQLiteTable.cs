using System.Collections.Generic;

namespace EvsaNia.SqliteHelpers.DataAccess
{
    public class SQLiteTable
    {
        public string TableName;
        public List<SQLiteColumn> Columns = new List<SQLiteColumn>();

        public SQLiteTable(string name)
        {
            TableName = name;
        }
    }
}
