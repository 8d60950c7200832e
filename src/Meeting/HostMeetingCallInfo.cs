/*
 * Carries only the call id of a host's meeting call.
 */
namespace EvsaNia.Meeting
{
    public class HostMeetingCallInfo
    {
        public int call_id { get; set; }
    }
}
