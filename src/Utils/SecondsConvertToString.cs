namespace EvsaNia.Utils
{
    class SecondsConvertToString
    {
        /// <summary>
        /// 75 gives "01:15"; an hour or more gives "hh:mm:ss".
        /// </summary>
        public static string ConvertToString(long seconds)
        {
            long h = seconds / 3600, m = seconds % 3600 / 60, s = seconds % 60;
            return h > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s) : string.Format("{0:D2}:{1:D2}", m, s);
        }
    }
}
