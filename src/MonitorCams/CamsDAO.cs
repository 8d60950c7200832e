using System;
using System.Data.SQLite;
using EvsaNia.SqliteHelpers;
using EvsaNia.SqliteHelpers.DataAccess;

namespace EvsaNia.MonitorCams
{
    /// <summary>
    /// Keeps the comma-joined RTSP addresses of the cameras a user monitors, one row per user.
    /// </summary>
    public static class CamsDAO
    {
        private const string TAG = "[CYLANEX]CamsDAO";

        public static string getCamsRtsp(string userId)
        {
            try
            {
                SQLiteConnection conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT " + SQLiteHelperUtils.MonitorCamsInfoTable.CAM_RTSP
                    + " FROM " + SQLiteHelperUtils.MonitorCamsInfoTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = @userId", conn))
                {
                    cmd.Parameters.AddWithValue("@userId", userId);
                    object obj = cmd.ExecuteScalar();
                    return (obj == null || obj is DBNull) ? null : obj.ToString();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "getCamsRtsp failed, ex : " + ex.Message);
                return null;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        public static void saveCamsInfo(string camsRtsp, string userId)
        {
            try
            {
                SQLiteConnection conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT OR REPLACE INTO " + SQLiteHelperUtils.MonitorCamsInfoTable.TABLE_NAME
                    + " (" + SQLiteHelperUtils.USER_ID + "," + SQLiteHelperUtils.MonitorCamsInfoTable.CAM_RTSP + ") VALUES (@userId, @rtsp)", conn))
                {
                    cmd.Parameters.AddWithValue("@userId", userId);
                    cmd.Parameters.AddWithValue("@rtsp", camsRtsp);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "saveCamsInfo failed, ex : " + ex.Message);
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }
    }
}
