using EvsaNia.http;
using EvsaNia.Http;
using EvsaNia.Messages;
using EvsaNia.domain;
using EvsaNia.user;
using EvsaNia.SqliteHelpers;
using EvsaNia.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace EvsaNia.Conference
{
    class ConferenceAPI
    {
        private const string TAG = "[CYLANEX]ConferenceAPI";

        private static string readResponse(HttpWebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string get(string url)
        {
            try
            {
                return readResponse(HttpWebResponseUtility.getHttpResponse(url));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "get " + url + " failed, ex : " + ex.Message);
                return null;
            }
        }

        private static string post(string url, IDictionary<string, string> parameters)
        {
            try
            {
                parameters["token"] = CylanexConfig.getAccessToken();
                string result = readResponse(HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, Encoding.UTF8));
                CylanexConstants.showLog(TAG, "post " + url + " ret = " + result);
                return result;
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "post " + url + " failed, ex : " + ex.Message);
                return null;
            }
        }

        private static IDictionary<string, string> conferenceForm(ConferenceBean bean)
        {
            IDictionary<string, string> p = new Dictionary<string, string>();
            p.Add("cylanex_id", bean.host_user_id);
            p.Add("conf_id", bean.conf_id);
            p.Add("conf_name", bean.conf_name);
            p.Add("server_conf_name", bean.server_conf_name);
            p.Add("host_access", bean.host_access);
            p.Add("guest_access", bean.guest_access);
            p.Add("dialin_number", bean.dialin_number);
            p.Add("group_uuid", bean.group_uuid);
            p.Add("type", bean.type);
            p.Add("password", bean.password);
            p.Add("recurring", bean.recurring.ToString());
            p.Add("is_group_chat", bean.is_group_chat ? "1" : "0");
            p.Add("has_video", bean.has_video ? "1" : "0");
            return p;
        }

        public static string getConferenceProvision(string server, bool hasVideo)
        {
            return get(HttpConferenceConstants.getConferenceProvisionUrl(server, hasVideo));
        }

        public static string createNewConference(string server, ConferenceBean bean)
        {
            return post(HttpConferenceConstants.getConferenceUrl(server), conferenceForm(bean));
        }

        public static string updateConference(string server, ConferenceBean bean)
        {
            return post(HttpConferenceConstants.updateConferenceUrl(server), conferenceForm(bean));
        }

        public static string addConferenceMember(string server, string groupUUID, string cylanexId, string displayName, string phoneNumber, string email)
        {
            IDictionary<string, string> p = new Dictionary<string, string>();
            p.Add("group_uuid", groupUUID);
            p.Add("cylanex_id", cylanexId);
            p.Add("display_name", displayName ?? "");
            p.Add("phone_number", phoneNumber ?? "");
            p.Add("email", email ?? "");
            return post(HttpConferenceConstants.addConferenceMemberUrl(server), p);
        }

        public static void deleteConferenceMember(string server, string groupUUID, string cylanexId)
        {
            IDictionary<string, string> p = new Dictionary<string, string>();
            p.Add("group_uuid", groupUUID);
            p.Add("cylanex_id", cylanexId);
            post(HttpConferenceConstants.deleteConferenceMemberUrl(server), p);
        }

        /// <summary>
        /// Fetches the conference with its members (and, for a real conference, who is in the call
        /// now) and stores it.
        /// </summary>
        public static void syncConferenceGroupInfo(string phpServer, string restServer, string token, string userId, string groupUUID, bool isGroupChat)
        {
            string info = get(HttpConferenceConstants.getConferenceUrl(phpServer) + "?group_uuid=" + HttpUtility.UrlEncode(groupUUID)
                + "&cylanex_id=" + HttpUtility.UrlEncode(userId) + "&token=" + HttpUtility.UrlEncode(token));
            if (string.IsNullOrEmpty(info))
            {
                return;
            }
            List<string> onlineList = null;
            if (!isGroupChat)
            {
                string serverConfName = ConferenceJSONUtils.getConferenceServerConfNameByJson(info);
                if (!string.IsNullOrEmpty(serverConfName))
                {
                    onlineList = ConferenceJSONUtils.getOnlineMemberListByJson(serverConfName,
                        get(HttpConferenceConstants.getServerConferenceUrl(restServer, serverConfName)));
                }
            }
            ConferenceBean bean = ConferenceJSONUtils.getConferenceBeanAllInfoByJson(info, onlineList, isGroupChat);
            ConferenceDAO.saveConferenceBean(userId, bean);
        }

        /// <summary>
        /// Posts an already built message to the group through the ConferenceMessage endpoint and
        /// marks the stored chat line sent or failed.
        /// </summary>
        public static bool sendMessageToGroup(string server, string groupUUID, string password, string cylanexId, string message, long localMsgId)
        {
            IDictionary<string, string> p = new Dictionary<string, string>();
            p.Add("group_uuid", groupUUID);
            p.Add("password", password ?? "");
            p.Add("cylanex_id", cylanexId);
            p.Add("message", MessageJSONUtils.encodeBase64String(message));
            bool sent = ConferenceJSONUtils.isSendMessageToGroupSuccess(post(HttpConferenceConstants.sendMsgToGroupUrl(server), p));
            ConferenceDAO.updateConferenceChatState(cylanexId, localMsgId,
                sent ? SQLiteHelperUtils.ConferenceChatTable.STATE_SENT : SQLiteHelperUtils.ConferenceChatTable.STATE_FAILED);
            return sent;
        }

        /// <summary>
        /// Posts a web-socket message envelope to the messaging service (any 2xx reply counts as
        /// sent) and marks the stored chat line sent or failed.
        /// </summary>
        public static bool sendSocketMessageToGroup(string server, string groupUUID, string password, string cylanexId, string message, long localMsgId)
        {
            bool sent = MessageAPI.sendSocketMessage(groupUUID, message);
            ConferenceDAO.updateConferenceChatState(cylanexId, localMsgId,
                sent ? SQLiteHelperUtils.ConferenceChatTable.STATE_SENT : SQLiteHelperUtils.ConferenceChatTable.STATE_FAILED);
            return sent;
        }

        /// <summary>
        /// Sends a message of the given type to the group on a worker thread, through the
        /// messaging service or, without the push channel, the ConferenceMessage endpoint. A text
        /// line is stored first as the user's own chat line; done runs after the send.
        /// </summary>
        public static void sendToGroup(string userId, string groupUUID, bool isGroupChat, int msgType, string content, Action done)
        {
            long time = MessageUtils.getNetDatetime();
            if (msgType == MessageType.MSG_TYPE_TEXT)
            {
                UserInfo user = UserDAO.getUserInfoByUserId(userId);
                DomainBean domain = DomainDAO.getDomainBean(userId);
                ConferenceChatBean bean = new ConferenceChatBean();
                bean.chat_content = content;
                bean.chat_state = SQLiteHelperUtils.ConferenceChatTable.STATE_INIT;
                bean.chat_type = msgType;
                bean.chat_attachment = "";
                bean.group_uuid = groupUUID;
                bean.has_read = SQLiteHelperUtils.ConferenceChatTable.READ;
                bean.cylanex_id = userId;
                bean.from_user_id = userId;
                bean.display_name = user == null || string.IsNullOrEmpty(user.displayName) ? userId : user.displayName;
                bean.head_image = user == null || string.IsNullOrEmpty(user.userPhoto) || domain == null ? "" : domain.web + user.userPhoto;
                bean.update_time = time;
                bean.chat_local_id = time;
                bean.is_group_chat = isGroupChat ? 1 : 0;
                ConferenceDAO.saveConferenceChat(userId, bean);
                MessageDAO.updateWhatsupTime(userId, groupUUID, time);
            }

            MessageJSONBean json = new MessageJSONBean();
            json.type = MessageType.MSG_TYPE_GROUP;
            json.msg_type = msgType;
            json.msg_content = content;
            json.file_name = "";
            json.is_group_chat = isGroupChat;
            json.is_group_conference = true;
            json.to_group_uuid = groupUUID;
            json.to_user_id = groupUUID;
            json.from_user_id = userId;
            json.create_time = time;
            string msgId = Guid.NewGuid().ToString();
            ThreadPool.QueueUserWorkItem(o =>
            {
                if (CylanexConstants.OPEN_WEBSOCKET_LISTENER)
                {
                    sendSocketMessageToGroup(null, groupUUID, null, userId, MessageJSONUtils.createWebSocketMessageJSON(msgId, json), time);
                }
                else
                {
                    sendMessageToGroup(CylanexConfig.getDomainBean().php_restapi, groupUUID, null, userId, MessageJSONUtils.createMessageJSON(msgId, json), time);
                }
                if (done != null)
                {
                    done();
                }
            });
        }
    }
}

