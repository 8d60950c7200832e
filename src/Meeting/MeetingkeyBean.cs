/*
 * Maps a meeting key record: response code, record id, user and org ids, cylanex_id, the key with
 * its description and priority, and creation time as a string.
 */
using System;

namespace EvsaNia.Meeting
{
    class MeetingkeyBean
    {
        public int code { get; set; }
        public int id { get; set; }
        public String user_id { get; set; }
        public string org_id { get; set; }
        public string cylanex_id { get; set; }
        public string meeting_key { get; set; }
        public string desc { get; set; }
        public string priority { get; set; }
        public string create_time { get; set; }

    }
}
