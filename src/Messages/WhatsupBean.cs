/*
 * Carries one conversation summary as a plain data object with public get/set properties and no
 * behaviour, next to two families of fixed string constants grouped by conversation kind. Every
 * property starts at its default, so strings are null and numbers zero until set.
 */
namespace EvsaNia.Messages
{
	class WhatsupBean
	{
		/// <summary>
		/// Being const, these strings are compile-time values that can be used as switch case
		/// labels and need no instance to read.
		/// </summary>
		public const string LAST_CONTENT_FOR_IMAGE = "cylanex_image";
		public const string LAST_CONTENT_FOR_VOICE = "cylanex_voice";
		public const string LAST_CONTENT_FOR_FILE = "cylanex_file";
		public const string LAST_CONTENT_FOR_SCREEN_SHARE = "cylanex_screen_share";
		public const string LAST_CONTENT_FOR_VOICE_CONFERENCE = "cylanex_voice_conference";
		public const string LAST_CONTENT_FOR_VIDEO_CONFERENCE = "cylanex_video_conference";
		public const string LAST_CONTENT_FOR_GROUP_CHAT = "cylanex_group_chat";
		public const string LAST_CONTENT_FOR_VOICE_CALL = "cylanex_voice_call";
		public const string LAST_CONTENT_FOR_VIDEO_CALL = "cylanex_video_call";
		public const string LAST_CONTENT_FOR_VIDEO_MEETING = "cylanex_video_meeting";
		public const string LAST_CONTENT_FOR_VOICE_MEETING = "cylanex_voice_meeting";

		public const string WHATS_UP_IMAGE_FOR_VOICE_CONFERENCE = "cylanex_voice_conference_head_image";
		public const string WHATS_UP_IMAGE_FOR_VIDEO_CONFERENCE = "cylanex_video_conference_head_image";
		public const string WHATS_UP_IMAGE_FOR_GROUP_CHAT = "cylanex_group_chat_head_image";
		public const string WHATS_UP_IMAGE_FOR_VIDEO_MEETING = "cylanex_video_meeting_head_image";
		public const string WHATS_UP_IMAGE_FOR_LOGIN = "cylanex_login_head_image";

		/// <summary>
		/// summary_type and status are plain ints; no range is enforced here.
		/// </summary>
		public int summary_type { get; set; }

		public string opposite_user_id { get; set; }

		public string opposite_user_name { get; set; }
	
		public string opposite_head_image { get; set; }
	
		public string last_content { get; set; }
															
		public long update_time { get; set; }
	
		public string message_id { get; set; }
	
		public string message_source { get; set; }

		public string uuid { get; set; }
	
		public int status { get; set; }
	}
}
