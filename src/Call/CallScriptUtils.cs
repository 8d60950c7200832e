/*
 * Fetches the call scripts and uploads finished call records, both as form POSTs through
 * HttpWebResponseUtility to URLs from HttpConstants. The script fetch parses a JSON object whose
 * results array becomes CallScriptInfo objects. The upload flattens a CallRecordInfo into form
 * fields and returns the server's raw reply. The two methods share no state.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using EvsaNia.Http;
using EvsaNia.http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvsaNia.Call
{
    class CallScriptUtils
    {
        public static string TAG = "CallScriptUtils";
        /// <summary>
        /// Returns a list that is never null: it is empty when a WebException occurs. Only
        /// WebException is caught, so a body that is not a JSON object, lacks results, or has a
        /// non-numeric id or org_id throws to the caller.
        /// </summary>
        public static List<CallScriptInfo> getCallScriptUrl(string server)
        {
            List<CallScriptInfo> list = new List<CallScriptInfo>();
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                // Empty form: the request is defined only by the URL built from server.
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                string url = HttpConstants.GetCallScriptUrl(server);
                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding, true);
                string responseContent;
                using (response)
                using (Stream stream2 = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("utf-8")))
                {
                    responseContent = reader.ReadToEnd();
                    reader.Close();
                    stream2.Close();
                }
                JObject json = JsonConvert.DeserializeObject(responseContent) as JObject;
                JArray results = json["results"] as JArray;
                // Each element needs all seven keys; a missing one throws out of the method, so a
                // caller gets either the full list or an exception.
                for (int i = 0; i < results.Count; i++)
                {
                    CallScriptInfo scriptinfo = new CallScriptInfo();
                    scriptinfo.id = int.Parse(results[i]["id"].ToString());
                    scriptinfo.org_id = int.Parse(results[i]["org_id"].ToString());
                    scriptinfo.name = results[i]["name"].ToString();
                    scriptinfo.description = results[i]["description"].ToString();
                    scriptinfo.content = results[i]["content"].ToString();
                    scriptinfo.create_time = results[i]["create_time"].ToString();
                    scriptinfo.update_time = results[i]["update_time"].ToString();
                    list.Add(scriptinfo);
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "getCallScriptUrl exception status =" + ex.Status.ToString());
                
            }

            return list;
        }

        /// <summary>
        /// Returns the raw reply text, or an empty string after any exception.
        /// </summary>
        public static string uploadCallRecord(string server, CallRecordInfo bean)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("script_id", bean.script_id.ToString());
                parameters.Add("call_id", bean.call_id.ToString());
                // direction is already a string; calling ToString on it throws when it is null, so
                // a record without a direction is never sent and the method returns an empty
                // string.
                parameters.Add("direction", bean.direction.ToString());
                parameters.Add("caller_number", bean.caller_number);
                parameters.Add("called_number", bean.called_number);
                parameters.Add("start_time", bean.start_time);
                parameters.Add("answer_time", bean.answer_time);
                parameters.Add("hangup_time", bean.hangup_time);
                // Numeric fields are sent as their decimal text, e.g. duration 75 becomes "75".
                parameters.Add("call_status", bean.call_status.ToString());
                parameters.Add("duration", bean.duration.ToString());
                parameters.Add("note", bean.note);
                string url = HttpConstants.UploadCallCdr(server);
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding, true))
                using (Stream stream2 = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("utf-8")))
                {
                    string responseContent = reader.ReadToEnd();
                    reader.Close();
                    stream2.Close();
                    return responseContent;
                }
            }
            catch (System.Exception ex)
            {
                CylanexConstants.showLog("Create new conference failed, e : " + ex.Message.ToString());
                return "";
            }
        }

    }
}
