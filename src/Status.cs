/*
 * Carries one call or line status event as a plain record. Each constructor fills only the fields
 * its event needs, and every other property keeps its default of 0, null or false, so a reader
 * must know which overload built an instance before trusting a field. All properties stay
 * settable, so a receiver can also fill or change them after construction.
 */
using EvsaNia.Utils;
using System;

namespace EvsaNia
{
    class Status
    {
        public int id { get; set; }
        public string str { get; set; }
        public string userid { get; set; }
        public string domain { get; set; }
        public bool hasvideo { get; set; }
        public string sip_call_id { get; set; }
        public bool isMonitor { get; set; }
        public bool isDesktopShare { get; set; }
        public bool hasRecord { get; set; }//判断是否具有录音权限
        public AppInfo appInfo { get; set; }
        //桌面共享
        public bool isShareDesktop { get; set; }
        public bool isRemoteMonitor { get; set; }
        public string conf_number { get; set; }
        public bool isAlarmCall { get; set; }
        public string display_name { get; set; }
        public bool temporary { get; set; }
        public int value1 { get; set; }
        public int value2 { get; set; }
        public int action { get; set; }
        public long local_id { get; set; }
        public string group_uuid { get; set; }
        public string queue_name { get; set; }
        /// <summary>
        /// Fills only id and action; str, userid and every flag stay at their defaults.
        /// </summary>
        public Status(int _id, int _action)
        {
            id = _id;
            action = _action;
        }
        public Status(int _id, string _str, bool _hasvideo)
        {
            id = _id;
            str = _str;
            hasvideo = _hasvideo;
        }
        public Status(string _userid, string _str, int _action)
        {
            userid = _userid;
            str = _str;
            action = _action;
        }
        /// <summary>
        /// The long second argument goes to local_id, not str, so str stays null here; this is the
        /// only constructor that sets local_id.
        /// </summary>
        public Status(string _userid, long _str, int _action)
        {
            userid = _userid;
            local_id = _str;
            action = _action;
        }
        public Status(int _id, string _str, bool _hasvideo, string _conf_num, string _display_name)
        {
            id = _id;
            str = _str;
            hasvideo = _hasvideo;
            conf_number = _conf_num;
            display_name = _display_name;
        }

        public Status(int _id, string _str, bool _hasvideo, bool _isalarmCall)
        {
            id = _id;
            str = _str;
            hasvideo = _hasvideo;
            isAlarmCall = _isalarmCall;
        }

        /// <summary>
        /// The parameter queue_name hides the property of the same name, so this. is needed;
        /// without it the value would be written back into the parameter and the property would
        /// stay null.
        /// </summary>
        public Status(int _id, string _str, bool _hasvideo, bool _isalarmCall, string queue_name)
        {
            id = _id;
            str = _str;
            this.queue_name = queue_name;
            hasvideo = _hasvideo;
            isAlarmCall = _isalarmCall;
        }
        /// <summary>
        /// runMode = 0 id==callid
        /// runMode = 1 id==line
        /// hasvideo hasvideo
        /// str callback
        /// userid userid
        /// domain domain
        /// </summary>
        public Status(int _id, string _str, bool _hasvideo, string _userid, string _domain, bool _isalarmCall)
        {
            id = _id;
            str = _str;
            hasvideo = _hasvideo;
            userid = _userid;
            domain = _domain;
            isAlarmCall = _isalarmCall;
        }

        /// <summary>
        /// The widest overload, yet even here sip_call_id, queue_name, value1, value2, action and
        /// local_id stay at their defaults.
        /// </summary>
        public Status(int _id, string _str, bool _hasvideo, string _userid, string _domain, string conf_num, bool _isalarmCall, bool _temporary, string _display_name, string _group_uuid)
        {
            id = _id;
            str = _str;
            hasvideo = _hasvideo;
            userid = _userid;
            domain = _domain;
            conf_number = conf_num;
            isAlarmCall = _isalarmCall;
            temporary = _temporary;
            display_name = _display_name;
            group_uuid = _group_uuid;
        }

        public Status(int _id, string _str, string _sip_call_id)
        {
            id = _id;
            str = _str;
            sip_call_id = _sip_call_id;
        }

        /// <summary>
        /// Argument order differs from the other overloads, with str first: Status("busy", 3, 1, 2)
        /// sets str to "busy", id to 3, value1 to 1 and value2 to 2, and hasvideo stays false.
        /// </summary>
        public Status(String _str, int _id, int _value1, int _value2)
        {
            str = _str;
            id = _id;
            value1 = _value1;
            value2 = _value2;
        }
    }
}
