/*
 * Holds one meeting record, its type, key and display name, as MeetingDAO stores it.
 */
using System;

namespace EvsaNia.Meeting
{
    class MeetingBean
    {
        public int in_meeting_type { get; set; }
        public String meeting_key { get; set; }
        public String display_name{get;set;}

        public MeetingBean()
        {
            
        }
    }
}
