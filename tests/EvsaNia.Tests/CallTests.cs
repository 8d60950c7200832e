using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Data;
using System.Linq;
using EvsaNia.AudioRecord;
using EvsaNia.Call;
using EvsaNia.Contacts;
using EvsaNia.Messages;
using EvsaNia.Settings;
using EvsaNia.SqliteHelpers;
using EvsaNia.domain;
using EvsaNia.http;
using EvsaNia.PJSIP;
using EvsaNia.Utils;
using EvsaNia.user;
using Xunit;
using Msg = EvsaNia.SqliteHelpers.SQLiteHelperUtils.MessageTable;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class CallTests
    {

        [Fact]
        public void PowerDialerFetchesObtainsFreesAndCountsCustomers()
        {
            string userId = Backend.LogIn();
            string newphp = CylanexConfig.getDomainBean().new_php_restapi;

            Assert.Equal("15500000001", CallAPI.getCallTaskList(newphp, userId).Single().phone_number);
            Assert.Equal(2, CallTaskDao.getCallTaskList(userId).Single().user_level);
            Assert.Equal("ok", CallAPI.obtainCustomer(newphp, userId, 1));
            Assert.Equal(new[] { "15500000001", "15500000002" }, CallTaskDao.getCallTaskList(userId).Select(t => t.phone_number));

            // A row deleted from the list goes back to the pool and can be obtained again.
            CallTaskDao.deleteByPhone(userId, "15500000002");
            CallAPI.freeCustomer(userId, "15500000002");
            Assert.Equal("ok", CallAPI.obtainCustomer(newphp, userId, 5));
            Assert.Equal(3, CallTaskDao.getCallTaskList(userId).Count);
            Assert.NotEqual("ok", CallAPI.obtainCustomer(newphp, userId, 1));

            // The CDR of a finished call, as the home screen builds it, counts the call; a refetch replaces the rows.
            CallAPI.postCdr(userId, new CallRecordInfo { call_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                called_name = "15500000001", called_number = "15500000001", call_status = 1, note = "", cdr_tag = "",
                duration = 30 * 10000000L, direction = "outbound" });
            Assert.Equal(3, CallAPI.getCallTaskList(newphp, userId).Count);
            var tasks = CallTaskDao.getCallTaskList(userId);
            Assert.Equal(3, tasks.Count);
            Assert.Equal(1, tasks.Single(t => t.phone_number == "15500000001").already_call_times);
        }

        [Fact]
        public void CrmCreatesContactWithTicketAndFindsThemOnTheNextCall()
        {
            string userId = Backend.LogIn();
            string newphp = CylanexConfig.getDomainBean().new_php_restapi;
            string phone = "1560" + DateTime.Now.Ticks % 10000000;
            // The home screen opens the contact and ticket screen on an incoming call for CRM project members only.
            Assert.True(GetUserInfo.getUserInfo(CylanexConfig.getDomainBean().php_restapi, userId));
            Assert.Equal(1, UserDAO.getUserInfoByUserId(userId).is_crm_project_member);

            hscontact unknown = CallAPI.getContactAndTickets(newphp, phone);
            Assert.True(string.IsNullOrEmpty(unknown.email) && unknown.tickets.Count == 0);

            CallAPI.createContact(userId, new hscontact { firstname = "Gus", email = "gus@shop.example", company = "Shop", phone = phone });
            hscontact known = CallAPI.getContactAndTickets(newphp, phone);
            Assert.Equal("gus@shop.example", known.email);
            Assert.Equal("Gus", known.firstname);
            Assert.Equal("Call " + phone + " to " + userId, known.tickets.Single().content);
            Assert.Same(known, CallConstants.INCOMMING_CONTACT);

            // A ticket for a contact without a company goes to the default company.
            CallAPI.createTickets(userId, new hscontact { firstname = "Gus", phone = phone }, "after call");
            Assert.StartsWith("cylanex", CallAPI.getContactAndTickets(newphp, phone).tickets.Last().subject);
        }

        [Fact]
        public void CallRecordingToggledOnTheServerIsListedForOwnCallsOnly()
        {
            string userId = Backend.LogIn();
            string restapi = CylanexConfig.getDomainBean().restapi;

            CallRecordBean call = SettingsAPI.getCallRecordInfoByUrl(restapi, userId).Single();
            Assert.Equal("call-a1", call.call_id);
            Assert.Equal("7881000002", call.to_user);

            Assert.True(CallControlAPI.callToggle("call-a1", CallControlAPI.CALL_TOGGLE_ACTION_RECORD_START));
            Assert.True(CallControlAPI.callToggle("call-a1", CallControlAPI.CALL_TOGGLE_ACTION_RECORD_STOP));
            Assert.False(CallControlAPI.callToggle("call-none", CallControlAPI.CALL_TOGGLE_ACTION_RECORD_START));

            var records = CallControlAPI.getRecordInfo(restapi, "call-a1");
            Assert.EndsWith(records.Last().uuid + ".wav", records.Last().uri);
            // The record list item downloads the uri, then plays the file under the name it has in the list.
            File.Delete(FileUtils.getRecordfileUrl(records.Last().fileurl));
            Backend.RunHandler(typeof(RecordListItem), "mDownloadBackgroudWorker_DoWork", new object[] { null, null }, ("uri", records.Last().uri), ("filename", records.Last().fileurl));
            Assert.True(FileUtils.IsRecordfileExistByUrl(records.Last().fileurl));
            Assert.Equal(records.Count, SettingsAPI.getCallRecordInfoByUrl(restapi, userId).Single().record_count);
            Assert.Null(CallControlAPI.getRecordInfo(restapi, "call-none"));
        }

        [Fact]
        public void VoicemailListIsParsedWithCallerAndDuration()
        {
            string userId = Backend.LogIn();
            Assert.True(GetCompanyUser.getCompanyUser(CylanexConfig.getDomainBean().php_restapi, CylanexConfig.getDomainBean().new_php_restapi, userId));

            VoiceBean vm = SettingsAPI.getVoicemailList(CylanexConfig.getDomainBean().restapi, 0, 1000).Single();
            Assert.Equal(31, vm.id);
            Assert.Equal("01:15", vm.duration);
            Assert.Equal("7881000002", vm.caller);
            Assert.Equal("Bob Chan", vm.display_name);
            Assert.Equal("vm-31.wav", vm.vm_file);
            Assert.False(vm.mark_read);
            Assert.Equal(userId, vm.cylanex_id);

            // The voicemail window's download keeps the served WAV byte for byte.
            File.Delete(FileUtils.getVoiceFileUrl(vm.vm_file));
            SettingsAPI.getVoicemailFile(CylanexConfig.getDomainBean().restapi, vm.id, vm.vm_file);
            using (var client = new WebClient())
            {
                client.Headers[HttpWebResponseUtility.AUTHORIZATION] = HttpWebResponseUtility.AUTHORIZATION_STR;
                Assert.Equal(client.DownloadData(HttpConstants.getVoicemailFileUrl(CylanexConfig.getDomainBean().restapi, vm.id)),
                    File.ReadAllBytes(FileUtils.getVoiceFileUrl(vm.vm_file)));
            }
        }

        [Fact]
        public void PlacedCallGetsACallIdThatOpensTheCallScreen()
        {
            Backend.LogIn();
            Assert.Equal(2, CallControlAPI.getNatType("7881000002"));
            var reports = new BlockingCollection<ProgressChangedEventArgs>();
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.ProgressChanged += (s, e) => reports.Add(e);

            // The SIP worker loop places a queued call; its first report makes the home screen open the in-call screen.
            Backend.RunHandler(typeof(HomeScreen), "runPJSIPMsg", new object[] { worker,
                new PJSIPMsg(PJSIPMsg.TYPE_MAKE_CALL) { call_number = "7881000002", user_id = "7881000001", has_video = true } });
            var progress = Enumerable.Range(0, 2).Select(i => reports.TryTake(out var e, 5000) ? e : null).ToList();
            Status status = (Status)progress.Single(p => p != null && p.ProgressPercentage == 5).UserState;
            Assert.True(status.id >= 0);
            Assert.Equal("7881000002", status.str);
            Assert.True(status.hasvideo);
        }

        [Fact]
        public void BlacklistListsTheNumbersOfTheUsersContact()
        {
            string userId = Backend.LogIn();
            Assert.True(GetUserInfo.getUserInfo(CylanexConfig.getDomainBean().php_restapi, userId));
            string contactId = UserDAO.getUserInfoByUserId(userId).contactId;

            Assert.Equal(new[] { "15900000666", "15900000777" },
                SettingsAPI.getBlackList(CylanexConfig.getDomainBean().php_restapi, contactId));
        }

        [Fact]
        public void IncomingQueueCallShowsTheQueueAndTheFirstCallersWait()
        {
            Backend.LogIn();
            string restapi = CylanexConfig.getDomainBean().restapi;

            incommingcallInfo support = CallAPI.getQueueInfo(restapi, "support");
            Assert.Equal(new[] { "Support", "1", "12", "15500000001" },
                new[] { support.display, support.qnum, support.members[0].wait_seconds, support.members[0].cid_number });
            Assert.Equal("7881000001", support.agents.Single().cylanex_id);

            // Nobody waiting comes as an empty object; an unknown queue gives nothing to show.
            incommingcallInfo sales = CallAPI.getQueueInfo(restapi, "sales");
            Assert.Empty(sales.members);
            Assert.Equal(2, sales.agents.Count);
            Assert.Null(CallAPI.getQueueInfo(restapi, "none"));
        }

        // A missed call as the incoming-call screen stores it.
        private static void addMissedCall(string userId, string caller, bool video, long time)
        {
            CompanyUser user = ContactsDAO.getCompanyUserByUserId(userId, caller);
            MessageDAO.addMessageItem(userId, new MessageBean
            {
                message_state = Msg.STATE_RECEIVED, message_type = video ? MessageType.MSG_VIDEO_CALL_MISSED : MessageType.MSG_VOICE_CALL_MISSED,
                opposite_user_name = user != null ? user.display_name : caller, opposite_head_image = "", opposite_user_id = caller,
                attach_name = "", has_read = 1, has_video = video ? 1 : 0, message_content = "missed", create_time = time, message_id = time.ToString(),
            });
        }

        [Fact]
        public void CallHistoryListsSearchesAndDeletesOnlyCallRecords()
        {
            string userId = Backend.LogIn();
            DomainBean domain = CylanexConfig.getDomainBean();
            Assert.True(GetCompanyUser.getCompanyUser(domain.php_restapi, domain.new_php_restapi, userId));
            long now = MessageUtils.getNetDatetime();
            addMissedCall(userId, "7881000002", false, now - 10);
            addMissedCall(userId, "15500000003", true, now);
            // Calls ended on the in-call screen: one placed and one answered.
            MultiCallScreen.addMessageItem(userId, new MultiCallInfo { opposite_user_id = "7881000003", start_time = DateTime.Now.AddSeconds(-75).ToFileTime() });
            MultiCallScreen.addMessageItem(userId, new MultiCallInfo { opposite_user_id = "7881000004", isIncoming = true, has_video = true });
            MessageDAO.addMessageItem(userId, new MessageBean { message_id = "chat-1", message_type = MessageType.MSG_TYPE_TEXT,
                message_content = "hi", opposite_user_id = "7881000002", opposite_user_name = "", opposite_head_image = "", create_time = now + 10 });

            DataTable history = MessageDAO.getCallMessageContentDataTable(userId);
            Assert.Equal(new[] { "7881000004", "7881000003", "15500000003", "7881000002" }, history.Rows.Cast<DataRow>().Select(r => r[Msg.OPPOSITE_USER_ID].ToString()));
            Assert.Equal(new[] { MessageType.MSG_VIDEO_CALL_IN, MessageType.MSG_VOICE_CALL_OUT },
                history.Rows.Cast<DataRow>().Take(2).Select(r => int.Parse(r[Msg.MESSAGE_TYPE].ToString())));
            Assert.Equal(new[] { "00:00", "01:15" }, history.Rows.Cast<DataRow>().Take(2).Select(r => r[Msg.MESSAGE_CONTENT].ToString()));
            Assert.Equal("Carol Wu", history.Rows[1][Msg.OPPOSITE_USER_NAME]);
            Assert.Equal("7881000002", MessageDAO.SearchHistory(userId, "BOB").Rows.Cast<DataRow>().Single()[Msg.OPPOSITE_USER_ID]);
            Assert.Equal("15500000003", MessageDAO.SearchHistory(userId, "5500").Rows.Cast<DataRow>().Single()[Msg.OPPOSITE_USER_ID]);

            // The list's menu deletes the selected rows, or every call record; chat messages stay.
            MessageDAO.removeMessageItem(userId, int.Parse(history.Rows[0][SQLiteHelperUtils.ID].ToString()));
            Assert.Equal(new[] { "7881000003", "15500000003", "7881000002" },
                MessageDAO.getCallMessageContentDataTable(userId).Rows.Cast<DataRow>().Select(r => r[Msg.OPPOSITE_USER_ID].ToString()));
            MessageDAO.removeCallMessages(userId);
            Assert.Empty(MessageDAO.getCallMessageContentDataTable(userId).Rows);
            Assert.True(MessageDAO.getMessagesBymsg_id(userId, "chat-1"));
        }

        [Fact]
        public void PowerDialerSipAccountBecomesTheCustomProvisionOrIsDroppedWhenTheServerHasNone()
        {
            Backend.LogIn();
            Assert.True(SettingsAPI.getSipConfig(CylanexConfig.getDomainBean().restapi));
            ProvisionInfo custom = UserDAO.getProvisionInfo(UserDAO.CUSTOM_SIP_USER_ID);
            Assert.Equal(new[] { "2001", "2001", "2001", "dialer.example.com", "pd-pass", "5080", "TCP", "" },
                new[] { custom.phone, custom.sip_authid, custom.username, custom.sip_realm, custom.sip_passwd, custom.sip_proxies_port0,
                    custom.sip_proxies_transport0, custom.sip_proxies_host0 });
            Assert.Equal(1, custom.is_use_custom_sip);

            // bob has none: the home screen then drops the account saved in the SIP settings window.
            string bob = Backend.LogIn("bob", "bob-pass");
            UserDAO.saveCustomProvision(new ProvisionInfo { phone = "3001", sip_authid = "3001", username = "3001", sip_passwd = "pw",
                sip_realm = "sip.example.com", sip_proxies_host0 = "", sip_proxies_host1 = "", sip_proxies_host2 = "", sip_proxies_port0 = "5060",
                sip_proxies_port1 = "5060", sip_proxies_port2 = "5060", sip_proxies_transport0 = "UDP", sip_proxies_transport1 = "UDP",
                sip_proxies_transport2 = "UDP", is_use_custom_sip = 1 });
            Assert.Equal("3001", UserDAO.getProvisionInfo(UserDAO.CUSTOM_SIP_USER_ID).phone);
            Assert.False(SettingsAPI.getSipConfig(CylanexConfig.getDomainBean().restapi));
            Assert.True(UserDAO.deleteCustomProvision());
            Assert.Null(UserDAO.getProvisionInfo(UserDAO.CUSTOM_SIP_USER_ID).phone);
        }
    }
}
