namespace EvsaNia.Conference
{
    /// <summary>
    /// One line of a conference or group chat, as stored in ConferenceChatTab.
    /// </summary>
    public class ConferenceChatBean
    {
        public long chat_local_id { get; set; }
        public string group_uuid { get; set; }
        public string cylanex_id { get; set; }
        public string display_name { get; set; }
        public string head_image { get; set; }
        public string chat_content { get; set; }
        public string chat_attachment { get; set; }
        public int chat_type { get; set; }
        public int chat_state { get; set; }
        public long update_time { get; set; }
        public int has_read { get; set; }
        public int is_group_chat { get; set; }
        public string local_file_path { get; set; }
        public string from_user_id { get; set; }
        public string to_user_id { get; set; }
        public int notify_type { get; set; }
    }
}
