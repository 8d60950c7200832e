namespace EvsaNia.Utils
{
    class LogUtils
    {
        public static void info(string tag, string msg)
        {
            CylanexConstants.showLog(tag, "[INFO]" + msg);
        }

        public static void error(string tag, string msg)
        {
            CylanexConstants.showLog(tag, "[ERROR]" + msg);
        }
    }
}
