/*
 * Defines one request object for the calling engine. It holds an integer type code taken from the
 * TYPE_ constants and a flat set of optional parameters filled in to suit that request. Fields
 * that are not set keep their defaults: null strings, zero and false. The constructors cover three
 * common shapes: type only, call control, and message updates. All other fields are set through
 * properties after construction.
 */
using EvsaNia.Utils;

namespace EvsaNia.PJSIP
{
    class PJSIPMsg
    {
        /// <summary>
        /// The codes are not contiguous: 7 and 9 are unused, so code that switches on type cannot
        /// assume a dense range.
        /// </summary>
        public const int TYPE_SEND_MSG = 0;
        public const int TYPE_MAKE_CALL = 1;
        public const int TYPE_CONTROL_CALL = 2;
        public const int TYPE_UPDATE_MESSAGE = 3;
        public const int TYPE_UPDATE_CURRENT_MESSAGE = 4;
        public const int TYPE_JOIN_CONF = 5;
        public const int TYPE_TEARDOWN = 6;
        public const int TYPE_RESTART_PJSIP = 8;
        public const int TYPE_MAKE_MONITOR_CALL = 10;
        public const int TYPE_MAKE_INSERT_CALL = 11;
        public const int TYPE_STOP_ONVIF_PREVIEW = 12;
        public const int TYPE_START_ONVIF_PREVIEW = 13;
        public const int TYPE_MAKE_DESKTOP_SHARE_CALL = 14;
        public const int TYPE_MAKE_REMOTE_MONITOR_CALL = 15; //监控
        public const int TYPE_REMOTE_SEND_MSG = 16;
        public const int TYPE_EAR_CALL = 17; //ear
        public const int TYPE_SET_HARD_ENCODE = 18;
        public const int TYPE_SEND_SWITCH_UPSTREAM_REQUEST = 19;
        public const int TYPE_SET_VIDEO_RESOLUTION = 20;
        public const int TYPE_SEND_CALL_ACTION_COMMAND = 21;
        public const int TYPE_SET_VIDEO_SETTINGS = 22;
        public const int TYPE_JOIN_MEETING = 23;
        public const int TYPE_UPDATE_MEETING_MESSAGE = 24;
        public const int TYPE_MAKE_ALARM_CALL = 25;

        /// <summary>
        /// Older names of two TYPE_ codes.
        /// </summary>
        public enum PJSIP_ACTION_ID_t
        {
            MSG_ACTION_CALL = TYPE_JOIN_MEETING,
            MSG_ACTION_SETTINGS_RESOLUTION = TYPE_SET_VIDEO_RESOLUTION
        }

        public bool audio_p2p { get; set; }

        /// <summary>
        /// Every constructor except the parameterless one sets this. The parameterless one leaves
        /// it at 0, which equals TYPE_SEND_MSG.
        /// </summary>
        public int type { get; set; }
        public string user_id { get; set; }
        public string call_number { get; set; }
        public string domain { get; set; }
        public bool has_video { get; set; }
        public string dest_url { get; set; }
        public string mime_type { get; set; }
        public string msg_content { get; set; }
        public string msg_id { get; set; }
        public int msg_type { get; set; }
        public int call_id { get; set; }
        public int control_type { get; set; }
        public int response_code { get; set; }
        public bool is_missed { get; set; }
        public string dtmf { get; set; }

        public int level { get; set; }
        public string group_uuid { get; set; }

        public bool is_http_get { get; set; }
        public string onvif_url { get; set; }
        public int switchshare { get; set; }

        public string onvif_preview_url { get; set; }

        public AppInfo app_info { get; set; }

        public bool is_share_desktop { get; set; }

        public int Req_remote_ctrl { get; set; }

        public int Rsp_remote_ctrl { get; set; }

        public bool selfVideoMajor { get; set; }

        public int encode_type { get; set; }

        public int ismute { get; set; }

        public int is_myself { get; set; }

        public string conf_number { get; set; }

        public int resolution_width{get;set;}

        public int resolution_height{get;set;}

        public string transport{get;set;}

        public int frame_rate{get;set;}

        public int p2p_support{get;set;}

        public bool isalarm_call { get; set; }

        public int action { get; set; }

        public int action_param { get; set; }

        public string target { get; set; }

        public string username { get; set; }

        public int account_id { get; set; }

        public string display_name { get; set; }

        public bool temporary { get; set; }

        public PJSIPMsg()
        {
        }

        public PJSIPMsg(int type)
        {
            this.type = type;
        }

        /// <summary>
        /// Sets the literal 2, the same value as TYPE_CONTROL_CALL, so this overload always builds
        /// a call-control request for the given call id.
        /// </summary>
        public PJSIPMsg(int callId, int controlType)
        {
            this.type = TYPE_CONTROL_CALL;
            this.call_id = callId;
            this.control_type = controlType;
        }

        /// <summary>
        /// Takes the type explicitly and sets only the ids and the message type. Example: new
        /// PJSIPMsg(TYPE_UPDATE_MESSAGE, "u1", "m9", 0) gives type 3 with all other fields at their
        /// defaults.
        /// </summary>
        public PJSIPMsg(int _type, string _userid, string _msg_id, int _msg_type)
        {
            this.type = _type;
            this.user_id = _userid;
            this.msg_id = _msg_id;
            this.msg_type = _msg_type;
        }

        /// <summary>
        /// The lower-case name means this does not override Object.ToString, so it must be called
        /// directly. It prints only type, addressing, content, call_id and control_type, and leaves
        /// out flags and the video and conference fields. Null strings appear as empty text.
        /// </summary>
        public string toString()
        {
            return "PJSIPMsg: type=" + type + ", user_id=" + user_id +
                ", call_number=" + call_number + ", domain=" + domain +
                ", dest_url=" + dest_url + 
                ", mime_type=" + mime_type + 
                ", msg_content=" + msg_content +
                ", call_id = " + call_id + ", control_type = " + control_type;
        }
    }
}
