/*
 * Codes put in PJSIPMsg.control_type of a call-control request (TYPE_CONTROL_CALL).
 */
namespace EvsaNia.PJSIP
{
    enum CallControlCmdType
    {
        CONTROL_CMD_TYPE_ANSWER = 4,            // answer; has_video, response_code (0 means 200)
        CONTROL_CMD_TYPE_BUSY = 5,              // turn the incoming call away as busy
        CONTROL_CMD_TYPE_ONVIF_DEVICES = 20,    // refresh the ONVIF camera list
        CONTROL_CMD_TYPE_CALL_END = 21,         // hang up or reject
        CONTROL_CMD_TYPE_RMSG_START_VIDEO = 22  // the other party asked for our video
    }
}
