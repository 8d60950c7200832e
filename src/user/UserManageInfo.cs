/*
 * Three integer switches for meetings and audio peer-to-peer, each either 0 or 1.
 */
namespace EvsaNia.User
{
    class UserManageInfo
    {
        public int meet_flag { get; set; }  //0--禁止会议功能，1--支持会议功能
        public int audio_p2p_open { get; set; } //0--禁止开启音频P2P，1--管理员开启允许开启音频P2P
        public int opposite_audio_p2p { get; set; }//0--禁止，1--允许语音P2P

    }
}
