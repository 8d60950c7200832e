/*
 * Result of placing a call through CallUtils.
 */
namespace EvsaNia.Call
{
    enum CallFlags
    {
        CALL_OK,
        CALL_NO_NETWORK,
        CALL_MEETING_NOT_FOUND
    }
}
