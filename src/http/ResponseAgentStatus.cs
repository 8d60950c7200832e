/*
 * Tracks the agent's call state as one static value and turns it into control error codes, next to
 * the response message types and error codes sent back to callers. updateCurrentStatus records the
 * new state and forwards it to the HTTP listener utility. getCurrentStatus reads that state, and
 * getErrorCodeByStatus maps it to at most one ResponseErrorCode. AgentInfo is a separate mutable
 * holder of per-agent flags.
 */
namespace EvsaNia.Http
{
    class AgentInfo
    {
        public int agentstatus;
        public bool autoqueue;
        public bool autoanswer;
        public bool allowinbound;
        public bool inboundring;
        public bool ismute;
        public bool issipregisted;
        public int sipcode;
        /// <summary>
        /// Defaults: status 0 (NONE in ResponseAgentStatus), auto-queue and inbound calls allowed,
        /// all other flags off and sipcode 0.
        /// </summary>
        public AgentInfo()
        {
            agentstatus = 0;
            autoqueue = true;
            autoanswer = false;
            allowinbound = true;
            inboundring = false;
            ismute = false;
            issipregisted = false;
            sipcode = 0;
        }             
    }

    class ResponseAgentStatus
    {
        public const int NONE = 0x00;
        public const int OUT_CALLING = 0x01;
        public const int OUT_RING = 0x02;
        public const int OUT_TALK = 0x03;
        public const int IN_RING = 0x04;
        public const int IN_TALK = 0x05;
        public const int MONITOR = 0x06;
        public const int IDLE = 0x07;
        public const int STOP = 0x08;
        public const int IN_HOLD = 0x09;
        public const int OUT_HOLD = 0x0A;
        public const int LEAVE = 0x0B;
        public const int LOGOUT = 0x0C;
        public const int SUPERIDLE = 0x0D;
        public const int CONFERENCE = 0x0E;
        public const int HANDLE = 0x0F;
        public const int REGISTER_FAILED = 0x10;

        /// <summary>
        /// Starts as LOGOUT (0x0C) and is shared by every caller without locking.
        /// </summary>
        public static int mCurrentStatus = LOGOUT;
        public static void updateCurrentStatus(int status)
        {
            // The field is set before forwarding, so getCurrentStatus already returns the new
            // value while the listener is being updated.
            mCurrentStatus = status;
            CylanexHttpListenerUtils.updateAgentStatus(status);
        }

		public static int getCurrentStatus()
		{
			return mCurrentStatus;
		}

        // error code for the current status
        public static int getErrorCodeByStatus()
        {
            // Checks run in order, and each state matches at most one branch; for example,
            // OUT_CALLING (0x01) returns RING_CANNOT_CONTROL (205).
            if(mCurrentStatus == IDLE)
            {
                return ResponseErrorCode.IDLE_CANNOT_CONTROL;
            }
            else if(mCurrentStatus == IN_RING || mCurrentStatus == OUT_RING || mCurrentStatus == OUT_CALLING)
            {
                return ResponseErrorCode.RING_CANNOT_CONTROL;
            }
            else if (mCurrentStatus == IN_TALK || mCurrentStatus == OUT_TALK)
            {
                return ResponseErrorCode.TALK_CANNOT_CONTROL;
            }
            else if (mCurrentStatus == NONE)
            {
                return ResponseErrorCode.AFTER_HANGUP_CANNOT_CONTROL;
            }
            else if (mCurrentStatus == STOP)
            {
                return ResponseErrorCode.STOP_CANNOT_CONTROL;
            }
            else if (mCurrentStatus == REGISTER_FAILED)
            {
                return ResponseErrorCode.REGISTER_FAILED_CANNOT_CONTROL;
            }
            else if (mCurrentStatus == HANDLE)
            {
                return ResponseErrorCode.HANDLE_CANNOT_CONTROL;
            }

            // Zero, which no ResponseErrorCode uses, is returned for MONITOR, IN_HOLD, OUT_HOLD,
            // LEAVE, LOGOUT, SUPERIDLE and CONFERENCE.
            return 0;
        }
    }

    /// <summary>
    /// Codes 101 to 107 name call and network events, and 300/301 a get result; REGISTER_FAILED
    /// here (106) is unrelated to the agent status of the same name (0x10).
    /// </summary>
    class ResponseMessageType
    {
        public const int USER_INCOMING = 101;
        public const int USER_RING = 102;
        public const int USER_CONNECTED = 103;
        public const int USER_HANGUP = 104;
        public const int REGISTER_SUCCESS = 105;
        public const int REGISTER_FAILED = 106;
        public const int NETWORK_INFO = 107;
        
        public const int GET_SUCCESS = 300;
        public const int GET_FAILED = 301;
    }
    /// <summary>
    /// Error codes occupy 200 to 215 plus 298 and 299; 204 to 210 are the values
    /// getErrorCodeByStatus can return.
    /// </summary>
    class ResponseErrorCode
    {
        public const int PARMS_NOT_ENOUGH = 200;
        public const int USER_NAME_OR_PASSWORD_INCORRECT = 201;
		public const int NATIVE_API_GET_FAILED = 202;
		public const int EXTENSION_GET_FAILED = 203;
        public const int IDLE_CANNOT_CONTROL = 204;
        public const int RING_CANNOT_CONTROL = 205;
        public const int TALK_CANNOT_CONTROL = 206;
        public const int AFTER_HANGUP_CANNOT_CONTROL = 207;
        public const int STOP_CANNOT_CONTROL = 208;
        public const int HANDLE_CANNOT_CONTROL = 209;
        public const int REGISTER_FAILED_CANNOT_CONTROL = 210;

		public const int UAS_CONNECT_SERVER_ERROR = 211;
		public const int UAS_DISABLED_COMPANY = 212;
		public const int UAS_WRONG_PARAMS = 213;

		public const int DEV_KEY_ERROR = 214;
		public const int DEV_KEY_OR_TOKEN_ERROR = 215;

		public const int LOGIN_FAILED_GET_PROVISION_FAILED = 298;
        public const int LOGIN_FAILED_USER_HAS_LOGIN = 299;
    }        
}
