using System;
using System.Collections.Generic;
using EvsaNia.Call;
using EvsaNia.Meeting;
using EvsaNia.PJSIP;
using Xunit;

namespace EvsaNia.Tests
{
    public class SipTests
    {
        public SipTests()
        {
            PriorityQueue.initPriorityQueue();
        }

        private static PJSIPMsg status(int callId, CallControlCmdType cmd)
        {
            return new PJSIPMsg(callId, (int)cmd);
        }

        private static List<PJSIPMsg> drain()
        {
            List<PJSIPMsg> list = new List<PJSIPMsg>();
            PJSIPMsg msg;
            while ((msg = PriorityQueue.pop()) != null) list.Add(msg);
            return list;
        }

        [Fact]
        public void HangUpDropsEveryQueuedStatusRequestOfThatCallOnly()
        {
            PJSIPMsg video3 = status(3, CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO);
            PJSIPMsg call3 = new PJSIPMsg(PJSIPMsg.TYPE_MAKE_CALL) { call_id = 3 };
            PJSIPMsg answer3 = status(3, CallControlCmdType.CONTROL_CMD_TYPE_ANSWER);
            PJSIPMsg answer5 = status(5, CallControlCmdType.CONTROL_CMD_TYPE_ANSWER);
            PJSIPMsg busy3 = status(3, CallControlCmdType.CONTROL_CMD_TYPE_BUSY);
            PJSIPMsg end3 = status(3, CallControlCmdType.CONTROL_CMD_TYPE_CALL_END);
            foreach (PJSIPMsg msg in new[] { video3, call3, answer3, busy3, answer5, end3 }) PriorityQueue.push(msg);

            Assert.Equal(new[] { call3, answer5, end3 }, drain());
        }

        [Fact]
        public void StartVideoDropsEarlierStartVideoOfThatCallButNotTheHead()
        {
            PJSIPMsg head = status(3, CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO);
            PJSIPMsg again = status(3, CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO);
            PJSIPMsg answer3 = status(3, CallControlCmdType.CONTROL_CMD_TYPE_ANSWER);
            PJSIPMsg video5 = status(5, CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO);
            PJSIPMsg last = status(3, CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO);
            foreach (PJSIPMsg msg in new[] { head, again, answer3, video5, last }) PriorityQueue.push(msg);

            Assert.Equal(new[] { head, answer3, video5, last }, drain());
        }

        [Fact]
        public void MakecallQueuesTheRequestTheEngineLoopPlaces()
        {
            CylanexConfig.setNetworkConnectedState(true);
            CylanexConfig.setAccountId(1);
            try
            {
                string error = null;
                CallUtils.makecall(PJSIPMsg.TYPE_MAKE_CALL, true, "7881000002", true, null, ref error);
                CallUtils.makecall(-1, false, "7881000002", false, null, ref error);
                CallUtils.makecall(PJSIPMsg.TYPE_MAKE_CALL, false, "", false, null, ref error);

                PJSIPMsg msg = Assert.Single(drain());
                Assert.Null(error);
                Assert.Equal(PJSIPMsg.TYPE_MAKE_CALL, msg.type);
                Assert.Equal("7881000002", msg.call_number);
                Assert.Equal(CylanexConfig.getCurrentUserId(), msg.user_id);
                Assert.True(msg.has_video);
                Assert.True(msg.isalarm_call);
                Assert.Equal(1, msg.account_id);
            }
            finally
            {
                CylanexConfig.setAccountId(-1);
            }
        }

        [Fact]
        public void SettingIndicesMapToEngineValues()
        {
            int[,] sizes = { { 320, 240 }, { 640, 480 }, { 1280, 720 }, { 1920, 1080 } };
            string[] names = { MeetingAPI.MEETING_HOST_RESOLUTION_QVGA, MeetingAPI.MEETING_HOST_RESOLUTION_VGA,
                MeetingAPI.MEETING_HOST_RESOLUTION_720P, MeetingAPI.MEETING_HOST_RESOLUTION_1080P };
            for (int i = 0; i < 4; i++)
            {
                int w = 0, h = 0, mw = 0, mh = 0;
                CallUtils.matchResolutionByindex(i, ref w, ref h);
                CallUtils.matchResolutionBystr(names[i], ref mw, ref mh);
                Assert.Equal(new[] { sizes[i, 0], sizes[i, 1] }, new[] { w, h });
                Assert.Equal(new[] { w, h }, new[] { mw, mh });
            }
            // An index no list knows leaves the caller's defaults.
            int width = 640, height = 480, fps = 15;
            string transport = "UDP", codec = null;
            CallUtils.matchResolutionByindex(9, ref width, ref height);
            CallUtils.matchframerateByindex(9, ref fps);
            CallUtils.matchTransportByindex(9, ref transport);
            CallUtils.matchaudiocodeByindex(9, ref codec);
            Assert.Equal(new object[] { 640, 480, 15, "UDP", null }, new object[] { width, height, fps, transport, codec });

            int[] rates = { 5, 15, 30 };
            // The order of the transport items on the SIP settings screen.
            string[] transports = { "TLS", "TCP", "UDP" };
            for (int i = 0; i < 3; i++)
            {
                CallUtils.matchframerateByindex(i, ref fps);
                CallUtils.matchTransportByindex(i, ref transport);
                Assert.Equal(rates[i], fps);
                Assert.Equal(transports[i], transport);
            }
            string[] codecs = { "opus/48000", "PCMU/8000", "PCMA/8000", "SILK/8000", "SILK/16000" };
            for (int i = 0; i < codecs.Length; i++)
            {
                CallUtils.matchaudiocodeByindex(i, ref codec);
                Assert.Equal(codecs[i], codec);
            }
        }
    }
}
