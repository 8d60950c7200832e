/*
 * Converts between JSON and the conference types: flat invite messages, full conference records
 * with members, live-member lists, provisioning data, member events and status checks. The parsers
 * use Newtonsoft.Json; on a missing key or a bad value they log and return null, false or an empty
 * string, so callers must check the result. getOnlineMemberListByJson builds the id list that
 * getConferenceBeanAllInfoByJson uses to mark members online and then empties of matched ids.
 * createInviteJsonStr writes the keys that getConferenceBeanByJSON reads back.
 */
using EvsaNia.Contacts;
using EvsaNia.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace EvsaNia.Conference
{
    class ConferenceJSONUtils
    {
        private static readonly string TAG = "[CYLANEX]ConferenceJSONUtils";

        /// <summary>
        /// Reads a flat invite object whose keys mirror createInviteJsonStr; cylanex_id becomes
        /// host_user_id.
        /// </summary>
        public static ConferenceBean getConferenceBeanByJSON(string json)
        {
            try {
                CylanexConstants.showLog("getConferenceBeanByJSON json length = " + json.Length);
                ConferenceBean conf = new ConferenceBean();
                JObject jsonObj = (JObject)JsonConvert.DeserializeObject(json);
                // is_group_chat and has_video are optional. A missing key, or a value that does
                // not parse as an integer, leaves the default, and only 1 counts as true.
                if(jsonObj.Property("is_group_chat")!=null)
                {
                    try
                    {
                        conf.is_group_chat = int.Parse(jsonObj["is_group_chat"].ToString()) == 1;
                    }
                    catch (Exception) 
                    { 
                    }
                }
                
                // The remaining keys are required. A missing one gives a null token, the ToString
                // call then throws, and the outer catch returns null. recurring must also be an
                // integer string.
                conf.dialin_number = jsonObj["dialin_number"].ToString();
		conf.host_access = jsonObj["host_access"].ToString();
		conf.group_uuid = jsonObj["group_uuid"].ToString();
		conf.guest_access = jsonObj["guest_access"].ToString();
		conf.conf_name = jsonObj["conf_name"].ToString();
		conf.conf_id = jsonObj["conf_id"].ToString();
                conf.host_user_id = jsonObj["cylanex_id"].ToString();
		conf.type = jsonObj["type"].ToString();
		conf.recurring =int.Parse(jsonObj["recurring"].ToString());
		conf.password = jsonObj["password"].ToString();
		conf.server_conf_name = jsonObj["server_conf_name"].ToString();
                if (jsonObj.Property("has_video") != null)
                {
                    try
                    {
                        conf.has_video = int.Parse(jsonObj["has_video"].ToString()) == 1;
                    }
                    catch (Exception) { }

                }
                return conf;
            } catch (Exception e) {
                CylanexConstants.showLog("getConferenceBeanByJSON failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// There are three outcomes: the nested server_conf_name when status is "ok", null for any
        /// other status, and an empty string when parsing or a lookup throws.
        /// </summary>
        public static string getConferenceServerConfNameByJson(string json) {
            try {
                JObject jsonObj = (JObject)JsonConvert.DeserializeObject(json);
                if (!jsonObj["status"].ToString().Equals("ok")) {
                    return null;
                }
                JObject conObj = (JObject)jsonObj["conference"];
                return conObj["server_conf_name"].ToString();
            } catch (Exception) {
                return "";
            }
        }


        /// <summary>
        /// Builds a conference and its member list from a "conference" response; status must be
        /// "ok". When given for a non-group chat, onlineList is the list of live callers and is
        /// changed in place, because matched ids are removed from it.
        /// </summary>
        public static ConferenceBean getConferenceBeanAllInfoByJson(string json,List<string>onlineList,bool isGroupChat) {
            try {
                CylanexConstants.showLog("getConferenceBeanAllInfoByJson json length = " + json.Length);
                ConferenceBean conf = new ConferenceBean();
                List<ConferenceMember> conMemberList = new List<ConferenceMember>();
                JObject jsonObj = (JObject)JsonConvert.DeserializeObject(json);
                if (!jsonObj["status"].ToString().Equals("ok"))
                {
                    return null;
                }
                JObject conObj = (JObject)jsonObj["conference"];
                conf.host_user_id = conObj["user_id"].ToString();
                conf.conf_id = conObj["conf_id"].ToString();
                conf.conf_name = conObj["conf_name"].ToString();
                conf.host_access = conObj["host_access"].ToString();
                conf.guest_access = conObj["guest_access"].ToString();
                conf.dialin_number = conObj["dialin_number"].ToString();
                // A leading space in dialin_number is replaced by '+', so " 15550100" becomes
                // "+15550100".
                if (conf.dialin_number.StartsWith(" "))
                {
                    conf.dialin_number = "+" + conf.dialin_number.Substring(1);
                }
                conf.server_conf_name = conObj["server_conf_name"].ToString();
                conf.group_uuid = conObj["group_uuid"].ToString();
                conf.type = conObj["type"].ToString();
                conf.recurring = int.Parse(conObj["recurring"].ToString());
                conf.password = conObj["password"].ToString();
                conf.has_video = int.Parse(conObj["has_video"].ToString()) == 1;
                conf.is_group_chat = int.Parse(conObj["is_group_chat"].ToString()) == 1;

                // user_id must parse as an integer contact id, or the outer catch returns null. If
                // that contact is known, host_user_id becomes its contact_user_id, which is the
                // value each member's cylanex_id is compared with below to find the host.
                CompanyUser cCompanyUser = ContactsDAO.getCompanyUserByContactId(CylanexConfig.getCurrentUserId(), int.Parse(conf.host_user_id));
                if (cCompanyUser != null) {
                    conf.host_user_id = cCompanyUser.contact_user_id;
                }
                
                // Member errors are caught here: a bad entry or a missing members array ends the
                // loop but keeps the members added so far, and the conference is still returned.
                try {
                    JArray arr = (JArray)conObj["members"];
                    for (int i = 0; i < arr.Count; i++)
                    {
                        JObject obj = (JObject)arr[i];
                        ConferenceMember item = new ConferenceMember();
                        item.cylanex_id = obj["cylanex_id"].ToString();
                        
                        // A known local contact supplies the name and head image; the server's
                        // display_name is used only when the contact is unknown or has no name.
                        CompanyUser cu = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), item.cylanex_id);
                        if (cu != null) { 
                            item.display_name = cu.display_name;
                            item.head_image = cu.head_image;
                        }

                        if (string.IsNullOrEmpty(item.display_name))
                        {
                            item.display_name = obj["display_name"].ToString();
                        }

                        if (item.cylanex_id.Equals(conf.host_user_id))
                        {
                            item.user_type = 0;
                        }
                        else
                        {
                            item.user_type = 1;
                        }
                        item.is_group_chat = isGroupChat?1:0;
                        item.phone_number = obj["phone_number"].ToString();
                        item.email = obj["email"].ToString();
                        // state starts at 0. A member whose id is in onlineList gets state 2 and
                        // that id is removed, so each online id marks at most one member.
                        item.state = 0;
                        if (!isGroupChat && onlineList != null && onlineList.Count > 0)
                        {
                            for (int k = 0; k < onlineList.Count; k++)
                            {
                                if (item.cylanex_id.Equals(onlineList[k]))
                                {
                                    item.state = 2;
                                    onlineList.RemoveAt(k);
                                    break;
                                }
                            }
                        }
                        conMemberList.Add(item);
                    }
                }catch (Exception e) {
                    CylanexConstants.showLog("getConferenceBeanByJSON 00 failed, ex : " + e.Message.ToString());
                }
                // Any ids still left are online callers who are not in the member list; each is
                // added with state 1, named by its id when no contact is found. Example: members
                // [A, B] and online [B, C] give A state 0, B state 2, an added C with state 1, and
                // leave the caller's list as [C].
                if (!isGroupChat && onlineList != null && onlineList.Count > 0)
                {
                    for (int i = 0; i < onlineList.Count; i++)
                    {
                        ConferenceMember item = new ConferenceMember();
                        item.cylanex_id = onlineList[i];
                        CompanyUser cu = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), item.cylanex_id);
                        if (cu != null)
                        {
                            item.display_name = cu.display_name;
                            item.head_image = cu.head_image;
                        }
                        if (string.IsNullOrEmpty(item.display_name))
                        {
                            item.display_name = item.cylanex_id;
                        }
                        
                        item.is_group_chat = isGroupChat?1:0;
                        item.state = 1;
                        conMemberList.Add(item);
                    }
                }

                conf.member_list = conMemberList;
                return conf;
            } catch (Exception e) {
                CylanexConstants.showLog("getConferenceBeanByJSON failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Collects the caller_id_number of every member of each conference entry named
        /// serverConfName. Returns null when result is empty, errno is not 0 or parsing fails. An
        /// empty list means the response was fine but no entry matched; duplicates are kept.
        /// </summary>
        public static List<string> getOnlineMemberListByJson(string serverConfName, string result)
        {
            try
            {
                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }

                List<string> onlineList = new List<string>();

                JObject jsonObj = (JObject)JsonConvert.DeserializeObject(result);
                int status = int.Parse(jsonObj["errno"].ToString());
                if (status != 0)
                {
                    return null;
                }

                JArray jsonArray = (JArray)jsonObj["conference"];
                if (jsonArray != null && jsonArray.Count > 0) {
                    for (int i = 0; i < jsonArray.Count; i++) {
                        string conName = jsonArray[i]["name"].ToString();
                        if (conName.Equals(serverConfName))
                        {
                            JArray memberArray = (JArray)jsonArray[i]["members"];
                            for (int k = 0; k < memberArray.Count; k++)
                            {
                                string cylanex_id = memberArray[k]["caller_id_number"].ToString();
                                onlineList.Add(cylanex_id);
                            }
                        }
                    }
                }
                return onlineList;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getConferenceBeanByJSON failed, ex : " + e.Message.ToString());
                return null;
            }

        }

        /// <summary>
        /// Reads the status nested under "response", while isResponseSuccess reads a top-level
        /// "status". Both return true only for exactly "ok" and false on any parse failure or
        /// missing key.
        /// </summary>
        public static bool isSendMessageToGroupSuccess(string result)
        {
            try
            {
                JObject obj = (JObject)JsonConvert.DeserializeObject(result);
                string status = obj["response"]["status"].ToString();
                return status.Equals("ok");
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "isSendMessageToGroupSuccess failed, ex : " + ex.Message.ToString());
                return false;
            }
        }

        public static bool isResponseSuccess(string result) {
            try
            {
                JObject obj = (JObject)JsonConvert.DeserializeObject(result);
                string status = obj["status"].ToString();
                return status.Equals("ok");
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "isSendMessageToGroupSuccess failed, ex : " + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Unlike the conference parsers, this checks no status field; the conference object's name
        /// becomes server_name.
        /// </summary>
        public static ConferenceProvision getConferenceProvisionByJson(string response)
        {
            try
            {
                ConferenceProvision conf = new ConferenceProvision();
                JObject obj = (JObject)JsonConvert.DeserializeObject(response);
                JObject confObj = (JObject)obj["conference"];
                conf.server_name = confObj["name"].ToString();
                conf.dialin_number = confObj["dialin_number"].ToString();
                conf.host_access = confObj["host_access"].ToString();
                conf.guest_access = confObj["guest_access"].ToString();

                return conf;
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "getConferenceProvisionByJson failed, ex : " + ex.Message.ToString());
                return null;
            }
        }


        /// <summary>
        /// The keys mirror getConferenceBeanByJSON, so the text parses back into a ConferenceBean;
        /// is_group_chat and has_video are written as 1/0, as the reader takes them. Serialization uses
        /// JavaScriptSerializer, and null is returned if it throws.
        /// </summary>
        public static string createInviteJsonStr(ConferenceBean bean)
        {
            try
            {

                System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("cylanex_id", bean.host_user_id);
                dic.Add("conf_id", bean.conf_id);
                dic.Add("conf_name", bean.conf_name);
                dic.Add("server_conf_name", bean.server_conf_name);
                dic.Add("host_access", bean.host_access);
                dic.Add("guest_access", bean.guest_access);
                dic.Add("dialin_number", bean.dialin_number);
                dic.Add("group_uuid", bean.group_uuid);
                dic.Add("type", bean.type);
                dic.Add("password", bean.password);
                dic.Add("recurring", bean.recurring);
                dic.Add("is_group_chat", bean.is_group_chat ? 1 : 0);
                dic.Add("has_video", bean.has_video ? 1 : 0);

                return jss.Serialize(dic);

            }catch(Exception ex){
                LogUtils.error(TAG,"Create invite json str, ex : "+ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Maps "member" to cylanex_id and "conference" to server_conf_name; action keeps the raw
        /// string, which callers compare with the ConferenceMemberAction constants.
        /// </summary>
        public static ConferenceMemberAction getConferenceMemberActionByJson(string content) {
            try
            {
                JObject json = (JObject)JsonConvert.DeserializeObject(content);
                ConferenceMemberAction action = new ConferenceMemberAction();
                action.action = json["action"].ToString();
                action.cylanex_id = json["member"].ToString();
                action.server_conf_name = json["conference"].ToString();
                return action;
            }
            catch (Exception ex) {
                LogUtils.error(TAG, "getConferenceServerNameByJson failed, ex : " + ex.Message.ToString());
                return null;
            }
        }
    }
}
