/*
 * Kinds of queued engine requests that the queue treats specially. A call-status request is a
 * call-control PJSIPMsg (TYPE_CONTROL_CALL); its control_type holds a CallControlCmdType.
 */
namespace EvsaNia.PJSIP
{
    enum PJSIPMsgType
    {
        MSG_TYPE_CALL_STATUS = PJSIPMsg.TYPE_CONTROL_CALL
    }
}
