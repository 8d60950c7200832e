namespace EvsaNia.Settings
{
    public class CallCenterProjectBean
    {
        public string org_id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string project_id { get; set; }
    }
}
