using EvsaNia.Call;
using EvsaNia.PJSIP;
using EvsaNia.user;
using EvsaNia.Widgets;
using System;

namespace EvsaNia.Messages
{
    /// <summary>
    /// Carries out a remote-handle command (msg_type 202) read by MessageJSONUtils.readMessageHandleJSON:
    /// calls are placed through CallUtils, transfer and DTMF act on the active call.
    /// </summary>
    public class MessageRemoteHandle
    {
        private const String TAG = "[CYLANEX]MessageRemoteHandle";

        public void handle(MessageHandleBean bean)
        {
            if (bean == null) return;
            CylanexConstants.showLog(TAG, "handle " + bean.handle_type);
            try
            {
                switch (bean.handle_type)
                {
                    case "remote_control_make_call":
                        makeCall(PJSIPMsg.TYPE_MAKE_CALL, false, bean.to_number);
                        break;
                    case "remote_control_call_other":
                        makeCall(PJSIPMsg.TYPE_MAKE_CALL, false, bean.other_number);
                        break;
                    case "remote_control_monitorcall":
                        makeCall(PJSIPMsg.TYPE_MAKE_REMOTE_MONITOR_CALL, true, bean.monitor_number);
                        break;
                    case "remote_control_transfer":
                        MultiCallInfo call = CylanexConfig.getActiveCallInfo();
                        ProvisionInfo provision = UserDAO.getProvisionInfo(CylanexConfig.getCurrentUserId());
                        if (call == null || provision == null || String.IsNullOrEmpty(bean.transfer_number)) return;
                        PJSIPFunc.transfercall(call.call_id, bean.transfer_number, provision.sip_realm);
                        break;
                    case "remote_control_dtmf":
                        MultiCallInfo active = CylanexConfig.getActiveCallInfo();
                        if (active == null || String.IsNullOrEmpty(bean.dtmf_number)) return;
                        PJSIPFunc.dialdtmf(active.call_id, bean.dtmf_number);
                        break;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "handle failed, ex = " + ex.Message);
            }
        }

        private void makeCall(int type, bool hasVideo, String number)
        {
            if (String.IsNullOrEmpty(number)) return;
            String errmsg = String.Empty;
            CallUtils.makecall(type, hasVideo, number, false, null, ref errmsg);
            if (!String.IsNullOrEmpty(errmsg))
                MessageBoxUI.Show(errmsg);
        }
    }
}
