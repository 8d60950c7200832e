/*
 * Data holders for a contact and its tickets; each hsticket carries its own id, subject, priority
 * and content. hscontact.tickets is not initialised, so it is null until assigned, and all dates
 * are kept as strings rather than parsed.
 */
using System;
using System.Collections.Generic;

namespace EvsaNia.Call
{
    public class hscontact
    {
        public Int32 id { get; set; }

        public String createdate { get; set; }

        public String firstname { get; set; }

        public String email { get; set; }

        public String lastname { get; set; }
        public String phone { get; set; }
        public String company { get; set; }
        public String website { get; set; }
        public List<hsticket> tickets { get; set; }
    }

    public class hsticket
    {
        public Int32 id { get; set; }
        public String content { get; set; }
        public String createdate { get; set; }
        public String hs_lastmodifieddate { get; set; }
        public String hs_ticket_priority { get; set; }
        public String subject { get; set; }
    }
}
