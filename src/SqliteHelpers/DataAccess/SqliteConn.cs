using System.Data;
using System.Data.SQLite;
using System.Threading;

namespace EvsaNia.SqliteHelpers.DataAccess
{
    /// <summary>
    /// One connection to the app's database file, shared by every caller. GetConnection holds it
    /// for the calling thread until the matching ReleaseConn; the last release closes it, which
    /// also rolls back a transaction that was never committed.
    /// </summary>
    public class SqliteConn
    {
        private static readonly SqliteConn instance = new SqliteConn();
        private readonly object connLock = new object();
        private SQLiteConnection connection;
        private int holders;

        public static SqliteConn GetInstance()
        {
            return instance;
        }

        public SQLiteConnection GetConnection()
        {
            Monitor.Enter(connLock);
            holders++;
            if (connection == null)
            {
                connection = new SQLiteConnection("Data Source=" + config.DataSourcePath);
            }
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            return connection;
        }

        public void ReleaseConn()
        {
            // Callers release in a finally, also when GetConnection was never reached.
            if (!Monitor.IsEntered(connLock))
            {
                return;
            }
            try
            {
                if (--holders == 0 && connection != null)
                {
                    connection.Close();
                }
            }
            finally
            {
                Monitor.Exit(connLock);
            }
        }
    }
}
