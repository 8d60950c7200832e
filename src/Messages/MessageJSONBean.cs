using System;

namespace EvsaNia.Messages
{
    public class MessageJSONBean
    {
        public String type { get; set; }
        public String to_user_id { get; set; }
        public String from_user_id { get; set; }
        public String from_uuid { get; set; }
        public String to_group_uuid { get; set; }
        public long create_time { get; set; }
        public String local_msg_id { get; set; }
        public int msg_type { get; set; }
        public String msg_content { get; set; }
        public String file_name { get; set; }
        public String user_name { get; set; }
        public String head_image { get; set; }
        public String image { get; set; }
        public String displayname { get; set; }
        public String msg_source { get; set; }
        public String uuid { get; set; }
        public bool is_group_chat { get; set; }
        public bool is_group_conference { get; set; }
        public bool has_video { get; set; }
        public String command { get; set; }
        public String radom_id { get; set; }
        public String members { get; set; }
        public String add_members { get; set; }
        public String del_members { get; set; }
        public String group_id { get; set; }
        public String group_name { get; set; }
    }
}
