/*
 * Groups the constant values used to tag chat messages: platform and encoding strings,
 * conversation kinds, numeric message-type codes, meeting-invite state strings, call-record codes
 * and control actions. No member changes at run time.
 */
namespace EvsaNia.Messages
{
	class MessageType
	{
		public static readonly string MSG_OS_PLATFORM = "windows";

		public static readonly string MSG_TYPE_FRIEND = "friend";
		public static readonly string MSG_TYPE_GROUP = "group";

		public static readonly string MSG_TYPE_ENCODING = "base64";

		/// <summary>
		/// These message-type codes are static readonly rather than const, so unlike the const
		/// groups below they cannot serve as switch case labels.
		/// </summary>
		public static readonly int MSG_TYPE_TEXT = 0x00;
		public static readonly int MSG_TYPE_VOICE = 0x01;
		public static readonly int MSG_TYPE_IMAGE = 0x02;
		public static readonly int MSG_TYPE_FILE = 0x03;
		public static readonly int MSG_TYPE_GRAFFITI = 0x04;
		public static readonly int MSG_TYPE_VIDEO = 0x05;
		public static readonly int MSG_TYPE_CONF_INVITE = 0x0A;
		public static readonly int MSG_TYPE_CONF_NOTIFY = 0x0B;
		public static readonly int MSG_TYPE_LOGIN_NOTICE = 0x10;
		public static readonly int MSG_TYPE_REMOTE_CONTROL = 0x1A;
		public static readonly int MSG_TYPE_BACK_REMOTE_CONTROL = 0x1B;
		public static readonly int MSG_TYPE_SEND_MSG_FOR_CRASH = 0x1C;
		public static readonly int MSG_TYPE_DISCONNECT_CALL = 0x1E;
		public static readonly int MSG_TYPE_GROUP_UPDATE = 0x64;
		public static readonly int MSG_TYPE_GROUP_DELETE = 0x65;
		public static readonly int MSG_TYPE_REMOTE_HANDLE = 0xCA;
		public static readonly int MSG_TYPE_OTHER_LOGIN = 0xFA;
		public static readonly int MSG_TYPE_MEETING_INVITE = 0xFB;
		public static readonly int MSG_TYPE_MEETING_INVITE_ACK = 0xFC;

		public static readonly string MSG_TYPE_MEETING_INVITE_BEGIN = "meeting_invite_begin";
		public static readonly string MSG_TYPE_MEETING_INVITE_FINISH = "meeting_invite_finish";
		public static readonly string MSG_TYPE_MEETING_INVITE_ACCEPT = "meeting_invite_accept";
		public static readonly string MSG_TYPE_MEETING_INVITE_REJECT = "meeting_invite_reject";

		/// <summary>
		/// Call-record codes sit in their own decimal range, 11100 to 11105, clear of the hex
		/// message-type codes.
		/// </summary>
		public const int MSG_VOICE_CALL_IN = 11100;
		public const int MSG_VOICE_CALL_OUT = 11101;
		public const int MSG_VOICE_CALL_MISSED = 11102;
		public const int MSG_VIDEO_CALL_IN = 11103;
		public const int MSG_VIDEO_CALL_OUT = 11104;
		public const int MSG_VIDEO_CALL_MISSED = 11105;

		/// <summary>
		/// Control actions reuse 0x00 to 0x02, which equal MSG_TYPE_TEXT, VOICE and IMAGE, so they
		/// are distinct only within their own field.
		/// </summary>
		public const int MSG_CONTROL_UPDATE = 0x00;
		public const int MSG_CONTROL_ADD = 0x01;
		public const int MSG_CONTROL_REMOVE = 0x02;
	}
}
