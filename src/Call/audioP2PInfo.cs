/*
 * Data holder linking a cylanex_id to its audio_support_p2p value and platform names.
 */
namespace EvsaNia.Call
{
    public class audioP2PInfo
    {
        public string cylanex_id { get; set; }
        public int audio_support_p2p { get; set; }
        public string platform { get; set; }
        public string lastlogin_platform { get; set; }
    }
}
