/*
 * Plain holder pairing a numeric call id with its SIP call id and call direction.
 */
using EvsaNia.Call;

namespace EvsaNia.Call
{
    public class HostMultiCallInfo
    {
        public int call_id { get; set; }

        public string sip_call_id { get; set; }

        public bool isIncoming { get; set; }

    }
}
