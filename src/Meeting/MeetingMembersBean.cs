/*
 * Meeting member list with host ids, resolution, call type and group uuid; the constructor starts
 * participants as an empty list, so it is not null unless reassigned.
 */
using System.Collections.Generic;

namespace EvsaNia.Meeting
{
    public class MeetingMembersBean
    {
        public MeetingMembersBean()
        {
            participants = new List<MemberInfoView>();
        }
        public List<MemberInfoView> participants { get; set; }
        public string origin_host { get; set; }
        public string join_host { get; set; }
        public string resolution { get; set; }
        public int code { get; set; }
        public string call_type { get; set; }
        public string group_uuid { get; set; }
    }
  
}
