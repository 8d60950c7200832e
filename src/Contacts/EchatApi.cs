/*
 * Pulls web chat data from REST endpoints and writes it to the local database through the DAO
 * classes. Each method sends one HTTP request, reads the whole body as UTF-8, parses it with
 * Json.NET and maps the JSON into model objects. getEchatOnLineData refreshes which visitors are
 * online and calls getPersionData to fill in location for visitors not yet stored.
 * geteChatCommonContent stores FAQ entries, canned answers and company files, and getEchatInitData
 * loads visitors and their chat history as offline entries. Exceptions are logged and swallowed,
 * so callers only see a return value.
 */
using EvsaNia.Echat;
using EvsaNia.http;
using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace EvsaNia.Contacts
{
    class EchatApi
    {
        public static string TAG { get; private set; }

        /// <summary>
        /// Resets the user's visitors to offline and then walks the endpoints array. Each visitor
        /// in the response is either passed to updateUserStatusByCylanexId with its agent or, if
        /// not stored yet, collected as a new online entry. A missing wpid, uuid or state, or a
        /// non-numeric state, throws and ends the refresh in the catch, after the offline reset has
        /// already run.
        /// </summary>
        public static bool getEchatOnLineData(string userid,string org_id)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");

                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(FixedHost.map("https://uim.pbx-service.example/v1.5/org/") + org_id + "/webplugins", null, null, true))
                using (System.IO.Stream responseStream = response.GetResponseStream())
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    responseStream.Close();
                }

                JObject jsonout = (JObject)JsonConvert.DeserializeObject(retString);

                JArray value = (JArray)jsonout["endpoints"];

                List<EchatInfo> list = new List<EchatInfo>();
                List<string> cidlist = new List<string>();
                List<CompanyConnection> relist = new List<CompanyConnection>();
                // This reset must come before the loop, so visitors absent from the response keep
                // the offline state while those present are handled below.
                Messages.EchatDAO.setEchatUserOffline(userid);
                for (int i = 0; i < value.Count; i++)
                {
                    EchatInfo info = new EchatInfo();
                    string wpid = ((JValue)value[i]["wpid"]).ToString();
                    string uuid = ((JValue)value[i]["uuid"]).ToString();
                    int state = int.Parse(((JValue)value[i]["state"]).ToString());

                    // agent is optional and defaults to an empty string; the other endpoint fields
                    // are required and throw when missing.
                    info.agent = value[i]["agent"] == null ? "" : ((JValue)value[i]["agent"]).ToString();
                    info.id = wpid;
                    info.status = SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_ONLINE;
                    info.uuid = uuid;

                    // Only visitors not yet stored for this user cost an extra location request;
                    // stored ones go to updateUserStatusByCylanexId with the agent instead.
                    if (!Messages.EchatDAO.isContactExists(userid, wpid))
                    {
                        WebVisitorInfo personinfo = getPersionData(uuid) ?? new WebVisitorInfo();

                        // Ticks are 100 ns, so subtracting the fixed tick offset and dividing by
                        // 10000 gives whole milliseconds past that offset, kept as a decimal
                        // string; for example, a difference of 25,000 ticks becomes "2".
                        info.time = (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000L + "";
                        // The display name is country code, city and region name joined by spaces,
                        // so "US", "Austin" and "Texas" give "US Austin Texas"; empty parts still
                        // leave their spaces, and a failed lookup leaves all three empty.
                        info.displayname = personinfo.countryCode + " " + personinfo.city + " " + personinfo.regionName;
                        list.Add(info);

                    }
                    else
                    {
                        bool rets = Messages.EchatDAO.updateUserStatusByCylanexId(userid, wpid, info.agent);
                    }


                }

                // New visitors are saved in one batch after the loop, so an exception midway
                // discards every new visitor collected so far.
                if (list.Count > 0)
                {
                    return Messages.EchatDAO.saveEchatUserList(userid, list, false);
                }
                return true;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Posts the visitor uuid as a form field and maps results and results.ip_info into a
        /// WebVisitorInfo, leaving status unset. Every listed field must be present. If a token is
        /// missing, the cast throws, and the method logs the error and returns null, so callers get
        /// null on any failure.
        /// </summary>
        public static WebVisitorInfo getPersionData(string uuid)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<string, string> param=new Dictionary<string,string>();
                param.Add("uuid",uuid);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(HttpConstants.getPersionDataUrl(CylanexConfig.getDomainBean().new_php_restapi), param, null, null, encoding, true))
                using (System.IO.Stream responseStream = response.GetResponseStream())
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    CylanexConstants.showLog(TAG, "sendMessage ret = " + retString);
                    streamReader.Close();
                    responseStream.Close();
                }
                JObject jsonout = (JObject)JsonConvert.DeserializeObject(retString);

                WebVisitorInfo info = new WebVisitorInfo();
                info.ip = ((JValue)jsonout["results"]["ip"]).ToString();
                info.url = ((JValue)jsonout["results"]["url"]).ToString();
                info.duration = ((JValue)jsonout["results"]["duration"]).ToString();
                info.from_website = ((JValue)jsonout["results"]["from_website"]).ToString();
                info.country = ((JValue)jsonout["results"]["ip_info"]["country"]).ToString();
                info.countryCode = ((JValue)jsonout["results"]["ip_info"]["countryCode"]).ToString();
                info.region = ((JValue)jsonout["results"]["ip_info"]["region"]).ToString();
                info.regionName = ((JValue)jsonout["results"]["ip_info"]["regionName"]).ToString();
                info.city = ((JValue)jsonout["results"]["ip_info"]["city"]).ToString();
                return info;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Fetches the shared chat content in one request and builds three lists, saving them only
        /// after all parsing succeeds. A malformed section therefore writes nothing and returns
        /// false. results.common_answer must exist, but its company and personal arrays are each
        /// optional. Ids and org ids go through int.Parse, so a non-numeric value also aborts the
        /// call.
        /// </summary>
        public static bool geteChatCommonContent(string userid)
        {
            List<EvsaNia.Messages.FQAinfo> fqainfolist = new List<EvsaNia.Messages.FQAinfo>();
            List< EvsaNia.Echat.CompanyFileInfo> filelist = new List<EvsaNia.Echat.CompanyFileInfo>();
            List<EvsaNia.Echat.CommentInfo> answelist=new List<EvsaNia.Echat.CommentInfo>();
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(HttpConstants.GeteChatCommonContent(CylanexConfig.getDomainBean().new_php_restapi), null, null, null, encoding, true))
                using (System.IO.Stream responseStream = response.GetResponseStream())
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    responseStream.Close();
                }

                JObject jsonout = (JObject)JsonConvert.DeserializeObject(retString);
                JArray fqa = (JArray)jsonout["results"]["faq"];

                for (int i = 0; i < fqa.Count; i++)
                {
                    Messages.FQAinfo fqainfo = new Messages.FQAinfo();
                    fqainfo.id = int.Parse(((JValue)fqa[i]["id"]).ToString());
                    fqainfo.org_id = int.Parse(((JValue)fqa[i]["org_id"]).ToString());
                    fqainfo.question = ((JValue)fqa[i]["question"]).ToString();
                    fqainfo.answer = ((JValue)fqa[i]["answer"]).ToString();
                    fqainfo.create_time = ((JValue)fqa[i]["create_time"]).ToString();
                    fqainfo.update_time = ((JValue)fqa[i]["update_time"]).ToString();
                    fqainfolist.Add(fqainfo);
                }
                // Company and personal answers land in the same list; nothing beyond each entry's
                // JSON type value is added to tell the two sources apart.
                if (jsonout["results"]["common_answer"]["company"] != null)
                {
                    JArray common_answer_company = (JArray)jsonout["results"]["common_answer"]["company"];
                    for (int i = 0; i < common_answer_company.Count; i++)
                    {
                        EvsaNia.Echat.CommentInfo info = new EvsaNia.Echat.CommentInfo();
                        info.id = int.Parse(((JValue)common_answer_company[i]["id"]).ToString());
                        info.org_id = int.Parse(((JValue)common_answer_company[i]["org_id"]).ToString());
                        info.answer = ((JValue)common_answer_company[i]["answer"]).ToString();
                        info.type=((JValue)common_answer_company[i]["type"]).ToString();
                        answelist.Add(info);
                    }
                }
                if ( jsonout["results"]["common_answer"]["personal"]!=null)
                {
                    JArray common_answer_company = (JArray)jsonout["results"]["common_answer"][ "personal"];
                    for (int i = 0; i < common_answer_company.Count; i++)
                    {
                        EvsaNia.Echat.CommentInfo info = new EvsaNia.Echat.CommentInfo();
                        info.id = int.Parse(((JValue)common_answer_company[i]["id"]).ToString());
                        info.org_id = int.Parse(((JValue)common_answer_company[i]["org_id"]).ToString());
                        info.answer = ((JValue)common_answer_company[i]["answer"]).ToString();
                        info.type = ((JValue)common_answer_company[i]["type"]).ToString();
                        answelist.Add(info);
                    }
                }
                  // Unlike the answer arrays, company_files has no null check, so it must be
                  // present.
                  JArray company_files = (JArray)jsonout["results"]["company_files"];
                  for (int i = 0; i < company_files.Count; i++)
                  {
                      EvsaNia.Echat.CompanyFileInfo info = new EvsaNia.Echat.CompanyFileInfo();
                      info.id = int.Parse(((JValue)company_files[i]["id"]).ToString());
                      info.org_id = int.Parse(((JValue)company_files[i]["org_id"]).ToString());
                      info.name = ((JValue)company_files[i]["name"]).ToString();
                      info.filename = ((JValue)company_files[i]["filename"]).ToString();
                      info.fileurl = ((JValue)company_files[i]["fileurl"]).ToString();
                      filelist.Add(info);
                  }
                 

                  // The saves run in order; an exception in one skips those after it and returns
                  // false.
                  CommonContentDAO.saveFQAList(userid, fqainfolist);
                  CommonContentDAO.saveAnswerList(userid, answelist);
                  CommonContentDAO.saveCompanyFilesList(userid, filelist);
                return true;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
                return false;
            }
        }


        /// <summary>
        /// Loads every visitor returned by the init endpoint together with its message history.
        /// Messages are written one by one as they are parsed, while visitors are saved in one
        /// batch at the end with offline status, and the method returns that save's result.
        /// Optional fields default to empty strings, but ip_info and msgList are indexed without
        /// checks. A visitor lacking either throws and the call returns false, possibly after some
        /// messages are already stored.
        /// </summary>
        public static bool getEchatInitData(string userid)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");

                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getEchatInitDataUrl(CylanexConfig.getDomainBean().new_php_restapi), null, null, true))
                using (System.IO.Stream responseStream = response.GetResponseStream())
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    responseStream.Close();
                }
                JObject jsonout = (JObject)JsonConvert.DeserializeObject(retString);

                JArray value = (JArray)jsonout["results"];

                List<EchatInfo> list = new List<EchatInfo>();

                for (int i = 0; i < value.Count; i++)
                {
                    // Each optional scalar field falls back to an empty string when its key is
                    // missing.
                    string uuid = value[i]["uuid"] == null ? "" : ((JValue)value[i]["uuid"]).ToString();
                    string id = value[i]["id"] == null ? "" : ((JValue)value[i]["id"]).ToString();
                    string url = value[i]["url"] == null ? "" : ((JValue)value[i]["url"]).ToString();
                    string duration = value[i]["duration"] == null ? "" : ((JValue)value[i]["duration"]).ToString();
                    string enter_time = value[i]["enter_time"] == null ? "" : ((JValue)value[i]["enter_time"]).ToString();
                    string ip = value[i]["ip"] == null ? "" : ((JValue)value[i]["ip"]).ToString();
                    string status = value[i]["ip_info"]["status"] == null ? "" : ((JValue)value[i]["ip_info"]["status"]).ToString();

                    string country_code = value[i]["ip_info"]["country_code"] == null ? "" : ((JValue)value[i]["ip_info"]["country_code"]).ToString();
                    string province=value[i]["ip_info"]["province"]==null?"":((JValue)value[i]["ip_info"]["province"]).ToString();

                    string city = value[i]["ip_info"]["city"] == null ? "" : ((JValue)value[i]["ip_info"]["city"]).ToString();


                    JArray msgList = (JArray)value[i]["msgList"];
                    for (int j = 0; j < msgList.Count; j++)
                    {
                        string messagecontent = "";
                        // The type "client" marks a received message; any other value is stored as
                        // sent.
                        string type = ((JValue)msgList[j]["type"]).ToString();

                        int msg_type = int.Parse(((JValue)msgList[j]["msgtype"]).ToString());
                        // Only text and image messages take content from the text field; every
                        // other type keeps an empty string.
                        if (msg_type == MessageType.MSG_TYPE_TEXT || msg_type == MessageType.MSG_TYPE_IMAGE)
                        {
                            messagecontent = ((JValue)msgList[j]["text"]).ToString();
                        }
                        // The message id is a new GUID on every call, not taken from the server
                        // data.
                        string GUID=Guid.NewGuid().ToString();
                        // time must be present and numeric; it becomes the message create_time.
                        long time_long = long.Parse(((JValue)msgList[j]["time"]).ToString());
                        MessageBean bean=new MessageBean();
                        bean.message_id = GUID;
                        bean.uuid = uuid;
                        bean.message_content = messagecontent;
                        if (type == "client")
                        {
                            bean.message_state = SQLiteHelperUtils.MessageTable.STATE_RECEIVED;
                            if (msg_type == EvsaNia.Messages.MessageType.MSG_TYPE_IMAGE )
                            {
                                // The image attachment name joins the visitor id and the text with
                                // a colon, so id "42" and text "a.png" give "42:a.png"; received
                                // images use attach_name, sent ones send_attach_name.
                                bean.attach_name = id + ":" + messagecontent;
                            }
                        }
                        else
                        {
                            bean.message_state = SQLiteHelperUtils.MessageTable.STATE_SENT;
                            if (msg_type == EvsaNia.Messages.MessageType.MSG_TYPE_IMAGE)
                            {
                                bean.send_attach_name = id + ":" + messagecontent;
                            }
                        }
                        bean.message_type = msg_type;
                        bean.msg_source = "web";
                        bean.opposite_user_id = id;
                        bean.opposite_user_name = "";
                        bean.opposite_head_image = "";
                        bean.create_time = time_long;
                        // Loaded history is stored as already read.
                        bean.has_read = 1;
                        
                        WhatsupBean upBean = new WhatsupBean();
                        upBean.update_time = time_long;
                        upBean.summary_type = SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE;
                        upBean.opposite_user_name = country_code == "" ? id : country_code + " " + city + " " + province;
                        upBean.opposite_user_id = id;
                        upBean.opposite_head_image = "";
                        upBean.message_source = "web";
                        upBean.uuid = uuid;
                        upBean.message_id =  GUID;
                        upBean.status = 0;
                        upBean.last_content = messagecontent;

                        // A message is stored only when the visitor has a uuid and its type code
                        // is not 11, and it is saved under the current user id from CylanexConfig
                        // rather than the userid argument.
                        if (uuid != "" && msg_type != 11)
                        {
                            MessageDAO.addMessageItem(CylanexConfig.getCurrentUserId(), bean);
                        }
                    }
                    EchatInfo info = new EchatInfo();
                    info.city = city;
                    info.id = id;
                    info.countryCode = country_code;
                    info.province = province;
                    info.city = city;
                    info.url = url;
                    info.time = enter_time;
                    info.uuid = uuid;
                    info.agent = "";
                    info.country = "";
                    info.duration =  "";
                    info.headimgurl = "";
                    info.region = "";
                    info.msg_source = "web";
                    info.nickname = "";

                    info.status = SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_OFFLINE;

                    // Falls back to the bare id when there is no country code; otherwise joins
                    // country code, city and province, giving for example "US Austin Texas".
                    info.displayname = country_code == "" ? id : country_code + " " + city + " " + province;
                    // Visitors without a uuid are left out of the saved list, matching the message
                    // filter above.
                    if (uuid != "")
                    {
                        list.Add(info);
                    }



                }
                // The batch save's result is what the method returns.
                bool ret = EvsaNia.Messages.EchatDAO.saveEchatUserList(userid, list, true);



                return ret;

            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG + e.Message.ToString());
                return false;
            }
        }
    }
}
