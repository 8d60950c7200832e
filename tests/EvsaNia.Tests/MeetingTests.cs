using System.Linq;
using EvsaNia.Call;
using EvsaNia.domain;
using EvsaNia.Meeting;
using EvsaNia.PJSIP;
using Xunit;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class MeetingTests
    {
        private const string Bob = "7881000002";

        // Logs in as the home screen leaves it (current user and domain set) and returns the meeting server.
        private static string logIn(string account, string password, out string userId)
        {
            userId = Backend.LogIn(account, password);
            return CylanexConfig.getDomainBean().new_php_restapi;
        }

        // Alice with no meeting keys left from other tests, and one new key.
        private static string aliceKey(out string server, out string alice)
        {
            server = logIn("alice", "alice-pass", out alice);
            foreach (MeetingkeyBean old in MeetingAPI.getMeetingKeys(server))
                MeetingAPI.deleteMeetingkey(server, old.meeting_key);
            return MeetingAPI.createMeetingkey(server, "Weekly", "").meeting_key;
        }

        [Fact]
        public void MeetingKeysAreCreatedListedUpdatedAndDeleted()
        {
            string server, alice;
            string first = aliceKey(out server, out alice);

            MeetingkeyBean second = MeetingAPI.createMeetingkey(server, "Board", "1");
            Assert.Equal(1, second.code);
            Assert.Equal(alice, second.cylanex_id);
            Assert.Equal(2, MeetingAPI.createMeetingkey(server, "Third", "").code);   // over the account's room quota
            Assert.Equal(3, MeetingAPI.createMeetingkey(server, "", "").code);
            Assert.Equal(new[] { first, second.meeting_key }, MeetingAPI.getMeetingKeys(server).Select(k => k.meeting_key));

            MeetingkeyBean updated = MeetingAPI.updateMeetingkey(server, "Standup", "3", first);
            Assert.Equal(new[] { "Standup", "3" }, new[] { updated.desc, updated.priority });
            Assert.Equal(1, MeetingAPI.deleteMeetingkey(server, second.meeting_key));
            MeetingkeyBean left = MeetingAPI.getMeetingKeys(server).Single();
            Assert.Equal(new[] { first, "Standup" }, new[] { left.meeting_key, left.desc });
            Assert.Equal(0, MeetingAPI.deleteMeetingkey(server, second.meeting_key));
        }

        // The meeting window's calls: status, start, members joining and leaving, invite info, stop.
        [Fact]
        public void HostedMeetingRunsFromStartToStop()
        {
            string server, alice;
            string key = aliceKey(out server, out alice);

            Assert.Equal(MeetingAPI.MEETING_NO_START, MeetingAPI.getMeetingStatus(server, key));
            Assert.Equal(MeetingAPI.MEETING_START_SUCCEED, MeetingAPI.startMeeting(server, key, MeetingAPI.MEETING_HOST_RESOLUTION_720P, true, "group-1"));
            Assert.Equal(MeetingAPI.MEETING_START, MeetingAPI.getMeetingStatus(server, key));
            Assert.Equal(MeetingAPI.OPERATE_SUCCESS, MeetingAPI.updateJoinMeetingInfo(server, key, MeetingAPI.OPERATE_JOIN, Bob));

            MeetingMembersBean members = MeetingAPI.getJoinMeetingInfo(server, key);
            Assert.Equal(new[] { alice, "video", "720p", "group-1" }, new[] { members.join_host, members.call_type, members.resolution, members.group_uuid });
            Assert.Equal(new[] { alice, Bob }, members.participants.Select(p => p.member_user_id));
            Assert.True(members.participants[0].is_origin_host);
            Assert.False(members.participants[1].is_origin_host);
            Assert.Contains(key, MeetingAPI.getInviteInfo(server, key).url);

            MeetingAPI.updateJoinMeetingInfo(server, key, MeetingAPI.OPERATE_LEAVE, Bob);
            Assert.Equal(new[] { alice }, MeetingAPI.getJoinMeetingInfo(server, key).participants.Select(p => p.member_user_id));
            Assert.Equal(MeetingAPI.MEETING_STOP_SUCCEED, MeetingAPI.stopMeeting(server, key));
            Assert.Equal(MeetingAPI.MEETING_NO_START, MeetingAPI.getMeetingStatus(server, key));
        }

        // JoinMeetingWindow and the invitation's Accept: the call goes to the host the join info names.
        [Fact]
        public void JoiningByKeyDialsTheHost()
        {
            string server, alice, bob;
            string key = aliceKey(out server, out alice);
            string error = null;
            logIn("bob", "bob-pass", out bob);
            Assert.Equal(CallFlags.CALL_MEETING_NOT_FOUND, CallUtils.makeMeetingcall(key, "Bob", ref error));   // not started yet

            logIn("alice", "alice-pass", out alice);
            MeetingAPI.startMeeting(server, key, MeetingAPI.MEETING_HOST_RESOLUTION_QVGA, false, "");
            logIn("bob", "bob-pass", out bob);
            PriorityQueue.clear();
            Assert.Equal(CallFlags.CALL_OK, CallUtils.makeMeetingcall(key, "Bob", ref error));

            PJSIPMsg resolution = PriorityQueue.pop();
            Assert.Equal(new[] { 320, 240 }, new[] { resolution.resolution_width, resolution.resolution_height });
            PJSIPMsg join = PriorityQueue.pop();
            Assert.Equal(PJSIPMsg.TYPE_JOIN_MEETING, join.type);
            Assert.Equal(new[] { alice, key, bob }, new[] { join.call_number, join.conf_number, join.user_id });
            Assert.False(join.has_video);
            Assert.Equal(CallFlags.CALL_MEETING_NOT_FOUND, CallUtils.makeMeetingcall("1", "Bob", ref error));
        }

        // The login window's "join meeting" without an account: a guest account for the key, then the call.
        [Fact]
        public void GuestJoinsByKeyWithATemporaryAccount()
        {
            string server, alice, guest;
            string key = aliceKey(out server, out alice);
            MeetingAPI.startMeeting(server, key, MeetingAPI.MEETING_HOST_RESOLUTION_VGA, true, "");
            string web = CylanexConstants.SUPPORT_CYLANEX_PHONE_EN ? CylanexConstants.EN_WEB : CylanexConstants.CH_WEB;
            Assert.Null(MeetingAPI.getTemporaryUser(web, "1", "Guest"));

            TemporaryJoinMeetingInfo info = MeetingAPI.getTemporaryUser(web, key, "Guest");
            logIn(info.cylanex_id, info.password, out guest);
            PriorityQueue.clear();
            Assert.Equal(TemporaryJoinMeeting.JOIN_SUCCESS, TemporaryJoinMeeting.makeMeetingcall(key, "Guest"));

            PriorityQueue.pop();
            PJSIPMsg call = PriorityQueue.pop();
            Assert.Equal(new[] { alice, key, guest }, new[] { call.call_number, call.conf_number, call.user_id });
            Assert.True(call.temporary && call.has_video);
            Assert.Equal(key, MeetingDAO.getMeetingItemByInMeetingType("", 0).meeting_key);
        }
    }
}
