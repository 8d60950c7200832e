/*
 * Holds the call and device settings as plain int fields, one per option, covering video, audio
 * devices, levels, startup behaviour and transport.
 */
namespace EvsaNia.Settings
{
    public class CallSettingBean
    {
        public int video_resolution;
		public int video_fps;
		public int video_encoding;  
		public int audio_encoding;  
		public int p2p;

		public int camera_index;
		public int video_hard_encode;

		public int speaker_index;
		public int microphone_index;
		public int audio_p2p;

		public int self_start;
		public int close_home;
		public int call_account;
        public int mic_level;
        public int speaker_level;
        public int use_ip_phone;
        public int transport;
    }
}
