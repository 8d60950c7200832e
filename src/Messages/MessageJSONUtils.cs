/*
 * Builds and parses the JSON text used for chat, login, remote-control and agent-status messages,
 * and stores offline messages in local storage. The create methods copy MessageJSONBean fields
 * into a nested object under the "message" key. Message text and display names are Base64-encoded
 * from UTF-8 before they are written, and the read methods decode them again. Every builder and
 * parser catches all exceptions and returns null, 0 or a partial list instead of throwing, so
 * callers must check the result. parseAndSaveOfflineMessage parses each stored entry with
 * readMessageJSON and then passes it to the DAO classes: group and conference messages go one way
 * and one-to-one messages the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvsaNia.Contacts;

namespace EvsaNia.Messages
{
    /// <summary>
    /// Static helpers only. The JSON_* strings below are the wire key names shared by the builders
    /// and the parsers, so renaming one changes both what is sent and what is read.
    /// </summary>
    class MessageJSONUtils
    {
        /// <summary>
        /// Wire values for the is_group_chat key: the builders write 1 or 0 from the bean's bool.
        /// readMessageJSON treats only an exact 1 as a group chat, so any other integer reads as
        /// false.
        /// </summary>
        public static readonly int NOT_GROUP_CHAT_GROUP_CHAT = 0;
        public static readonly int IS_GROUP_CHAT_GROUP_CHAT = 1;

        /// <summary>
        /// Outer-envelope keys used only by createWebSocketMessageJSON, which puts the sender id
        /// under JSON_CYLANEX_ID and the receiver id under JSON_GROUP_UUID.
        /// </summary>
        public static readonly String JSON_CYLANEX_ID = "cylanex_id";
        public static readonly String JSON_GROUP_UUID = "group_uuid";
        public static readonly String JSON_MESSAGE = "message";
        public static readonly String JSON_AGENTS = "agents";

        /// <summary>
        /// Keys inside the nested "message" object. msg_content and displayname hold Base64 text,
        /// and group_name is Base64-decoded when read. The other string keys are copied as plain
        /// text.
        /// </summary>
        public static readonly String JSON_LOCAL_MSG_ID = "local_msg_id";
        public static readonly String JSON_MSG_TYPE = "msg_type";
        public static readonly String JSON_MSG_CONTENT = "msg_content";
        public static readonly String JSON_MSG_SOURCE = "msg_source";
        public static readonly String JSON_UUID = "uuid";
        public static readonly String JSON_FILE_NAME = "file_name";
        public static readonly String JSON_IMAGE = "image";
        public static readonly String JSON_HEAD_IMAGE = "head_image";
        public static readonly String JSON_FROM_USER_ID = "fromuserid";
        public static readonly String JSON_FROM_UUID = "from_uuid";
        public static readonly String JSON_TO_GROUP_UUID = "togroupuuid";
        public static readonly String JSON_DISPLAY_NAME = "displayname";
        public static readonly String JSON_CREATE_TIME = "create_time";
        public static readonly String JSON_USER_NAME = "user_name";
        public static readonly String JSON_PUSH_TYPE = "push_type";
        public static readonly String JSON_PUSH_URL = "push_url";
        public static readonly String JSON_PUSH_TITLE = "push_title";
        public static readonly String JSON_IS_GROUP_CHAT = "is_group_chat";
        public static readonly String JSON_HAS_VIDEO = "has_video";
        public static readonly String JSON_COMMAND = "command";
        public static readonly String JSON_RADOM_ID = "radom_id";
        public static readonly String JSON_TYPE = "type";
        public static readonly String JSON_TO_USER_ID = "touserid";
        public static readonly String JSON_ENCODING = "encoding";

        //remote control
        public static readonly String JSON_HANDLE_TYPE = "handle_type";
        /// <summary>
        /// Keys inside handle_info, read by readMessageHandleJSON. Each handle_type reads at most
        /// one of these.
        /// </summary>
        public static readonly String JSON_FROM_NUMBER = "from_number";
        public static readonly String JSON_HANDLE_INFO = "handle_info";
        public static readonly String JSON_TO_NUMBER = "to_number";
        public static readonly String JSON_TRANSFER_NUMBER = "transfer_number";
        // webrtc
        public static readonly String JSON_DTMF_NUMBER = "dtmf_number";
        /// <summary>
        /// Despite the constant name, the key read for remote_control_call_other is "other_number".
        /// </summary>
        public static readonly String JSON_CALL_OTHER = "other_number";
        public static readonly String JSON_MONITOR_NUMBER = "monitor_number";

        //conference
        public static readonly String JSON_GROUP_DEL_MEMBERS = "del_members";
        /// <summary>
        /// The member-list keys are read by readMessageJSON only when their value is a JSON array.
        /// Each array becomes one comma-joined string.
        /// </summary>
        public static readonly String JSON_GROUP_ADD_MEMBERS = "add_members";
        public static readonly String JSON_GROUP_MEMBERS = "members";
        public static readonly String JSON_GROUP_ID = "group_id";
        public static readonly String JSON_GROUP_NAME = "group_name";

        /// <summary>
        /// Encodes the UTF-8 bytes as Base64 with no line breaks. For example, "hi" gives the bytes
        /// 0x68 0x69, which encode to "aGk=". Null and empty input both return "", so decoding
        /// never gets a null back from this pair.
        /// </summary>
        public static String encodeBase64String(String str)
        {
            // An empty result here is also what an empty string would encode to, so callers cannot
            // tell null from "" once it is encoded.
            if (String.IsNullOrEmpty(str))
            {
                return "";
            }
            else
            {
                byte[] strByte = System.Text.Encoding.UTF8.GetBytes(str);
                return Convert.ToBase64String(strByte, Base64FormattingOptions.None);
            }
        }

        /// <summary>
        /// Inverse of encodeBase64String: "aGk=" decodes to the bytes 0x68 0x69 and then to "hi".
        /// Null or empty gives "". Text that is not valid Base64 makes Convert.FromBase64String
        /// throw FormatException. This method does not catch it, so the calling parser's catch
        /// handles it.
        /// </summary>
        public static String decodeBase64String(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return "";
            }
            else
            {
                // Byte sequences that are not valid UTF-8 decode with replacement characters
                // rather than throwing.
                byte[] strByte = Convert.FromBase64String(str);
                return System.Text.Encoding.UTF8.GetString(strByte);
            }
        }

        /// <summary>
        /// Smallest message form:
        /// {"message":{"msg_type":"&lt;n&gt;","msg_content":"&lt;base64&gt;"}}. msg_type is written
        /// as a string, not a number, and no id or time is included.
        /// </summary>
        public static string createSimpleMessageJSON(MessageJSONBean bean)
        {
            string msgContent = "";
            // Encoding happens before the try, and encodeBase64String cannot throw for non-empty
            // text, so a null or empty msg_content simply becomes "".
            if (!String.IsNullOrEmpty(bean.msg_content))
            {
                msgContent = encodeBase64String(bean.msg_content);
            }

            try
            {
                JObject jObj = new JObject();
                JObject jObj_Message = new JObject();

                //message - body
                jObj_Message.Add(JSON_MSG_TYPE, bean.msg_type.ToString());
                jObj_Message.Add(JSON_MSG_CONTENT, msgContent);

                jObj.Add(JSON_MESSAGE, jObj_Message);

                // JObject.ToString uses Newtonsoft's default indented formatting, so the output
                // has line breaks and indentation.
                return jObj.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the full message body, Base64-encodes that whole JSON text, and wraps it in an
        /// outer object. For example, the outer object is
        /// {"cylanex_id":from_user_id,"group_uuid":to_user_id,"type":...,"message":"&lt;base64 of
        /// {"message":{...}}&gt;","msg_source":...}. The receiver must therefore Base64-decode the
        /// outer "message" before it can use readMessageJSON on it.
        /// </summary>
        public static string createWebSocketMessageJSON(String localMsgId, MessageJSONBean bean)
        {
            string msgContent = "";
            // This local is never written into the JSON. The encoding key below takes
            // MessageType.MSG_TYPE_ENCODING instead.
            string encoding = "";
            if (!String.IsNullOrEmpty(bean.msg_content))
            {
                msgContent = encodeBase64String(bean.msg_content);
            }

            try
            {
                JObject jObj = new JObject();
                JObject jObj_Message = new JObject();

                //message - body
                jObj_Message.Add(JSON_LOCAL_MSG_ID, localMsgId.ToString());
                jObj_Message.Add(JSON_MSG_TYPE, bean.msg_type.ToString());
                jObj_Message.Add(JSON_MSG_CONTENT, msgContent);
                jObj_Message.Add(JSON_FILE_NAME, String.IsNullOrEmpty(bean.file_name) ? "" : bean.file_name);
                jObj_Message.Add(JSON_IMAGE, String.IsNullOrEmpty(bean.image) ? "" : bean.image);
                jObj_Message.Add(JSON_HEAD_IMAGE, String.IsNullOrEmpty(bean.head_image) ? "" : bean.head_image);
                // Here create_time is written as a string, whereas createMessageJSON writes the
                // bean's value unchanged. A reader must accept both forms.
                jObj_Message.Add(JSON_CREATE_TIME, bean.create_time.ToString());
                jObj_Message.Add(JSON_FROM_USER_ID, String.IsNullOrEmpty(bean.from_user_id) ? "" : bean.from_user_id);
                jObj_Message.Add(JSON_FROM_UUID, String.IsNullOrEmpty(bean.from_uuid) ? "" : bean.from_uuid);
                jObj_Message.Add(JSON_TO_GROUP_UUID, String.IsNullOrEmpty(bean.to_group_uuid) ? "" : bean.to_group_uuid);
                jObj_Message.Add(JSON_USER_NAME, String.IsNullOrEmpty(bean.user_name) ? "" : bean.user_name);
                // displayname is Base64-encoded as msg_content is, and readMessageJSON decodes it
                // back. The other name, image and id fields are sent as plain text, and null
                // becomes "".
                jObj_Message.Add(JSON_DISPLAY_NAME, String.IsNullOrEmpty(bean.displayname) ? "" : encodeBase64String(bean.displayname));
                jObj_Message.Add(JSON_IS_GROUP_CHAT, bean.is_group_chat ? IS_GROUP_CHAT_GROUP_CHAT : NOT_GROUP_CHAT_GROUP_CHAT);
                jObj_Message.Add(JSON_HAS_VIDEO, bean.has_video ? 1 : 0);
                // These values are added without null checks. They rely on Newtonsoft's implicit
                // conversions from the bean's field types to JToken.
                jObj_Message.Add(JSON_COMMAND, bean.command);
                jObj_Message.Add(JSON_RADOM_ID, bean.radom_id);
                jObj_Message.Add(JSON_TYPE, bean.type);
                jObj_Message.Add(JSON_MSG_SOURCE, bean.msg_source);
                // msg_source and uuid are written only in this variant. createMessageJSON leaves
                // them out.
                jObj_Message.Add(JSON_UUID, bean.uuid);

                jObj_Message.Add(JSON_TO_USER_ID, bean.to_user_id);
                jObj_Message.Add(JSON_ENCODING, MessageType.MSG_TYPE_ENCODING);

                jObj.Add(JSON_MESSAGE, jObj_Message);

                // Base64 of the indented inner JSON, so the encoded size includes the whitespace
                // from ToString.
                string encodedStr = encodeBase64String(jObj.ToString());

                JObject mainObj = new JObject();
                mainObj.Add(JSON_CYLANEX_ID, bean.from_user_id);
                // The recipient id is placed under the group_uuid key of the envelope, for
                // one-to-one messages as well as group messages.
                mainObj.Add(JSON_GROUP_UUID, bean.to_user_id);
                mainObj.Add(JSON_TYPE, bean.type);
                mainObj.Add(JSON_MESSAGE, encodedStr);
                mainObj.Add(JSON_MSG_SOURCE, bean.msg_source);

                return mainObj.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Same inner fields as createWebSocketMessageJSON, except that msg_source and uuid are
        /// absent and create_time keeps the bean's own type. The result is returned as plain JSON
        /// with no Base64 envelope.
        /// </summary>
        public static string createMessageJSON(String localMsgId, MessageJSONBean bean)
        {
            string msgContent = "";
            if (!String.IsNullOrEmpty(bean.msg_content))
            {
                msgContent = encodeBase64String(bean.msg_content);
            }


            try
            {
                JObject jObj = new JObject();
                JObject jObj_Message = new JObject();

                //message - body
                jObj_Message.Add(JSON_LOCAL_MSG_ID, localMsgId.ToString());
                jObj_Message.Add(JSON_MSG_TYPE, bean.msg_type.ToString());
                jObj_Message.Add(JSON_MSG_CONTENT, msgContent);
                jObj_Message.Add(JSON_FILE_NAME, String.IsNullOrEmpty(bean.file_name) ? "" : bean.file_name);
                jObj_Message.Add(JSON_IMAGE, String.IsNullOrEmpty(bean.image) ? "" : bean.image);
                jObj_Message.Add(JSON_HEAD_IMAGE, String.IsNullOrEmpty(bean.head_image) ? "" : bean.head_image);
                // Unlike the websocket variant, create_time is not converted with ToString. It
                // stays a JSON number if the bean field is numeric.
                jObj_Message.Add(JSON_CREATE_TIME, bean.create_time);
                jObj_Message.Add(JSON_FROM_USER_ID, String.IsNullOrEmpty(bean.from_user_id) ? "" : bean.from_user_id);
                jObj_Message.Add(JSON_FROM_UUID, String.IsNullOrEmpty(bean.from_uuid) ? "" : bean.from_uuid);
                jObj_Message.Add(JSON_TO_GROUP_UUID, String.IsNullOrEmpty(bean.to_group_uuid) ? "" : bean.to_group_uuid);
                jObj_Message.Add(JSON_USER_NAME, String.IsNullOrEmpty(bean.user_name) ? "" : bean.user_name);
                jObj_Message.Add(JSON_DISPLAY_NAME, String.IsNullOrEmpty(bean.displayname) ? "" : encodeBase64String(bean.displayname));
                jObj_Message.Add(JSON_IS_GROUP_CHAT, bean.is_group_chat ? IS_GROUP_CHAT_GROUP_CHAT : NOT_GROUP_CHAT_GROUP_CHAT);
                jObj_Message.Add(JSON_HAS_VIDEO, bean.has_video ? 1 : 0);
                jObj_Message.Add(JSON_COMMAND, bean.command);
                jObj_Message.Add(JSON_RADOM_ID, bean.radom_id);
                jObj_Message.Add(JSON_TYPE, bean.type);

                jObj_Message.Add(JSON_TO_USER_ID, bean.to_user_id);
                jObj_Message.Add(JSON_ENCODING, MessageType.MSG_TYPE_ENCODING);

                jObj.Add(JSON_MESSAGE, jObj_Message);

                return jObj.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Login handshake body: local_msg_id comes from the bean itself rather than from a
        /// parameter, and create_time is written unchanged. readMessageLoginJSON reads the same
        /// four keys back.
        /// </summary>
        public static String createMessageLoginJSON(MessageJSONBean bean)
        {
            string msgContent = "";
            if (!String.IsNullOrEmpty(bean.msg_content))
            {
                msgContent = encodeBase64String(bean.msg_content);
            }

            try
            {
                JObject jObj = new JObject();
                JObject jObj_Message = new JObject();

                //message - body
                jObj_Message.Add(JSON_LOCAL_MSG_ID, bean.local_msg_id);
                jObj_Message.Add(JSON_MSG_CONTENT, msgContent);
                jObj_Message.Add(JSON_MSG_TYPE, bean.msg_type.ToString());
                jObj_Message.Add(JSON_CREATE_TIME, bean.create_time);
                
                jObj.Add(JSON_MESSAGE, jObj_Message);

                return jObj.ToString();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns only the decoded msg_content of {"message":{...}}. The result is String.Empty
        /// when the key is absent. It is null when the text is not JSON, when "message" is missing
        /// or not an object, or when the content is not valid Base64.
        /// </summary>
        public static String readMessageContentJSON(string str)
        {
            try
            {
                JObject jObjAll = (JObject)JsonConvert.DeserializeObject(str);
                // The explicit cast throws if "message" is an array or a plain value. A missing
                // key yields null, and the Property call below then throws. Both cases end in the
                // catch.
                JObject jObjMessage = (JObject)jObjAll[JSON_MESSAGE];

                String message_content = String.Empty;
                if (jObjMessage.Property(JSON_MSG_CONTENT) != null)
                {
                    message_content = jObjMessage[JSON_MSG_CONTENT].ToString();
                    message_content = decodeBase64String(message_content);
                }

                return message_content;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Reverse of createMessageLoginJSON. Keys that are absent leave the new bean's defaults in
        /// place. A create_time that is not a whole number makes long.Parse throw, and the whole
        /// result becomes null rather than a bean with a partly filled set of fields.
        /// </summary>
        public static MessageJSONBean readMessageLoginJSON(string str)
        {
            try
            {
                JObject jObjAll = (JObject)JsonConvert.DeserializeObject(str);
                JObject jObjMessage = (JObject)jObjAll[JSON_MESSAGE];
                MessageJSONBean messageJSONBean = new MessageJSONBean();

                if (jObjMessage.Property(JSON_MSG_CONTENT) != null)
                {
                    String message_content = jObjMessage[JSON_MSG_CONTENT].ToString();
                    messageJSONBean.msg_content = decodeBase64String(message_content);
                }

                if (jObjMessage.Property(JSON_LOCAL_MSG_ID) != null)
                {
                    messageJSONBean.local_msg_id = jObjMessage[JSON_LOCAL_MSG_ID].ToString();
                }

                if (jObjMessage.Property(JSON_CREATE_TIME) != null)
                {
                    // The value is parsed through its string form, so both 123 and "123" are
                    // accepted.
                    messageJSONBean.create_time = long.Parse(jObjMessage[JSON_CREATE_TIME].ToString());
                }
                return messageJSONBean;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses a remote-control command. Unlike the other readers, msg_type, create_time and
        /// msg_content are required, and msg_content is itself a JSON string that is parsed again
        /// here rather than Base64-decoded. Any missing required key makes the result null.
        /// </summary>
        public static MessageHandleBean readMessageHandleJSON(string str) {
            try
            {
                JObject jObjAll = (JObject)JsonConvert.DeserializeObject(str);
                JObject jObjMessage = (JObject)jObjAll[JSON_MESSAGE];
                MessageHandleBean messageJSONBean_handle = new MessageHandleBean();

                // msg_type must be a whole number, and create_time is kept as its text form in
                // this bean.
                messageJSONBean_handle.msg_type = int.Parse(jObjMessage[JSON_MSG_TYPE].ToString());
                messageJSONBean_handle.create_time = jObjMessage[JSON_CREATE_TIME].ToString();

                // The second parse of msg_content must produce an object holding handle_type. For
                // a make-call command, for example, it holds
                // {"handle_type":"remote_control_make_call","handle_info":{"to_number":"..."}}.
                JObject jObjActionInfo = (JObject)JsonConvert.DeserializeObject(jObjMessage[JSON_MSG_CONTENT].ToString());
                messageJSONBean_handle.handle_type = jObjActionInfo[JSON_HANDLE_TYPE].ToString();

                // Each recognised handle_type reads exactly one field of handle_info. For any
                // other handle_type, handle_info is not read at all, and the bean is returned with
                // just msg_type, create_time and handle_type set.
                if (messageJSONBean_handle.handle_type == "remote_control_make_call") {
                    JObject jObjHandleInfo = (JObject)jObjActionInfo[JSON_HANDLE_INFO];
                    messageJSONBean_handle.to_number = jObjHandleInfo[JSON_TO_NUMBER].ToString();
                }

                if (messageJSONBean_handle.handle_type == "remote_control_transfer") {
                    JObject jObjHandleInfo = (JObject)jObjActionInfo[JSON_HANDLE_INFO];
                    messageJSONBean_handle.transfer_number = jObjHandleInfo[JSON_TRANSFER_NUMBER].ToString();
                }

                if (messageJSONBean_handle.handle_type == "remote_control_dtmf")
                {
                    JObject jObjHandleInfo = (JObject)jObjActionInfo[JSON_HANDLE_INFO];
                    messageJSONBean_handle.dtmf_number = jObjHandleInfo[JSON_DTMF_NUMBER].ToString();
                }

                if (messageJSONBean_handle.handle_type == "remote_control_call_other") {
                    JObject jObjHandleInfo = (JObject)jObjActionInfo[JSON_HANDLE_INFO];
                    messageJSONBean_handle.other_number = jObjHandleInfo[JSON_CALL_OTHER].ToString();
                }

                if (messageJSONBean_handle.handle_type == "remote_control_monitorcall") {
                    JObject jObjHandleInfo = (JObject)jObjActionInfo[JSON_HANDLE_INFO];
                    messageJSONBean_handle.monitor_number = jObjHandleInfo[JSON_MONITOR_NUMBER].ToString();
                }

                return messageJSONBean_handle;

            }
            catch (Exception ex) {
                return null;
            }
        }

        /// <summary>
        /// Reads the integer under a top-level "count" key. Missing keys, text that is not JSON and
        /// values that are not numbers all return 0, so 0 cannot be told apart from a failure.
        /// </summary>
        public static int getMembersCount(string str) {
            int count = 0;
            try
            {
                JObject jobj = (JObject)JsonConvert.DeserializeObject(str);
                count = int.Parse(jobj["count"].ToString());
                return count;
            }
            catch (Exception ex) {
                return 0;
            }
        }

        /// <summary>
        /// Converts the "agents" array into AgentStatusBean items, reading name, status and state
        /// from each entry. The list is filled in place and returned even on failure, so an entry
        /// with a missing or non-numeric status or state cuts the list off at that point. Earlier
        /// entries are kept.
        /// </summary>
        public static IList<AgentStatusBean> readAgentStatusJSon(string str) {
            IList<AgentStatusBean> dataList = new List<AgentStatusBean>();
            try
            {
                JObject jObjAll = (JObject)JsonConvert.DeserializeObject(str);

                JArray jArray = (JArray)jObjAll[JSON_AGENTS];
                // When "agents" is absent, jArray is null and the foreach throws, so the result is
                // an empty list.
                foreach (JToken jtk in jArray)
                {
                    AgentStatusBean agbean = new AgentStatusBean();

                    agbean.name = jtk["name"].ToString();
                    agbean.status = int.Parse(jtk["status"].ToString());
                    agbean.state = int.Parse(jtk["state"].ToString());

                    dataList.Add(agbean);
                }
                return dataList;
            }
            catch (Exception ex) {
                return dataList;
            }

        }

        /// <summary>
        /// Counts agents for one category chosen by the type string. status 2 counts as "Break"
        /// whatever its state. status 1 counts as "ringing" when state is 2 and as "talking" when
        /// state is 3. For example, agents (2,0), (1,2), (1,3), (1,1) give Break=1, ringing=1,
        /// talking=1.
        /// </summary>
        public static int getStatusCount(IList<AgentStatusBean> datalist, string type) {
           
            int ring_count = 0;
            int talking_count = 0;
            int free_count = 0;
            int break_count = 0;

            foreach (AgentStatusBean agBean in datalist) {
                if (agBean.status == 2) {
                    break_count ++;
                }

                if (agBean.status == 1) {

                    if (agBean.state == 2) {
                        ring_count++;
                    }

                    if (agBean.state == 3) {
                        talking_count ++;
                    }
                }
            }

            // The comparison is ordinal and case-sensitive: "Break" has a capital letter while the
            // other two are lower case, so "break" or "Talking" returns 0. Any other type string
            // also returns 0.
            if (type == "Break")
            {
                return break_count;
            }
            else if (type == "talking")
            {
                return talking_count;
            }
            else if (type == "ringing")
            {
                return ring_count;
            }
            else
            {
                return 0;
            }

            
        }

        /// <summary>
        /// Returns msg_type only when it equals one of five MessageType constants: REMOTE_HANDLE,
        /// OTHER_LOGIN, MEETING_INVITE, SEND_MSG_FOR_CRASH or MEETING_INVITE_ACK. Every other type,
        /// a missing key, a value that is not a number and text that is not JSON all return 0,
        /// which callers must treat as "not one of these".
        /// </summary>
        public static int readMessageJSON_TYPE(string str)
        {
            try
            {
                JObject jObjAll = (JObject)JsonConvert.DeserializeObject(str);
                JObject jObjMessage = (JObject)jObjAll[JSON_MESSAGE];
                
				// msg_type is parsed again for each check. A value that is not a number throws on
				// the first check and ends in the catch.
				if(int.Parse(jObjMessage[JSON_MSG_TYPE].ToString()) == MessageType.MSG_TYPE_REMOTE_HANDLE){
                    return MessageType.MSG_TYPE_REMOTE_HANDLE;
                }

                if (int.Parse(jObjMessage[JSON_MSG_TYPE].ToString()) == MessageType.MSG_TYPE_OTHER_LOGIN) {
                    return MessageType.MSG_TYPE_OTHER_LOGIN;
                }

                if (int.Parse(jObjMessage[JSON_MSG_TYPE].ToString()) == MessageType.MSG_TYPE_MEETING_INVITE) {
                    return MessageType.MSG_TYPE_MEETING_INVITE;
                }
                if (int.Parse(jObjMessage[JSON_MSG_TYPE].ToString()) == MessageType.MSG_TYPE_SEND_MSG_FOR_CRASH)
                {
                    return MessageType.MSG_TYPE_SEND_MSG_FOR_CRASH;
                }
                 if (int.Parse(jObjMessage[JSON_MSG_TYPE].ToString()) == MessageType.MSG_TYPE_MEETING_INVITE_ACK) {
                    return MessageType.MSG_TYPE_MEETING_INVITE_ACK;
                }
                return 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// General parser for the inner {"message":{...}} body built by the create methods. Each
        /// key is optional. Absent keys leave the bean's defaults, and the defaults set here give
        /// msg_type TEXT and create_time from MessageUtils.getNetDatetime. Only a body that is not
        /// JSON, a missing "message" object or invalid Base64 in msg_content, displayname or
        /// group_name makes the whole result null.
        /// </summary>
        public static MessageJSONBean readMessageJSON(string str)
        {
            try
            {
                JObject jObjAll = (JObject)JsonConvert.DeserializeObject(str);
                JObject jObjMessage = (JObject)jObjAll[JSON_MESSAGE];
                MessageJSONBean messageJSONBean = new MessageJSONBean();
                
                // These defaults apply when the keys are absent or, for msg_type, when the value
                // is not a number. The create_time default comes from a call to
                // MessageUtils.getNetDatetime on every parse.
                messageJSONBean.msg_type = MessageType.MSG_TYPE_TEXT;
                messageJSONBean.create_time = MessageUtils.getNetDatetime();

                if (jObjMessage.Property(JSON_TYPE) != null)
                {
                    messageJSONBean.type = jObjMessage[JSON_TYPE].ToString();
                }

                if (jObjMessage.Property(JSON_TO_USER_ID) != null)
                {
                    messageJSONBean.to_user_id = jObjMessage[JSON_TO_USER_ID].ToString();
                }

                if (jObjMessage.Property(JSON_CREATE_TIME) != null)
                {
                    // The incoming create_time text is passed through
                    // MessageUtils.getTimeStampbyFileTime rather than parsed here. Any exception
                    // it throws ends in the outer catch, so the result is null.
                    messageJSONBean.create_time = MessageUtils.getTimeStampbyFileTime(jObjMessage[JSON_CREATE_TIME].ToString());
                }

                if (jObjMessage.Property(JSON_LOCAL_MSG_ID) != null)
                {
                    messageJSONBean.local_msg_id = jObjMessage[JSON_LOCAL_MSG_ID].ToString();
                }

                if (jObjMessage.Property(JSON_MSG_TYPE) != null)
                {
                    // This inner catch keeps a msg_type that is not a number from failing the
                    // whole parse. The TEXT default stays, so an unreadable type is treated as a
                    // text message.
                    try
                    {
                        messageJSONBean.msg_type = int.Parse(jObjMessage[JSON_MSG_TYPE].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }

                if (jObjMessage.Property(JSON_MSG_CONTENT) != null)
                {
                    messageJSONBean.msg_content = jObjMessage[JSON_MSG_CONTENT].ToString();
                    // Base64 decoding can throw FormatException. This is not caught locally, so
                    // plain-text content makes the whole message parse return null.
                    messageJSONBean.msg_content = decodeBase64String(messageJSONBean.msg_content);
                }

                if (jObjMessage.Property(JSON_FILE_NAME) != null)
                {
                    messageJSONBean.file_name = jObjMessage[JSON_FILE_NAME].ToString();
                }

                if (jObjMessage.Property(JSON_USER_NAME) != null)
                {
                    messageJSONBean.user_name = jObjMessage[JSON_USER_NAME].ToString();
                }

                if (jObjMessage.Property(JSON_HEAD_IMAGE) != null)
                {
                    messageJSONBean.head_image = jObjMessage[JSON_HEAD_IMAGE].ToString();
                }

                if (jObjMessage.Property(JSON_IMAGE) != null)
                {
                    messageJSONBean.image = jObjMessage[JSON_IMAGE].ToString();
                }

                if (jObjMessage.Property(JSON_DISPLAY_NAME) != null)
                {
                    messageJSONBean.displayname = jObjMessage[JSON_DISPLAY_NAME].ToString();
                    // displayname is decoded in the same way as msg_content, so a plain-text
                    // display name also makes the parse return null.
                    messageJSONBean.displayname = decodeBase64String(messageJSONBean.displayname);
                }

                if (jObjMessage.Property(JSON_TO_GROUP_UUID) != null)
                {
                    messageJSONBean.to_group_uuid = jObjMessage[JSON_TO_GROUP_UUID].ToString();
                }

                if (jObjMessage.Property(JSON_FROM_USER_ID) != null)
                {
                    messageJSONBean.from_user_id = jObjMessage[JSON_FROM_USER_ID].ToString();
                }

                if (jObjMessage.Property(JSON_MSG_SOURCE) != null)
                {
                    messageJSONBean.msg_source = jObjMessage[JSON_MSG_SOURCE].ToString();
                }

                if (jObjMessage.Property(JSON_UUID) != null)
                {
                    messageJSONBean.uuid = jObjMessage[JSON_UUID].ToString();
                }

                if (jObjMessage.Property(JSON_FROM_UUID) != null)
                {
                    messageJSONBean.from_uuid = jObjMessage[JSON_FROM_UUID].ToString();
                }

                if (jObjMessage.Property(JSON_IS_GROUP_CHAT) != null)
                {
                    try
                    {
                        // Only the integer 1 (IS_GROUP_CHAT_GROUP_CHAT) sets true. Other numbers
                        // set false, and values that are not numbers leave the default through the
                        // empty catch.
                        messageJSONBean.is_group_chat = (int.Parse(jObjMessage[JSON_IS_GROUP_CHAT].ToString()) == IS_GROUP_CHAT_GROUP_CHAT);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                if (jObjMessage.Property(JSON_HAS_VIDEO) != null)
                {
                    try
                    {
                        // Same rule as is_group_chat: 1 means video and any other integer means
                        // none. A value that is not a number is ignored.
                        messageJSONBean.has_video = (int.Parse(jObjMessage[JSON_HAS_VIDEO].ToString()) == 1);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                if (jObjMessage.Property(JSON_GROUP_DEL_MEMBERS) != null)
                {
                    // A member list given as anything other than an array, such as a comma string,
                    // is silently ignored and the field keeps its default.
                    if (jObjMessage[JSON_GROUP_DEL_MEMBERS] is JArray)
                    {
                        JArray mJA = (JArray)jObjMessage[JSON_GROUP_DEL_MEMBERS];

                        StringBuilder stb = new StringBuilder();
                        for (int i = 0; i < mJA.Count; i++)
                        {
                            // Each element is followed by a comma, so ["a","b"] becomes "a,b," and
                            // an empty array gives "". Consumers splitting on commas get an empty
                            // last item.
                            stb.AppendFormat("{0},", mJA[i].ToString());
                        }

                        messageJSONBean.del_members = stb.ToString();
                    }
                }

                if (jObjMessage.Property(JSON_GROUP_MEMBERS) != null)
                {
                    if (jObjMessage[JSON_GROUP_MEMBERS] is JArray)
                    {
                        JArray mJA = (JArray)jObjMessage[JSON_GROUP_MEMBERS];

                        StringBuilder stb = new StringBuilder();
                        for (int i = 0; i < mJA.Count; i++)
                        {
                            stb.AppendFormat("{0},", mJA[i].ToString());
                        }

                        messageJSONBean.members = stb.ToString();
                    }
                }

                if (jObjMessage.Property(JSON_GROUP_ADD_MEMBERS) != null)
                {
                    if (jObjMessage[JSON_GROUP_ADD_MEMBERS] is JArray)
                    {
                        JArray mJA = (JArray)jObjMessage[JSON_GROUP_ADD_MEMBERS];

                        StringBuilder stb = new StringBuilder();
                        for (int i = 0; i < mJA.Count; i++)
                        {
                            stb.AppendFormat("{0},", mJA[i].ToString());
                        }

                        messageJSONBean.add_members = stb.ToString();
                    }
                }

                if (jObjMessage.Property(JSON_GROUP_ID) != null)
                {
                    messageJSONBean.group_id = jObjMessage[JSON_GROUP_ID].ToString();
                }

                if (jObjMessage.Property(JSON_GROUP_NAME) != null)
                {
                    // group_name is the only group field sent as Base64. An invalid value fails
                    // the whole parse, as msg_content does.
                    messageJSONBean.group_name = decodeBase64String(jObjMessage[JSON_GROUP_NAME].ToString());
                }


                //判断是否是会议通话
                messageJSONBean.is_group_conference = false;
                // The flag is set by either rule: a conference invite or notify type, or any
                // non-empty to_group_uuid. This is the flag parseAndSaveOfflineMessage uses to
                // route messages away from one-to-one storage.
                if (messageJSONBean.msg_type == MessageType.MSG_TYPE_CONF_INVITE || messageJSONBean.msg_type == MessageType.MSG_TYPE_CONF_NOTIFY)
                {
                    messageJSONBean.is_group_conference = true;
                }

                if (!String.IsNullOrEmpty(messageJSONBean.to_group_uuid))
                {
                    messageJSONBean.is_group_conference = true;
                }

                return messageJSONBean;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Stores a batch of offline messages for userId. Each entry of the "messages" array has a
        /// "from" id and a "content" string holding a message body for readMessageJSON. It returns
        /// true when the batch was walked, even if entries were skipped, and false on an exception.
        /// Entries handled before the exception stay saved.
        /// </summary>
        public static bool parseAndSaveOfflineMessage(string userId, string resultStr)
        {
            try
            {
                JObject jObjAll = (JObject)JsonConvert.DeserializeObject(resultStr);
                // When "messages" is an object instead of an array, nothing is stored and the call
                // counts as success. A missing "messages" key also ends as true, because the cast
                // gives null and the loop is skipped.
                if (jObjAll["messages"] is JObject)
                    return true;

                JArray jArray = (JArray)jObjAll["messages"];

                if (jArray != null && jArray.Count > 0)
                {
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        // Both keys are required. A missing "from" or "content" throws here and
                        // stops the whole batch, returning false, while earlier entries are
                        // already stored.
                        String from_user = jArray[i]["from"].ToString();
                        String message_content = jArray[i]["content"].ToString();
                        MessageJSONBean messageJSONBean = readMessageJSON(message_content);
                        // Bodies that readMessageJSON cannot parse are skipped one by one, so one
                        // bad entry does not stop the batch.
                        if (messageJSONBean == null)
                            continue;

                        //处理群聊消息和会议通话
                        if (messageJSONBean.is_group_conference)
                        {
                            //不处理邀请和返回
                            if (messageJSONBean.msg_type == MessageType.MSG_TYPE_CONF_INVITE)
                            {
                                // Conference invites and notifies are dropped from offline storage
                                // entirely. Only other group or conference messages are saved
                                // below.
                                continue;
                            }

                            if (messageJSONBean.msg_type == MessageType.MSG_TYPE_CONF_NOTIFY)
                            {
                                continue;
                            }

                            //处理信息
                            Conference.ConferenceDAO.saveReceivedConferenceChat(userId, messageJSONBean);
                            //更新时间
                            Conference.ConferenceDAO.updateLastestConfOrGroupTime(userId, messageJSONBean.to_group_uuid, messageJSONBean.create_time);

                            // The chat is saved and its latest time updated before this existence
                            // check. The whatsup time is updated only when the conference already
                            // exists, and otherwise ConferenceAPI.syncConferenceGroupInfo is
                            // called with the domain endpoints and the access token.
                            if (!Conference.ConferenceDAO.isConferenceExist(userId, messageJSONBean.to_group_uuid))
                            {
                                Conference.ConferenceAPI.syncConferenceGroupInfo(CylanexConfig.getDomainBean().php_restapi, CylanexConfig.getDomainBean().restapi, CylanexConfig.getAccessToken(), userId, messageJSONBean.to_group_uuid, messageJSONBean.is_group_chat);
                            }
                            else
                            {
                                //更新WhatsUp时间
                                MessageDAO.updateWhatsupTime(userId, messageJSONBean.to_group_uuid, messageJSONBean.create_time);
                            }

                            // Group messages never fall through to the one-to-one branch, even
                            // when their msg_type is one of the five types below.
                            continue;
                        }


                        // Only text, voice, image, file and video are stored as one-to-one
                        // messages. Every other msg_type, including the types readMessageJSON_TYPE
                        // recognises, is skipped silently.
                        if (messageJSONBean.msg_type == MessageType.MSG_TYPE_TEXT ||
                                messageJSONBean.msg_type == MessageType.MSG_TYPE_VOICE ||
                                messageJSONBean.msg_type == MessageType.MSG_TYPE_IMAGE ||
                                messageJSONBean.msg_type == MessageType.MSG_TYPE_FILE ||
                             messageJSONBean.msg_type == MessageType.MSG_TYPE_VIDEO)
                        {

                            // The sender lookup only supplies the summary's name and head image. A
                            // null result falls back to the raw from_user id and an empty image.
                            CompanyUser newCompanyUser = ContactsDAO.getCompanyUserByUserId(userId, from_user);

                            MessageBean messageBean = new MessageBean();
                            messageBean.message_type = messageJSONBean.msg_type;
                            messageBean.message_state = SqliteHelpers.SQLiteHelperUtils.MessageTable.STATE_RECEIVED;
                            messageBean.message_content = messageJSONBean.msg_content;
                            messageBean.opposite_user_id = from_user;
                            // attach_name is prefixed with the sender id. For example, from_user
                            // "1001" with file_name "a.png" gives "1001:a.png", and no file name
                            // gives "".
                            messageBean.attach_name = String.IsNullOrEmpty(messageJSONBean.file_name) ? "" : from_user + ":" + messageJSONBean.file_name;
                            messageBean.create_time = messageJSONBean.create_time;
                            // Offline messages are always stored as received and unread (has_read
                            // 0).
                            messageBean.has_read = 0;
                            MessageDAO.addMessageItem(userId, messageBean);

                            //add or update whatsup
                            WhatsupBean whatsupBean = new WhatsupBean();
                            whatsupBean.opposite_user_id = from_user;
                            whatsupBean.summary_type = SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE;
                            if (newCompanyUser != null)
                            {
                                whatsupBean.opposite_user_name = String.IsNullOrEmpty(newCompanyUser.display_name) ? from_user : newCompanyUser.display_name;
                                whatsupBean.opposite_head_image = String.IsNullOrEmpty(newCompanyUser.head_image) ? "" : newCompanyUser.head_image;
                            }
                            else
                            {
                                whatsupBean.opposite_user_name = from_user;
                                whatsupBean.opposite_head_image = "";
                            }

                            // Only text shows its real content in the summary. Voice, image, file
                            // and video get fixed marker strings instead, and video uses the same
                            // marker as file.
                            if (messageJSONBean.msg_type == MessageType.MSG_TYPE_TEXT)
                            {
                                whatsupBean.last_content = messageBean.message_content;
                            }
                            else if (messageJSONBean.msg_type == MessageType.MSG_TYPE_VOICE)
                            {
                                whatsupBean.last_content = "cylanex_voice";
                            }
                            else if (messageJSONBean.msg_type == MessageType.MSG_TYPE_IMAGE)
                            {
                                whatsupBean.last_content = "cylanex_image";
                            }
                            else if (messageJSONBean.msg_type == MessageType.MSG_TYPE_FILE)
                            {
                                whatsupBean.last_content = "cylanex_file";
                            }
                            else if (messageJSONBean.msg_type == MessageType.MSG_TYPE_VIDEO)
                            {
                                whatsupBean.last_content = "cylanex_file";
                            }
                            MessageDAO.addWhatsupBean(userId, whatsupBean);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller learns of the failure through
                // the false return value.
                CylanexConstants.showLog("parseAndSaveOfflineMessage failed, ex = " + ex.Message.ToString());
                return false;
            }
        }

    }
}
