/*
 * Turns incoming events about agent presence, chat messages, calls, conferences, network state and
 * media-server setup into database writes and updates of the open windows. The
 * progress_ReceiveUserMessage and progress_ReceiveAgentMessage wrappers run the receive_ handlers
 * on the window's dispatcher, while the other progress_ handlers touch controls directly. The call
 * handlers share state held in CylanexConfig and CallConstants: the list of active calls, the
 * meeting and conference flags, the open call screens, and the power-dialer auto-call fields. A
 * disconnect feeds into postCdr and createTickts, whose completion callbacks run back on the
 * dispatcher and, in auto-call mode, dial the next queued task. SetStunTurn waits for STUN/TURN
 * details and hands them to the SIP layer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using EvsaNia.Call;
using EvsaNia.Utils;
using EvsaNia.PJSIP;

using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using System.IO;

using EvsaNia.Echat;
using EvsaNia.Http;

using EvsaNia.Meeting;
using EvsaNia.user;
using EvsaNia.Conference;
using EvsaNia.Contacts;
using EvsaNia.Messages;
using System.Timers;
using EvsaNia.Widgets;
using Microsoft.Win32;
using File = System.IO.File;
using System.IO.Compression;
using EvsaNia.SqliteHelpers;
using wy.malTask.Client;

namespace EvsaNia
{
    /// <summary>
    /// Interaction logic for HomeScreen.xaml
    /// </summary>
    public partial class HomeScreen : Window, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Parses a JSON agent message whose "action" field picks the branch: "agent-status"
        /// rebuilds every agent's queue and status and saves them, and "members-count" updates the
        /// online counters. Any other action is logged and ignored. Must run on the UI thread
        /// because both branches touch controls; progress_ReceiveAgentMessage arranges that.
        /// </summary>
        private void receive_agent_message(object o)
        {
            if (o == null) return;

            try
            {
                // Collects one bean per entry of "agents", and the whole list is saved in one call
                // after the loop.
                List<EvsaNia.Messages.AgentStatusBean> agentStatusBeanList = new List<EvsaNia.Messages.AgentStatusBean>();
                string tmpStr = o as string;
                // A payload that is not a JSON object, or one lacking the fields read below,
                // throws here or later and ends in the catch block, so nothing from that message
                // is saved.
                JObject joMsg = (JObject)JsonConvert.DeserializeObject(tmpStr);
                string action = joMsg["action"].ToString();
                LogUtils.info(TAG, "receive_agent_message:" + tmpStr);
                if ("agent-status".Equals(action))
                {
                    JArray jarAgents = (JArray)joMsg["agents"];
                    JArray jarQueuename = (JArray)joMsg["queuenames"];
                    foreach (JToken joInfo in jarAgents)
                    {
                        // Builds queuesStr as the comma-joined queue ids, then derives
                        // queuenamesStr from the part of each "queuenames" entry before "@". Only
                        // the id strings "1", "2" and "1,2" produce names; any other combination
                        // leaves queuenamesStr empty.
                        JArray queues = (JArray)joInfo["queues"];
                        string queuesStr = "";
                        string queuenamesStr = "";
                        for (int index = 0; index < queues.Count; index++)
                        {
                            // A one-element queue list is assigned directly. Longer lists are
                            // appended with a comma after all but the last, so for queues [1,2]
                            // the first pass gives "1," and the second gives "1,2".
                            if (queues.Count == 1) queuesStr = queues[index] + "";
                            else
                            {
                                if (index == queues.Count - 1)
                                    queuesStr += queues[index] + "";
                                else
                                    queuesStr += queues[index] + ",";
                            }
                            // The match is checked on every pass, but only the final value of
                            // queuesStr matters. For [1,2] the first pass gives "1,", which
                            // matches nothing, and the second gives "1,2", which takes names from
                            // entries 0 and 1. A single [2] maps to entry 1.
                            if (queuesStr == "1")
                            {
                                // If a queue name has no "@", IndexOf returns -1 and Substring
                                // throws, which abandons the whole agent-status update through the
                                // outer catch.
                                queuenamesStr = jarQueuename[0].ToString().Substring(0, jarQueuename[0].ToString().IndexOf("@"));
                            }
                            else if (queuesStr == "2")
                            {
                                queuenamesStr =  jarQueuename[1].ToString().Substring(0,jarQueuename[1].ToString().IndexOf("@"));
                            }
                            else if (queuesStr == "1,2")
                            {
                                queuenamesStr = jarQueuename[0].ToString().Substring(0,jarQueuename[0].ToString().IndexOf("@")) + "," + jarQueuename[1].ToString().Substring(0,jarQueuename[1].ToString().IndexOf("@"));
                            }

                        }
                        EvsaNia.Messages.AgentStatusBean agentStatusInfo = new EvsaNia.Messages.AgentStatusBean();
                        agentStatusInfo.name = joInfo["name"].ToString();
                        agentStatusInfo.easiioid = joInfo["easiioid"].ToString();
                        agentStatusInfo.ext = joInfo["ext"].ToString();
                        agentStatusInfo.queue_id = queuesStr;
                        agentStatusInfo.queue_name = queuenamesStr;
                        // While this client has a call in progress, the entry for the logged-in
                        // user is forced to status 1 and state 3 instead of the values the server
                        // reported. Every other agent keeps the server's values.
                        if (CylanexConfig.hasCall() && agentStatusInfo.easiioid == mUserId)
                        {
                            agentStatusInfo.status = 1;
                            agentStatusInfo.state = 3;
                        }
                        else
                        {
                            // Status and state must be integer strings; anything else makes
                            // int.Parse throw and the update is abandoned.
                            agentStatusInfo.status = int.Parse(joInfo["status"].ToString());
                            agentStatusInfo.state = int.Parse(joInfo["state"].ToString());
                        }
                        agentStatusBeanList.Add(agentStatusInfo);
                    }

                    // Writes the collected agents to the local contact store. The boolean result
                    // is not checked, and the contact list is refreshed either way.
                    bool saveResult = ContactsUtils.parseCompanyUserAndSaveToDB(mUserId, agentStatusBeanList, "https://pbx.telephony.example/");

                    fillContactList();
                    return;
                }
                // Queue id 1 updates both the AgentEnOnlineCount and
                // OtherCompanyAgentEnOnlineCount labels, id 2 updates AgentCnOnlineCount, and any
                // other id changes nothing.
                if ("members-count".Equals(action))
                {
                    int queue_id = int.Parse(joMsg["queue_id"].ToString());
                    int count = int.Parse(joMsg["count"].ToString());
                    if (queue_id == 1)
                    {
                        AgentEnOnlineCount.Text = count + "";
                        OtherCompanyAgentEnOnlineCount.Text = count + "";
                    }
                    if (queue_id == 2)
                    {
                        AgentCnOnlineCount.Text = count + "";
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                LogUtils.error(TAG,
                               "progress_ReceiveUserMessage failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Stores a chat summary and refreshes the views for it. The object must be a WhatsupBean;
        /// anything else yields null and fails inside the inner try. Runs on the UI thread through
        /// progress_ReceiveUserMessage.
        /// </summary>
        private void receive_user_message(object o)
        {

            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_ReceiveUserMessage...");
            if (o == null) return;

            try
            {
                try
                {
                    WhatsupBean summaryBean = o as WhatsupBean;
                    // The summary is stored before the windows are told, so that an open
                    // conversation can load the new message by id.
                    MessageDAO.addWhatsupBean(mUserId, summaryBean);
                    if (CylanexConfig.getMessageWindowList() != null && CylanexConfig.getMessageWindowList().Count > 0)
                    {
                        // Every open message window whose peer matches the sender is told about
                        // the new message id. The list is read again through the getter on each
                        // pass.
                        for (int i = 0; i < CylanexConfig.getMessageWindowList().Count; i++)
                        {
                            if (CylanexConfig.getMessageWindowList()[i].getOppositeUserId().Equals(summaryBean.opposite_user_id))
                            {
                                CylanexConfig.getMessageWindowList()[i].receiveNewMessage(summaryBean.message_id);
                            }
                        }
                    }
                    this.updateUnreadMessageView();
                    this.updateWhatsUp();
                }
                catch (Exception e)
                {
                    LogUtils.error(TAG, "progress_ReceiveUserMessage failed, ex : " + e.Message.ToString());
                }
            }
            finally
            {
                // Runs in finally, so the tray timer restart and the three flashes happen whether
                // or not the message could be processed. Stop followed by Start resets the timer's
                // interval.
                if (NotifyIconTimer != null)
                {
                    NotifyIconTimer.Stop();
                    NotifyIconTimer.Start();
                    this.FlashWindow(3);
                }
            }
        }

        private void progress_ReceiveUserMessage(object o)
        {
            // Dispatcher.Invoke runs the handler on the window's UI thread and blocks the caller
            // until it finishes. Any exception stays inside receive_user_message's own handling.
            this.Dispatcher.Invoke(new Action(() =>
            {
                receive_user_message(o);
            }));
        }

        private void progress_ReceiveAgentMessage(object o)
        {
            // Same synchronous hand-off to the UI thread as above, for agent presence messages.
            this.Dispatcher.Invoke(new Action(() =>
            {
                receive_agent_message(o);
            }));
        }

        /// <summary>
        /// The balloon title is used as the key for the message view to open. The sender is assumed
        /// to be a NotifyIcon.
        /// </summary>
        private void MNotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            NotifyIcon theIcon = sender as NotifyIcon;
            if (!string.IsNullOrEmpty(theIcon.BalloonTipTitle.ToString()))
            {
                CylanexConfig.showMessageView(theIcon.BalloonTipTitle.ToString());
            }
        }

        /// <summary>
        /// Passes a status change to every open message window whose peer equals status.userid,
        /// handing over the action and text unchanged. No window matching means nothing happens.
        /// </summary>
        private void progress_UpdateCurrentMessage(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_UpdateCurrentMessage...");
            try
            {
                Status status = o as Status;
                if (CylanexConfig.getMessageWindowList() != null && CylanexConfig.getMessageWindowList().Count > 0)
                {
                    for (int i = 0; i < CylanexConfig.getMessageWindowList().Count; i++)
                    {
                        if (CylanexConfig.getMessageWindowList()[i].getOppositeUserId().Equals(status.userid))
                        {
                            CylanexConfig.getMessageWindowList()[i].updateMessageList(status.action, status.str);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_UpdateMessage failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Handles a new incoming SIP call. During a meeting the user may first close it. A
        /// conference or meeting still in progress then refuses the call as busy and records a
        /// missed call; otherwise the call is registered and ringing screens are shown. Both paths
        /// end by writing a summary entry. The early returns for a busy agent or a duplicate caller
        /// skip that summary.
        /// </summary>
        private void progress_IncomingCall(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_IncomingCall...");
            try
            {
                Status status = o as Status;
                if (status == null) return;

                // Asking before the busy check lets the user close the meeting window in time for
                // the call to be taken. The check below reads the flags again afterwards.
                if(CylanexConfig.isInMeetingKey())
                {
                    string strPageTitle = TryFindResource("Meeting_CloseAndAnswerCall") as string;
                    MessageBoxResult result = MessageBoxUI.Show(strPageTitle, MessageBoxCaption.Notify, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        if (CylanexConfig.mMeetingCallScreen != null)
                        {
                            CylanexConfig.closeMeetingCallScreen();
                        }
                    }
                }

                if (CylanexConfig.isInConferenceCall() || CylanexConfig.isInMeetingKey())
                {
                    // The busy reply is queued for the SIP thread rather than sent directly.
                    PJSIPMsg pjsipObj = new PJSIPMsg(status.id, (int)CallControlCmdType.CONTROL_CMD_TYPE_BUSY);
                    PriorityQueue.push(pjsipObj);

                    MessageBean messageBean = new MessageBean();
                    messageBean.message_state = EvsaNia.SqliteHelpers.SQLiteHelperUtils.MessageTable.STATE_RECEIVED;
                    messageBean.message_type = MessageType.MSG_VOICE_CALL_MISSED;
                    messageBean.opposite_user_id = status.str;
                    messageBean.opposite_user_name = "";
                    messageBean.opposite_head_image = "";
                    messageBean.attach_name = "";
                    messageBean.message_content = FindResource("missed_call") as string;
                    // ToFileTime gives 100-nanosecond ticks since 1601 (UTC), the unit the message
                    // table's create_time uses here.
                    messageBean.create_time = DateTime.Now.ToFileTime();
                    messageBean.has_read = 0;
                    messageBean.has_video = status.hasvideo ? 1 : 0;

                    MessageDAO.addMessageItem(mUserId, messageBean);
                }
                else
                {
                    UserInfo userInfo = UserDAO.getUserInfoByUserId(mUserId);
                    // A contact-centre agent who already has a call gets any further incoming call
                    // ended at once.
                    if (CylanexConfig.hasCall() && userInfo.is_cc_agent == 1)
                    {
                        PJSIPMsg pjsipObj = new PJSIPMsg(status.id, (int)CallControlCmdType.CONTROL_CMD_TYPE_CALL_END);
                        PriorityQueue.push(pjsipObj);
                        return;
                    }
                    // A second call from a peer that already has an active call entry is ignored,
                    // without a missed-call record or summary.
                    if (CylanexConfig.hasSameCallInfo(status.str)) return;

                    #region --------------Add Call Info-------------
                    // Registers the call in the shared list before any screen is shown, so later
                    // state updates for this call id can find it.
                    MultiCallInfo info = new MultiCallInfo();
                    info.call_id = status.id;
                    info.opposite_user_id = status.str;
                    info.isIncoming = true;
                    info.has_video = status.hasvideo;
                    info.is_alarm = status.isAlarmCall;
                    info.head_image = "";
                    info.display_name = "";
                    CylanexConfig.addNewCallInfo(info);
                    #endregion


                    IncomingScreen incomingScreen = new IncomingScreen(status.id, status.hasvideo, status.str, true, status.isAlarmCall);
                    incomingScreen.Show();
                    // Bomb_Screen only queues its work, so the incoming screen appears first.
                    Bomb_Screen(status.str);
                    if (userInfo.is_crm_project_member == 1) getContactAndTickets(status.str);
                    if(!string.IsNullOrEmpty(status.queue_name))
                    {
                        getQueueInfo(status.queue_name);
                    }
                    // Registering the screen lets progress_UpdateCallState find it by call id when
                    // the call connects or ends.
                    CylanexConfig.AddNewIncomingCall(incomingScreen);
                }


                // A known contact supplies the name and picture. An unknown caller is shown by its
                // raw id.
                CompanyUser companyUser = ContactsDAO.getCompanyUserByUserId(mUserId, status.str);
                #region ------------Add New Whatsup Message-------------
                WhatsupBean bean = new WhatsupBean();
                if (companyUser != null)
                {
                    bean.opposite_head_image = companyUser != null ? companyUser.head_image : "";
                    bean.opposite_user_name = companyUser != null ? companyUser.display_name : status.str;
                }
                else
                {
                    bean.opposite_head_image = "";
                    bean.opposite_user_name = status.str;
                }
                bean.opposite_user_id = status.str;
                bean.summary_type = EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE;
                // last_content holds a marker string rather than display text, and only
                // distinguishes video calls from voice calls.
                bean.last_content = status.hasvideo ? "cylanex_video_call" : "cylanex_voice_call";
                bean.update_time = MessageUtils.getNetDatetime();
                MessageDAO.addWhatsupBean(mUserId, bean);
                #endregion
                updateWhatsUp();
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_IncomingCall failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Opens a pop-up page for the caller when the user has a configured URL and
        /// CylanexHttpListenerUtils.IsWebGetquestOpen is false. The work is queued on the
        /// dispatcher, so the 500 ms sleep runs on the UI thread and blocks it for that time. An
        /// empty URL ends it quietly.
        /// </summary>
        private void Bomb_Screen(object oppositeUserid)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_IncomingCall BombScreen...");
            this.Dispatcher.BeginInvoke(
                  new Action(() =>
                  {
                      Thread.Sleep(500);
                      if (CylanexHttpListenerUtils.IsWebGetquestOpen == false)
                      {
                          string url = UserDAO.getBombScreenUrlByUserId(mUserId);
                          if (string.IsNullOrEmpty(url))
                          {
                              return;
                          }
                          BombScreen bs = new BombScreen(url, oppositeUserid.ToString());
                          bs.Show();
                      }

                  }));
        }


        /// <summary>
        /// Starts ticket creation for a caller on a thread-pool thread through the delegate's
        /// BeginInvoke. When it completes, the callback queues a Background-priority dispatcher job
        /// that clears CallConstants.INCOMMING_CONTACT, so the same contact is not ticketed again
        /// on the next disconnect. The result of the call is never read.
        /// </summary>
        private void createTickts(hscontact contact)
        {
            CommonContentDAO.clearCommonContent(mUserId);
            CylanexConstants.showLog("[CYLANEX]HomeScreen:CreateTicketsHandler...");
            CreateTicketsHandler CreateTicketsCall = new CreateTicketsHandler(CallAPI.createTickets);
            Action<IAsyncResult> resultFunction =
                   new Action<IAsyncResult>((asyncresult) =>
                   {
                       CallConstants.INCOMMING_CONTACT = null;               
                   });
            AsyncCallback afterCall = asyncresult =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction,
                asyncresult);
            };
            UserInfo info = UserDAO.getUserInfoByUserId(mUserId);
            // The description passed along has the form "Call <contact phone> to <user id>".
            CreateTicketsCall.BeginInvoke(mUserId, contact, "Call " + contact.phone + " to " + mUserId, afterCall, null);
        }

        /// <summary>
        /// Posts a call record without blocking the UI. The completion runs on the dispatcher and
        /// drives the power dialer: it advances PowerDialerScreen.autoCallCount and dials the next
        /// stored task, or ends auto-call mode when none remain. For three tasks, after the first
        /// call the count becomes 1 &lt; 3 and task 1 is dialled; after the third it becomes 3 and
        /// auto-calling stops.
        /// </summary>
        private void postCdr(CallRecordInfo cdr)
        {
            CommonContentDAO.clearCommonContent(mUserId);
            CylanexConstants.showLog("[CYLANEX]HomeScreen:postCdr...");
            PostCdrHandler PostCdrCall = new PostCdrHandler(CallAPI.postCdr);
            Action<IAsyncResult> resultFunction =
                   new Action<IAsyncResult>((asyncresult) =>
                   {
                       // The task list is read again at completion time, so tasks added or removed
                       // meanwhile change which number is dialled next.
                       List<callTask> taskList = CallTaskDao.getCallTaskList(CylanexConfig.getCurrentUserId());
                       if (++PowerDialerScreen.autoCallCount < taskList.Count)
                       {
                          
                           // The start time is saved before dialling; progress_UpdateCallState
                           // subtracts it when this call ends to get the duration.
                           PowerDialerCallInfo info = new PowerDialerCallInfo();
                           info.opposite_user_id = taskList[PowerDialerScreen.autoCallCount].phone_number;
                           info.start_time = DateTime.Now.ToFileTime();
                           CylanexConfig.savePowerDialerCall(info);

                           CallAPI.makeCall(taskList[PowerDialerScreen.autoCallCount].phone_number, taskList[PowerDialerScreen.autoCallCount].already_call_times);
                       }
                       else
                       {
                           // Leaving auto mode also clears the recording path and sets the play id
                           // to -1, so a later confirmed call does not stream the recording.
                           CallConstants.IS_AUTO_CALL = false;
                           CallConstants.CALL_RECORD_FILE_PATH = string.Empty;
                           CallConstants.CALL_RECORD_PLAY_ID = -1;
                       }
                   });
            AsyncCallback afterCall = asyncresult =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, resultFunction,
                asyncresult);
            };
            UserInfo info2 = UserDAO.getUserInfoByUserId(mUserId);
            PostCdrCall.BeginInvoke(mUserId, cdr, afterCall, null);
        }

        /// <summary>
        /// Routes a SIP call-state change such as "confirmed" or "disconnected". Meeting state
        /// takes precedence over everything else. A matching conference call goes to its window
        /// only. Otherwise the code updates this user's agent status, drives auto-call records and
        /// tickets, and then notifies a monitor call or else the incoming and multi-call screens.
        /// The order matters because each earlier branch can return before the later screens see
        /// the change.
        /// </summary>
        private void progress_UpdateCallState(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_UpdateCallState...");
            try
            {
                Status status = (Status)o;

                if (CylanexConfig.isInMeetingKey())
                {
                    MeetingCallScreen meetingCallScreen = CylanexConfig.getMeetingCallScreen();
                    if (meetingCallScreen == null) return;
                    meetingCallScreen.updateMeetingCallState(status.id, status.str, status.sip_call_id);
                    return;
                }

                if (CylanexConfig.isInConferenceCall())
                {
                    ConferenceGroupScreen inCallConferenceWindow = CylanexConfig.getInCallConferenceWindow();
                    // Only the conference's own call id goes to the conference window. Another
                    // call ending during a conference clears the stored group UUID and carries on
                    // through the normal path.
                    if (inCallConferenceWindow != null && inCallConferenceWindow.getConferenceCallId() == status.id)
                    {
                        inCallConferenceWindow.updateConferenceCallState(status.str);
                        return;
                    }else if(status.str.Equals("disconnected")) {
                        CylanexConfig.initInConferenceCallGroupUUID();
                    }
                }
                if (status.str.Equals("confirmed"))
                {
					// In auto-call mode with a recording configured, the recording is streamed
					// into the call once it connects. The returned play id is kept in
					// CallConstants.CALL_RECORD_PLAY_ID.
					if(CallConstants.IS_AUTO_CALL && !string.IsNullOrEmpty(CallConstants.CALL_RECORD_FILE_PATH)){
                        if(!string.IsNullOrEmpty(CallConstants.CALL_RECORD_FILE_PATH)){
                            int callRecordPlayId = PJSIPFunc.streamfile1(status.id,CallConstants.CALL_RECORD_FILE_PATH);
                            CallConstants.CALL_RECORD_PLAY_ID = callRecordPlayId;
                        }
                    }
                    // Connecting marks the user's own contact entry busy. Disconnecting restores
                    // it from agentStatues, and both refresh the contact list.
                    ContactsDAO.updateAgentStatus(mUserId, mUserId, EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable.AGENT_BUSY);
                    fillContactList();
                }

                if (status.str.Equals("disconnected"))
                {
                    ContactsDAO.updateAgentStatus(mUserId, mUserId, agentStatues);
                    fillContactList();
                    if (CallConstants.IS_AUTO_CALL)
                    {
                        PowerDialerCallInfo callInfo = CylanexConfig.getCurrPowerDialerCall();
                        // Builds the outbound record from the power-dialer entry saved when the
                        // call was placed.
                        CallRecordInfo cdr = new CallRecordInfo();
                        cdr.call_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        cdr.called_name = callInfo.opposite_user_id;
                        cdr.called_number = callInfo.opposite_user_id;
                        cdr.caller_number = mUserId;
                        cdr.call_status = 1;
                        cdr.note = "";
                        cdr.cdr_tag = "";
                        // Both times are FileTime ticks of 100 ns, so dividing by 10,000,000 gives
                        // whole seconds. A 45-second call differs by 450,000,000 ticks and records
                        // 45.
                        cdr.duration = (DateTime.Now.ToFileTime() - callInfo.start_time) / 10000000;
                        cdr.direction = "outbound";
                        // postCdr's completion places the next auto call, so each disconnect in
                        // auto mode advances the queue by one.
                        postCdr(cdr);
                    }

                    if (CallConstants.INCOMMING_CONTACT != null)
                    {
                        // Set while an incoming caller's contact is known; createTickts clears it
                        // once the ticket request finishes.
                        createTickts(CallConstants.INCOMMING_CONTACT);
                    }
                }

                List<CallInfo> monitorCallList = CylanexConfig.getAllMonitorCallInfoList();
                if (monitorCallList != null && monitorCallList.Count > 0)
                {
                    // A monitor call consumes the update. It is removed from the list on
                    // disconnect, and the return keeps it away from the incoming and multi-call
                    // screens.
                    foreach (CallInfo info in monitorCallList)
                    {
                        if (info == null) continue;
                        if (info.call_id == status.id)
                        {
                            if (status.str.Equals("disconnected"))
                            {
                                CylanexConfig.removeMonitorCall(status.id);
                            }
                            return;
                        }
                    }
                }
                // The incoming and multi-call screens both get the update, since a call may appear
                // in either or in both.
                IncomingScreen incomingScreen = CylanexConfig.getIncomingScreenByCallId(status.id);
                if (incomingScreen != null)
                {
                    incomingScreen.updateCallState(status.id, status.str);
                }

                MultiCallScreen multiCallScreen = CylanexConfig.getMultiCallScreen();
                if (multiCallScreen != null)
                {
                    multiCallScreen.updateCallState(status.id, status.str, status.sip_call_id);
                }
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_UpdateCallState failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Registers an outgoing call and makes sure the multi-call window is showing. A second
        /// call to the same peer is ignored.
        /// </summary>
        private void progress_MakeCall(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_MakeCall...");
            try
            {
                Status status = (Status)o;
                if (CylanexConfig.hasSameCallInfo(status.str)) return;

                #region --------------Add Call Info---------------
                MultiCallInfo info = new MultiCallInfo();
                info.call_id = status.id;
                info.opposite_user_id = status.str;
                info.isIncoming = false;
                info.has_video = status.hasvideo;
                info.is_remote_monitor = status.isRemoteMonitor;
                info.is_alarm = status.isAlarmCall;
                info.display_name = status.str;
                info.head_image = "";
                CylanexConfig.addNewCallInfo(info);
                #endregion-------------------------------------

                #region ---------------Update Call Info-------------
                // With more than one call active, the new entry gets the contact's name and
                // picture, or the raw id if unknown, and the existing multi-call view is rebuilt
                // around the new call id.
                if (CylanexConfig.getCallInfoCount() > 1)
                {
                    CompanyUser companyUser = ContactsDAO.getCompanyUserByUserId(mUserId, status.str);
                    if (companyUser != null)
                    {
                        CylanexConfig.updateMultiCallInfoByCallId1(status.id, companyUser.head_image, companyUser.display_name);
                    }
                    else
                    {
                        CylanexConfig.updateMultiCallInfoByCallId1(status.id, "", status.str);
                    }
                    MultiCallScreen multiCallScreen = CylanexConfig.getMultiCallScreen();
                    if (multiCallScreen != null) multiCallScreen.resetMultiCallView(status.id);
                }
                #endregion-------------------------------------

                // The window is created only for the first call. Later calls reuse it through the
                // refresh above.
                if (CylanexConfig.mMultiCallScreen == null)
                {
                    CylanexConfig.mMultiCallScreen = new MultiCallScreen(status.id, status.str, false, status.hasvideo, status.isAlarmCall);
                    CylanexConfig.mMultiCallScreen.Show();
                }
                DialpadLayout.NoticeStackPanel.Visibility = Visibility.Hidden;

            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_MakeCall failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Writes the same call summary entry that an incoming call produces, naming the peer from
        /// contacts when known, and refreshes the summary list.
        /// </summary>
        private void progress_UpdateCallMessage(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_UpdateCallMessage...");
            try
            {
                Status status = (Status)o;
                CompanyUser companyUser = ContactsDAO.getCompanyUserByUserId(mUserId, status.str);

                #region ------------Add New Whatsup Message-------------
                WhatsupBean bean = new WhatsupBean();
                if (companyUser != null)
                {
                    bean.opposite_head_image = companyUser != null ? companyUser.head_image : "";
                    bean.opposite_user_name = companyUser != null ? companyUser.display_name : status.str;
                }
                else
                {
                    bean.opposite_head_image = "";
                    bean.opposite_user_name = status.str;
                }
                bean.opposite_user_id = status.str;
                bean.summary_type = EvsaNia.SqliteHelpers.SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE;
                bean.last_content = status.hasvideo ? "cylanex_video_call" : "cylanex_voice_call";
                bean.update_time = MessageUtils.getNetDatetime();
                MessageDAO.addWhatsupBean(mUserId, bean);
                #endregion
                updateWhatsUp();
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_UpdateCallMessage failed, ex : " + e.Message.ToString());
            }
        }
        /// <summary>
        /// Stores a ready-made summary bean and refreshes the list. A non-WhatsupBean argument
        /// becomes null, and the failure is only logged.
        /// </summary>
        private void progress_UpdateWhatsUp(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_UpdateWhatsUp...");
            try
            {
                WhatsupBean bean = o as WhatsupBean;
                MessageDAO.addWhatsupBean(mUserId, bean);
                updateWhatsUp();
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_UpdateWhatsUp failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Shows an invitation for a conference group, except when the conference is already stored
        /// locally and this user is its host. That case returns without refreshing the summary
        /// list.
        /// </summary>
        private void progress_ConferenceInvite(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_ConferenceInvite...");
            try
            {
                string groupUUID = o as string;
                LogUtils.info(TAG, "progress_ConferenceInvite groupUUID = " + groupUUID);
                if (ConferenceDAO.isConferenceExist(mUserId, groupUUID))
                {
                    ConferenceBean conference = ConferenceDAO.getConferenceByGroupUUID(mUserId, groupUUID);
                    if (conference.host_user_id.Equals(mUserId))
                    {
                        return;
                    }
                }
                ConferenceInviteScreen screen = new ConferenceInviteScreen(mUserId, groupUUID);
                screen.Show();
                updateWhatsUp();
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_ConferenceInvite failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Stops the current SIP worker and starts a fresh one. PJSIP_RUNNING is cleared first, and
        /// CancelAsync only requests cancellation, so the old DoWork loop has to notice one of
        /// these and exit. The reference is dropped so that initPJSIP creates a new worker.
        /// </summary>
        private void progress_ReinitPJSIP()
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_ReinitPJSIP...");
            PJSIP_RUNNING = false;
            if (mPJSIPBackgroundWorker != null)
            {
                if (mPJSIPBackgroundWorker.IsBusy)
                {
                    mPJSIPBackgroundWorker.CancelAsync();
                }
                mPJSIPBackgroundWorker = null;
            }
            initPJSIP();
        }

        /// <summary>
        /// Stores the conference group UUID, which makes progress_UpdateCallState route this call's
        /// states to the conference window. It then gives that window the SIP call id and starts
        /// its connecting view.
        /// </summary>
        private void progress_MakeConfCall(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_MakeConfCall...");
            try
            {
                Status status = (Status)o;
                CylanexConfig.setInConferenceCallGroupUUID(status.str);

                ConferenceGroupScreen inCallConferenceWindow = CylanexConfig.getInCallConferenceWindow();
                if (inCallConferenceWindow != null)
                {
                    inCallConferenceWindow.setConferenceCallId(status.id);
                    inCallConferenceWindow.startConnectingConference();
                }
            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_MakeConfCall failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Tells every open group-chat window for the given UUID that a new message arrived, then
        /// refreshes the summary list and unread count.
        /// </summary>
        private void progress_UPDATE_CONF_GROUP(object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_update_conf_group...");
            try
            {
                string strGroupUUID = o as string;
                if (CylanexConfig.getConferenceGroupWindowList() != null && CylanexConfig.getConferenceGroupWindowList().Count > 0)
                {
                    for (int i = 0; i < CylanexConfig.getConferenceGroupWindowList().Count; i++)
                    {
                        if (CylanexConfig.getConferenceGroupWindowList()[i].getGroupUUID().Equals(strGroupUUID))
                        {
                            CylanexConfig.getConferenceGroupWindowList()[i].receiveNewGroupChat();
                        }
                    }
                }
                updateWhatsUp();
                updateUnreadMessageView();

            }
            catch (Exception e)
            {
                LogUtils.error(TAG, "progress_MakeConfCall failed, ex : " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Shows the disconnected banner with the view disabled, stops camera preview if it is
        /// running, and hangs up every kind of call, because none can continue without the network.
        /// </summary>
        private void progress_NetworkError()
        {
            NetworkStateView.IsEnabled = false;
            NetworkStateView.Visibility = Visibility.Visible;
            NetworkStateTextBlock.Text = TryFindResource("network_disconnected") as string;
            if (CylanexConfig.getIsMonitorCams())
            {
                PJSIPFunc.stopOnvifPreview();
                CylanexConfig.setIsMonitorCams(false);
            }
            CylanexConfig.hangupAllTypeCall();
        }

        /// <summary>
        /// Undoes the banner from progress_NetworkError. Calls that were hung up there are not
        /// restored.
        /// </summary>
        private void progress_Relogin()
        {
            NetworkStateView.IsEnabled = true;
            NetworkStateView.Visibility = Visibility.Collapsed;
        }

        private void mPJSIPBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DoWork();
        }

        /// <summary>
        /// Waits for the STUN/TURN details to be filled in, polling every 500 ms up to
        /// HomeScreen.PROGRESS_MAKE_CONF_CALL retries. It then passes them to the SIP layer, or
        /// returns without configuring anything if they never arrive.
        /// </summary>
        private void SetStunTurn()
        {
            int retryCount = 0;
            while (true)
            {
                if (mStunTurnInfo != null) break;
                if (retryCount++ > HomeScreen.PROGRESS_MAKE_CONF_CALL) break;
                Thread.Sleep(500);
            }
            if (mStunTurnInfo == null)
            {
                return;
            }
            // stun_server_address is comma separated. Up to four entries are taken, and missing
            // ones are passed as empty strings, so "a,b" gives "a", "b", "", "". The count passed
            // is the server-supplied stun_server_count, not the number of entries.
            if (!string.IsNullOrEmpty(mStunTurnInfo.stun_server_count) && int.Parse(mStunTurnInfo.stun_server_count) > 0)
            {
                string[] tmpServeArray = mStunTurnInfo.stun_server_address.Split(',');
                string stunServerAddress = tmpServeArray.Length >= 1 ? tmpServeArray[0] : "";
                string stunServerAddress2 = tmpServeArray.Length >= 2 ? tmpServeArray[1] : "";
                string stunServerAddress3 = tmpServeArray.Length >= 3 ? tmpServeArray[2] : "";
                string stunServerAddress4 = tmpServeArray.Length >= 4 ? tmpServeArray[3] : "";
                PJSIPFunc.setStunSvr(int.Parse(mStunTurnInfo.stun_server_count), stunServerAddress,
                                      stunServerAddress2, stunServerAddress3, stunServerAddress4, 1);
            }
            // TCP maps to 6, UDP to 17 and TLS to 255. A null or unknown type keeps the default of
            // 6.
            int turnConType = 6; //TCP
            if (mStunTurnInfo.turn_svrs_conn_type != null)
            {
                if (mStunTurnInfo.turn_svrs_conn_type.Equals("TCP"))
                {
                    turnConType = 6;
                }
                else if (mStunTurnInfo.turn_svrs_conn_type.Equals("UDP"))
                {
                    turnConType = 17;
                }
                else if (mStunTurnInfo.turn_svrs_conn_type.Equals("TLS"))
                {
                    turnConType = 255;
                }
            }

            // An empty flag means TURN is disabled. A non-numeric value makes int.Parse throw out
            // of this method.
            int enabled = string.IsNullOrEmpty(mStunTurnInfo.turn_svrs_enabled) ? 0 : int.Parse(mStunTurnInfo.turn_svrs_enabled);

            PJSIPFunc.setTurnSvr(enabled, mStunTurnInfo.turn_svrs_turn_server, mStunTurnInfo.turn_svrs_realm,
                                  mStunTurnInfo.turn_svrs_username, mStunTurnInfo.turn_svrs_password, mStunTurnInfo.turn_svrs_nouce, turnConType);
        }
    }
}
