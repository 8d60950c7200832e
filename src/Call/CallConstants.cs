/*
 * Holds static call state shared across the process: the auto-call flag checked by makeCall,
 * call-record fields, and the cached incoming contact.
 */
using System;

namespace EvsaNia.Call
{
    class CallConstants
    {
        public static Boolean IS_AUTO_CALL = false;
        public static String CALL_RECORD_FILE_PATH = string.Empty;
        public static int CALL_RECORD_PLAY_ID = -1;
        /// <summary>
        /// 来电名片内存共享变量，每次CALLID变化，将其更新。
        /// </summary>
        public static hscontact INCOMMING_CONTACT;
        public CallConstants(){}
    }
}
