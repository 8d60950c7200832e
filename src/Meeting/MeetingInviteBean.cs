/*
 * Holds an invite message's content and the other party's user id.
 */
using System;

namespace EvsaNia.Meeting
{
    class MeetingInviteBean
    {
        public String msg_content {get;set;}
        public String opposite_user_id { get; set; }

        public MeetingInviteBean()
        {
            
        }
    }
}
