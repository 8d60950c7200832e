/*
 * Plain data holder for one call's state, peer and flags; it raises no change notifications, so
 * bound views do not update when its properties are set.
 */
using System;

namespace EvsaNia.Call
{
    public class CallInfo
    {
        public string opposite_user_id { get; set; }
        public string call_state { get; set; }
        public int call_id { get; set; }

        public Int64 start_time { get; set; }
        public bool is_incoming { get; set; }
        public bool is_hold { get; set; }
        public bool is_mute { get; set; }
        public bool is_video { get; set; }
    }
}
