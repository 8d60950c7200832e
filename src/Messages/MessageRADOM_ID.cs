using System;

namespace EvsaNia.Messages
{
    public static class MessageRADOM_ID
    {
        public static readonly String MONITOR_RADOM_ID = "monitor";
    }
}
