/*
 * Result of placing a call through CallUtils.
 */
namespace EvsaNia.Call
{
    enum CallFlags
    {
        CALL_OK,
        CALL_NO_NETWORK,
        CALL_NO_NUMBER,
        CALL_NO_ACCOUNT,
        CALL_IN_CALL,
        CALL_MEETING_NOT_FOUND
    }
}
