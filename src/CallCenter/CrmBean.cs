/*
 * Carries one call record as strings, which CrmAPI.crmCallRecordings posts field by field.
 * callType and call_type are separate properties sent under separate keys, and empty ones are left
 * out.
 */
using Newtonsoft.Json;

namespace EvsaNia.CallCenter
{
	public class CrmBean
	{

		public string uniqueid { get; set; }
		public string callType{ get; set; }
		public string call_type { get; set; }
		public string call_start_time { get; set; }  //通话开始时间
		public string call_end_time{ get; set; }  //通话结束时间
		public string createTime{ get; set; }
		public string src { get; set; }
		public string dst { get; set; }

		public string ring_len { get; set; }
		public string dial_len { get; set; }
		public string ivr_len { get; set; }
		public string queue_len { get; set; }

		public string record_name{ get; set; }
		public string record_url { get; set; }
		public string agent_no { get; set; }


	}
}
