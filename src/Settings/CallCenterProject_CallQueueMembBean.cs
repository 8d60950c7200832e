namespace EvsaNia.Settings
{
    public class CallCenterProject_CallQueueMembBean
    {
        public string cylanex_id { get; set; }
        public string status { get; set; }
    }
}
