using EvsaNia.http;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace EvsaNia.Contacts
{
    class GetCompanyUserStatus
    {
        const string TAG = "[CYLANEX]GetCompanyUserStatus";
        public static bool getCompanyUserStatus(String server, String userId)
        {
            try
            {
                string json;
                using (HttpWebResponse res = HttpWebResponseUtility.getHttpResponse(HttpConstants.getCompanyUserStatusUrl(server, userId)))
                using (Stream resStream = res.GetResponseStream())
                using (StreamReader reader = new StreamReader(resStream, Encoding.GetEncoding("utf-8")))
                {
                    json = reader.ReadToEnd();
                    reader.Close();
                    resStream.Close();
                }
                return ContactsUtils.parseCompanyUserStatusAndSave(userId, json);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
                return false;
            }
        }
    }
}
