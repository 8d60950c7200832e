/*
 * Holds one call in a meeting: its ids, the other party's user id, whether it has video and is
 * incoming, its start time, and the display name and head image.
 */
namespace EvsaNia.Meeting
{
    public class MeetingCallInfo
    {
          
        public int call_id { get; set; }
        public string opposite_user_id { get; set; }
        public bool has_video { get; set; }
        public string user_id { get; set; }
        public bool isIncoming { get; set; }
        public string sip_call_id { get; set; }
        public long start_time { get; set; }
        public string head_image { get; set; }
        public string display_name { get; set; }



    }
}
