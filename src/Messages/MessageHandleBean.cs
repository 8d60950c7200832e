/*
 * Carries the fields of one message-handling request as settable string and integer properties,
 * with no validation or conversion of its own.
 */
using System;

namespace EvsaNia.Messages
{
    public class MessageHandleBean
    {
        public String handle_type { get; set; }
        public String to_number { get; set; }
        public String transfer_number { get; set; }
        public int msg_type { get; set; }
        public String create_time { get; set; }

        public String dtmf_number { get; set; }

        public String other_number { get; set; }
        public String monitor_number { get; set; }
    }
}
