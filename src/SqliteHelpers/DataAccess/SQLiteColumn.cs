namespace EvsaNia.SqliteHelpers.DataAccess
{
    public class SQLiteColumn
    {
        public string ColumnName;
        public ColType ColDataType;
        public bool PrimaryKey;
        public bool AutoIncrement;
        public bool NotNull;
        public string DefaultValue;

        public SQLiteColumn(string colName, ColType colDataType)
            : this(colName, colDataType, false, false, false, null)
        {
        }

        public SQLiteColumn(string colName, ColType colDataType, bool primaryKey, bool autoIncrement)
            : this(colName, colDataType, primaryKey, autoIncrement, false, null)
        {
        }

        public SQLiteColumn(string colName, ColType colDataType, bool primaryKey, bool autoIncrement, bool notNull, string defaultValue)
        {
            ColumnName = colName;
            ColDataType = colDataType;
            PrimaryKey = primaryKey;
            AutoIncrement = autoIncrement;
            NotNull = notNull;
            DefaultValue = defaultValue;
        }
    }
}
