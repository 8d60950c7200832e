namespace EvsaNia.Settings
{
    public class CallCenterProject_CallQueueBean
    {
        public string project_id { get; set; }
        public string org_id { get; set; }
        public string queue_id { get; set; }
        public string queue_number { get; set; }
        public string queue_name { get; set; }
        public string queue_strategy { get; set; }
        public string call_ring_timeout { get; set; }
        public string max_wait_users { get; set; }
        public string max_wait_time { get; set; }
        public string prompt_tone_interval { get; set; }
        public string re_answer_response_time { get; set; }
        public string record { get; set; }
        public string crm_project_id { get; set; }
        public string status { get; set; }
    }
}
