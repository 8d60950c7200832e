/*
 * Wraps the meeting-related HTTP calls of a server as static methods. Each call builds a parameter
 * dictionary, asks HttpWebResponseUtility for a response from a URL that HttpConstants builds from
 * the server argument, and reads the whole body as UTF-8 text. It then parses the body with
 * Newtonsoft.Json and maps selected fields onto beans, codes or strings. getJoinMeetingInfo also
 * enriches participants from the contacts store and the current call table. No state is kept
 * between calls, so the methods can be called in any order. sendGraffitiCommand instead posts a
 * raw message to a URL supplied by WebSocketsAPI.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvsaNia.http;
using EvsaNia.Contacts;
using EvsaNia.user;
using EvsaNia.Sockets;
using System.Windows;

namespace EvsaNia.Meeting
{
    /// <summary>
    /// Failure conventions: a WebException is logged and turned into null or 0. Any other exception
    /// propagates to the caller, such as a missing JSON key (a null reference from ToString), a
    /// non-numeric code or id from int.Parse, or a body that is not a JSON object from the cast.
    /// sendGraffitiCommand is the exception to this, since it catches everything.
    /// </summary>
    class MeetingAPI
    {
        /// <summary>
        /// Log tag passed to the log helper together with the WebException status text in each
        /// method's catch block.
        /// </summary>
        const string TAG = "[CYLANEX]setMeetingAPI";

        /// <summary>
        /// updateJoinMeetingInfo posts its oper argument verbatim as the operate field, and these
        /// are the two operation strings this class defines for it.
        /// </summary>
        public const string OPERATE_LEAVE = "leave";  //leave meeting
        public const string OPERATE_JOIN = "join";    //join meeting

        /// <summary>
        /// Resolution strings: startMeeting posts its resolution argument unchanged, and
        /// getJoinMeetingInfo reads the server's resolution back as a plain string without checking
        /// it against these.
        /// </summary>
        public const string MEETING_HOST_RESOLUTION_QVGA = "qvga";
        public const string MEETING_HOST_RESOLUTION_VGA = "vga";
        public const string MEETING_HOST_RESOLUTION_720P = "720p";
        public const string MEETING_HOST_RESOLUTION_1080P = "1080p";

        /// <summary>
        /// startMeeting picks between these from its hasvideo flag: true sends video, false sends
        /// audio. getJoinMeetingInfo stores the returned type field in call_type as-is.
        /// </summary>
        public const string MEETING_HOST_VIDEO_CALL = "video";
        public const string MEETING_HOST_VOICE_CALL = "audio";

        /// <summary>
        /// Sent as the platform field by startMeeting and stopMeeting.
        /// </summary>
        public const string MEETING_PLATFORM = "windows";

        /// <summary>
        /// startMeeting returns the server's code field unchanged, or 0 after a WebException. These
        /// constants name two of the codes a caller may see there.
        /// </summary>
        public const int  MEETING_START_SUCCEED = 1;
        public const int MEETING_START_ERROR_PLATFORM = 3;

        /// <summary>
        /// stopMeeting returns the server's code the same way, and 0 on a WebException. So 0 means
        /// either a network failure or a code the server itself sent.
        /// </summary>
        public const int MEETING_STOP_SUCCEED = 1;
        public const int MEETING_STOP_ERROR_PLATFORM = 5;

        /// <summary>
        /// getMeetingStatus also returns 0 when the status is not ok or the request fails, which
        /// equals MEETING_NO_START, so a failed query reads the same as a meeting that has not
        /// started.
        /// </summary>
        public const int MEETING_START = 1;      //电话会议开启
        public const int MEETING_NO_START = 0;   //电话会议未开启

        /// <summary>
        /// Equals the 1 that deleteMeetingkey returns on an ok status.
        /// </summary>
        public const int OPERATE_SUCCESS = 1;

        public const int MEETING_MEMBER_LIMIT = 3;

        /// <summary>
        /// Fetches the meeting keys with a GET request. It returns one bean per element of the
        /// results array, in server order. An empty array gives an empty list, and a non-ok status
        /// or a WebException gives null.
        /// </summary>
        public static List<MeetingkeyBean> getMeetingKeys(string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String clientUrl = HttpConstants.GetMeetingKeysUrl(server);
                string ret;
                // The three usings dispose reader, stream and response in reverse order. The whole
                // body is read into ret before parsing, so the connection is released before any
                // JSON work.
                using (HttpWebResponse myResponse = HttpWebResponseUtility.getHttpResponse(clientUrl))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                // The cast assumes the top level of the body is a JSON object; a JSON array would
                // throw InvalidCastException here.
                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                // Only an exact, case-sensitive match on ok counts as success; any other status
                // falls through to the null return.
                if (status == "ok")
                {
                    var meetingkeys = new List<MeetingkeyBean>();

                    JArray mkArray = (JArray)obj["results"];
                    for (int i = 0; i < mkArray.Count; i++)
                    {
                        MeetingkeyBean mkBean = new MeetingkeyBean();
                        // id is the only numeric field; every other field is kept as the server's
                        // text, including priority and create_time.
                        mkBean.id = int.Parse(mkArray[i]["id"].ToString());
                        mkBean.user_id = mkArray[i]["user_id"].ToString();
                        mkBean.org_id = mkArray[i]["org_id"].ToString();
                        mkBean.cylanex_id = mkArray[i]["cylanex_id"].ToString();
                        mkBean.meeting_key = mkArray[i]["meeting_key"].ToString();
                        mkBean.desc = mkArray[i]["desc"].ToString();
                        mkBean.priority = mkArray[i]["priority"].ToString();
                        mkBean.create_time = mkArray[i]["create_time"].ToString();

                        meetingkeys.Add(mkBean);
                    }

                    return meetingkeys;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "getMeetingKeys exception status =" + ex.Status.ToString());
            }

            return null;
        }

        /// <summary>
        /// Creates a meeting key whose description is meeting_name. Unlike the other calls, the
        /// returned bean always carries the server's code, even when the status is not ok. In that
        /// case every other field keeps its default, so callers read code to tell success apart.
        /// </summary>
        public static MeetingkeyBean createMeetingkey(string server, string meeting_name, string priority)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("desc", meeting_name);
                // A null or empty priority is left out of the request entirely rather than being
                // sent as an empty value.
                if (!String.IsNullOrEmpty(priority))
                    dicParam.Add("priority", priority);
                String clientUrl = HttpConstants.CreateMeetingKeyUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                MeetingkeyBean newMeetingBean = new MeetingkeyBean();
                // Parsed before the status check, so a response without a numeric code throws even
                // if its status is ok.
                newMeetingBean.code = int.Parse(obj["code"].ToString());

                if (status.Equals("ok"))
                {
                    JObject mkResult = (JObject)obj["results"];   
                    newMeetingBean.id = int.Parse(mkResult["id"].ToString());
                    newMeetingBean.user_id = mkResult["user_id"].ToString();
                    newMeetingBean.org_id = mkResult["org_id"].ToString();
                    newMeetingBean.cylanex_id = mkResult["cylanex_id"].ToString();
                    newMeetingBean.meeting_key = mkResult["meeting_key"].ToString();
                    newMeetingBean.desc = mkResult["desc"].ToString();
                    newMeetingBean.priority = mkResult["priority"].ToString();
                    newMeetingBean.create_time = mkResult["create_time"].ToString();
                }
                return newMeetingBean;
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "createMeetingkey exception status =" + ex.Status.ToString());
            }

            return null;
        }

        /// <summary>
        /// Updates the description and priority of an existing key identified by meetingkey. All
        /// three fields are always sent, even when null or empty. It returns the server's updated
        /// record when the status is ok and null otherwise, with no code field set.
        /// </summary>
        public static MeetingkeyBean updateMeetingkey(string server, string meeting_name, string priority, string meetingkey)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);
                dicParam.Add("desc", meeting_name);
                dicParam.Add("priority", priority);

                String clientUrl = HttpConstants.UpdateMeetingKeyUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                if (status.Equals("ok"))
                {
                    MeetingkeyBean newMeeting = new MeetingkeyBean();

                    JObject mkResult = (JObject)obj["results"];   
                    newMeeting.id = int.Parse(mkResult["id"].ToString());
                    newMeeting.user_id = mkResult["user_id"].ToString();
                    newMeeting.org_id = mkResult["org_id"].ToString();
                    newMeeting.cylanex_id = mkResult["cylanex_id"].ToString();
                    newMeeting.meeting_key = mkResult["meeting_key"].ToString();
                    newMeeting.desc = mkResult["desc"].ToString();
                    newMeeting.priority = mkResult["priority"].ToString();
                    newMeeting.create_time = mkResult["create_time"].ToString();
                
                    return newMeeting;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "updateMeetingkey exception status =" + ex.Status.ToString());
            }

            return null;
        }

        /// <summary>
        /// Deletes a meeting key. It returns 1 when the status is ok, and 0 (the initial value of
        /// code) for any other status or a WebException.
        /// </summary>
        public static int deleteMeetingkey(string server, string meetingkey)
        {
            int code = 0;

            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);

                String clientUrl = HttpConstants.DeleteMeetingKeyUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                if (status.Equals("ok"))
                {
                    return 1;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "deleteMeetingkey exception status =" + ex.Status.ToString());
            }

            return code;
        }

        /// <summary>
        /// Fetches the invitation text for a meeting key by posting to the join-info URL and
        /// reading the nested results.extend_info object. It returns null for a non-ok status or a
        /// WebException.
        /// </summary>
        public static InviteInfo getInviteInfo(string server, string meetingkey)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);

                String clientUrl = HttpConstants.GetJoinMeetingInfoUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                if (status.Equals("ok"))
                {
                    InviteInfo inviteInfo = new InviteInfo();

                    // Indexing results and then extend_info assumes both exist; if either is
                    // absent, the cast yields null and the next line throws
                    // NullReferenceException.
                    JObject inviteInfoResult = (JObject)obj["results"]["extend_info"];                    
                    inviteInfo.use = inviteInfoResult["meeting_use"].ToString();
                    inviteInfo.url = inviteInfoResult["meeting_url"].ToString();
                    inviteInfo.info = inviteInfoResult["invite_info"].ToString();

                    return inviteInfo;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "getInviteInfo exception status =" + ex.Status.ToString());
            }

            return null;
        }

        /// <summary>
        /// Builds a MeetingMembersBean from the join-info response: the hosts, resolution, call
        /// type, group id and a participant list in server order. Each participant is resolved to a
        /// contact where possible and given a call id. It returns null on a non-ok status or a
        /// WebException.
        /// </summary>
        public static MeetingMembersBean getJoinMeetingInfo(string server, string meetingkey)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);

                String clientUrl = HttpConstants.GetJoinMeetingInfoUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                // Read before the status check and copied onto the bean only on the ok path.
                int code= int.Parse(obj["code"].ToString());

                if (status.Equals("ok"))
                {
                    JObject meetingResult = (JObject)obj["results"];
                    MeetingMembersBean membersBean = new MeetingMembersBean();
                    membersBean.code = code;
                    membersBean.origin_host = meetingResult["origin_host"].ToString();
                    membersBean.join_host = meetingResult["join_host"].ToString();
                    membersBean.resolution = meetingResult["resolution"].ToString();
                    membersBean.call_type = meetingResult["type"].ToString();
                    membersBean.group_uuid = meetingResult["group_uuid"].ToString();

                    // participants is an array of user-id strings; each string is turned into a
                    // MemberInfoView below.
                    JArray jarray = (JArray)meetingResult["participants"];
                    for (int i = 0; i < jarray.Count; i++)
                    {
                        // Looks the id up among the current user's company contacts. When there is
                        // no match, a placeholder is built that shows the raw id as its name with
                        // an empty head image.
                        MemberInfoView member = ContactsDAO.getCompanyUserListByUserId(CylanexConfig.getCurrentUserId(), jarray[i].ToString());
                        if (member == null)
                        {
                            member = new MemberInfoView();
                            member.member_user_id = jarray[i].ToString();
                            member.display_name = member.member_user_id;
                            member.head_image = "";
                        }
                        membersBean.participants.Add(member);
                    }

                    if(membersBean.participants != null && membersBean.participants.Count > 0)
                    {
                        // Second pass assigning call ids. For example, with participants a and b
                        // and origin_host a, a gets -99 and is_origin_host true. b gets the
                        // call_id of its entry in the current call table if one exists; otherwise
                        // b keeps whatever call_id and flag the contact lookup produced.
                        for (int i = 0; i < membersBean.participants.Count; i++)
                        {
                            if (membersBean.participants[i].member_user_id == membersBean.origin_host)
                            {
                                // The origin host never goes through the call-table lookup, so it
                                // always gets this fixed value instead.
                                membersBean.participants[i].call_id = -99;
                                membersBean.participants[i].is_origin_host = true;
                            }
                            else
                            {
                                MeetingCallInfo callinfo = CylanexConfig.getMeetingCallInfoByOppositeUserid(membersBean.participants[i].member_user_id);
                                if (callinfo != null)
                                {
                                    membersBean.participants[i].call_id = callinfo.call_id;
                                    membersBean.participants[i].is_origin_host = false;
                                }
                            }
                        }
                    }

                    return membersBean;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "getJoinMeetingInfo exception status =" + ex.Status.ToString());
            }

            return null;
        }

        /// <summary>
        /// Asks the server to start a meeting and returns its numeric code without looking at
        /// status. It returns 0 after a WebException. The resolution and group id are sent
        /// verbatim, and the call type is derived from hasvideo.
        /// </summary>
        public static int startMeeting(string server, string meetingkey, string resolution, bool hasvideo, string groupuuid)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);
                dicParam.Add("resolution", resolution);
                dicParam.Add("platform", MEETING_PLATFORM);
                dicParam.Add("type", hasvideo ? MEETING_HOST_VIDEO_CALL : MEETING_HOST_VOICE_CALL);
                dicParam.Add("group_uuid", groupuuid);

                String clientUrl = HttpConstants.StartMeetingUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                int code = int.Parse(obj["code"].ToString());

                return code;
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "startMeeting exception status =" + ex.Status.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Asks the server to stop the meeting for meetingkey from this platform. It returns the
        /// server's code whatever the status, or 0 after a WebException.
        /// </summary>
        public static int stopMeeting(string server, string meetingkey)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);
                dicParam.Add("platform", MEETING_PLATFORM);

                String clientUrl = HttpConstants.StopMeetingUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();
                int code = int.Parse(obj["code"].ToString());

                return code;
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "stopMeeting exception status =" + ex.Status.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Reports a join or leave by the user oper_user_id to the server. It returns the server's
        /// code only when the status is ok; a non-ok status and a WebException both give 0.
        /// </summary>
        public static int updateJoinMeetingInfo(string server, string meetingkey, string oper, string oper_user_id)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);
                dicParam.Add("operate", oper);
                dicParam.Add("cylanex_id", oper_user_id);

                String clientUrl = HttpConstants.UpdateJoinMeetingInfoUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                int code = int.Parse(obj["code"].ToString());

                if (status.Equals("ok"))
                {
                    return code;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "updateJoinMeetingInfo exception status =" + ex.Status.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Requests temporary credentials to join a meeting. The display name is sent only when
        /// non-empty. The final argument to postHttpResponse is false here, whereas every other
        /// request in this class passes true. It returns the id and password from results on an ok
        /// status, and null otherwise.
        /// </summary>
        public static TemporaryJoinMeetingInfo getTemporaryUser(string server, string meetingkey, string displayname)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);
                if(!String.IsNullOrEmpty(displayname))
                    dicParam.Add("name", displayname);

                String clientUrl = HttpConstants.GetTemporaryUserUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, false))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                if (status.Equals("ok"))
                {
                    JObject tmpResult = (JObject)obj["results"];
                    TemporaryJoinMeetingInfo newUserBean = new TemporaryJoinMeetingInfo();

                    newUserBean.cylanex_id = tmpResult["cylanex_id"].ToString();
                    newUserBean.password = tmpResult["password"].ToString();

                    return newUserBean;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "getTemporaryUser exception status =" + ex.Status.ToString());
            }

            return null;
        }

        /// <summary>
        /// Returns the meeting_status number from the top level of the response (not from results)
        /// when the status is ok. Otherwise it returns 0.
        /// </summary>
        public static int getMeetingStatus(string server, string meetingkey)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("meeting_key", meetingkey);

                String clientUrl = HttpConstants.GetMeetingStatusUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                if (status.Equals("ok"))
                {
                    int meetingstatus = int.Parse(obj["meeting_status"].ToString());

                    return meetingstatus;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "getMeetingStatus exception status =" + ex.Status.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Looks up a user's display name and photo by id. It returns null for a non-ok status or a
        /// WebException.
        /// </summary>
        public static UserInfo getUserInfo(string server, string cylanexId)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicParam = new Dictionary<String, String>();
                dicParam.Add("cylanex_id", cylanexId);

                String clientUrl = HttpConstants.getUserInfoUrl(server);
                string ret;
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponse(clientUrl, dicParam, null, null, encoding, true))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamRead.ReadToEnd();
                    streamRead.Close();
                    streamResponse.Close();
                }

                JObject obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = obj["status"].ToString();

                if (status.Equals("ok"))
                {
                    UserInfo userInfo = new UserInfo();

                    // Joins first and last name with one space, so A and B give "A B". An empty
                    // last name still leaves a trailing space.
                    userInfo.displayName = obj["results"]["firstname"].ToString() + " " + obj["results"]["lastname"].ToString();
                    userInfo.userPhoto = obj["results"]["headimage"].ToString();

                    return userInfo;
                }
            }
            catch (WebException ex)
            {
                CylanexConstants.showLog(TAG, "getUserInfo exception status =" + ex.Status.ToString());
            }

            return null;
        }

        /// <summary>
        /// Posts a raw message string to the socket send URL and only logs the reply. The caller
        /// gets no result, and every exception, not just WebException, is caught and logged, so a
        /// failed send is silent to the caller.
        /// </summary>
        public static void sendGraffitiCommand(string message)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String clientUrl = WebSocketsAPI.getSendMsgUrl();
                using (HttpWebResponse myResponse = HttpWebResponseUtility.postHttpResponseforSocket(clientUrl, message, null, null, encoding, true, false, null))
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse, Encoding.GetEncoding("utf-8")))
                {
                    string ret = streamRead.ReadToEnd();

                    CylanexConstants.showLog(TAG, "sendMessage ret = " + ret);

                    streamRead.Close();
                    streamResponse.Close();
                }
            }
            catch (Exception e)
            {
                // This call passes a single string to the log helper, unlike the tag-plus-message
                // calls elsewhere in this class.
                CylanexConstants.showLog("Send message to group failed, e : " + e.Message.ToString());
            }

        }
    }
}
