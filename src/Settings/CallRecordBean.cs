/*
 * Holds one call record's fields as plain auto-properties, with record_count the only numeric
 * value and answer_time held as a string.
 */
namespace EvsaNia.Settings
{
    class CallRecordBean
    {
        public string from_user
        {
            get;
            set;
        }
        public string call_id
        {
            get;
            set;
        }
        public int record_count
        {
            get;
            set;
        }
        public string direction
        {
            get;
            set;
        }
        public string to_user
        {
            get;
            set;
        }
        public string answer_time
        {
            get;
            set;
        }
        public string opposite_display_name
        {
            get;
            set;
        }
        public string opposite_head_image
        {
            get;
            set;
        }
    }
}
