/*
 * Holds the invite link, usage text and invite text shown by InviteWindow.
 */
namespace EvsaNia.Meeting
{
    public class InviteInfo
    {
        public string url { get; set; }
        public string use { get; set; }
        public string info { get; set; }

        public InviteInfo() { }
    }
}
