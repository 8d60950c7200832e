/**
 * {
    "results": [
        {
            "id": 1,
            "org_id": 501,
            "name": "Web voice-call",
            "description": "",
            "content": "script_id=1\nsupport_logic=true\nincoming_logic=default",
            "create_time": "2015-05-14 00:00:00",
            "update_time": "2017-01-09 16:35:44"
        }
       ]
    }
 * 
 * 
 * 
 * {
    "results": [
        {
            "id": 1,
            "org_id": 501,
            "name": "Web voice-call",
            "description": "",
            "content": "script_id=1\nsupport_logic=true\nincoming_logic=default",
            "create_time": "2015-05-14 00:00:00",
            "update_time": "2017-01-09 16:35:44"
        },
        {
            "id": 2,
            "org_id": 501,
            "name": "Continue",
            "description": "AA不接线直接断开",
            "content": "script_id=2\nsupport_logic=true\nincoming_logic=continue",
            "create_time": "2015-06-09 16:46:56",
            "update_time": "2017-07-31 14:20:26"
        }
    ]
}
 * */
namespace EvsaNia.Call
{
    /// <summary>
    /// One entry of the results array; CallScriptUtils.getCallScriptUrl fills every field from it,
    /// parsing id and org_id with int.Parse and copying the rest as JSON text.
    /// </summary>
    public class CallScriptInfo
    {
        public int id { get; set; }
        public int org_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Kept as one raw string; any lines inside are not split or parsed here.
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// Both times stay as the server's text and are never parsed into dates in this class.
        /// </summary>
        public string create_time { get; set; }
        public string update_time { get; set; }
    }
}
