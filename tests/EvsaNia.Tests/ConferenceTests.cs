using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using EvsaNia.Conference;
using EvsaNia.Http;
using EvsaNia.http;
using EvsaNia.Messages;
using Selected = EvsaNia.Conference.CreateNewConfOrGroupChatScreen.SelectedContacts;
using Xunit;
using Chat = EvsaNia.SqliteHelpers.SQLiteHelperUtils.ConferenceChatTable;
using MemberTab = EvsaNia.SqliteHelpers.SQLiteHelperUtils.ConferenceMemberTable;
using Summary = EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class ConferenceTests
    {
        private const string Alice = "7881000001", Bob = "7881000002";

        private static ConferenceChatBean line(string group, string from, long time) => new ConferenceChatBean
        {
            group_uuid = group, cylanex_id = from, from_user_id = from, chat_content = "at " + time, chat_type = MessageType.MSG_TYPE_TEXT,
            chat_state = Chat.STATE_RECEIVED, update_time = time, chat_local_id = time, has_read = Chat.READ,
        };

        private static ObservableCollection<ConferenceChatBean> list(string user, string group, int count)
        {
            var chats = new ObservableCollection<ConferenceChatBean>();
            ConferenceDAO.getGroupContentDataTable(ref chats, user, group, count);
            return chats;
        }

        // As the conference-invite push: the invite text of a video conference is parsed and stored with its conversation entry.
        [Fact]
        public void InviteIsStoredAndChatListsNewestLinesOldestFirst()
        {
            Backend.LogIn();
            var sent = new ConferenceBean
            {
                host_user_id = Bob, conf_id = "123456789", conf_name = "Weekly", server_conf_name = "conf-x", host_access = "111111",
                guest_access = "222222", dialin_number = "+15550100", group_uuid = "g-invite", type = "one_time", password = "secret", recurring = 0,
                has_video = true,
            };
            ConferenceDAO.saveConferenceBean(Alice, ConferenceJSONUtils.getConferenceBeanByJSON(ConferenceJSONUtils.createInviteJsonStr(sent)));

            Assert.True(ConferenceDAO.isConferenceExist(Alice, "g-invite"));
            ConferenceBean stored = ConferenceDAO.getConferenceByGroupUUID(Alice, "g-invite");
            Assert.Equal(new[] { Bob, "123456789", "Weekly", "conf-x", "111111", "222222", "+15550100", "one_time", "secret" },
                new[] { stored.host_user_id, stored.conf_id, stored.conf_name, stored.server_conf_name, stored.host_access,
                    stored.guest_access, stored.dialin_number, stored.type, stored.password });
            Assert.Equal(new[] { false, true }, new[] { stored.is_group_chat, stored.has_video });
            WhatsupBean summary = MessageDAO.getWhatsupBeanByOppositeUserId(Alice, "g-invite");
            Assert.Equal(Summary.TYPE_CONFERENCE, summary.summary_type);
            Assert.Equal(WhatsupBean.LAST_CONTENT_FOR_VIDEO_CONFERENCE, summary.last_content);

            foreach (long time in new long[] { 30, 10, 20 })
                ConferenceDAO.saveConferenceChat(Alice, line("g-invite", Bob, time));
            ConferenceDAO.saveConferenceChat(Alice, line("g-other", Bob, 40));
            Assert.Equal(new long[] { 20, 30 }, list(Alice, "g-invite", 2).Select(c => c.update_time));
            Assert.Equal(new[] { "at 10", "at 20", "at 30" }, list(Alice, "g-invite", 10).Select(c => c.chat_content));
        }

        // As the conference creation screen without the push channel, then texts as the conference
        // window sends them, then the member receives them offline and syncs the conference.
        [Fact]
        public void CreatedConferenceIsSentToAndSyncedByTheMember()
        {
            Backend.LogIn();
            string rest = CylanexConfig.getDomainBean().restapi, php = CylanexConfig.getDomainBean().php_restapi;
            ConferenceProvision provision = ConferenceJSONUtils.getConferenceProvisionByJson(ConferenceAPI.getConferenceProvision(rest, true));
            Assert.False(string.IsNullOrEmpty(provision.server_name) || string.IsNullOrEmpty(provision.dialin_number));
            var conf = new ConferenceBean
            {
                host_user_id = Alice, conf_id = "987654321", conf_name = "Plan", server_conf_name = provision.server_name,
                dialin_number = provision.dialin_number, host_access = provision.host_access, guest_access = provision.guest_access,
                group_uuid = System.Guid.NewGuid().ToString("N"), type = "one_time", password = "pw", has_video = true,
            };
            Assert.True(ConferenceJSONUtils.isResponseSuccess(ConferenceAPI.createNewConference(php, conf)));
            ConferenceDAO.saveConferenceBean(Alice, conf);
            Assert.True(ConferenceJSONUtils.isResponseSuccess(ConferenceAPI.addConferenceMember(php, conf.group_uuid, Bob, "Bob Chan", "", "")));

            // A text goes through either channel and its stored line is marked sent; a post to a
            // conference the sender is not in marks the line failed.
            bool socket = CylanexConstants.OPEN_WEBSOCKET_LISTENER;
            try
            {
                foreach (bool viaSocket in new[] { false, true })
                {
                    CylanexConstants.OPEN_WEBSOCKET_LISTENER = viaSocket;
                    var done = new ManualResetEvent(false);
                    ConferenceAPI.sendToGroup(Alice, conf.group_uuid, false, MessageType.MSG_TYPE_TEXT, "hello " + viaSocket, () => done.Set());
                    Assert.True(done.WaitOne(10000));
                    Thread.Sleep(5);
                }
            }
            finally
            {
                CylanexConstants.OPEN_WEBSOCKET_LISTENER = socket;
            }
            var mine = list(Alice, conf.group_uuid, 10);
            Assert.Equal(new[] { "hello False", "hello True" }, mine.Select(c => c.chat_content));
            Assert.All(mine, c => Assert.Equal(Chat.STATE_SENT, c.chat_state));
            ConferenceDAO.saveConferenceChat(Alice, line("g-none", Alice, 5));
            Assert.False(ConferenceAPI.sendMessageToGroup(php, "g-none", null, Alice, "{}", 5));
            Assert.Equal(Chat.STATE_FAILED, ConferenceDAO.getConferenceChatBychat_local_id(Alice, 5).chat_state);

            // Bob, his directory loaded as the home screen does, gets the text posted to the conference
            // endpoint and fetches the conference with its members.
            Backend.LogIn("bob", "bob-pass");
            Assert.True(EvsaNia.Contacts.GetCompanyUser.getCompanyUser(php, CylanexConfig.getDomainBean().new_php_restapi, Bob));
            Assert.True(GetOfflineMessage.getOfflineMessage(CylanexConfig.getDomainBean().restapi, Bob));
            ConferenceChatBean got = list(Bob, conf.group_uuid, 10).Single();
            Assert.Equal(new object[] { "hello False", Alice, Chat.UNREAD }, new object[] { got.chat_content, got.from_user_id, got.has_read });
            ConferenceBean synced = ConferenceDAO.getConferenceByGroupUUID(Bob, conf.group_uuid);
            Assert.Equal(new[] { "Plan", Alice, provision.server_name, provision.host_access }, new[] { synced.conf_name, synced.host_user_id, synced.server_conf_name, synced.host_access });
            Assert.True(synced.has_video);
            DataTable members = ConferenceDAO.getConferenceMemberTable(Bob, conf.group_uuid);
            Assert.Equal(new[] { Alice + ":0", Bob + ":1" },
                members.Rows.Cast<DataRow>().Select(r => r[MemberTab.CYLANEX_ID] + ":" + r[MemberTab.USER_TYPE]));
        }

        // The create/edit screen's save worker for alice's conference, with the contacts chosen there.
        private static void save(string worker, string group, string name, bool video, params string[] members) =>
            Backend.RunHandler(typeof(CreateNewConfOrGroupChatScreen), worker, new object[] { null, new DoWorkEventArgs(null) },
                ("mUserId", Alice), ("mGroupUUID", group), ("mDomainBean", CylanexConfig.getDomainBean()), ("mConfOrGroupName", name), ("mHasVideo", video),
                ("mSelectedContactsList", new ObservableCollection<Selected>(members.Select(id => new Selected { selected_contact_user_id = id, selected_contact_display_name = id }))));

        // As the conference window (it syncs the conference and who is in its room) and then the edit screen opened from it:
        // renamed, video off, Bob swapped for Carol. The edit moves the conference to a new room and replaces its members.
        [Fact]
        public void HostEditMovesTheConferenceAndSwapsItsMembers()
        {
            Backend.LogIn();
            string rest = CylanexConfig.getDomainBean().restapi, php = CylanexConfig.getDomainBean().php_restapi;
            bool socket = CylanexConstants.OPEN_WEBSOCKET_LISTENER;
            CylanexConstants.OPEN_WEBSOCKET_LISTENER = false;
            try
            {
                save("savingWorker_DoWork", null, "Plan", true, Bob);
            }
            finally
            {
                CylanexConstants.OPEN_WEBSOCKET_LISTENER = socket;
            }
            string group = MessageDAO.getWhatsUpDataTable(Alice).Rows.Cast<DataRow>().Single()[Summary.OPPOSITE_USER_ID].ToString();
            ConferenceAPI.syncConferenceGroupInfo(php, rest, CylanexConfig.getAccessToken(), Alice, group, false);
            string room = ConferenceDAO.getConferenceByGroupUUID(Alice, group).server_conf_name;
            // Nobody is in the room (an empty list, not a failed lookup): no call reaches the server.
            var inRoom = new StreamReader(HttpWebResponseUtility.getHttpResponse(HttpConferenceConstants.getServerConferenceUrl(rest, room)).GetResponseStream());
            Assert.Empty(ConferenceJSONUtils.getOnlineMemberListByJson(room, inRoom.ReadToEnd()));
            Assert.Equal(new[] { Alice, Bob }, members(Alice, group));

            save("savingEditWorker_DoWork", group, "Plan 2", false, Alice, "7881000003");
            ConferenceAPI.syncConferenceGroupInfo(php, rest, CylanexConfig.getAccessToken(), Alice, group, false);
            ConferenceBean edited = ConferenceDAO.getConferenceByGroupUUID(Alice, group);
            Assert.Equal("Plan 2", edited.conf_name);
            Assert.False(edited.has_video || edited.server_conf_name == room);
            Assert.Equal(new[] { Alice, "7881000003" }, members(Alice, group));
        }

        private static string[] members(string user, string group) =>
            ConferenceDAO.getConferenceMemberTable(user, group).Rows.Cast<DataRow>().Select(r => r[MemberTab.CYLANEX_ID].ToString()).ToArray();

        // Lines from others count as unread until their group is opened; own lines and other users' never do.
        [Fact]
        public void UnreadCountDropsWhenAGroupIsMarkedRead()
        {
            Backend.LogIn();
            foreach (var (group, from, time) in new[] { ("g-a", Bob, 1L), ("g-a", Bob, 2L), ("g-a", Alice, 3L), ("g-b", Bob, 4L) })
                ConferenceDAO.saveReceivedConferenceChat(Alice, new MessageJSONBean
                    { to_group_uuid = group, from_user_id = from, msg_type = MessageType.MSG_TYPE_TEXT, msg_content = "x", create_time = time });
            ConferenceDAO.saveReceivedConferenceChat(Bob, new MessageJSONBean
                { to_group_uuid = "g-a", from_user_id = Alice, msg_type = MessageType.MSG_TYPE_TEXT, msg_content = "x", create_time = 5 });

            Assert.Equal(3, ConferenceDAO.getAllUnreadConfAndGroupChatCount(Alice));
            ConferenceDAO.updateUnreadConferenceGroupChatAsRead(Alice, "g-a");
            Assert.Equal(1, ConferenceDAO.getAllUnreadConfAndGroupChatCount(Alice));
            Assert.Equal(1, ConferenceDAO.getAllUnreadConfAndGroupChatCount(Bob));
        }
    }
}
