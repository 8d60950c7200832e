using System;
using System.Data;
using System.Linq;
using EvsaNia.Contacts;
using EvsaNia.Lanvolio;
using EvsaNia.Settings;
using EvsaNia.domain;
using Xunit;
using Table = EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class CallCenterTests
    {

        private static CallCenterProject_CallQueueBean newQueue(string name) => new CallCenterProject_CallQueueBean
        {
            queue_name = name, queue_strategy = "ringall", call_ring_timeout = "20", max_wait_users = "5",
            max_wait_time = "60", re_answer_response_time = "3", record = "1",
        };

        // A project with one queue, made through the calls of the project and queue windows.
        private static CallCenterProjectBean createProject(string php, string userId, string name)
        {
            Assert.Equal(1, SettingsAPI.AddCallQueueProject(php, userId, name, "desc"));
            CallCenterProjectBean project = SettingsAPI.getAllCallQueueProject(php, userId).Single(p => p.name == name);
            Assert.Equal(1, SettingsAPI.CreateCallQueue(php, userId, project, newQueue("Q1")));
            return project;
        }

        [Fact]
        public void AdminManagesProjectsQueuesAndMembers()
        {
            string userId = Backend.LogIn();
            string php = CylanexConfig.getDomainBean().php_restapi;
            string name = "Support " + Guid.NewGuid().ToString("N");

            CallCenterProjectBean project = createProject(php, userId, name);
            Assert.Equal(3, SettingsAPI.AddCallQueueProject(php, userId, name, "again"));
            Assert.Equal(1, SettingsAPI.UpdateCallQueueProject(php, userId, name + "-2", "new", project.project_id));
            Assert.Equal("new", SettingsAPI.getAllCallQueueProject(php, userId).Single(p => p.project_id == project.project_id).desc);
            Assert.Equal(4, SettingsAPI.UpdateCallQueueProject(php, userId, name, "x", "0"));

            CallCenterProject_CallQueueBean queue = SettingsAPI.getQueueListWithCylanexIdAndProject(php, userId, project.project_id).Single();
            Assert.Equal(new[] { "Q1", "ringall", "60", "1", "ok" },
                new[] { queue.queue_name, queue.queue_strategy, queue.max_wait_time, queue.record, queue.status });
            queue.max_wait_time = "90";
            Assert.Equal(1, SettingsAPI.UpdateCallQueue(php, userId, queue));
            Assert.Equal("90", SettingsAPI.getQueueListWithCylanexIdAndProject(php, userId, project.project_id).Single().max_wait_time);

            Assert.Equal(1, SettingsAPI.AddMembersToCallQueue(php, userId, queue.queue_id, "7881000001,7881000002"));
            Assert.Equal(1, SettingsAPI.DeleteMembersToCallQueue(php, userId, queue.queue_id, "7881000002"));
            Assert.Equal("7881000001", SettingsAPI.getQueueMembers(php, userId, queue).Single().cylanex_id);

            Assert.Equal(1, SettingsAPI.DeleteCallQueue(php, userId, queue));
            Assert.Empty(SettingsAPI.getQueueListWithCylanexIdAndProject(php, userId, project.project_id));
            Assert.Equal(1, SettingsAPI.RemoveCallQueueProject(php, userId, project.project_id));
            Assert.Equal(2, SettingsAPI.RemoveCallQueueProject(php, userId, project.project_id));
        }

        [Fact]
        public void AgentSetsQueueStatusAndNeedsATransferPhoneToForward()
        {
            string userId = Backend.LogIn();
            string php = CylanexConfig.getDomainBean().php_restapi;
            CallCenterProjectBean project = createProject(php, userId, "Sales " + Guid.NewGuid().ToString("N"));
            string queueId = SettingsAPI.getQueueListWithCylanexIdAndProject(php, userId, project.project_id).Single().queue_id;
            Assert.Equal(1, SettingsAPI.AddMembersToCallQueue(php, userId, queueId, userId));

            CallQueueBean bean = SettingsAPI.getCallQueue(php, userId).Single(p => p.project_id == project.project_id).children.Single();
            Assert.Equal("Logged Out", bean.status);
            bean.status = "Available";
            Assert.Equal(SettingsAPI.SUCCESS, SettingsAPI.UpdateCallQueueStatus(userId, bean, php));
            bean.force_acfp = "1";
            Assert.Equal(SettingsAPI.NOTTRANSFER_PHONE, SettingsAPI.UpdateCallQueueStatus(userId, bean, php));

            CallQueueBean stored = SettingsAPI.getCallQueue(php, userId).Single(p => p.project_id == project.project_id).children.Single();
            Assert.Equal(new[] { "Available", "0" }, new[] { stored.status, stored.force_acfp });
            Assert.Equal(1, SettingsAPI.RemoveCallQueueProject(php, userId, project.project_id));
        }

        [Fact]
        public void AutoCallProjectIsSwitchedOnAndOff()
        {
            string userId = Backend.LogIn();
            string php = CylanexConfig.getDomainBean().php_restapi;

            AutoCallProjectBean project = SettingsAPI.getAutoCallList(php, userId).Single();
            Assert.Equal("Renewals", project.name);
            Assert.Equal("15500000009", project.Children.Single().phone);

            Assert.True(SettingsAPI.processAutoCallStatus(php, userId, "open", project.id.ToString()));
            Assert.Equal(1, SettingsAPI.getAutoCallList(php, userId).Single().is_auto_call);
            Assert.False(SettingsAPI.processAutoCallStatus(php, userId, "open", "999"));
            Assert.Equal("close", SettingsAPI.getAutoCallStatus(php, userId, "close"));
            Assert.True(SettingsAPI.processAutoCallStatus(php, userId, "close", project.id.ToString()));
            Assert.Equal(0, SettingsAPI.getAutoCallList(php, userId).Single().is_auto_call);
        }

        [Fact]
        public void AgentStatusIsSetOnTheServerAndTheAgentListFillsTheContacts()
        {
            string userId = Backend.LogIn();
            DomainBean domain = CylanexConfig.getDomainBean();
            Assert.True(GetCompanyUser.getCompanyUser(domain.php_restapi, domain.new_php_restapi, userId));
            DataRow contact(string id) => ContactsDAO.getContactsDataTable(userId, ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL)
                .Rows.Cast<DataRow>().Single(r => r[Table.COMPANY_CONTACT_USER_ID].ToString() == id);
            object bobContactId = contact("7881000002")[Table.COMPANY_CONTACT_ID];

            // The status combo posts its index + 1: 2 is a break.
            Assert.True(LanvolioAPI.setLanvolioStatus(domain.restapi, 2));
            Assert.Equal("2", LanvolioAPI.getLanvolioStatuc(domain.restapi).status);

            // The agent list replaces the contacts, keeping the directory's ids; queue n is the n-th queue name.
            Assert.True(LanvolioAPI.getLanvolioAgentList(domain.restapi, userId));
            DataRow alice = contact(userId), bob = contact("7881000002");
            Assert.Equal(new object[] { Table.AGENT_BREAK.ToString(), "1,2", "support,sales" },
                new object[] { alice[Table.COMPANY_AGENT_STATUS].ToString(), alice[Table.COMPANY_QUEUN_ID], alice[Table.COMPANY_QUEUN_NAME] });
            Assert.Equal(new object[] { Table.AGENT_OFFLINE.ToString(), "sales", "Bob Chan", bobContactId.ToString() },
                new object[] { bob[Table.COMPANY_AGENT_STATUS].ToString(), bob[Table.COMPANY_QUEUN_NAME], bob[Table.COMPANY_CONTACT_DISPLAY_NAME], bob[Table.COMPANY_CONTACT_ID].ToString() });

            // Closing the home screen logs the agent out.
            Assert.True(LanvolioAPI.setLanvolioStatus(domain.restapi, 3));
            Assert.Equal("3", LanvolioAPI.getLanvolioStatuc(domain.restapi).status);
        }
    }
}
