/*
 * Static helpers that talk to the call server over HTTP. Each builds a URL from HttpConstants or
 * HttpConferenceConstants, sends it through HttpWebResponseUtility and reads the whole body as
 * UTF-8. The body is then returned raw, reduced to a flag or number, or turned into RecordBean
 * objects. No state is shared between the methods, so they can run in any order. Every method
 * catches its own exceptions, logs them and returns a fallback value ("", false, 0 or null)
 * instead of throwing.
 */
using EvsaNia.AudioRecord;
using EvsaNia.Http;
using EvsaNia.http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace EvsaNia.Call {
    class CallControlAPI {
       const String TAG = "[CYLANEX]CallControlAPI";
       /// <summary>
       /// Values for the action argument of callToggle.
       /// </summary>
       public const String CALL_TOGGLE_ACTION_RECORD_START = "record_start";
       public const String CALL_TOGGLE_ACTION_RECORD_STOP = "record_stop";

        #region 电话转接挂断等功能
        /** 模拟并发呼叫组里面所有人 */
        public static String makeCallWithAllPhone(String server, String from, String to, bool isConference, String uuid)
        {
            try
            {
                // The from and to numbers go only into the URL; the POST carries no form
                // parameters, while isConference and uuid are handed to postHttpResponse.
                String url = HttpConferenceConstants.getMakeCallWithAllPhoneUrl(server, from, to);
                Encoding encoding = Encoding.GetEncoding("utf-8");
                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, null, null, null, encoding, true, isConference, uuid);
                Stream stream2 = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("utf-8"));
                String responseContent = reader.ReadToEnd();
                reader.Close();
                stream2.Close();
                // Returns the raw response text for the caller to parse; on any failure the caller
                // gets an empty string, so an empty result cannot be told apart from an empty
                // body.
                return responseContent;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("makeCallWithAllPhone failed, e : " + ex.Message.ToString());
                return "";
            }
        }
        /** 转接或者挂断电话，或者暂停通话 */
        public static  bool callToggle(String sipCallId, String action) {
            try
            {
                String url = HttpConstants.getCallToggleUrl();
                CylanexConstants.showLog(TAG,"callToggle, url = " + url 
                    + ", sipCallId = " + sipCallId + ", action = " + action);
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> parameters = new Dictionary<String, String>();
                parameters.Add("callid", sipCallId);
                parameters.Add("action", action);
                String responseContent;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding, true))
                using (Stream stream2 = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("utf-8")))
                {
                    responseContent = reader.ReadToEnd();
                    reader.Close();
                    stream2.Close();
                }
                CylanexConstants.showLog(TAG, "callToggle, retString = " + responseContent);
                // Success means only that a response arrived and was read; the body is logged but
                // not inspected, so a refusal sent back by the server still yields true.
                return true;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("callToggle failed, e : " + ex.Message.ToString());
                return false;
            }
        }

        // 通话控制相关功能
        public  static int getNatType(String callCylanexId) {
            try
            {
                String url = HttpConstants.getNatUrl(callCylanexId );
                CylanexConstants.showLog(TAG, "getNatType, url = " + url + ", callCylanexId = " + callCylanexId);
                String responseContent;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url, 2000, null, true))
                using (Stream stream2 = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("utf-8")))
                {
                    responseContent = reader.ReadToEnd();
                    reader.Close();
                    stream2.Close();
                }
                CylanexConstants.showLog(TAG, "getNatType, retString = " + responseContent);
                // Expects a JSON object such as {"nat_type": 2}, which yields 2. A non-object body
                // makes json null, and a missing key makes the indexer return null; both throw
                // here and end in the catch, so the caller sees 0.
                JObject json = JsonConvert.DeserializeObject(responseContent) as JObject;
                int retInt = int.Parse(json["nat_type"].ToString());
                CylanexConstants.showLog(TAG, "getNatType, nat_type = " + retInt);
                return retInt;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("callToggle failed, e : " + ex.Message.ToString());
                return 0;
            }
        }

        /** 获取通话录音信息 */
        public static List<RecordBean> getRecordInfo(String restapi, String callId)
        {
            try
            {
                 Encoding encoding = Encoding.GetEncoding("utf-8");
                 String responseContent;
                 using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getRecordUrl(restapi, callId), null, null, true))
                 using (Stream stream2 = response.GetResponseStream())
                 using (StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("utf-8")))
                 {
                     responseContent = reader.ReadToEnd();
                     reader.Close();
                     stream2.Close();
                 }
                 CylanexConstants.showLog("getRecordInfo retString : " + responseContent);
                // An empty body returns null before parsing, the same value returned on errors; an
                // empty JSON array instead returns an empty list.
                if (String.IsNullOrEmpty( responseContent)) {
                    return null;
                }
                List<RecordBean> recordBeanList = new List<RecordBean>(); 
                // If the body is not a JSON array, jsonArray is null and Count throws, ending in
                // the catch.
                JArray jsonArray = JsonConvert.DeserializeObject(responseContent) as JArray;
                int size = jsonArray.Count;
                for (int i = 0; i < size; i++)
                {
                    // All five keys must be present in every element; one missing key throws and
                    // discards the whole list, not just that entry. Values are copied as their
                    // JSON text.
                    RecordBean bean = new RecordBean();
                    bean.insert_time = jsonArray[i]["insert_time"].ToString();
                    bean.uri = jsonArray[i]["uri"].ToString();
                    bean.record_ms = jsonArray[i]["record_ms"].ToString();
                    bean.uuid = jsonArray[i]["uuid"].ToString();
                    bean.answer_time = jsonArray[i]["answer_time"].ToString();
                    bean.fileurl = RecordBean.filename(bean.uri);

                    recordBeanList.Add(bean);
                }
                return recordBeanList;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("getRecordInfo failed, e : " + ex.Message.ToString());
            }
            return null;
        }
        #endregion
    }
}
