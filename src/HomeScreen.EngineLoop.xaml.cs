/*
 * The engine loop of the home screen. DoWork sets the native engine up for the current account,
 * then carries out the PJSIPMsg requests queued in PriorityQueue and turns the engine's
 * notifications into the progress reports that mPJSIPBackgroundWorker_ProgressChanged handles.
 * A notification passed to SipStackCallback is a JSON object whose "callback" names one of
 * the PJSIPFunc.CALLBACK_ events, with the fields that event carries: call_id, number, has_video,
 * conf_number, queue_name, is_alarm (incoming call); call_id, state, sip_call_id (call state);
 * from, content (message); acc_id, code (register status); call_id, value1, value2 (remote control).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using EvsaNia.Call;
using EvsaNia.Conference;
using EvsaNia.Contacts;
using EvsaNia.Meeting;
using EvsaNia.Messages;
using EvsaNia.PJSIP;
using EvsaNia.Settings;
using EvsaNia.SqliteHelpers;
using EvsaNia.user;
using EvsaNia.Utils;
using Newtonsoft.Json.Linq;

namespace EvsaNia
{
    public partial class HomeScreen
    {
        private static readonly AutoResetEvent mSipNotifyEvent = new AutoResetEvent(false);
        private static readonly ConcurrentQueue<string> mSipNotifyQueue = new ConcurrentQueue<string>();
        private bool mRestartPJSIP = false;
        private bool mSipRegistered = true;
        private string mSipNumber;
        private string mSipRealm;

        private void DoWork()
        {
            BackgroundWorker worker = mPJSIPBackgroundWorker;
            LogUtils.info(TAG, "DoWork start");
            if (worker == null) return;
            mSipRegistered = true;
            if (!setupPJSIP())
            {
                worker.ReportProgress(PROGRESS_NETWORK_ERROR);
                return;
            }
            if (mSipStackCallback == null) mSipStackCallback = new SipStackCallback(onSipStackNotify);
            PJSIPFunc.set_notify_callback(mSipStackCallback);

            while (PJSIP_RUNNING && !worker.CancellationPending)
            {
                string notify;
                while (mSipNotifyQueue.TryDequeue(out notify))
                {
                    handleSipNotify(worker, notify);
                }
                PJSIPMsg msg = PriorityQueue.pop();
                if (msg == null)
                {
                    mSipNotifyEvent.WaitOne(100);
                }
                else if (!runPJSIPMsg(worker, msg))
                {
                    break;
                }
            }
            PJSIPFunc.teardownuac();
            LogUtils.info(TAG, "DoWork end");
        }

        private void mPJSIPBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) LogUtils.error(TAG, "PJSIP loop failed, ex : " + e.Error.Message);
            // A loop that was cancelled and replaced leaves the newer one alone.
            if (sender != mPJSIPBackgroundWorker) return;
            if (mRestartPJSIP)
            {
                mRestartPJSIP = false;
                progress_ReinitPJSIP();
                return;
            }
            PJSIP_RUNNING = false;
            mPJSIPBackgroundWorker = null;
        }

        // Runs on an engine thread; the loop reports the notification from the worker thread.
        private static void onSipStackNotify(string notify)
        {
            if (string.IsNullOrEmpty(notify)) return;
            mSipNotifyQueue.Enqueue(notify);
            mSipNotifyEvent.Set();
        }

        private bool setupPJSIP()
        {
            try
            {
                ProvisionInfo provision = UserDAO.getProvisionInfo(UserDAO.CUSTOM_SIP_USER_ID);
                bool custom = provision.is_use_custom_sip == 1 && !string.IsNullOrEmpty(provision.phone);
                if (!custom) provision = UserDAO.getProvisionInfo(mUserId);
                if (string.IsNullOrEmpty(provision.phone))
                {
                    LogUtils.error(TAG, "setupPJSIP: no provision for " + mUserId);
                    return false;
                }
                CallSettingBean setting = CallSettingsDAO.getCallSettingBean(mUserId) ?? CallSettingsDAO.getDefaultSetting();
                string transport = provision.sip_proxies_transport0;
                if (!custom) CallUtils.matchTransportByindex(setting.transport, ref transport);
                string instanceId = PCIdentifier.getPCIdentifier();

                PJSIPFunc.setuaversion(CylanexConstants.PJSIP_VERSION);
                PJSIPFunc.resetcodec();
                foreach (EvsaNia.User.SipCodec codec in UserDAO.getSipCodecList(mUserId))
                {
                    int priority;
                    if (int.TryParse(codec.priority, out priority)) PJSIPFunc.setcodec(codec.codec, priority);
                }
                string audioCodec = null;
                CallUtils.matchaudiocodeByindex(setting.audio_encoding, ref audioCodec);
                if (audioCodec != null) PJSIPFunc.setcodec(audioCodec, 250);
                SetStunTurn();

                mSipNumber = provision.phone;
                mSipRealm = provision.sip_realm;
                int ret = PJSIPFunc.setupuac(0, provision.phone, provision.sip_passwd, provision.sip_realm, provision.sip_proxies_host0,
                    string.IsNullOrEmpty(provision.sip_proxies_host0) ? 0 : 1, provision.sip_authid, transport, provision.sip_proxies_port0, instanceId);
                LogUtils.info(TAG, "setupuac " + provision.phone + "@" + provision.sip_realm + " " + transport + ", ret = " + ret);
                if (ret != 0) return false;

                // Secondary accounts are engine accounts 1..n, so the account combo's index is acc_id + 1.
                PJSIPFunc.clear_snd_acc_info();
                List<SecondaryAccBean> accounts = UserDAO.getUserSecondaryAccList(mUserId);
                if (accounts != null)
                {
                    for (int i = 0; i < accounts.Count; i++)
                    {
                        SecondaryAccBean acc = accounts[i];
                        PJSIPFunc.set_second_acc_info(i + 1, acc.phone, acc.sip_passwd, acc.sip_realm, acc.host,
                            string.IsNullOrEmpty(acc.host) ? 0 : 1, acc.sip_authid, acc.transport, acc.port, instanceId, 0);
                    }
                    PJSIPFunc.add_secondary_acc();
                }

                int width = 640, height = 480, frameRate = 15;
                CallUtils.matchResolutionByindex(setting.video_resolution, ref width, ref height);
                CallUtils.matchframerateByindex(setting.video_fps, ref frameRate);
                PJSIPFunc.videoSetAllSettings(setting.camera_index, width, height, frameRate, 0, setting.p2p);
                PJSIPFunc.set_hard_encode_enable(setting.video_hard_encode);
                PJSIPFunc.set_default_speaker_by_index(setting.speaker_index);
                PJSIPFunc.set_default_mic_by_index(setting.microphone_index);
                PJSIPFunc.adjustmiclevel(setting.mic_level, 0);
                PJSIPFunc.adjustspeakerlevel(setting.speaker_level, 0);
                PJSIPFunc.set_aud_support_p2p(setting.audio_p2p);
                PJSIPFunc.set_use_for_ipphone(setting.use_ip_phone);
                return true;
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "setupPJSIP failed, ex : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Carries out one queued request; false ends the loop (teardown or restart).
        /// </summary>
        private bool runPJSIPMsg(BackgroundWorker worker, PJSIPMsg msg)
        {
            LogUtils.info(TAG, "runPJSIPMsg " + msg.toString());
            try
            {
                switch (msg.type)
                {
                    case PJSIPMsg.TYPE_TEARDOWN:
                        return false;
                    case PJSIPMsg.TYPE_RESTART_PJSIP:
                        mRestartPJSIP = true;
                        return false;
                    case PJSIPMsg.TYPE_SEND_MSG:
                    case PJSIPMsg.TYPE_REMOTE_SEND_MSG:
                        PJSIPFunc.sendmessage(msg.dest_url, mSipNumber, msg.mime_type, msg.msg_content);
                        break;
                    case PJSIPMsg.TYPE_CONTROL_CALL:
                        controlCall(msg);
                        break;
                    case PJSIPMsg.TYPE_UPDATE_MESSAGE:
                        worker.ReportProgress(PROGRESS_UPDATE_CALL_MESSAGE, new Status(msg.call_id, msg.user_id, msg.has_video));
                        break;
                    case PJSIPMsg.TYPE_UPDATE_CURRENT_MESSAGE:
                        worker.ReportProgress(PROGRESS_UPDATE_CURRENT_MESSAGE, new Status(msg.user_id, msg.msg_id, msg.msg_type));
                        break;
                    case PJSIPMsg.TYPE_UPDATE_MEETING_MESSAGE:
                        worker.ReportProgress(PROGRESS_UPDATE_MEETING_CALL);
                        break;
                    case PJSIPMsg.TYPE_JOIN_CONF:
                        int confCallId = placeCall(msg);
                        if (confCallId >= 0) worker.ReportProgress(PROGRESS_MAKE_CONF_CALL, new Status(confCallId, msg.group_uuid, msg.has_video));
                        break;
                    case PJSIPMsg.TYPE_JOIN_MEETING:
                        PJSIPFunc.set_meeting_username(Encoding.UTF8.GetBytes((msg.display_name ?? "") + "\0"));
                        PJSIPFunc.set_audio_only_meeting(msg.has_video ? 0 : 1);
                        int meetingCallId = placeCall(msg);
                        if (meetingCallId >= 0)
                        {
                            worker.ReportProgress(PROGRESS_MAKE_MEETING_CALL, new Status(meetingCallId, msg.call_number, msg.has_video, msg.user_id,
                                msg.domain, msg.conf_number, false, msg.temporary, msg.display_name, msg.group_uuid));
                        }
                        break;
                    case PJSIPMsg.TYPE_MAKE_MONITOR_CALL:
                        // Listening calls get no call window; progress_UpdateCallState drops them when they end.
                        int monitorCallId = placeCall(msg);
                        if (monitorCallId < 0) break;
                        CallInfo info = new CallInfo();
                        info.call_id = monitorCallId;
                        info.opposite_user_id = msg.call_number;
                        info.is_video = msg.has_video;
                        info.start_time = DateTime.Now.ToFileTime();
                        CylanexConfig.addNewMonitorCall(info);
                        break;
                    case PJSIPMsg.TYPE_MAKE_CALL:
                    case PJSIPMsg.TYPE_MAKE_INSERT_CALL:
                    case PJSIPMsg.TYPE_MAKE_DESKTOP_SHARE_CALL:
                    case PJSIPMsg.TYPE_MAKE_REMOTE_MONITOR_CALL:
                    case PJSIPMsg.TYPE_EAR_CALL:
                    case PJSIPMsg.TYPE_MAKE_ALARM_CALL:
                        int callId = placeCall(msg);
                        if (callId < 0) break;
                        Status status = new Status(callId, msg.call_number, msg.has_video, msg.isalarm_call);
                        status.isRemoteMonitor = msg.type == PJSIPMsg.TYPE_MAKE_REMOTE_MONITOR_CALL;
                        status.isDesktopShare = msg.type == PJSIPMsg.TYPE_MAKE_DESKTOP_SHARE_CALL;
                        status.appInfo = msg.app_info;
                        worker.ReportProgress(PROGRESS_MAKE_CALL, status);
                        worker.ReportProgress(PROGRESS_UPDATE_CALL_MESSAGE, status);
                        break;
                    case PJSIPMsg.TYPE_STOP_ONVIF_PREVIEW:
                        PJSIPFunc.stopOnvifPreview();
                        break;
                    case PJSIPMsg.TYPE_START_ONVIF_PREVIEW:
                        PJSIPFunc.startOnvifPreview(msg.onvif_preview_url);
                        break;
                    case PJSIPMsg.TYPE_SET_HARD_ENCODE:
                        PJSIPFunc.set_hard_encode_enable(msg.encode_type);
                        break;
                    case PJSIPMsg.TYPE_SEND_SWITCH_UPSTREAM_REQUEST:
                        PJSIPFunc.send_switch_upstream_request(msg.call_id, msg.user_id);
                        break;
                    case PJSIPMsg.TYPE_SET_VIDEO_RESOLUTION:
                        PJSIPFunc.videoSetResolution(msg.resolution_width, msg.resolution_height);
                        break;
                    case PJSIPMsg.TYPE_SEND_CALL_ACTION_COMMAND:
                        PJSIPFunc.vid_send_call_action_command(msg.call_id, msg.action, msg.action_param, msg.target);
                        break;
                    case PJSIPMsg.TYPE_SET_VIDEO_SETTINGS:
                        PJSIPFunc.videoSetSettings(msg.resolution_width, msg.resolution_height, msg.frame_rate, 0, msg.p2p_support);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "runPJSIPMsg failed, ex : " + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Calls out from the registered account; returns the engine's call id, negative on failure.
        /// </summary>
        private int placeCall(PJSIPMsg msg)
        {
            string domain = string.IsNullOrEmpty(msg.domain) ? mSipRealm : msg.domain;
            int natType = msg.type == PJSIPMsg.TYPE_JOIN_MEETING ? 0 : CallControlAPI.getNatType(msg.call_number);
            int callId = PJSIPFunc.makecall4(msg.call_number, mSipNumber, domain, msg.has_video ? 1 : 0, natType, msg.conf_number ?? "", msg.account_id);
            LogUtils.info(TAG, "makecall4 " + msg.call_number + "@" + domain + ", call id = " + callId);
            return callId;
        }

        private void controlCall(PJSIPMsg msg)
        {
            switch ((CallControlCmdType)msg.control_type)
            {
                case CallControlCmdType.CONTROL_CMD_TYPE_ANSWER:
                    PJSIPFunc.answercall(msg.call_id, msg.response_code == 0 ? 200 : msg.response_code, msg.has_video ? 1 : 0);
                    break;
                case CallControlCmdType.CONTROL_CMD_TYPE_BUSY:
                    PJSIPFunc.answercall(msg.call_id, 486, 0);
                    break;
                case CallControlCmdType.CONTROL_CMD_TYPE_CALL_END:
                    PJSIPFunc.hangcall(msg.call_id, msg.has_video ? 1 : 0);
                    break;
                case CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO:
                    PJSIPFunc.startSendKeyframe(msg.call_id);
                    break;
                case CallControlCmdType.CONTROL_CMD_TYPE_ONVIF_DEVICES:
                    CylanexConfig.clearOnvifCameraList();
                    int count = PJSIPFunc.getOnvifDeviceCount();
                    for (int i = 0; i < count; i++)
                    {
                        CylanexConfig.addOnvifCamera(new CameraBean(i, Marshal.PtrToStringAnsi(PJSIPFunc.getOnvifDeviceInfo(i))));
                    }
                    break;
            }
        }

        private void handleSipNotify(BackgroundWorker worker, string notify)
        {
            LogUtils.info(TAG, "handleSipNotify " + notify);
            try
            {
                JObject jo = JObject.Parse(notify);
                string callback = (string)jo["callback"];
                int callId = (int?)jo["call_id"] ?? -1;
                if (callback == PJSIPFunc.CALLBACK_ONINCOMINGCALL)
                {
                    string number = (string)jo["number"];
                    bool hasVideo = (int?)jo["has_video"] == 1;
                    if (CylanexConfig.isInMeetingKey() && !string.IsNullOrEmpty((string)jo["conf_number"]))
                        worker.ReportProgress(PROGRESS_INCOMING_MEETING_CALL, new Status(callId, number, hasVideo));
                    else
                        worker.ReportProgress(PROGRESS_INCOMING_CALL, new Status(callId, number, hasVideo, (int?)jo["is_alarm"] == 1, (string)jo["queue_name"]));
                }
                else if (callback == PJSIPFunc.CALLBACK_ONCALLSTATE)
                {
                    worker.ReportProgress(PROGRESS_UPDATE_CALL_STATE, new Status(callId, (string)jo["state"], (string)jo["sip_call_id"]));
                }
                else if (callback == PJSIPFunc.CALLBACK_ONMESSAGE)
                {
                    handleSipMessage(worker, (string)jo["from"], (string)jo["content"]);
                }
                else if (callback == PJSIPFunc.CALLBACK_ONREGISTERSTATUS)
                {
                    int accId = (int?)jo["acc_id"] ?? 0;
                    int code = (int?)jo["code"] ?? 0;
                    // The main account losing or regaining its registration shows or hides the network notice.
                    if (accId == 0 && (code == 200) != mSipRegistered)
                    {
                        mSipRegistered = code == 200;
                        worker.ReportProgress(mSipRegistered ? PROGRESS_RELOGIN : PROGRESS_NETWORK_ERROR);
                    }
                    worker.ReportProgress(PROGRESS_ACC_REGISTER_STATUS, new registerStatus(code, accId));
                }
                else if (callback == PJSIPFunc.CALLBACK_ONREMOTECONTROLREQ || callback == PJSIPFunc.CALLBACK_ONREMOTECONTROLRSP)
                {
                    worker.ReportProgress(PROGRESS_REMOTE_CONTROL, new Status(callback, callId, (int?)jo["value1"] ?? 0, (int?)jo["value2"] ?? 0));
                }
                else if (callback == PJSIPFunc.CALLBACK_ONVIDSTREAMACTIONREQ)
                {
                    PriorityQueue.push(new PJSIPMsg(callId, (int)CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO));
                }
                else if (callback == PJSIPFunc.CALLBACK_ONVIDEORECEIVETIMEOUT)
                {
                    PJSIPFunc.requestSendKeyFrame(callId);
                }
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "handleSipNotify failed, ex : " + ex.Message);
            }
        }

        private void handleSipMessage(BackgroundWorker worker, string from, string content)
        {
            if (string.IsNullOrEmpty(content)) return;
            int type = MessageJSONUtils.readMessageJSON_TYPE(content);
            if (type == MessageType.MSG_TYPE_REMOTE_HANDLE)
            {
                MessageHandleBean handle = MessageJSONUtils.readMessageHandleJSON(content);
                if (handle != null) worker.ReportProgress(PROGRESS_REMOTE_MSG_HANLDE, handle);
            }
            else if (type == MessageType.MSG_TYPE_OTHER_LOGIN)
            {
                MessageJSONBean login = MessageJSONUtils.readMessageLoginJSON(content);
                if (login != null && login.msg_content != MessageType.MSG_OS_PLATFORM + PCIdentifier.getPCIdentifier())
                    worker.ReportProgress(PROGRESS_LOGOUT);
            }
            else if (type == MessageType.MSG_TYPE_MEETING_INVITE)
            {
                MeetingInviteBean invite = new MeetingInviteBean();
                invite.msg_content = MessageJSONUtils.readMessageContentJSON(content);
                invite.opposite_user_id = getSipUser(from);
                worker.ReportProgress(PROGRESS_MEETING_INVITE, invite);
            }
            else if (type == 0)
            {
                if (JObject.Parse(content)["action"] != null)
                    worker.ReportProgress(PROGRESS_RECEIVE_AGENT_MESSAGE, content);
                else
                    receiveChatMessage(worker, MessageJSONUtils.readMessageJSON(content));
            }
        }

        private void receiveChatMessage(BackgroundWorker worker, MessageJSONBean bean)
        {
            if (bean == null) return;
            string userId = CylanexConfig.getCurrentUserId();
            if (MessageType.MSG_TYPE_GROUP.Equals(bean.type))
            {
                if (bean.msg_type == MessageType.MSG_TYPE_CONF_INVITE)
                {
                    ConferenceBean conference = ConferenceJSONUtils.getConferenceBeanByJSON(bean.msg_content);
                    ConferenceDAO.saveConferenceBean(userId, conference);
                    worker.ReportProgress(PROGRESS_CONFERENCE_INVITE, conference.group_uuid);
                }
                else if (bean.msg_type != MessageType.MSG_TYPE_GRAFFITI && bean.msg_type != MessageType.MSG_TYPE_CONF_NOTIFY
                    && !ConferenceDAO.checkConferenceChatBychat_local_id(userId, bean.create_time))
                {
                    ConferenceDAO.saveReceivedConferenceChat(userId, bean);
                    worker.ReportProgress(PROGRESS_UPDATE_CONF_GROUP, bean.to_user_id);
                }
                return;
            }

            if (bean.msg_type != MessageType.MSG_TYPE_TEXT && bean.msg_type != MessageType.MSG_TYPE_IMAGE && bean.msg_type != MessageType.MSG_TYPE_VOICE
                && bean.msg_type != MessageType.MSG_TYPE_FILE && bean.msg_type != MessageType.MSG_TYPE_VIDEO) return;
            // The same message may also come over the push channel; the first copy wins.
            if (mUserId == bean.from_user_id || MessageDAO.getMessagesBymsg_id(userId, bean.local_msg_id)) return;
            worker.ReportProgress(PROGRESS_RECEIVE_USER_MESSAGE, saveReceivedMessage(bean));
        }

        /// <summary>
        /// "Name" &lt;sip:1001@realm&gt; gives 1001.
        /// </summary>
        private static string getSipUser(string uri)
        {
            if (string.IsNullOrEmpty(uri)) return "";
            int start = uri.IndexOf("sip:");
            start = start < 0 ? 0 : start + 4;
            int end = uri.IndexOf('@', start);
            return end < 0 ? uri.Substring(start).TrimEnd('>') : uri.Substring(start, end - start);
        }
    }
}
