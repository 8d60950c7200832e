/*
 * Fetches a user's record from a server over HTTP and turns it into local state, returning true on
 * success and false otherwise. Both methods build the same user-info URL from the server and user
 * id, read the whole response as UTF-8 text, and catch every exception, logging it under TAG and
 * returning false. getUserInfo hands the raw JSON to UserUtils, while getsysUserInfo parses it
 * itself, sets two user flags in CylanexConfig and stores the organisation digit map through
 * UserDAO.
 */
using EvsaNia.http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;

namespace EvsaNia.user
{
    class GetUserInfo
    {
        const string TAG = "[CYLANEX]GetUserInfo";
        public static bool getUserInfo(String server, String userId)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string json;
                // The response, stream and reader are all disposed before the JSON is handled, so
                // the connection is released even if parsing later throws.
                using (HttpWebResponse res = HttpWebResponseUtility.getHttpResponse(HttpConstants.getUserInfoUrl(server, userId)))
                using (Stream resStream = res.GetResponseStream())
                using (StreamReader reader = new StreamReader(resStream, Encoding.GetEncoding("utf-8")))
                {
                    json = reader.ReadToEnd();
                }
                return UserUtils.updateDbAfterParseUserJson(json);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
                return false;
            }
        }

        public static bool getsysUserInfo(String server, String userId)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string json;
                // Unlike getUserInfo, this request passes 2000 as an extra argument to
                // getHttpResponse.
                using (HttpWebResponse res = HttpWebResponseUtility.getHttpResponse(HttpConstants.getUserInfoUrl(server, userId), 2000))
                using (Stream resStream = res.GetResponseStream())
                using (StreamReader reader = new StreamReader(resStream, Encoding.GetEncoding("utf-8")))
                {
                    json = reader.ReadToEnd();
                }
                JObject jobj = (JObject)JsonConvert.DeserializeObject(json);
                String s = jobj["response"]["status"].ToString();
                // Any status other than "ok" skips all updates and falls through to return false.
                // A missing key or a non-numeric flag throws instead, which is logged and also
                // yields false.
                if (s.Equals("ok"))
                {
                    JObject user = (JObject)jobj["response"]["user"];
                    String meet_flag = user["meet_flag"].ToString();
                    String audio_support_p2p = user["audio_support_p2p"].ToString();
                    CylanexConfig.setUserManage(Int32.Parse(meet_flag), Int32.Parse(audio_support_p2p));
                    JObject orgdigitmapObj = (JObject)user["org_digitmap"];
                    Orgdigitmap map = new Orgdigitmap();
                    // An empty org_digitmap object leaves every field of map at its default, and
                    // that map is still written for the user.
                    if (orgdigitmapObj.Count > 0)
                    {
                        map.org_id = orgdigitmapObj["org_id"].ToString();
                        map.group_id = orgdigitmapObj["group_id"].ToString();
                        map.priority = orgdigitmapObj["priority"].ToString();
                        map.digitmap_0 = orgdigitmapObj["digitmap_0"].ToString();
                        map.digitmap_1 = orgdigitmapObj["digitmap_1"].ToString();
                        map.digitmap_2 = orgdigitmapObj["digitmap_2"].ToString();
                        map.digitmap_3 = orgdigitmapObj["digitmap_3"].ToString();
                        map.digitmap_4 = orgdigitmapObj["digitmap_4"].ToString();
                        map.digitmap_5 = orgdigitmapObj["digitmap_5"].ToString();

                    }
                    // True is returned once this call completes, whatever it returns.
                    Boolean bl = UserDAO.updateUserDigitmap(userId, map);
                    return true;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
            }
            return false;
        }
    }
}
