/*
 * Posts one call record to the CRM REST endpoint and returns the raw response text.
 * crmCallRecordings builds form parameters from a CrmBean and sends them with
 * HttpWebResponseUtility.postHttpResponse to a URL built from the current domain configuration. It
 * reads the reply body as UTF-8.
 */
using System;
using System.Collections.Generic;
using EvsaNia.http;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using EvsaNia.Http;
using System.Text;
using EvsaNia;

namespace EvsaNia.CallCenter
{
public static class CrmAPI
{
	#region crm
	/// <summary>
	/// Returns null for a null bean and an empty string when any step throws, so callers can tell
	/// missing input from a failed request. The exception message is logged.
	/// </summary>
	public static String crmCallRecordings(CrmBean crm)
	{
		if (crm == null) {
			return null;
		}
		try {
			Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
			IDictionary<String, String> paramList = new Dictionary<String, String>();
			// The current user id is always sent. Every other field is sent only when non-empty,
			// under its property name, except createTime, which is sent as CreateTime.
			paramList.Add("cylanex_id", CylanexConfig.getCurrentUserId());

			if(!string.IsNullOrEmpty(crm.uniqueid)){
                paramList.Add ("uniqueid",crm.uniqueid);
            }
			if(!string.IsNullOrEmpty(crm.callType)){
                paramList.Add ("callType",crm.callType);
            }
			if(!string.IsNullOrEmpty(crm.call_type)){
                paramList.Add ("call_type",crm.call_type);
            }
			if(!string.IsNullOrEmpty(crm.call_start_time)){
                paramList.Add ("call_start_time",crm.call_start_time);
            }
			if(!string.IsNullOrEmpty(crm.call_end_time)){
                paramList.Add ("call_end_time",crm.call_end_time);
            }
			if(!string.IsNullOrEmpty(crm.createTime)){
                paramList.Add ("CreateTime",crm.createTime);
            }
			if(!string.IsNullOrEmpty(crm.src)){
                paramList.Add ("src",crm.src);
            }
			if(!string.IsNullOrEmpty(crm.dst)){
                paramList.Add ("dst",crm.dst);
            }
			
			if(!string.IsNullOrEmpty(crm.ring_len)){
                paramList.Add ("ring_len",crm.ring_len);
            }
			if(!string.IsNullOrEmpty(crm.dial_len)){
                paramList.Add ("dial_len",crm.dial_len);
            }
			if(!string.IsNullOrEmpty(crm.ivr_len)){
                paramList.Add ("ivr_len",crm.ivr_len);
            }
			if(!string.IsNullOrEmpty(crm.queue_len)){
                paramList.Add ("queue_len",crm.queue_len);
            }
			
			if(!string.IsNullOrEmpty(crm.record_name)){
                paramList.Add ("record_name",crm.record_name);
            }
			if(!string.IsNullOrEmpty(crm.record_url)){
                paramList.Add ("record_url",crm.record_url);
            }
			if(!string.IsNullOrEmpty(crm.agent_no)){
                paramList.Add ("agent_no",crm.agent_no);
            }

			// The endpoint comes from the php_restapi value of the current domain configuration.
			using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse (HttpConferenceConstants.crmCallRecordings (CylanexConfig.getDomainBean ().php_restapi), paramList, null, null, encoding, true))
			using (Stream stream = response.GetResponseStream ())
			using (StreamReader streamReader = new StreamReader (stream, System.Text.Encoding.GetEncoding ("utf-8"))) {
				// The body is returned unparsed, and reading it is left to the caller.
				String responseBody = streamReader.ReadToEnd ();
				streamReader.Close ();
				stream.Close ();
				return responseBody;
			}
		} catch (Exception e) {
			CylanexConstants.showLog ("Crm call recordings failed, e : " + e.Message.ToString ());
			return "";
		}
		

	}
	#endregion

}

}
