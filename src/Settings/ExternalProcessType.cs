/*
 * Holds the string keywords that begin commands sent to external helper processes, such as the
 * camera recording command.
 */
using System;

namespace EvsaNia.Settings
{
    class ExternalProcessType
    {
        public ExternalProcessType() { }

        /**
         * 摄像机录像。开始和停止请求都在主程序。
         * <p>
         * 主程序发送到录像监控程序，格式为：camid rtsp recordFolder
         */
        public static readonly String MONITOR_RECORD = "record";

        /**
         * 直播流。
         */
        public static readonly String LIVE_STREAMING = "live";
    }
}
