using System.Collections.Generic;
using System.Linq;
using EvsaNia.Messages;
using EvsaNia.Sockets;
using Xunit;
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

        [Fact]
        public void MemberLeavesCreatorRenamesAndDeletes()
        {
            Backend.LogIn();
            GroupBean group = create("Team", Bob);

            // A member other than the creator leaves through the group menu.
            Backend.LogIn("bob", "bob-pass");
            Assert.True(WebSocketsAPI.getGroupBygroup_id(Bob, group.group_id));
            Assert.True(WebSocketsAPI.modifyGroupBygroup_id(Bob, group.group_id,
                GroupJSONUtil.createActionMemberJSON(GroupJSONUtil.GROUP_DELETE, new List<string> { Bob })));
            Assert.False(WebSocketsAPI.getGroupBygroup_id(Bob, group.group_id));

            Backend.LogIn();
            Assert.True(WebSocketsAPI.getGroups(Alice));
            Assert.True(WebSocketsAPI.modifyGroupBygroup_id(Alice, group.group_id, GroupJSONUtil.createUpdateGroupNameJSON("Team 2")));
            GroupBean renamed = GroupDAO.getGroupByGroupId(Alice, group.group_id);
            Assert.Equal(new[] { "Team 2", Alice + "," }, new[] { renamed.name, renamed.members });

            Assert.True(WebSocketsAPI.DeleteGroupByGroup_id(group.group_id));
            Assert.False(WebSocketsAPI.getGroupBygroup_id(Alice, group.group_id));
        }
    }
}
