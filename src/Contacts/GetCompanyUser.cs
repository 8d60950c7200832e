using EvsaNia.http;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace EvsaNia.Contacts
{
    class GetCompanyUser
    {
        const string TAG = "[CYLANEX]GetCompanyUser";
        public static bool getCompanyUser(String server, String imageServer, String userId)
        {
            try
            {
                string json;
                using (HttpWebResponse res = HttpWebResponseUtility.getHttpResponse(HttpConstants.getCompanyUserUrl(server, userId)))
                using (Stream resStream = res.GetResponseStream())
                using (StreamReader reader = new StreamReader(resStream, Encoding.GetEncoding("utf-8")))
                {
                    json = reader.ReadToEnd();
                    reader.Close();
                    resStream.Close();
                }
                return ContactsUtils.parseCompanyUserAndSaveToDB(userId, json, imageServer);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
                return false;
            }
        }
    }
}
