/*
 * Stores per-user call and app settings in one SQLite table through SQLiteHelperUtils, building
 * each SQL statement as a string with the user id passed through sqlEscape. initCallSetting
 * inserts a row of getDefaultSetting values only when isCallSettingExist finds none for that user.
 * The update methods then rewrite a few columns of that user's highest-id row, and
 * getCallSettingBean reads a row back into a CallSettingBean. Update methods catch any exception,
 * log it and return false, while getCallSettingBean falls back to the defaults when a stored value
 * fails to parse.
 */
using EvsaNia.SqliteHelpers;
using System;
using System.Collections.Generic;

namespace EvsaNia.Settings
{
    /// <summary>
    /// Static only and holds no state of its own, so every call goes straight to the database.
    /// </summary>
    public static class CallSettingsDAO
    {
        private const string TAG = "[CYLANEX]CallSettingsDAO";

        /// <summary>
        /// Doubles each single quote so the id can sit inside a '...' SQL literal, e.g. a'b becomes
        /// a''b; null stays null, which C# string concatenation turns into an empty string.
        /// </summary>
        private static String sqlEscape(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the settings a new user starts with; getCallSettingBean also returns this bean
        /// when a stored row cannot be parsed. Values are plain ints whose meaning is left to the
        /// callers.
        /// </summary>
        public static CallSettingBean getDefaultSetting()
        {
            CallSettingBean bean = new CallSettingBean();
            bean.video_resolution = 2;
            bean.video_fps = 1;
            bean.video_encoding = 0;
            bean.audio_encoding = 0;
            bean.p2p = 1;
            bean.camera_index = 0;
            bean.video_hard_encode = 1;
            bean.speaker_index = 1;
            bean.microphone_index = 1;
            bean.audio_p2p = 0;
            bean.use_ip_phone = 0;
            bean.transport = 0;
            bean.call_account = 0;
            bean.self_start = 1;
            bean.close_home = 1;

            // Levels are stored beside the index fields; updateVolumebyUserid changes only these
            // two.
            bean.mic_level = 5;
            bean.speaker_level = 10;

            return bean;
        }

        /// <summary>
        /// Calling this twice for one user still leaves a single row, because the second call sees
        /// the first insert and returns early.
        /// </summary>
        public static void initCallSetting(String userId)
        {
            if (isCallSettingExist(userId))
                return;
            CallSettingBean bean = getDefaultSetting();
            saveCallSetting(userId, bean);
        }
        public static bool isCallSettingExist(String userId)
        {
            // Any returned id above zero counts as a stored row; zero or less reads as none.
            int _id = SQLiteHelperUtils.executeScalar("SELECT " + SQLiteHelperUtils.ID + " FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE "
                   + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "'");
            return (_id > 0);
        }
        /// <summary>
        /// Writes four flags to the user's newest row only: the subquery picks the highest id for
        /// that user, so if saveCallSetting ran twice the older row stays untouched. Numbers are
        /// written quoted, e.g. 1 becomes '1', and the result is whatever executeSql reports.
        /// </summary>
        public static bool updateCallSettingfromChecked(String userId, int has_encode, int audio_p2p, int video_p2p, int use_ip_phone)
        {
            try
            {
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME
                        + " SET " + SQLiteHelperUtils.SipSettingTable.VIDEO_HARD_ENCODE + " = '" + has_encode + "',"
                        + SQLiteHelperUtils.SipSettingTable.AUDIO_P2P + " = '" + audio_p2p + "',"
                        + SQLiteHelperUtils.SipSettingTable.USE_IP_PHOPNE + " = '" + use_ip_phone + "',"
                        + SQLiteHelperUtils.SipSettingTable.P2P + " = '" + video_p2p + "'"
                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "' AND " + SQLiteHelperUtils.ID + " IN "
                        + "(SELECT id FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                        + sqlEscape(userId) + "' ORDER BY " + SQLiteHelperUtils.ID + " DESC LIMIT 0,1)");
            }
            catch (System.Exception ex)
            {
                // Any failure, including one thrown inside SQLiteHelperUtils, becomes a false
                // return after logging, so callers never see the exception.
                CylanexConstants.showLog("updateCallSetting failed, ex : " + ex.Message.ToString());
                return false;

            }
        }
        /// <summary>
        /// Same newest-row update as updateCallSettingfromChecked, touching only the transport
        /// column.
        /// </summary>
        public static bool updateTranportfromChecked(String userId, int transport)
        {
            try
            {
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME
                        + " SET " + SQLiteHelperUtils.SipSettingTable.TRANSPORT + " = '" + transport + "'"
                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "' AND " + SQLiteHelperUtils.ID + " IN "
                        + "(SELECT id FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                        + sqlEscape(userId) + "' ORDER BY " + SQLiteHelperUtils.ID + " DESC LIMIT 0,1)");
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("updateCallSetting failed, ex : " + ex.Message.ToString());
                return false;

            }
        }

        /// <summary>
        /// Changes only the camera index of the newest row, leaving the other device choices set by
        /// updateCallSettingfromSelected as they are.
        /// </summary>
        public static bool updateCallSettingfromAuto(String userId, int camera_index)
        {
            try
            {
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME
                        + " SET " + SQLiteHelperUtils.SipSettingTable.CAMERA_INDEX + " = '" + camera_index + "'"
                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "' AND " + SQLiteHelperUtils.ID + " IN "
                        + "(SELECT id FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                        + sqlEscape(userId) + "' ORDER BY " + SQLiteHelperUtils.ID + " DESC LIMIT 0,1)");
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("updateCallSetting failed, ex : " + ex.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Writes six choices in one statement so they change together; parameters map to columns
        /// by position in the SET list, e.g. secondframes_index goes to VIDEO_FPS and
        /// audiocode_index to AUDIO_ENCODING.
        /// </summary>
        public static bool updateCallSettingfromSelected(String userId, int camera_index, int speaker_index, int mic_index, int resolution_index, int secondframes_index, int audiocode_index)
        {
            try
            {
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME
                        + " SET " + SQLiteHelperUtils.SipSettingTable.CAMERA_INDEX + " = '" + camera_index + "',"
                        + SQLiteHelperUtils.SipSettingTable.SPEAKER_INDEX + " = '" + speaker_index + "',"
                        + SQLiteHelperUtils.SipSettingTable.MICROPHONE_INDEX + " = '" + mic_index + "',"
                        + SQLiteHelperUtils.SipSettingTable.VIDEO_RESOLUTION + " = '" + resolution_index + "',"
                        + SQLiteHelperUtils.SipSettingTable.VIDEO_FPS + " = '" + secondframes_index + "',"
                        + SQLiteHelperUtils.SipSettingTable.AUDIO_ENCODING + " = '" + audiocode_index + "'"
                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "' AND " + SQLiteHelperUtils.ID + " IN "
                        + "(SELECT id FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                        + sqlEscape(userId) + "' ORDER BY " + SQLiteHelperUtils.ID + " DESC LIMIT 0,1)");
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("updateCallSetting failed, ex : " + ex.Message.ToString());
                return false;

            }
        }

        /// <summary>
        /// Updates the two app-level flags, self_start and close_home, in the user's newest row.
        /// </summary>
        public static bool updateAppSettings(String userId, int self_start, int close_home)
        {
            try
            {
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME
                        + " SET " + SQLiteHelperUtils.SipSettingTable.SELF_START + " = '" + self_start + "',"
                        + SQLiteHelperUtils.SipSettingTable.CLOSE_HOME + " = '" + close_home + "'"
               + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "' AND " + SQLiteHelperUtils.ID + " IN "
                        + "(SELECT id FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                        + sqlEscape(userId) + "' ORDER BY " + SQLiteHelperUtils.ID + " DESC LIMIT 0,1)");
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("updateCallSetting failed, ex : " + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets call_account on the newest row; returns false when executeSql does or when it
        /// throws.
        /// </summary>
        public static bool updateCallAccountSetting(String userId, int call_account)
        {
            try
            {
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME
                        + " SET " + SQLiteHelperUtils.SipSettingTable.CALL_ACCOUNT + " ='" + call_account + "'"
                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "' AND " + SQLiteHelperUtils.ID + " IN "
                        + "(SELECT id FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                        + sqlEscape(userId) + "' ORDER BY " + SQLiteHelperUtils.ID + " DESC LIMIT 0,1)");
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("updateCallAccountSetting failed, ex : " + ex.Message.ToString());
                return false;
            }
        }

        //update volume manager
        public static bool updateVolumebyUserid(String userId, int mic_level, int speaker_level)
        {
            // Stores both levels in one statement with no range check, so any int is written; the
            // read path falls back to 5 and 10 only when a column is empty.
            try
            {
                return SQLiteHelperUtils.executeSql("UPDATE " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME
                        + " SET " + SQLiteHelperUtils.SipSettingTable.MIC_LEVEL + " ='" + mic_level + "',"
                        + SQLiteHelperUtils.SipSettingTable.SPEAKER_LEVEL + " ='" + speaker_level + "'"
                        + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "' AND " + SQLiteHelperUtils.ID + " IN "
                        + "(SELECT id FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '"
                        + sqlEscape(userId) + "' ORDER BY " + SQLiteHelperUtils.ID + " DESC LIMIT 0,1)");
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("updateVolumebyUserid failed, ex : " + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Always inserts a new row and never updates, so calling it for a user who already has one
        /// gives two rows, and the update methods then act on the higher id. Keys are column names,
        /// covering the user id plus each of the seventeen values getDefaultSetting sets.
        /// </summary>
        public static void saveCallSetting(String userId, CallSettingBean bean)
        {
            Dictionary<String, Object> dicData = new Dictionary<String, Object>();
            dicData[SQLiteHelperUtils.USER_ID] = userId;
            dicData[SQLiteHelperUtils.SipSettingTable.VIDEO_RESOLUTION] = bean.video_resolution;
            dicData[SQLiteHelperUtils.SipSettingTable.VIDEO_FPS] = bean.video_fps;
            dicData[SQLiteHelperUtils.SipSettingTable.VIDEO_ENCODING] = bean.video_encoding;
            dicData[SQLiteHelperUtils.SipSettingTable.AUDIO_ENCODING] = bean.audio_encoding;
            dicData[SQLiteHelperUtils.SipSettingTable.P2P] = bean.p2p;
            dicData[SQLiteHelperUtils.SipSettingTable.CAMERA_INDEX] = bean.camera_index;
            dicData[SQLiteHelperUtils.SipSettingTable.VIDEO_HARD_ENCODE] = bean.video_hard_encode;
            dicData[SQLiteHelperUtils.SipSettingTable.SPEAKER_INDEX] = bean.speaker_index;
            dicData[SQLiteHelperUtils.SipSettingTable.MICROPHONE_INDEX] = bean.microphone_index;
            dicData[SQLiteHelperUtils.SipSettingTable.AUDIO_P2P] = bean.audio_p2p;
            dicData[SQLiteHelperUtils.SipSettingTable.USE_IP_PHOPNE] = bean.use_ip_phone;
            dicData[SQLiteHelperUtils.SipSettingTable.TRANSPORT] = bean.transport;
            dicData[SQLiteHelperUtils.SipSettingTable.SELF_START] = bean.self_start;
            dicData[SQLiteHelperUtils.SipSettingTable.CALL_ACCOUNT] = bean.call_account;
            dicData[SQLiteHelperUtils.SipSettingTable.CLOSE_HOME] = bean.close_home;
            dicData[SQLiteHelperUtils.SipSettingTable.MIC_LEVEL] = bean.mic_level;
            dicData[SQLiteHelperUtils.SipSettingTable.SPEAKER_LEVEL] = bean.speaker_level;
            SQLiteHelperUtils.addNewItem(SQLiteHelperUtils.SipSettingTable.TABLE_NAME, dicData);
        }
         
        public static CallSettingBean getCallSettingBean(String userId)
        {
            // Fetched outside the try, so an exception from getDataTable reaches the caller
            // instead of yielding defaults.
            System.Data.DataTable dt = SQLiteHelperUtils.getDataTable("SELECT * FROM " + SQLiteHelperUtils.SipSettingTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + sqlEscape(userId) + "'");
            try
            {
                CallSettingBean mSipSetting = new CallSettingBean();
                // With a null table or no row, the bean comes straight from its constructor with
                // no column copied, not from getDefaultSetting.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // These first six columns are parsed with no empty check: a NULL column gives
                    // DBNull, whose ToString is an empty string, so int.Parse throws
                    // FormatException and the catch returns getDefaultSetting instead.
                    mSipSetting.video_resolution = int.Parse(dt.Rows[0][SQLiteHelperUtils.SipSettingTable.VIDEO_RESOLUTION].ToString());
                    mSipSetting.video_fps = int.Parse(dt.Rows[0][SQLiteHelperUtils.SipSettingTable.VIDEO_FPS].ToString());
                    mSipSetting.video_encoding = int.Parse(dt.Rows[0][SQLiteHelperUtils.SipSettingTable.VIDEO_ENCODING].ToString());
                    mSipSetting.audio_encoding = int.Parse(dt.Rows[0][SQLiteHelperUtils.SipSettingTable.AUDIO_ENCODING].ToString());
                    mSipSetting.p2p = int.Parse(dt.Rows[0][SQLiteHelperUtils.SipSettingTable.P2P].ToString());
                    mSipSetting.camera_index = int.Parse(dt.Rows[0][SQLiteHelperUtils.SipSettingTable.CAMERA_INDEX].ToString());
                    // From here on an empty value takes a per-column fallback, e.g. a NULL
                    // hard-encode column reads as 1; non-numeric text still throws into the catch.
                    String hard_encode = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.VIDEO_HARD_ENCODE].ToString();
                    mSipSetting.video_hard_encode = String.IsNullOrEmpty(hard_encode) ? 1 : int.Parse(hard_encode);
                    String speaker_index = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.SPEAKER_INDEX].ToString();
                    // Fallback is 0 here, while getDefaultSetting uses 1 for both the speaker and
                    // microphone indexes.
                    mSipSetting.speaker_index = String.IsNullOrEmpty(speaker_index) ? 0 : int.Parse(speaker_index);
                    String microphone_index = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.MICROPHONE_INDEX].ToString();
                    mSipSetting.microphone_index = String.IsNullOrEmpty(microphone_index) ? 0 : int.Parse(microphone_index);
                    String audio_p2p = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.AUDIO_P2P].ToString();
                    // audio_p2p and use_ip_phone fall back to 1, whereas getDefaultSetting stores
                    // 0 for both.
                    mSipSetting.audio_p2p = String.IsNullOrEmpty(audio_p2p) ? 1 : int.Parse(audio_p2p);
                    String transport = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.TRANSPORT].ToString();
                    mSipSetting.transport = String.IsNullOrEmpty(transport) ? 0 : int.Parse(transport);
                    String use_ip_phone = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.USE_IP_PHOPNE].ToString();
                    mSipSetting.use_ip_phone = String.IsNullOrEmpty(use_ip_phone) ? 1 : int.Parse(use_ip_phone);
                    String self_start = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.SELF_START].ToString();
                    mSipSetting.self_start = String.IsNullOrEmpty(self_start) ? 1 : int.Parse(self_start);
                    String call_account = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.CALL_ACCOUNT].ToString();
                    mSipSetting.call_account = String.IsNullOrEmpty(call_account) ? 0 : int.Parse(call_account);
                    String close_home = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.CLOSE_HOME].ToString();
                    mSipSetting.close_home = String.IsNullOrEmpty(close_home) ? 1 : int.Parse(close_home);
                    String mic_level = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.MIC_LEVEL].ToString();
                    // Level fallbacks 5 and 10 match the values getDefaultSetting stores.
                    mSipSetting.mic_level = String.IsNullOrEmpty(mic_level) ? 5 : int.Parse(mic_level);
                    String speaker_level = dt.Rows[0][SQLiteHelperUtils.SipSettingTable.SPEAKER_LEVEL].ToString();
                    mSipSetting.speaker_level = String.IsNullOrEmpty(speaker_level) ? 10 : int.Parse(speaker_level);
                }

                return mSipSetting;
            }
            catch (Exception ex)
            {
                // Logs to the console rather than through CylanexConstants.showLog, then returns a
                // full default bean so a parse failure still gives the caller a bean.
                Console.WriteLine("getCallSettingBean failed, ex : " + ex.Message.ToString());
                CallSettingBean mSipSetting = CallSettingsDAO.getDefaultSetting();
                return mSipSetting;
            }
        }

    }

}
