/*
 * Fetches offline messages for a user by requesting HttpConstants.getOfflineMessageUrl for the
 * given server and reading the whole body as UTF-8 text. The text is handed, with the user id, to
 * MessageJSONUtils.parseAndSaveOfflineMessage, and that call's result is returned. An exception
 * from the request, the read or the parse is reported through showLog and turns into false.
 */
using EvsaNia.http;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace EvsaNia.Messages
{
    class GetOfflineMessage
    {
        public static bool getOfflineMessage(String server,String userId)
        {
            try
            {
                string ret_string;
                using (HttpWebResponse httpWebResponse = HttpWebResponseUtility.getHttpResponse(HttpConstants.getOfflineMessageUrl(server)))
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                using (StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    ret_string = reader.ReadToEnd();
                    reader.Close();
                    responseStream.Close();
                }

                bool ret = MessageJSONUtils.parseAndSaveOfflineMessage(userId, ret_string);
                return ret;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get offline message failed, e : " + e.Message.ToString());
                return false;
            }
        }
    }
}
