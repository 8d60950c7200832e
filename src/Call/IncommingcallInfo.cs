/*
 * Data holders for a waiting-queue snapshot: incommingcallInfo describes one queue with its agents
 * and waiting members. Every field is a string, including counts and times such as max_wait_time
 * and wait_seconds, so callers must parse them. The two lists are null until assigned.
 */
using System.Collections.Generic;

namespace EvsaNia.Call
{
    public class incommingcallInfo
    {
        public string timestamp { get; set; }
        public string id { get; set; }
        public string org_id { get; set; }
        public string qnum { get; set; }
        public string display { get; set; }
        public string strategy { get; set; }
        public string max_wait_time { get; set; }
        public List<agent> agents { get; set; }
        public List<member> members { get; set; }

    }
    public class agent
    {
        public string status { get; set; }
        public string cylanex_id { get; set; }
        public string state { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }
    public class member
    {
        public string wait_seconds { get; set; }
        public string cid_number { get; set; }
        public string state { get; set; }
        public string serving_agent { get; set; }

    }
}
