using EvsaNia.Http;
using System;

namespace EvsaNia.Messages
{
    public static class MessageUtils
    {
        private const String TAG = "[CYLANEX]MessageUtils";

        public static readonly String MIME_TYPE_TEXT = "text/plain";

        private static readonly String VALUE_MSGFILE = "msgfile";
        private static readonly String VALUE_MSGVIDEO = "msgvideo";

        // FileTime of 1970-01-01 UTC: smaller times are read as milliseconds since 1970
        private const long FILE_TIME_1970 = 116444736000000000L;

        // message times are kept as FileTime (100 ns units), as the message tables compare them
        public static long getNetDatetime()
        {
            return DateTime.Now.ToFileTime();
        }

        public static long getTimeStampbyFileTime(long time)
        {
            if (time >= FILE_TIME_1970) return time;
            return DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime.ToFileTimeUtc();
        }

        public static long getTimeStampbyFileTime(String time)
        {
            try
            {
                return getTimeStampbyFileTime(long.Parse(time));
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "getTimeStampbyFileTime failed, ex = " + ex.Message);
                return getNetDatetime();
            }
        }

        public static DateTime getDateTimeByTimeSpan(long time)
        {
            return DateTime.FromFileTime(getTimeStampbyFileTime(time));
        }

        public static String getDestUrl(String userId, String realm)
        {
            return "sip:" + userId + "@" + realm;
        }

        public static String createMessageFileName(String suffix)
        {
            return Guid.NewGuid().ToString("N") + "." + suffix;
        }

        public static String createMessageImageName()
        {
            return createMessageFileName("jpg");
        }

        public static String createMessageVoiceName()
        {
            return createMessageFileName("m4a");
        }

        public static String getMsgImageServerUrl(String userId, String fileName)
        {
            return FileHttpConstants.getMsgImageURLS(CylanexConfig.getDomainBean().download, userId, fileName);
        }

        public static String getMsgVoiceServerUrl(String userId, String fileName)
        {
            return FileHttpConstants.getMsgVoiceURLS(CylanexConfig.getDomainBean().download, userId, fileName);
        }

        public static String getMsgVideoServerUrl(String userId, String fileName)
        {
            return FileHttpConstants.getStorageUrls(CylanexConfig.getDomainBean().download, VALUE_MSGVIDEO) + userId + "/" + fileName;
        }

        public static String getMsgFileServerUrl(String userId, String fileName)
        {
            return FileHttpConstants.getStorageUrls(CylanexConfig.getDomainBean().download, VALUE_MSGFILE) + userId + "/" + fileName;
        }
    }
}
