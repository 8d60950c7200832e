/*
 * String constants for call states; being const, their values are compiled into callers, so
 * changing one means rebuilding every caller.
 */
namespace EvsaNia.Call
{
    class CallState
    {
        public const string CALL_STATE_EARLY = "early";

        public const string CALL_STATE_CONNECTING = "connecting";

        public const string CALL_STATE_CONFIRMED = "confirmed";

        public const string CALL_STATE_DISCONNECTED = "disconnected";

        public const string CALL_STATE_VIDEOTIMEOUT = "videotimeout";
    }
}
