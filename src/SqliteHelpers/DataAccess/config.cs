using System.Configuration;
using EvsaNia.Utils;

namespace EvsaNia.SqliteHelpers.DataAccess
{
    /// <summary>
    /// Settings of the local database, read from the appSettings of the app's config file.
    /// </summary>
    public static class config
    {
        public static readonly string DB_FILE_NAME = "Cylanex.db";

        // Compared by SQLiteHelperUtils with the user_version stored in the file.
        public static string DataSourceVersion
        {
            get { return ConfigurationManager.AppSettings["DataSourceVersion"]; }
        }

        // The database file: the DataSourcePath setting when given, else the file in the app's data folder.
        public static string DataSourcePath
        {
            get { return ConfigurationManager.AppSettings["DataSourcePath"] ?? getDefaultPath(); }
        }

        private static string getDefaultPath()
        {
            return FileUtils.getAppDataPath() + "\\" + DB_FILE_NAME;
        }
    }
}
