/*
 * Sends chat messages over HTTP and reports success as a bool without throwing: each method
 * catches any exception, reports it through showLog and returns false. sendSocketMessage posts the
 * raw message to the WebSockets send URL. sendMessage and sendloginMessage instead Base64-encode
 * the message and post it as form fields to the group-message URL, differing only in where the
 * server address comes from. The sender id and token are read from CylanexConfig at call time.
 */
using EvsaNia.http;
using EvsaNia.Http;
using EvsaNia.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace EvsaNia.Messages
{
    class MessageAPI
    {
        private const String TAG = "[CYLANEX]MessageAPI";

        /// <summary>
        /// The message is posted unchanged to WebSocketsAPI.getSendMsgUrl, and the response body is
        /// only logged. True therefore means the request and the read finished without an
        /// exception, whatever the body says.
        /// </summary>
        public static bool sendSocketMessage(string toUserId, string message)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = WebSocketsAPI.getSendMsgUrl();
                HttpWebResponse httpWebResponse = HttpWebResponseUtility.postHttpResponseforSocket(url, message, null, null, encoding);
                using (httpWebResponse)
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                using (StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                string ret_string = reader.ReadToEnd();
                CylanexConstants.showLog(TAG, "sendMessage ret = " + ret_string);
                reader.Close();
                responseStream.Close();
                return true;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Send message to group failed, e : " + e.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Uses the php_restapi domain from CylanexConfig. Success requires the JSON reply to hold
        /// response.status exactly equal to "ok": for example, {"response":{"status":"ok"}} gives
        /// true, while "OK" gives false. A reply that is not a JSON object, or that lacks response,
        /// throws and so returns false.
        /// </summary>
        public static bool sendMessage(string toUserId,string message)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String domain = CylanexConfig.getDomainBean().php_restapi;
                // MessageJSONUtils Base64-encodes the text before it is added to the form, so the
                // server receives the encoded form in the message field.
                String msg = MessageJSONUtils.encodeBase64String(message);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("group_uuid", toUserId);//接收者,群组：群组ID
                parameters.Add("password", "");
                parameters.Add("cylanex_id", CylanexConfig.getCurrentUserId());
                parameters.Add("token", CylanexConfig.getAccessToken());
                parameters.Add("message", msg);
                HttpWebResponse httpWebResponse = HttpWebResponseUtility.postHttpResponse(HttpConferenceConstants.sendMsgToGroupUrl(domain), parameters, null, null, encoding);
                string ret_string;
                using (httpWebResponse)
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                using (StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                ret_string = reader.ReadToEnd();
                CylanexConstants.showLog(TAG,"sendMessage ret = " + ret_string);
                reader.Close();
                responseStream.Close();
                }
                JObject jObject = (JObject)JsonConvert.DeserializeObject(ret_string);
                String ret = jObject["response"]["status"].ToString();
                return ret.Equals("ok");
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Send message to group failed, e : " + e.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Makes the same request and reply check as sendMessage, but posts to the group-message
        /// URL of the server passed in and does not log the reply body.
        /// </summary>
        public static bool sendloginMessage(string toUserId, string message,String server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String msg = MessageJSONUtils.encodeBase64String(message);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("group_uuid", toUserId);//接收者,群组：群组ID
                parameters.Add("password", "");
                parameters.Add("cylanex_id", CylanexConfig.getCurrentUserId());
                parameters.Add("token", CylanexConfig.getAccessToken());
                parameters.Add("message", msg);
                HttpWebResponse httpWebResponse = HttpWebResponseUtility.postHttpResponse(HttpConferenceConstants.sendMsgToGroupUrl(server), parameters, null, null, encoding);
                string ret_string;
                using (httpWebResponse)
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                using (StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                ret_string = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                }
                JObject jObject = (JObject)JsonConvert.DeserializeObject(ret_string);
                String ret = jObject["response"]["status"].ToString();
                return ret.Equals("ok");
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Send message to group failed, e : " + e.Message.ToString());
                return false;
            }
        }
    }
}
