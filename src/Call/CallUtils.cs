/*
 * Helpers that place calls and meeting calls by queueing the PJSIPMsg that the home screen's
 * engine loop carries out, and that map the indices of the call settings to engine values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using EvsaNia.Meeting;
using EvsaNia.PJSIP;
using EvsaNia.Messages;
using EvsaNia.Utils;
using static EvsaNia.SqliteHelpers.SQLiteHelperUtils;

namespace EvsaNia.Call
{
    class CallUtils
    {
        private const string TAG = "[CYLANEX]CallUtils";

        /// <summary>
        /// type is the PJSIPMsg.TYPE_ code of the call (TYPE_MAKE_CALL, TYPE_MAKE_REMOTE_MONITOR_CALL,
        /// TYPE_MAKE_ALARM_CALL ...); a negative type places nothing.
        /// </summary>
        public static void makecall(int type, bool hasVideo, string number, bool isAlarmCall, AppInfo appInfo, ref string error)
        {
            CylanexConstants.showLog(TAG, "makecall type=" + type + ", number=" + number + ", video=" + hasVideo);
            if (type < 0 || string.IsNullOrEmpty(number)) return;
            if (!CylanexConfig.getNetworkConnectedState())
            {
                error = findString("network_disconnected");
                return;
            }
            PJSIPMsg msg = new PJSIPMsg(type);
            msg.call_number = number;
            msg.user_id = CylanexConfig.getCurrentUserId();
            msg.has_video = hasVideo;
            msg.isalarm_call = isAlarmCall;
            msg.app_info = appInfo;
            msg.account_id = CylanexConfig.getAccountId();
            PriorityQueue.push(msg);
        }

        public static CallFlags makeMeetingcall(string meetingKey, string displayName, ref string error)
        {
            CylanexConstants.showLog(TAG, "makeMeetingcall meetingkey=" + meetingKey);
            if (!CylanexConfig.getNetworkConnectedState())
            {
                error = findString("network_disconnected");
                return CallFlags.CALL_NO_NETWORK;
            }
            MeetingMembersBean members = MeetingAPI.getJoinMeetingInfo(CylanexConfig.getDomainBean().new_php_restapi, meetingKey);
            if (members == null || members.code == 3 || string.IsNullOrEmpty(members.join_host))
            {
                error = findString("meeting_not_exist");
                return CallFlags.CALL_MEETING_NOT_FOUND;
            }
            if (!string.IsNullOrEmpty(members.resolution))
            {
                PJSIPMsg resolution = new PJSIPMsg(PJSIPMsg.TYPE_SET_VIDEO_RESOLUTION);
                int width = 0, height = 0;
                matchResolutionBystr(members.resolution.ToLower(), ref width, ref height);
                resolution.resolution_width = width;
                resolution.resolution_height = height;
                PriorityQueue.push(resolution);
            }
            PJSIPMsg msg = new PJSIPMsg(PJSIPMsg.TYPE_JOIN_MEETING);
            msg.call_number = members.join_host;
            msg.user_id = CylanexConfig.getCurrentUserId();
            msg.conf_number = meetingKey;
            msg.has_video = !"audio".Equals(members.call_type);
            msg.account_id = -1;
            msg.display_name = displayName;
            msg.group_uuid = members.group_uuid;
            PriorityQueue.push(msg);
            return CallFlags.CALL_OK;
        }

        public static void matchResolutionByindex(int index, ref int width, ref int height)
        {
            switch (index)
            {
                case SipSettingTable.VIDEO_RESOLUTION_QVGA: width = 320; height = 240; break;
                case SipSettingTable.VIDEO_RESOLUTION_VGA: width = 640; height = 480; break;
                case SipSettingTable.VIDEO_RESOLUTION_720P: width = 1280; height = 720; break;
                case SipSettingTable.VIDEO_RESOLUTION_1080P: width = 1920; height = 1080; break;
            }
        }

        public static void matchResolutionBystr(string resolution, ref int width, ref int height)
        {
            switch (resolution)
            {
                case MeetingAPI.MEETING_HOST_RESOLUTION_QVGA: matchResolutionByindex(SipSettingTable.VIDEO_RESOLUTION_QVGA, ref width, ref height); break;
                case MeetingAPI.MEETING_HOST_RESOLUTION_VGA: matchResolutionByindex(SipSettingTable.VIDEO_RESOLUTION_VGA, ref width, ref height); break;
                case MeetingAPI.MEETING_HOST_RESOLUTION_720P: matchResolutionByindex(SipSettingTable.VIDEO_RESOLUTION_720P, ref width, ref height); break;
                case MeetingAPI.MEETING_HOST_RESOLUTION_1080P: matchResolutionByindex(SipSettingTable.VIDEO_RESOLUTION_1080P, ref width, ref height); break;
            }
        }

        public static void matchframerateByindex(int index, ref int frameRate)
        {
            switch (index)
            {
                case SipSettingTable.VIDEO_FPS_5: frameRate = 5; break;
                case SipSettingTable.VIDEO_FPS_15: frameRate = 15; break;
                case SipSettingTable.VIDEO_FPS_30: frameRate = 30; break;
            }
        }

        public static void matchTransportByindex(int index, ref string transport)
        {
            switch (index)
            {
                case SipSettingTable.TRANSPORT_TLS: transport = CylanexConstants.TRANSPORT_TLS; break;
                case SipSettingTable.TRANSPORT_TCP: transport = CylanexConstants.TRANSPORT_TCP; break;
                case SipSettingTable.TRANSPORT_UDP: transport = CylanexConstants.TRANSPORT_UDP; break;
            }
        }

        public static void matchaudiocodeByindex(int index, ref string codec)
        {
            switch (index)
            {
                case SipSettingTable.AUDIO_ENCODING_OPUS: codec = "opus/48000"; break;
                case SipSettingTable.AUDIO_ENCODING_PCMU: codec = "PCMU/8000"; break;
                case SipSettingTable.AUDIO_ENCODING_PCMA: codec = "PCMA/8000"; break;
                case SipSettingTable.AUDIO_ENCODING_SILK: codec = "SILK/8000"; break;
                case SipSettingTable.AUDIO_ENCODING_SILK16: codec = "SILK/16000"; break;
            }
        }

        /// <summary>
        /// Tells the server whether this client forces audio P2P, and the engine likewise.
        /// </summary>
        public static void setAudio_p2pParams(string server, int enable)
        {
            int code = CallAPI.setAudioP2P_Params(server, MessageType.MSG_OS_PLATFORM, enable);
            CylanexConstants.showLog(TAG, "setAudio_p2pParams enable=" + enable + ", code=" + code);
            PJSIPFunc.set_aud_support_p2p(enable);
        }

        public static void setUseIpPhone(string server, int enable)
        {
            CylanexConstants.showLog(TAG, "setUseIpPhone enable=" + enable + ", server=" + server);
            PJSIPFunc.set_use_for_ipphone(enable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string findString(string key)
        {
            return Application.Current == null ? key : Application.Current.TryFindResource(key) as string;
        }
    }
}
