/*
 * Data holder for one outbound call task; its fields match the CallTaskTable columns that
 * CallTaskDao writes and reads back one to one.
 */
namespace EvsaNia.Call
{
    public class callTask
    {
        public int id { get; set; }
        public int org_id { get; set; }
        public int group_id { get; set; }
        public int user_id { get; set; }
        public string company_name { get; set; }
        public string phone_number { get; set; }
        public string name { get; set; }
        public string position { get; set; }
        public int user_level { get; set; }
        public int already_call_times { get; set; }
    }
}
