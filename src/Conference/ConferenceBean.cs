using System.Collections.Generic;

namespace EvsaNia.Conference
{
    /// <summary>
    /// One conference or conference-style group chat, as stored in ConferenceTab and carried by
    /// invite messages.
    /// </summary>
    public class ConferenceBean
    {
        public string conf_id { get; set; }
        public string conf_name { get; set; }
        public string server_conf_name { get; set; }
        public string dialin_number { get; set; }
        public string host_access { get; set; }
        public string guest_access { get; set; }
        public string group_uuid { get; set; }
        public string host_user_id { get; set; }
        public string type { get; set; }
        public string password { get; set; }
        public int recurring { get; set; }
        public bool is_group_chat { get; set; }
        public bool has_video { get; set; }
        internal List<ConferenceMember> member_list { get; set; }
    }
}
