/*
 * Builds instant-messaging endpoint URLs from a base set at runtime and calls them to create,
 * fetch, modify, delete and list groups. Each call sends one request through
 * HttpWebResponseUtility, reads the whole reply as UTF-8 and parses it with Newtonsoft JSON. Group
 * data becomes a GroupBean, which is stored through GroupDAO in every call except create and
 * delete. setUimUrl must run first, because until it does every URL builder returns an empty
 * string. Failures are logged and turned into null or false instead of being thrown.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using EvsaNia.http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using EvsaNia.Messages;
using EvsaNia.Contacts;


namespace EvsaNia.Sockets
{
    class WebSocketsAPI
    {
        public static string SOCKET_URL = "ws://203.0.113.10:1080/";
        public static string HTTP_URL = "http://203.0.113.10:1080/";

   
       
       

        private static string uimurl = string.Empty;

        public const int GROUP_CREATE = 1;
        public const int GROUP_ADD = 2;
        public const int GROUP_REMOVE = 3;
        public const int GROUP_DELETE = 4;

    
        private static readonly string TAG = "[CYLANEX]WebSocketAPI";


        /// <summary>
        /// Sets the base that every URL builder below reads. The value is not checked, and null
        /// counts as unset.
        /// </summary>
        public static void setUimUrl(string uim_url) {
            uimurl = uim_url;
        }

        public static string getChannelUrl()
        {
            if (string.IsNullOrEmpty(uimurl))
                return "";
            // Secure socket URL with the current user id in the path and the access token in the
            // query, both read at call time. With user "u1" and token "t" it ends in
            // "sub/u1?token=t".
            return @"wss://" + uimurl + @"cylanex/uc/im/sub/" + CylanexConfig.getCurrentUserId() + @"?token=" + CylanexConfig.getAccessToken();
         }

        public static string getSendMsgUrl()
        {
            if (string.IsNullOrEmpty(uimurl))
                return "";
            return @"https://" + uimurl + @"v1.4/instant/messaging";
        }

        public static string getGroupUrl()
        {
            if (string.IsNullOrEmpty(uimurl))
                return "";
            // List endpoint with the fixed id 0 in its path; getGroups fetches from it.
            return @"https://" + uimurl + @"v1.4/instant/messaging/group/0";
        }


        public static string getGroupAddUrl()
        {
            if (string.IsNullOrEmpty(uimurl))
                return "";
            return @"https://" + uimurl + @"v1.4/instant/messaging/group/add";
        }

        /// <summary>
        /// Fetch, modify and delete all build this same path. Only the HTTP method the callers use
        /// differs: GET, POST and DELETE.
        /// </summary>
        public static string getGroupByGroupidUrl(string group_uuid)
        {
            if (string.IsNullOrEmpty(uimurl))
                return "";
            return @"https://" + uimurl + @"v1.4/instant/messaging/group/" + group_uuid;
        }

        public static string getGroupModifyUrl(string group_uuid)
        {
            if (string.IsNullOrEmpty(uimurl))
                return "";
            return @"https://" + uimurl + @"v1.4/instant/messaging/group/" + group_uuid;
        }

        public static string getGroupDeleteUrl(string group_uuid)
        {
            if (string.IsNullOrEmpty(uimurl))
                return "";
            return @"https://" + uimurl + @"v1.4/instant/messaging/group/" + group_uuid;
        }



        /// <summary>
        /// Posts messageJson to the add endpoint and returns the created group. It returns null
        /// when the reply has no result, when result is not DONE, or when any step throws, such as
        /// the request, the parse or a missing field. The bean is not stored locally here.
        /// </summary>
        public static GroupBean AddGroup(string  messageJson)
        {
            try
            {
                // This encoding is passed to the POST helper; the reader below decodes the reply
                // as UTF-8 on its own.
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = getGroupAddUrl();
                string content;
                // Disposal runs reader, then stream, then response; content is kept so that
                // parsing happens after the connection is released.
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, messageJson, null, null, encoding, true, false, null))
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                {
                    content = reader.ReadToEnd();
                    CylanexConstants.showLog(TAG, "add group ret = " + content);
                
                
                    reader.Close();
                    stream.Close();
                }
                // The cast expects a JSON object. An array throws InvalidCastException, and a null
                // reply makes Property throw; the catch turns either into null.
                JObject obj = (JObject)JsonConvert.DeserializeObject(content);
                if (obj.Property("result") == null) {
                    return null;
                }
                // Only the exact string DONE counts as success. group_id and action are read from
                // the top level, and the group fields from under data.
                if (obj["result"].ToString().Equals("DONE"))
                {
                    GroupBean groupBean = new GroupBean();
                    groupBean.group_id = obj["group_id"].ToString();
                    groupBean.action = obj["action"].ToString();
                    groupBean.uuid = obj["data"]["uuid"].ToString();
                    groupBean.create_by = obj["data"]["create_by"].ToString();
                    groupBean.name = obj["data"]["name"].ToString();
                    // create_time must be an integer string, because long.Parse throws otherwise
                    // and the method returns null.
                    groupBean.create_time = MessageUtils.getTimeStampbyFileTime(
                                        long.Parse(obj["data"]["create_time"].ToString()));
                    JArray objArray = (JArray)obj["data"]["members"];
                    StringBuilder s = new StringBuilder();
                    for (int j = 0; j < objArray.Count; j++)
                    {
                        // Members are joined with a trailing comma, so ["a","b"] gives "a,b," and
                        // an empty array gives "".
                        s.AppendFormat("{0},", objArray[j].ToString());
                    }
                    groupBean.members = s.ToString();
                    return groupBean;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("add group group failed, e : " + e.Message.ToString());
            }

            return null;
        }

        /// <summary>
        /// 获取单个group
        /// </summary>
        public static bool getGroupBygroup_id(string userid, string group_id) {
            // Fetches one group with GET and saves it under userid. It returns true once the group
            // is saved and false if any step throws.
            try {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = getGroupByGroupidUrl(group_id);
                string content;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponseforSocket(url,null, null,true))
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                {
                    content = reader.ReadToEnd();
                    CylanexConstants.showLog(TAG, "get group ret = " + content);
                    reader.Close();
                    stream.Close();
                }
                // This reply is the bare group object, not wrapped in result and data as in
                // AddGroup, so group_id is copied from uuid.
                JObject obj = (JObject)JsonConvert.DeserializeObject(content);

                GroupBean model = new GroupBean();
                model.group_id=obj["uuid"].ToString();
                model.uuid = obj["uuid"].ToString();
                model.create_by = obj["create_by"].ToString();
                model.name = obj["name"].ToString();
                model.create_time = MessageUtils.getTimeStampbyFileTime(
                                       long.Parse(obj["create_time"].ToString()));
                JArray objArray = (JArray)obj["members"];
                StringBuilder s = new StringBuilder();
                for (int j = 0; j < objArray.Count; j++)
                {
                    s.AppendFormat("{0},", objArray[j].ToString());
                }
                model.members = s.ToString();
                if (model != null) {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < objArray.Count; i++) {
                        // Only the first five members (indices 0 to 4) get avatar lookups. A
                        // member missing from contacts still adds an empty slot so positions line
                        // up: members [a,b,c] with b unknown give "imgA,,imgC,".
                        if (i > 4) { break; }
                        // The lookup uses the signed-in user's contacts, not the userid argument.
                        CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(),objArray[i].ToString());
                        sb.AppendFormat("{0},",user != null?user.head_image : "");
                    }
                    model.head_image = sb.ToString();
                    // Stored through saveGroupBean, whereas updateGroupBygroup_id stores the same
                    // data through addNewGroup.
                    GroupDAO.saveGroupBean(userid, model);
                }
                return true;
            }
            catch (Exception e) {
                CylanexConstants.showLog("get group failed, e : " + e.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// 获取单个group
        /// </summary>
        public static bool updateGroupBygroup_id(string userid, string group_id)
        {
            // Same GET, parsing and avatar building as getGroupBygroup_id; only the final store
            // call differs.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = getGroupByGroupidUrl(group_id);
                string content;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponseforSocket(url, null, null, true))
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                {
                    content = reader.ReadToEnd();
                    CylanexConstants.showLog(TAG, "get group ret = " + content);
                    reader.Close();
                    stream.Close();
                }
                JObject obj = (JObject)JsonConvert.DeserializeObject(content);

                GroupBean model = new GroupBean();
                model.group_id = obj["uuid"].ToString();
                model.uuid = obj["uuid"].ToString();
                model.create_by = obj["create_by"].ToString();
                model.name = obj["name"].ToString();
                model.create_time = MessageUtils.getTimeStampbyFileTime(
                                       long.Parse(obj["create_time"].ToString()));
                JArray objArray = (JArray)obj["members"];
                StringBuilder s = new StringBuilder();
                for (int j = 0; j < objArray.Count; j++)
                {
                    s.AppendFormat("{0},", objArray[j].ToString());
                }
                model.members = s.ToString();
                if (model != null)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < objArray.Count; i++)
                    {
                        // Same five-member avatar cap, with empty slots for unknown users, as in
                        // getGroupBygroup_id.
                        if (i > 4) { break; }
                        CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), objArray[i].ToString());
                        sb.AppendFormat("{0},", user != null ? user.head_image : "");
                    }
                    model.head_image = sb.ToString();
                    // Stores the bean through addNewGroup instead of saveGroupBean.
                    GroupDAO.addNewGroup(userid, model);
                }
                return true;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("get group failed, e : " + e.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// 添加新成员
        /// </summary>
        public static bool modifyGroupBygroup_id(string userid, string group_id,string messageJson)
        {
            try
            {
                // A null or empty body returns false before any request is made.
                if (string.IsNullOrEmpty(messageJson)) {
                    return false;
                }
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = getGroupModifyUrl(group_id);
                string content;
                // POSTs to the same per-group path that fetch and delete use.
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, messageJson, null, null, encoding, true, false, null))
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                {
                    content = reader.ReadToEnd();
                    CylanexConstants.showLog(TAG, "add group ret = " + content);


                    reader.Close();
                    stream.Close();
                }
                JObject obj = (JObject)JsonConvert.DeserializeObject(content);
                // Both the presence of result and its value DONE are tested here; any other reply
                // falls through to false.
                if (obj.Property("result") != null && obj["result"].ToString().Equals("DONE"))
                {
                    GroupBean groupBean = new GroupBean();
                    groupBean.group_id = obj["group_id"].ToString();
                    groupBean.action = obj["action"].ToString();
                    groupBean.uuid = obj["data"]["uuid"].ToString();
                    groupBean.create_by = obj["data"]["create_by"].ToString();
                    groupBean.name = obj["data"]["name"].ToString();
                    groupBean.create_time = MessageUtils.getTimeStampbyFileTime(
                                        long.Parse(obj["data"]["create_time"].ToString()));
                    // modify_by and modify_time are required here; if either is missing, the bean
                    // is never stored and false is returned.
                    groupBean.modify_by = obj["data"]["modify_by"].ToString();
                    groupBean.modify_time = MessageUtils.getTimeStampbyFileTime(
                                        long.Parse(obj["data"]["modify_time"].ToString()));
                    JArray objArray = (JArray)obj["data"]["members"];
                    StringBuilder s = new StringBuilder();
                    for (int j = 0; j < objArray.Count; j++)
                    {
                        s.AppendFormat("{0},", objArray[j].ToString());
                    }
                    groupBean.members = s.ToString();
                    if (groupBean != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < objArray.Count; i++)
                        {
                            if (i > 4) { break; }
                            CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), objArray[i].ToString());
                            sb.AppendFormat("{0},", user != null ? user.head_image : "");
                        }
                        groupBean.head_image = sb.ToString();
                        // The refreshed bean goes to the local store through updateGroupBean,
                        // keyed by userid.
                        GroupDAO.updateGroupBean(userid, groupBean);
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("modify group failed, e : " + e.Message.ToString());
            }

            return false;
        }

        /// <summary>
        /// Sends DELETE for the group and returns true only when the reply's result is exactly
        /// DONE. GroupDAO is not called, so the local record is left as it is.
        /// </summary>
        public static bool DeleteGroupByGroup_id(string group_id) {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = getGroupDeleteUrl(group_id);
                string content;
                // The reply is read and parsed the same way as in AddGroup.
                using (HttpWebResponse response = HttpWebResponseUtility.deleteHttpResponseforSocket(url, null, null, encoding, true))
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                {
                    content = reader.ReadToEnd();
                    CylanexConstants.showLog(TAG, "add group ret = " + content);


                    reader.Close();
                    stream.Close();
                }
                JObject obj = (JObject)JsonConvert.DeserializeObject(content);
                if (obj.Property("result") == null)
                {
                    return false;
                }
                if (obj["result"].ToString().Equals("DONE"))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("delete group failed, e : " + e.Message.ToString());
            }


            return false;
        }




        /// <summary>
        /// 获取群聊
        /// </summary>
        public static bool getGroups(string userId)
        {
            // Fetches every group from the list endpoint and passes each one to addNewGroup.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = getGroupUrl();
                string content;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponseforSocket(url, null, null, true))
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                {
                    content = reader.ReadToEnd();
                    CylanexConstants.showLog(TAG, "add group ret = " + content);


                    reader.Close();
                    stream.Close();
                }

                object obj = JsonConvert.DeserializeObject(content);

                // Only an array reply is processed; any other JSON shape saves nothing and the
                // method still returns true.
                if (obj is JArray)
                {
                    JArray jarray = obj as JArray;
                    for (int i = 0; i < jarray.Count; i++)
                    {
                        GroupBean model = new GroupBean();
                        JObject p = (JObject)jarray[i];
                        model.group_id = p["uuid"].ToString();
                        model.uuid = p["uuid"].ToString();
                        // name is the only optional field. uuid, create_by, members and
                        // create_time must be present, or the loop throws.
                        if (p.Property("name") != null)
                            model.name = p["name"].ToString();
                        model.create_by = p["create_by"].ToString();
                        // members must be a JSON array, because the cast throws on any other token
                        // type.
                        JArray objArray = (JArray)p["members"];
                        StringBuilder s = new StringBuilder();
                        for (int j = 0; j < objArray.Count; j++)
                        {
                            s.AppendFormat("{0},", objArray[j].ToString());
                        }

                        model.members = s.ToString();
                        StringBuilder sb = new StringBuilder();
                        for (int j = 0; j < objArray.Count; j++) {
                            if (j > 4) { break; }
                            CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), objArray[j].ToString());
                            sb.AppendFormat("{0},", user != null ? user.head_image : "");
                        }
                        model.head_image = sb.ToString();
                        // create_time is parsed after the avatar lookups, so a bad value stops
                        // this group before it is saved.
                        model.create_time = MessageUtils.getTimeStampbyFileTime(long.Parse(p["create_time"].ToString()));
                        // Groups are saved one at a time, so an exception partway through leaves
                        // the earlier groups stored while the method returns false.
                        GroupDAO.addNewGroup(userId, model);
                    }
                }
                return true;
            }
            catch (Exception e) {
                CylanexConstants.showLog("get groups failed, e : " + e.Message.ToString());

            }
            return false;
        }

      

       
    }
}
