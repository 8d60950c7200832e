/*
 * Describes one meeting participant: call id, call state as text, head image, whether they are the
 * original host, display name and user id.
 */
using System;

namespace EvsaNia.Meeting
{
    public class MemberInfoView
    {
        public int call_id { get; set; }
        public String call_state { get; set; }
        public string head_image { get; set; }
        public bool is_origin_host { get; set; }
        public string display_name { get; set; }
        public string member_user_id { get; set; }
    }
}
