using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using EvsaNia.Contacts;
using EvsaNia.domain;
using EvsaNia.Echat;
using EvsaNia.Messages;
using EvsaNia.Sockets;
using EvsaNia.SqliteHelpers;
using EvsaNia.user;
using Xunit;
using Msg = EvsaNia.SqliteHelpers.SQLiteHelperUtils.MessageTable;
using Summary = EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class MessageTests
    {
        private const string Alice = "7881000001", Bob = "7881000002";

        // As MessageWindow.sendMessage: stored as INIT, posted as the push envelope, then marked SENT or ERROR.
        internal static MessageJSONBean send(string from, string to, string text)
        {
            string id = Guid.NewGuid().ToString();
            MessageDAO.addMessageItem(from, new MessageBean
            {
                message_id = id, message_content = text, message_state = Msg.STATE_INIT, message_type = MessageType.MSG_TYPE_TEXT,
                opposite_user_id = to, opposite_user_name = "", opposite_head_image = "", attach_name = "", msg_source = "",
                create_time = MessageUtils.getNetDatetime(), has_read = 1,
            });
            var json = new MessageJSONBean
            {
                msg_type = MessageType.MSG_TYPE_TEXT, msg_content = text, local_msg_id = id, to_user_id = to, from_user_id = from,
                file_name = "", msg_source = "", create_time = MessageDAO.getMessageContentBylocalmsgid(from, id).create_time,
                type = MessageType.MSG_TYPE_FRIEND,
            };
            bool ok = MessageAPI.sendSocketMessage(to, MessageJSONUtils.createWebSocketMessageJSON(id, json));
            MessageDAO.updateMessageState(from, id, ok ? Msg.STATE_SENT : Msg.STATE_ERROR);
            return json;
        }

        private static DataRow summary(string userId, string oppositeId)
        {
            return MessageDAO.getWhatsUpDataTable(userId).Rows.Cast<DataRow>().Single(r => r[Summary.OPPOSITE_USER_ID].ToString() == oppositeId);
        }

        [Fact]
        public void PushedMessageReachesTheChannelAndIsStoredUnread()
        {
            Backend.LogIn();
            string url = WebSocketsAPI.getChannelUrl();
            Assert.StartsWith("wss://", url);
            var frames = new BlockingCollection<string>();
            MessageJSONBean sent;
            using (Backend.Channel(frames))
            {
                Backend.LogIn("bob", "bob-pass");
                sent = send(Bob, Alice, "Hello Alice, 你好");
                Assert.Equal(Msg.STATE_SENT, MessageDAO.getMessageContentBylocalmsgid(Bob, sent.local_msg_id).message_state);
                string frame = Backend.Frames(frames, 1)[0];

                // The push worker of the home screen: parse, skip if known, store unread, then the summary.
                Backend.LogIn();
                MessageJSONBean got = MessageJSONUtils.readMessageJSON(frame);
                Assert.Equal(new object[] { MessageType.MSG_TYPE_FRIEND, Bob, Alice, sent.local_msg_id, MessageType.MSG_TYPE_TEXT, sent.msg_content, sent.create_time },
                    new object[] { got.type, got.from_user_id, got.to_user_id, got.local_msg_id, got.msg_type, got.msg_content, got.create_time });
                Assert.False(MessageDAO.getMessagesBymsg_id(Alice, got.local_msg_id));
                Backend.PushWorker(frame);
            }

            Assert.True(MessageDAO.getMessagesBymsg_id(Alice, sent.local_msg_id));
            Assert.Equal(1, MessageDAO.getAllMessageUnreadCount(Alice));
            Assert.Equal(1, MessageDAO.getMessageUnreadCount(Alice, Bob));
            DataRow row = summary(Alice, Bob);
            Assert.Equal(sent.msg_content, row[Summary.LAST_CONTENT]);
            Assert.Equal(sent.create_time.ToString(), row[Summary.UPDATE_TIME].ToString());

            // Opening the chat marks it read.
            MessageDAO.updateMessageRead(Alice, Bob);
            Assert.Equal(0, MessageDAO.getAllMessageUnreadCount(Alice));
        }

        [Fact]
        public void OfflineMessageIsFetchedOnceStoredAndCountedUnread()
        {
            Backend.LogIn();
            // One message that cannot be read costs none of the others.
            Assert.True(MessageAPI.sendSocketMessage(Bob, new Newtonsoft.Json.Linq.JObject { ["cylanex_id"] = Alice, ["group_uuid"] = Bob,
                ["type"] = MessageType.MSG_TYPE_FRIEND, ["message"] = MessageJSONUtils.encodeBase64String("{}") }.ToString()));
            MessageJSONBean sent = send(Alice, Bob, "Call me back");
            Assert.Equal(Msg.STATE_SENT, MessageDAO.getMessageContentBylocalmsgid(Alice, sent.local_msg_id).message_state);

            Backend.LogIn("bob", "bob-pass");
            Assert.True(GetOfflineMessage.getOfflineMessage(CylanexConfig.getDomainBean().restapi, Bob));
            Assert.Equal(1, MessageDAO.getMessageUnreadCount(Bob, Alice));
            Assert.Equal("Call me back", summary(Bob, Alice)[Summary.LAST_CONTENT]);

            // The server hands them over once; an empty reply stores nothing.
            Assert.True(GetOfflineMessage.getOfflineMessage(CylanexConfig.getDomainBean().restapi, Bob));
            Assert.Equal(1, MessageDAO.getAllMessageUnreadCount(Bob));
        }

        [Fact]
        public void WebChatHistoryLoadsVisitorsAndMessagesWithoutDoubling()
        {
            Backend.LogIn();
            for (int i = 0; i < 2; i++)
            {
                // As the home screen loads it at every start.
                MessageDAO.clearEchatMessage(Alice);
                Assert.True(EchatApi.getEchatInitData(Alice));
            }

            DataRow visitor = EchatDAO.getEchatUserListTable(Alice).Rows.Cast<DataRow>().Single();
            Assert.Equal("7990000101", visitor[SQLiteHelperUtils.EChatTable.Id]);
            Assert.Equal("US Austin Texas", visitor[SQLiteHelperUtils.EChatTable.DisPlayName]);
            var history = new ObservableCollection<MessageBean>();
            MessageDAO.getMessageContentDataTable(ref history, Alice, "", "7990000101", 50);
            Assert.Equal(new[] { "Is it in stock?", "Yes" }, history.Select(m => m.message_content));
            Assert.Equal(new[] { Msg.STATE_RECEIVED, Msg.STATE_SENT }, history.Select(m => m.message_state));
            Assert.All(history, m => Assert.Equal("web", m.msg_source));

            // Then, with the profile the home screen fetches at start, its timer marks the visitors now on the sites online, with their agent.
            Assert.True(GetUserInfo.getUserInfo(CylanexConfig.getDomainBean().php_restapi, Alice));
            Assert.True(EchatApi.getEchatOnLineData(Alice, UserDAO.getUserInfoByUserId(Alice).org_id));
            EchatInfo online = EchatDAO.getVistorInfoByCylanexId("7990000101");
            Assert.Equal(new object[] { SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_ONLINE, Alice }, new object[] { online.status, online.agent });
            // A visitor not stored yet is still listed online when the lookup of where it comes from fails.
            EchatDAO.clearEchat(Alice);
            string locations = CylanexConfig.getDomainBean().new_php_restapi;
            CylanexConfig.getDomainBean().new_php_restapi = "http://127.0.0.1:1/";
            try { EchatApi.getEchatOnLineData(Alice, "1"); }
            finally { CylanexConfig.getDomainBean().new_php_restapi = locations; }
            Assert.Equal(SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_ONLINE, EchatDAO.getVistorInfoByCylanexId("7990000101").status);
            // Else it is named after where it comes from, looked up by its uuid.
            EchatDAO.clearEchat(Alice);
            EchatApi.getEchatOnLineData(Alice, "1");
            online = EchatDAO.getVistorInfoByCylanexId("7990000101");
            Assert.Equal(new object[] { "US Austin Texas", SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_ONLINE }, new object[] { online.displayname, online.status });
        }

        // The web-chat window's FAQ, canned answers and company files, which a double click puts into the text box.
        [Fact]
        public void WebChatWindowLoadsSharedAnswersAndFiles()
        {
            Backend.LogIn();
            CommonContentDAO.clearCommonContent(Alice);

            Assert.True(EchatApi.geteChatCommonContent(Alice));
            DataRow faq = CommonContentDAO.getFQAListTable(Alice).Rows[0];
            Assert.Equal(new object[] { "What's the cut-off for abroad?", "Yes, to most countries." },
                new[] { faq[SQLiteHelperUtils.FQATable.Question], faq[SQLiteHelperUtils.FQATable.Answer] });
            Assert.Equal(new[] { "Thanks for your message.", "I will check and call you back." },
                CommonContentDAO.getAnswerListTable(Alice).Rows.Cast<DataRow>().Select(r => r[SQLiteHelperUtils.AnswerTable.Answer].ToString()));
            Assert.Equal("https://shop.example/files/prices.pdf", CommonContentDAO.getCompanyFilesListTable(Alice).Rows[0][SQLiteHelperUtils.CompanyFilesTable.Fileurl]);
        }
    }
}
