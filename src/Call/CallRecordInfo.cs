/*
 * Data holder for one call record. uploadCallRecord sends script_id, call_id, direction, both
 * numbers, the three times, call_status, duration and note. called_name, the file fields,
 * service_number and cdr_tag are not sent.
 */
namespace EvsaNia.Call
{
    public class CallRecordInfo
    {
        public int script_id { get; set; }
        public int call_id { get; set; }
        public string direction { get; set; }
        public string caller_number { get; set; }
        public string called_number { get; set; }
        public string called_name { get; set; }
        public string start_time { get; set; }
        public string call_time { get; set; }
        public string answer_time { get; set; }
        public string hangup_time { get; set; }
        public string filename { get; set; }
        public string filepath { get; set; }
        public string fileurl { get; set; }
        public string service_number { get; set; }
        public string cdr_tag { get; set; }
        public int call_status { get; set; }
        public long duration { get; set; }
        public string note { get; set; }
    }
}
