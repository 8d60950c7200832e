/*
 * Holds a cylanex_id and password for joining a meeting temporarily.
 */
namespace EvsaNia.Meeting
{
    class TemporaryJoinMeetingInfo
    {
        public string cylanex_id { get; set; }
        public string password { get; set; }
    }
}
