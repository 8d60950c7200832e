/*
 * Lets someone join a meeting by key without an existing session. When no user is signed in, it
 * fetches temporary credentials for the key and runs a login sequence that stores the domain,
 * token, provisioning, codecs and a user record flagged as a temporary join. That sequence then
 * opens a HomeScreen on the login window's thread. Joining itself queues SIP messages, an optional
 * resolution setting plus a call to the meeting's join host, and records the meeting locally. The
 * home screen and login window are kept in static fields so ExitTempMeeting and closeTempMeeting
 * can reach them later on their own dispatchers.
 */
using EvsaNia.Call;
using EvsaNia.domain;
using EvsaNia.PJSIP;
using EvsaNia.user;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace EvsaNia.Meeting
{
    class TemporaryJoinMeeting
    {
        private const string TAG = "[CYLANEX]TemporaryJoinMeeting";
        /// <summary>
        /// Return codes for the methods below. JOIN_SUCCESS means the messages were queued, not
        /// that the call connected.
        /// </summary>
        public const int JOIN_SUCCESS = 0;
        public const int JOIN_FAILED = 1;

        private static HomeScreen mHomeScreen;
        private static LoginWindow mWindow;

        public static int TemJoinMeeting(string meetingkey,string displayName,LoginWindow window)
        {    
       
           // Temporary login runs only when no user id is set. A signed-in user goes straight to
           // the call.
           if (string.IsNullOrEmpty(CylanexConfig.getCurrentUserId()))
           {
               string domain = CylanexConstants.CH_WEB;
               // The web domain used to request the temporary user depends on the language support
               // flag.
               if (CylanexConstants.SUPPORT_CYLANEX_PHONE_EN) domain = CylanexConstants.EN_WEB;
               TemporaryJoinMeetingInfo info = MeetingAPI.getTemporaryUser(domain, meetingkey, displayName);
               // Missing info, id or password is treated as failure before any login is attempted.
               if (info == null || string.IsNullOrEmpty(info.cylanex_id) || string.IsNullOrEmpty(info.password)) return JOIN_FAILED;
               int ret = TempLogin(info.cylanex_id, info.password, window);
               if (ret == JOIN_FAILED)
                   return JOIN_FAILED;              
           }
           return makeMeetingcall(meetingkey, displayName);
        }

        public static int makeMeetingcall(string meetingkey,string displayname)
        {
            MeetingMembersBean members = MeetingAPI.getJoinMeetingInfo(CylanexConfig.getDomainBean().new_php_restapi, meetingkey);
            if (members == null)
            {
                return JOIN_FAILED;
            }
            if (members.code == 3)  //会议室不存在
            {
                return JOIN_FAILED;
            }
            // When the meeting specifies a resolution, the lowercased string is matched into width
            // and height and pushed as a separate settings message.
            if (!string.IsNullOrEmpty(members.resolution))
            {
                PJSIPMsg msg = new PJSIPMsg((int)PJSIP.PJSIPMsg.PJSIP_ACTION_ID_t.MSG_ACTION_SETTINGS_RESOLUTION);
                int resolution_width = 0;
                int resolution_height = 0;
                CallUtils.matchResolutionBystr(members.resolution.ToLower(), ref resolution_width, ref resolution_height);
                msg.resolution_width = resolution_width;
                msg.resolution_height = resolution_height;
                PriorityQueue.push(msg);
            }
            CylanexConstants.showLog("Temp meeting_resolution : " + members.resolution);
            try
            {
                string user_id = CylanexConfig.getCurrentUserId();
                ProvisionInfo provision = EvsaNia.user.UserDAO.getProvisionInfo(user_id);
                // Provisioning must already be stored for the current user, and TempLogin saves
                // it. Without it the join fails.
                if (provision == null)
                {           
                    return JOIN_FAILED;
                }
                string sip_realm = provision.sip_realm;
                PJSIPMsg msg = new PJSIPMsg();
                msg.type = (int)PJSIPMsg.PJSIP_ACTION_ID_t.MSG_ACTION_CALL;
                msg.call_number = members.join_host;
                msg.user_id = user_id;
                msg.domain = sip_realm;
                msg.conf_number = meetingkey;
                // Video is requested unless the meeting's call_type is exactly "audio".
                msg.has_video = (members.call_type.Equals("audio") ? false : true);
                msg.account_id = -1;
                msg.temporary = true;
                msg.display_name = displayname;
                PriorityQueue.push(msg);
                MeetingBean bean = new MeetingBean();
                // Recorded with in-meeting type 0, unlike the type 2 item that MeetingUI looks up
                // for display names.
                bean.in_meeting_type = 0;
                bean.meeting_key = meetingkey;
                bean.display_name = displayname;
                MeetingDAO.addMeetingItem("", bean);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("Temp meeting call failed,ex : " + ex.Message.ToString());
                return JOIN_FAILED;
            }
            return JOIN_SUCCESS;
        }
  
        private static int TempLogin(string user_id,string password, LoginWindow window)
        {
            try
            {
                // Each step depends on the previous one: domain info, then login against the first
                // domain's REST address, then token, provisioning and codecs. Any missing result
                // returns JOIN_FAILED, and any exception is caught below.
                int domaintype = DomainUtils.getDomainTypeByLoginStr(user_id);
                string domaininfo = User.LoginAPI.getDomainInfo(user_id, domaintype);
                List<DomainBean> domains = DomainUtils.parserDomains(domaininfo);
                if (domains == null || domains.Count <= 0)
                {
                    CylanexConstants.showLog(TAG,"login getDomainInfo failed. ");
                    return JOIN_FAILED;
                }
                DomainBean domain = domains[0];
                DomainDAO.saveDomain(domain);
                string login_res = User.LoginAPI.login(user_id, password, domain.restapi);
                UserInfo userinfo = UserUtils.getTokenInfo(login_res);
                if (userinfo == null)
                {
                    CylanexConstants.showLog(TAG,"login getTokenInfo failed. ");
                    return JOIN_FAILED;
                }
                // The access token is stored before the provisioning and codec requests are made.
                CylanexConfig.setAccessToken(userinfo.accessToken);
    
                string provisioninfo = User.LoginAPI.getProvisionInfo(domain.restapi);
                ProvisionInfo provision = UserUtils.getProvisionInfo(provisioninfo);
                if(provision == null)
                {
                    CylanexConstants.showLog(TAG,"login getProvisionInfo failed. ");
                    return JOIN_FAILED;
                }
                
                // The provisioned phone value becomes the id saved with the user record and passed
                // to HomeScreen.
                string cylanex_id = provision.phone;   
                string codecsInfo = User.LoginAPI.getSipCodec(user_id, domain.php_restapi);
                UserUtils.parseSipCodecAndSave(user_id, codecsInfo);

                userinfo.userName = user_id;
                // The password is encrypted with UserUtils.Encrypt and a key constant before it is
                // saved.
                userinfo.userPassword = UserUtils.Encrypt(password, CylanexConstants.PASSWORD_AES_KEY); ;
                Guid guid = Guid.NewGuid();
                
                int login_status = UserInfo.USER_LOGIN_STATUS_NULL;
                // A fresh GUID string and the temporary-join flag are saved with the user, with
                // login status set to the null status value.
                UserDAO.saveUserInfo(userinfo, cylanex_id, UserInfo.USER_AGENT_STATUS_ONLINE, login_status, guid.ToString(), UserInfo.IS_TEMPORARY_JOIN_MEETING);
                UserDAO.saveProvision(provision);
                // Invoke blocks until the HomeScreen is created and shown on the window's UI
                // thread, so it exists before makeMeetingcall runs. With no window, the login is
                // saved but no screen opens.
                if (window != null)           
                {
                    try
                    {
                        window.Dispatcher.Invoke(new Action(
                        () =>
                        {
                             mHomeScreen = new HomeScreen(cylanex_id,true);
                             mHomeScreen.Show();
                             mWindow = window;
                        }));
                    }
                    catch (Exception)
                    {
                         CylanexConstants.showLog(TAG, "HomeScreen show failed. ");
                        return JOIN_FAILED;
                    }
                }
         
            }
            catch (Exception dd)
            {
                CylanexConstants.showLog(TAG,"TemJoinMeeting login Exception =" + dd.ToString());
                return JOIN_FAILED;
            }
            return JOIN_SUCCESS;
        }

        public static void ExitTempMeeting()
        {
            // Does nothing unless a temporary login stored a window. Otherwise the exit is
            // marshalled to that window's thread.
            if(mWindow != null)
            {
                mWindow.Dispatcher.Invoke(new Action(
                () =>
                {
                    mWindow.ExitTempMeeting();
                })); 
            }
        }

        public static void closeTempMeeting()
        {
            if (mHomeScreen != null)
            {
                // Closes the home screen on its own thread, passing false, and clears the
                // reference inside the same invocation, so the field is null once Invoke returns.
                mHomeScreen.Dispatcher.Invoke(new Action(
                () =>
                {
                    mHomeScreen.httpAndTemp_close(false);
                    mHomeScreen = null;
                })); 
            }
        }
    }
}
