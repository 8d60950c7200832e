using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using EvsaNia.Messages;
using EvsaNia.Utils;

namespace EvsaNia.http
{
    /// <summary>
    /// Every REST call of the client. withToken puts the access token in the Authorization header.
    /// A reply with an error status or no reply at all surfaces as WebException.
    /// </summary>
    class HttpWebResponseUtility
    {
        private const string TAG = "[CYLANEX]HttpWebResponseUtility";
        public static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
        public static readonly string AUTHORIZATION = "Authorization";
        public static string AUTHORIZATION_STR
        {
            get { return "Bearer " + CylanexConfig.getAccessToken(); }
        }

        private static HttpWebRequest createRequest(string url, string method, int? timeout, string userAgent, bool withToken)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.UserAgent = string.IsNullOrEmpty(userAgent) ? DefaultUserAgent : userAgent;
            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (withToken && !string.IsNullOrEmpty(CylanexConfig.getAccessToken()))
            {
                request.Headers.Add(AUTHORIZATION, AUTHORIZATION_STR);
            }
            return request;
        }

        private static HttpWebResponse send(HttpWebRequest request, string contentType, byte[] body)
        {
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            return (HttpWebResponse)request.GetResponse();
        }

        public static HttpWebResponse getHttpResponse(string url, int? timeout = null, string userAgent = null, bool withToken = true)
        {
            return send(createRequest(url, "GET", timeout, userAgent, withToken), null, null);
        }

        public static HttpWebResponse getHttpResponseforSocket(string url, int? timeout = null, string userAgent = null, bool withToken = true)
        {
            return getHttpResponse(url, timeout, userAgent, withToken);
        }

        public static HttpWebResponse deleteHttpResponseforSocket(string url, int? timeout, string userAgent, Encoding requestEncoding, bool withToken = true)
        {
            return send(createRequest(url, "DELETE", timeout, userAgent, withToken), null, null);
        }

        /// <summary>
        /// Form POST. A conference call also posts its uuid.
        /// </summary>
        public static HttpWebResponse postHttpResponse(string url, IDictionary<string, string> parameters, int? timeout, string userAgent,
            Encoding requestEncoding, bool withToken = true, bool isConference = false, string uuid = null)
        {
            IDictionary<string, string> form = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
            if (isConference)
            {
                form["uuid"] = uuid;
            }
            Encoding encoding = requestEncoding ?? Encoding.UTF8;
            StringBuilder buffer = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in form)
            {
                if (buffer.Length > 0)
                {
                    buffer.Append("&");
                }
                buffer.Append(pair.Key).Append("=").Append(HttpUtility.UrlEncode(pair.Value ?? "", encoding));
            }
            return send(createRequest(url, "POST", timeout, userAgent, withToken),
                "application/x-www-form-urlencoded", encoding.GetBytes(buffer.ToString()));
        }

        /// <summary>
        /// JSON POST of the body as given; every caller passes isConference false.
        /// </summary>
        public static HttpWebResponse postHttpResponseforSocket(string url, string json, int? timeout, string userAgent,
            Encoding requestEncoding, bool withToken = true, bool isConference = false, string uuid = null)
        {
            Encoding encoding = requestEncoding ?? Encoding.UTF8;
            return send(createRequest(url, "POST", timeout, userAgent, withToken), "application/json; charset=" + encoding.WebName, encoding.GetBytes(json ?? ""));
        }

        /// <summary>
        /// Multipart POST of the form fields and one file under fileField; returns the reply text.
        /// </summary>
        public static string uploadfileToSever(string url, IDictionary<string, string> parameters, string fileField, string fileName,
            string filePath, bool withToken = true)
        {
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            MemoryStream body = new MemoryStream();
            StringBuilder sb = new StringBuilder();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    sb.Append("--" + boundary + "\r\n");
                    sb.Append("Content-Disposition: form-data; name=\"" + pair.Key + "\"\r\n\r\n");
                    sb.Append(pair.Value + "\r\n");
                }
            }
            sb.Append("--" + boundary + "\r\n");
            sb.Append("Content-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" + fileName + "\"\r\n");
            sb.Append("Content-Type: application/octet-stream\r\n\r\n");
            byte[] head = Encoding.UTF8.GetBytes(sb.ToString());
            body.Write(head, 0, head.Length);
            byte[] file = File.ReadAllBytes(filePath);
            body.Write(file, 0, file.Length);
            byte[] foot = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(foot, 0, foot.Length);

            HttpWebRequest request = createRequest(url, "POST", null, null, withToken);
            using (HttpWebResponse response = send(request, "multipart/form-data; boundary=" + boundary, body.ToArray()))
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Uploads an encrypted message file (already written by the caller) to the message file server.
        /// </summary>
        public static string uploadMsgFileToServer(string fileName, string userId, int msgType)
        {
            try
            {
                string url = msgType == MessageType.MSG_TYPE_IMAGE ? MessageUtils.getMsgImageServerUrl(userId, fileName)
                    : msgType == MessageType.MSG_TYPE_VOICE ? MessageUtils.getMsgVoiceServerUrl(userId, fileName)
                    : MessageUtils.getMsgFileServerUrl(userId, fileName);
                return uploadfileToSever(url, null, "myfile", fileName, FileUtils.getEncryptedMsgFilePath(fileName));
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG, "uploadMsgFileToServer failed, type = " + msgType + ", ex : " + e.Message);
                return null;
            }
        }
    }
}
