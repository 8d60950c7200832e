using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using EvsaNia.Conference;
using EvsaNia.Messages;
using EvsaNia.Sockets;
using Xunit;
using Chat = EvsaNia.SqliteHelpers.SQLiteHelperUtils.ConferenceChatTable;
using Summary = EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class GroupTests
    {
        private const string Alice = "7881000001", Bob = "7881000002";

        // As the group-chat creation screen: create on the server, then keep it with its summary.
        private static GroupBean create(string name, params string[] members)
        {
            GroupBean group = WebSocketsAPI.AddGroup(GroupJSONUtil.createAddGroupJSON(name, members.ToList()));
            Assert.NotNull(group);
            group.head_image = "";
            Assert.True(GroupDAO.saveGroupBean(CylanexConfig.getCurrentUserId(), group));
            return group;
        }

        private static ObservableCollection<ConferenceChatBean> chats(string user, string group)
        {
            var chats = new ObservableCollection<ConferenceChatBean>();
            ConferenceDAO.getGroupContentDataTable(ref chats, user, group, 10);
            return chats;
        }

        [Fact]
        public void CreatedGroupIsStoredAndListedForTheOtherMember()
        {
            Backend.LogIn();
            GroupBean group = create("Team", Bob);

            GroupBean stored = GroupDAO.getGroupByGroupId(Alice, group.group_id);
            Assert.Equal(new[] { "Team", Alice, Alice + "," + Bob + "," }, new[] { stored.name, stored.create_by, stored.members });
            WhatsupBean summary = MessageDAO.getWhatsupBeanByOppositeUserId(Alice, group.group_id);
            Assert.Equal(Summary.TYPE_GROUP_CHAT, summary.summary_type);
            Assert.Equal("Team", summary.opposite_user_name);

            Backend.LogIn("bob", "bob-pass");
            Assert.True(WebSocketsAPI.getGroups(Bob));
            GroupBean listed = GroupDAO.getGroupViewListByUserId(Bob).Single(g => g.group_id == group.group_id);
            Assert.Equal(new[] { "Team", Alice, stored.members }, new[] { listed.name, listed.create_by, listed.members });
            Assert.Equal(group.create_time, listed.create_time);
        }

        // A group bean whose uuid is unset still gets its recent-chat entry under its group id.
        [Fact]
        public void GroupSavedWithoutUuidGetsItsSummary()
        {
            Backend.LogIn();
            var group = new GroupBean { group_id = System.Guid.NewGuid().ToString(), name = "Crew", create_by = Alice, members = Alice + ",", head_image = "" };
            Assert.True(GroupDAO.saveGroupBean(Alice, group));
            Assert.Equal("Crew", MessageDAO.getWhatsupBeanByOppositeUserId(Alice, group.group_id)?.opposite_user_name);
        }

        // As the group window's send (ConferenceAPI.sendToGroup over the push host), then the other member's push
        // worker: the line is stored unread and the group fetched and listed. A group the sender is not in refuses it.
        [Fact]
        public void GroupTextReachesTheOtherMembersPushWorker()
        {
            Backend.LogIn("bob", "bob-pass");
            var frames = new BlockingCollection<string>();
            GroupBean group;
            using (Backend.Channel(frames))
            {
                Backend.LogIn();
                group = create("Team", Bob);
                foreach (string to in new[] { group.group_id, "g-none" })
                {
                    var done = new ManualResetEvent(false);
                    ConferenceAPI.sendToGroup(Alice, to, true, MessageType.MSG_TYPE_TEXT, "Hi team", () => done.Set());
                    Assert.True(done.WaitOne(10000));
                    Thread.Sleep(5);
                }
                Assert.Equal(new[] { Chat.STATE_SENT, Chat.STATE_FAILED }, new[] { group.group_id, "g-none" }.Select(g => chats(Alice, g).Single().chat_state));

                Backend.LogIn("bob", "bob-pass");
                Backend.PushWorker(Backend.Frames(frames, 1));
            }
            ConferenceChatBean got = chats(Bob, group.group_id).Single();
            Assert.Equal(new object[] { "Hi team", Alice, Chat.UNREAD }, new object[] { got.chat_content, got.from_user_id, got.has_read });
            GroupBean stored = GroupDAO.getGroupByGroupId(Bob, group.group_id);
            Assert.Equal(new[] { "Team", Alice + "," + Bob + "," }, new[] { stored.name, stored.members });
            WhatsupBean summary = MessageDAO.getWhatsupBeanByOppositeUserId(Bob, group.group_id);
            Assert.Equal(new object[] { Summary.TYPE_GROUP_CHAT, "Team" }, new object[] { summary.summary_type, summary.opposite_user_name });
        }

        // Each change reaches the members' channels, and their push workers apply it: the member who left drops the
        // group, the creator sees the leave and the rename as notices, and the deletion drops it everywhere.
        [Fact]
        public void MemberLeavesCreatorRenamesAndDeletes()
        {
            Backend.LogIn();
            var frames = new BlockingCollection<string>();
            using (Backend.Channel(frames))
            {
                GroupBean group = create("Team", Bob);

                // A member other than the creator leaves through the group menu.
                Backend.LogIn("bob", "bob-pass");
                var bobFrames = new BlockingCollection<string>();
                using (Backend.Channel(bobFrames))
                {
                    Assert.True(WebSocketsAPI.getGroupBygroup_id(Bob, group.group_id));
                    Assert.True(WebSocketsAPI.modifyGroupBygroup_id(Bob, group.group_id,
                        GroupJSONUtil.createActionMemberJSON(GroupJSONUtil.GROUP_DELETE, new List<string> { Bob })));
                    Assert.False(WebSocketsAPI.getGroupBygroup_id(Bob, group.group_id));
                    Backend.PushWorker(Backend.Frames(bobFrames, 1));
                    Assert.Null(GroupDAO.getGroupByGroupId(Bob, group.group_id));
                }

                Backend.LogIn();
                Assert.True(WebSocketsAPI.getGroups(Alice));
                Assert.True(WebSocketsAPI.modifyGroupBygroup_id(Alice, group.group_id, GroupJSONUtil.createUpdateGroupNameJSON("Team 2")));
                GroupBean renamed = GroupDAO.getGroupByGroupId(Alice, group.group_id);
                Assert.Equal(new[] { "Team 2", Alice + "," }, new[] { renamed.name, renamed.members });
                Backend.PushWorker(Backend.Frames(frames, 2));
                var notices = chats(Alice, group.group_id);
                Assert.Equal(new[] { Chat.NOTIFY_TYPE_EXIT, Chat.NOTIFY_TYPE_GROUP_NAME }, notices.Select(c => c.notify_type));
                Assert.Equal(new[] { Bob + ",", "Team 2" }, new[] { notices[0].from_user_id, notices[1].display_name });

                Assert.True(WebSocketsAPI.DeleteGroupByGroup_id(group.group_id));
                Assert.False(WebSocketsAPI.getGroupBygroup_id(Alice, group.group_id));
                Backend.PushWorker(Backend.Frames(frames, 1));
                Assert.Null(GroupDAO.getGroupByGroupId(Alice, group.group_id));
                Assert.Empty(chats(Alice, group.group_id));
            }
        }
    }
}
