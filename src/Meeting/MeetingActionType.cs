/*
 * Integer codes for meeting member actions (mute, unmute, hangup, make or unmake presenter), plus
 * the "all" target string.
 */
namespace EvsaNia.Meeting
{
   internal class MeetingActionType
    {
        public const int TYPE_ACTION_MUTE = 0;
        public const int TYPE_ACTION_UNMUTE=1;

        public const int TYPE_ACTION_HANGUP = 2;
        public const int TYPE_ACTION_MAKE_PRESENTER = 3;
        public const int TYPE_ACTION_UNMAKE_PRESENTER = 4;
       public static readonly string TYPE_TARGET_ALL = "all";
    }
}
