/*
 * Holds a conference's server name, dial-in number, and host and guest access values.
 */
namespace EvsaNia.Conference
{
    class ConferenceProvision
    {
        public string server_name { get; set; }
        public string dialin_number { get; set; }
        public string host_access { get; set; }
        public string guest_access { get; set; }
    }
}
