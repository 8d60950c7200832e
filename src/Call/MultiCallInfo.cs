/*
 * Mutable per-call record: numeric and SIP call ids, direction, far end's id, name and image,
 * start time, state text, and flags for video, remote monitoring, alarm, hold and finish.
 */
namespace EvsaNia.Call
{
    /// <summary>
    /// 主叫与被叫的SIP通话
    /// </summary>
    public class MultiCallInfo
    {
        public int call_id { get; set; }

        public bool has_video { get; set; }

        public string opposite_user_id { get; set; }

        public bool isIncoming { get; set; }

        public bool is_remote_monitor { get; set; }

        public bool is_alarm { get; set; }

        public string sip_call_id { get; set; }

        public bool is_finishCall { get; set; }

        public bool is_hold { get; set; }

        public long start_time { get; set; }

        public string head_image { get; set; }

        public string display_name { get; set; }

        public string callstate { get; set; }
    }
}
