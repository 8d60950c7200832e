using System;
using System.Linq;
using EvsaNia.Call;
using EvsaNia.Contacts;
using EvsaNia.Settings;
using EvsaNia.domain;
using EvsaNia.user;
using Xunit;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class CallTests
    {
        // Logs alice in and sets her id and domain as the home screen does on load.
        private static string logIn()
        {
            string userId = Backend.LogIn();
            CylanexConfig.setCurrentUserId(userId);
            CylanexConfig.setDomainBean(DomainDAO.getDomainBean(userId));
            return userId;
        }

        [Fact]
        public void PowerDialerFetchesObtainsFreesAndCountsCustomers()
        {
            string userId = logIn();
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
            string userId = logIn();
            string newphp = CylanexConfig.getDomainBean().new_php_restapi;
            string phone = "1560" + DateTime.Now.Ticks % 10000000;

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
            string userId = logIn();
            string restapi = CylanexConfig.getDomainBean().restapi;

            CallRecordBean call = SettingsAPI.getCallRecordInfoByUrl(restapi, userId).Single();
            Assert.Equal("call-a1", call.call_id);
            Assert.Equal("7881000002", call.to_user);

            Assert.True(CallControlAPI.callToggle("call-a1", CallControlAPI.CALL_TOGGLE_ACTION_RECORD_START));
            Assert.True(CallControlAPI.callToggle("call-a1", CallControlAPI.CALL_TOGGLE_ACTION_RECORD_STOP));
            Assert.False(CallControlAPI.callToggle("call-none", CallControlAPI.CALL_TOGGLE_ACTION_RECORD_START));

            var records = CallControlAPI.getRecordInfo(restapi, "call-a1");
            Assert.EndsWith(records.Last().uuid + ".wav", records.Last().uri);
            Assert.Equal(records.Count, SettingsAPI.getCallRecordInfoByUrl(restapi, userId).Single().record_count);
            Assert.Null(CallControlAPI.getRecordInfo(restapi, "call-none"));
        }

        [Fact]
        public void VoicemailListIsParsedWithCallerAndDuration()
        {
            string userId = logIn();
            Assert.True(GetCompanyUser.getCompanyUser(CylanexConfig.getDomainBean().php_restapi, CylanexConfig.getDomainBean().new_php_restapi, userId));

            VoiceBean vm = SettingsAPI.getVoicemailList(CylanexConfig.getDomainBean().restapi, 0, 1000).Single();
            Assert.Equal(31, vm.id);
            Assert.Equal("01:15", vm.duration);
            Assert.Equal("7881000002", vm.caller);
            Assert.Equal("Bob Chan", vm.display_name);
            Assert.Equal("vm-31.wav", vm.vm_file);
            Assert.False(vm.mark_read);
            Assert.Equal(userId, vm.cylanex_id);
        }

        [Fact]
        public void BlacklistListsTheNumbersOfTheUsersContact()
        {
            string userId = logIn();
            Assert.True(GetUserInfo.getUserInfo(CylanexConfig.getDomainBean().php_restapi, userId));
            string contactId = UserDAO.getUserInfoByUserId(userId).contactId;

            Assert.Equal(new[] { "15900000666", "15900000777" },
                SettingsAPI.getBlackList(CylanexConfig.getDomainBean().php_restapi, contactId));
        }
    }
}
