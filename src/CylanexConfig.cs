/*
 * Keeps the process-wide session state of a logged-in client in static fields and hands it out
 * through static get/set methods: the user's identity, access token, domain, device and network
 * flags, and registries of open chat, contact, group and conference windows, of active calls and
 * of incoming-call screens. Most registries start as null and are created by the first add or get
 * call. Several clear methods set them back to null, which is why nearly every reader checks for
 * null first. The show methods look a window up by its key and bring it forward, or else build it,
 * show it, register it and mark its messages as read. initData resets the identity and flag fields
 * for a new session but leaves every window list, call list and the camera list untouched.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using EvsaNia;
using EvsaNia.Call;
using EvsaNia.Conference;
using EvsaNia.Contacts;
using EvsaNia.domain;
using EvsaNia.Messages;
using EvsaNia.MouseKey;
using EvsaNia.Settings;
using EvsaNia.Sockets;
using EvsaNia.user;
using EvsaNia.Meeting;
using EvsaNia.User;

namespace EvsaNia
{
    /// <summary>
    /// Every member is static, so there is one shared copy of this state per process. It changes
    /// only through these methods or direct writes to the public fields, and nothing here locks
    /// around the lists.
    /// </summary>
    class CylanexConfig
    {
        /// <summary>
        /// Log prefix passed to CylanexConstants.showLog by most methods. Some methods instead pass
        /// one literal string that joins this prefix and the method name.
        /// </summary>
        private const string TAG = "[CYLANEX]CylanexConfig";

        /// <summary>
        /// Id of the logged-in user. It keys the DomainDAO fallback in getDomainBean and
        /// getProvisionInfo, and it is passed as the owner id to every window the show methods
        /// create.
        /// </summary>
        public static string mUserId = null;
        public static string mLdapUserId = null;
        public static string mAccessToken = null;
        /// <summary>
        /// Cache for getDomainBean. While it is null, the next getDomainBean call reloads it from
        /// DomainDAO.
        /// </summary>
        public static DomainBean mDomainBean = null;
        public static UserInfo mUserInfo = null;
        /// <summary>
        /// A non-empty value means a conference call is in progress (isInConferenceCall).
        /// getInCallConferenceWindow matches it against each registered window's group UUID.
        /// </summary>
        public static string mInCallConferenceGroupUUID = null;
        /// <summary>
        /// A non-empty value makes isInMeetingKey true. initInMeetingKey and initData set it back
        /// to null.
        /// </summary>
        public static string mMeetingKey = null;

        /// <summary>
        /// Single-instance guard: showCreateNewConfOrGroupChatScreen opens nothing while this is
        /// non-null. initCreateNewConfOrGroupChatScreen clears it so a new screen can open.
        /// </summary>
        public static CreateNewConfOrGroupChatScreen mCreateNewConfOrGroupChatScreen = null;
        /// <summary>
        /// Set by setDevAccount and returned as-is by getDevAccount. initData clears it to null.
        /// </summary>
        public static DevAccount mDevAccount = null;
        /// <summary>
        /// Created on demand by setUserManage. When it is null, getMeeting_flag reports 1 instead.
        /// </summary>
        public static UserManageInfo mUserManageInfo = null;

        /// <summary>
        /// Private, so it is reached only through setloginType and getloginType. It starts as
        /// "TLS", and initData does not reset it, so the value carries over into the next session.
        /// </summary>
        private static string mLoginType = "TLS";

        /// <summary>
        /// Cleared to false by initData. No method in this class reads or writes it otherwise.
        /// </summary>
        public static bool mHostMeetingkey = false;
        /// <summary>
        /// Starts at -1 and changes only through setAccountId. initData leaves it unchanged.
        /// </summary>
        public static int Account_id = -1;
        /// <summary>
        /// Starts true, and initData puts it back to true. Code outside changes it through
        /// setNetworkConnectedState.
        /// </summary>
        public static bool mIsNetworkConnected = true;
        /// <summary>
        /// The three device-present flags start true and are restored to true by initData, so after
        /// a reset every device is assumed present until reported otherwise.
        /// </summary>
        public static bool mHasSpeakerDevice = true;
        public static bool mHasMicDevice = true;
        public static bool mHasVidDevice = true;

        /// <summary>
        /// When true, showContactInfoView refuses to open new contact windows. initData resets it
        /// to false.
        /// </summary>
        public static bool mIsAgent = false;
        public static bool mIsCanEditUserInfo = false;
        /// <summary>
        /// Reset to false by initData and otherwise changed only through setIsMonitorCams.
        /// </summary>
        public static bool mIsMonitorCams = false;

        //鼠标事件
        public static List<MouseAndKeyboardHook> mMouseAndKeyboardHookList = null;

        /// <summary>
        /// Null until the first addMeetingCallInfo. clearMeetingCallInfo sets it back to null, so
        /// the next add creates a fresh list.
        /// </summary>
        public static List<MeetingCallInfo> mMeetingCallInfoList = null;
        /// <summary>
        /// Replaced by showMeetingWindow. hangupAllMeetingCall sends every hang-up through this
        /// screen, and closeMeetingCallScreen closes it without clearing the reference.
        /// </summary>
        public static MeetingCallScreen mMeetingCallScreen = null;

        /// <summary>
        /// Calls other than meetings. Null until addNewCallInfo creates the list, and set back to
        /// null by clearMultiCallInfo.
        /// </summary>
        public static List<MultiCallInfo> mMultiCallInfoList = null;

        /// <summary>
        /// Holds a single call rather than a list. savePowerDialerCall overwrites whatever was
        /// stored before.
        /// </summary>
        public static PowerDialerCallInfo mPowerDialerCallInfo = null;
        /// <summary>
        /// hangupAllMultiCall does nothing while this is null, even if calls are listed.
        /// closeMultiCallScreen closes it but keeps the reference.
        /// </summary>
        public static MultiCallScreen mMultiCallScreen = null;

        /// <summary>
        /// Kept in the order the screens were added. getIncomingScreen returns index 0, the
        /// earliest one still registered.
        /// </summary>
        public static List<IncomingScreen> mIncomingScreenList = null;

        /// <summary>
        /// These three lists are created at startup, but their getters and add methods would
        /// recreate them if anything set them to null.
        /// </summary>
        public static List<ConferenceGroupScreen> mConferenceGroupWindowList = new List<ConferenceGroupScreen>();
        public static List<ContactInfoWindow> mContactInfoWindowList = new List<ContactInfoWindow>();
        public static List<MessageWindow> mMessageWindowList = new List<MessageWindow>();
        /// <summary>
        /// Unlike the three lists above, this one starts as null; getGroupWindowList and
        /// addGroupWindow create it on first use.
        /// </summary>
        public static List<GroupWindow> mGroupWindowList = null;

        /// <summary>
        /// Registry of invite screens, searched by each screen's meeting key. Null until
        /// addMeetingInviteScreen creates it.
        /// </summary>
        public static List<ConferenceInviteScreen> mMeetingInviteScreenList = null;
        /// <summary>
        /// Read and written through setTemporaryMeetingkey and getTemporaryMeetingkey. initData
        /// does not clear it.
        /// </summary>
        public static string TemporaryJoinMeetingkey = null;

        /// <summary>
        /// Created at startup. addNewMonitorCall would recreate it if it were set to null.
        /// </summary>
        public static List<CallInfo> mMonitorCallInfoList = new List<CallInfo>();

        public static string UNREAD_VOICE_MSG_CONTENT = "";
        public static string SEARCH_USER_ID = "";
        public static string SEARCH_EXT = "";
        public static string CONF_MEMBER_OFFLINE = "";
        public static string CONF_MEMBER_ONLINE = "";
        public static string CONF_MEMBER_TEMPORARY_ONLINE = "";

        /// <summary>
        /// Resets the per-user fields for a new login. Identity, token, domain, user info, dev
        /// account, meeting key and management info become null. The monitor, host and edit flags
        /// become false, and the network and device flags become true. Window lists, call lists,
        /// the conference UUID, the login type, the account id and the camera list are not touched.
        /// </summary>
        public static void initData()
        {
            mUserId = null;

            mAccessToken = null;

            mDomainBean = null;

            mUserInfo = null;
            mDevAccount = null;
            mLdapUserId = null;

            mMeetingKey = null;
            mIsMonitorCams = false;
            mHostMeetingkey = false;

            mIsCanEditUserInfo = false;
            mUserManageInfo = null;
            mIsNetworkConnected = true;

            mHasSpeakerDevice = true;
            mHasMicDevice = true;
            mHasVidDevice = true;

            mIsAgent = false;

            // Runs after the fields are reset and is the only step that reaches outside this
            // class.
            TerminalWindow.removeTerminalunits();
        }

        public static void setNetworkConnectedState(bool isConnected)
        {
            mIsNetworkConnected = isConnected;
        }

        public static bool getNetworkConnectedState()
        {
            return mIsNetworkConnected;
        }

        public static void setHasSpeakerDevice(bool hasspeaker)
        {
            mHasSpeakerDevice = hasspeaker;
        }

        public static bool getHasSpeakerDevice()
        {
            return mHasSpeakerDevice;
        }

        public static void setHasMicDevice(bool hasmic)
        {
            mHasMicDevice = hasmic;
        }

        public static bool getHasMicDevice()
        {
            return mHasMicDevice;
        }

        public static void setHasVidDevice(bool hasvid)
        {
            mHasVidDevice = hasvid;
        }

        public static bool getHasVidDevice()
        {
            return mHasVidDevice;
        }

        /// <summary>
        /// This flag also gates showContactInfoView, which opens no new contact window while it is
        /// true.
        /// </summary>
        public static void setIsAgent(bool is_cc_agent)
        {
            CylanexConfig.mIsAgent = is_cc_agent;
        }

        public static bool getIsAgent()
        {
            return CylanexConfig.mIsAgent;
        }

        public static void setloginType(string type)
        {
            CylanexConfig.mLoginType = type;
        }

        public static string getloginType()
        {
            return CylanexConfig.mLoginType;
        }

        //hangup all type call, meeting call, multi call
        public static void hangupAllTypeCall()
        {
            CylanexConstants.showLog(TAG, "hangup all type call.");
            // Multi calls are hung up first, then meeting calls. Each helper returns quietly when
            // its list is null or empty. hangupAllMultiCall also skips everything when
            // mMultiCallScreen is null.
            CylanexConfig.hangupAllMultiCall();
            CylanexConfig.hangupAllMeetingCall();
        }

        //临时加入临时会议
        public static void setTemporaryMeetingkey(string meetingkey)
        {
            // Whatever value was there before, the field ends up equal to meetingkey, including a
            // null or empty argument.
            if (!String.IsNullOrEmpty(TemporaryJoinMeetingkey))
                TemporaryJoinMeetingkey = String.Empty;
            TemporaryJoinMeetingkey = meetingkey;
        }

        public static string getTemporaryMeetingkey()
        {
            return TemporaryJoinMeetingkey;
        }

        public static int getAccountId()
        {
            return Account_id;
        }

        public static void setAccountId(int id)
        {
            Account_id = id;
        }

        /// <summary>
        /// The first call creates the info object. Later calls overwrite both fields on the same
        /// object and keep any other fields it holds.
        /// </summary>
        public static void setUserManage(int meetingflag, int audio_p2p)
        {
            if (mUserManageInfo == null)
            {
                mUserManageInfo = new UserManageInfo();
            }
            mUserManageInfo.meet_flag = meetingflag;
            mUserManageInfo.audio_p2p_open = audio_p2p;
        }

        public static int getMeeting_flag()
        {
            // Falls back to 1 when setUserManage has never run or initData has since cleared the
            // object.
            return mUserManageInfo != null ? mUserManageInfo.meet_flag : 1;
        }

        public static void setIsMonitorCams(bool isopen)
        {
            mIsMonitorCams = isopen;
        }

        public static bool getIsMonitorCams()
        {
            return mIsMonitorCams;
        }

        public static void setCurrentUserId(string userid)
        {
            mUserId = userid;
        }

        public static void setCurrentLdapUserId(string ldapuserid)
        {
            mLdapUserId = ldapuserid;
        }

        public static string getCurrentLdapUserId()
        {
            return mLdapUserId;
        }

        public static string getCurrentUserId()
        {
            return mUserId;
        }

        public static void setCurrentUserInfo(UserInfo info)
        {
            mUserInfo = info;
        }

        public static UserInfo getCurrentUserInfo()
        {
            return mUserInfo;
        }

        public static void setAccessToken(string token)
        {
            mAccessToken = token;
        }

        public static string getAccessToken()
        {
            return mAccessToken;
        }

        public static void setDomainBean(DomainBean bean)
        {
            mDomainBean = bean;
        }

        /// <summary>
        /// Lazy load: the first call after a reset asks DomainDAO, using the current user id. If
        /// that returns null, the field stays null and the next call queries again.
        /// </summary>
        public static DomainBean getDomainBean()
        {
            if (mDomainBean == null)
            {
                mDomainBean = DomainDAO.getDomainBean(CylanexConfig.getCurrentUserId());
            }
            return mDomainBean;
        }

        public static void setDevAccount(DevAccount account)
        {
            mDevAccount = account;
        }

        public static DevAccount getDevAccount()
        {
            return mDevAccount;
        }

        /// <summary>
        /// Null arguments are ignored. The list is recreated if null, and the same call may be
        /// added twice because nothing checks for duplicates.
        /// </summary>
        public static void addNewMonitorCall(CallInfo callInfo)
        {
            if (callInfo == null)
            {
                return;
            }
            if (mMonitorCallInfoList == null)
            {
                mMonitorCallInfoList = new List<CallInfo>();
            }
            mMonitorCallInfoList.Add(callInfo);
        }

        public static void removeAllMonitorCall()
        {
            if (mMonitorCallInfoList == null)
            {
                return;
            }
            mMonitorCallInfoList.Clear();
        }

        /// <summary>
        /// Removes only the first entry whose call_id matches and skips null entries. An unknown id
        /// leaves the list unchanged.
        /// </summary>
        public static void removeMonitorCall(int callId)
        {
            if (mMonitorCallInfoList == null)
            {
                return;
            }
            for (int i = 0; i < mMonitorCallInfoList.Count; i++)
            {
                CallInfo callInfo = mMonitorCallInfoList[i];
                if (callInfo != null && callInfo.call_id == callId)
                {
                    mMonitorCallInfoList.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the stored list object itself, so a caller that adds or removes items changes
        /// the registry directly.
        /// </summary>
        public static List<CallInfo> getAllMonitorCallInfoList()
        {
            return mMonitorCallInfoList;
        }

        public static void setCreateNewConfOrGroupChatScreen(CreateNewConfOrGroupChatScreen screen)
        {
            mCreateNewConfOrGroupChatScreen = screen;
        }

        public static CreateNewConfOrGroupChatScreen getCreateNewConfOrGroupChatScreen()
        {
            return mCreateNewConfOrGroupChatScreen;
        }

        public static void setInConferenceCallGroupUUID(string groupUUID)
        {
            mInCallConferenceGroupUUID = groupUUID;
        }

        public static void initInConferenceCallGroupUUID()
        {
            mInCallConferenceGroupUUID = null;
        }

        public static void initInMeetingKey()
        {
            mMeetingKey = null;
        }

        public static void setInMeetingKey(string meeting_key)
        {
            mMeetingKey = meeting_key;
        }

        public static string getInMeetingKey()
        {
            return mMeetingKey;
        }

        /// <summary>
        /// Does not check for an existing screen with the same key. Callers can use
        /// hasMeetingInviteScreenBymeetingkey beforehand to avoid duplicates.
        /// </summary>
        public static void addMeetingInviteScreen(ConferenceInviteScreen screen)
        {
            if (mMeetingInviteScreenList == null)
            {
                mMeetingInviteScreenList = new List<ConferenceInviteScreen>();
            }
            mMeetingInviteScreenList.Add(screen);
        }

        /// <summary>
        /// Closes the first screen with a matching key but leaves it in the list. Removal is a
        /// separate step done by removeMeetingInviteScreen.
        /// </summary>
        public static void closeMeetingInviteScreen(string meetingkey)
        {
            if (mMeetingInviteScreenList != null)
            {
                for (int i = 0; i < mMeetingInviteScreenList.Count; i++)
                {
                    // C# == on strings compares contents, so a null key matches a screen whose key
                    // is also null.
                    if (meetingkey == mMeetingInviteScreenList[i].getmeetingkey())
                    {
                        mMeetingInviteScreenList[i].closeCurrentScreen();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the first screen with a matching key and does not close it.
        /// </summary>
        public static void removeMeetingInviteScreen(string meetingkey)
        {
            if (mMeetingInviteScreenList != null)
            {
                for (int i = 0; i < mMeetingInviteScreenList.Count; i++)
                {
                    if (meetingkey == mMeetingInviteScreenList[i].getmeetingkey())
                    {
                        mMeetingInviteScreenList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public static bool hasMeetingInviteScreenBymeetingkey(string meetingkey)
        {
            if (mMeetingInviteScreenList != null)
            {
                for (int i = 0; i < mMeetingInviteScreenList.Count; i++)
                {
                    if (meetingkey == mMeetingInviteScreenList[i].getmeetingkey())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region meeting call info

        /// <summary>
        /// Changes only the first entry with the given call_id. An unknown id, or a list that is
        /// null or empty, leaves everything unchanged.
        /// </summary>
        public static void updateMeetingCallInfoByCallId(int call_id,
            string head_image, string display_name)
        {
            CylanexConstants.showLog(TAG, "updateMultiCallInfoByCallId1...");
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMeetingCallInfoList.Count; i++)
                {
                    if (mMeetingCallInfoList[i].call_id == call_id)
                    {
                        mMeetingCallInfoList[i].head_image = head_image;
                        mMeetingCallInfoList[i].display_name = display_name;
                        break;
                    }
                }
            }
        }

        public static int getMeetingCallCount()
        {
            CylanexConstants.showLog(TAG, "getMeetingCallCount...");
            // Reports 0 both before the first add and after clearMeetingCallInfo has set the list
            // to null.
            return mMeetingCallInfoList != null ? mMeetingCallInfoList.Count : 0;
        }

        public static List<MeetingCallInfo> getMeetingCallInfoList()
        {
            CylanexConstants.showLog(TAG, "getMeetingCallInfoList...");
            return mMeetingCallInfoList;
        }

        /// <summary>
        /// Walks the list by index and passes each entry's call_id and start_time to the meeting
        /// screen, which performs the hang-up. The list itself is not cleared here.
        /// </summary>
        public static void hangupAllMeetingCall()
        {
            CylanexConstants.showLog(TAG, "hangupAllMeetingCall...");
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMeetingCallInfoList.Count; i++)
                {
                    mMeetingCallScreen.hangupMeetingCallByCallId(mMeetingCallInfoList[i].call_id, 
                            mMeetingCallInfoList[i].start_time);
                }
            }
        }

        /// <summary>
        /// List.Find returns the first match, or null when no entry has that call_id.
        /// </summary>
        public static MeetingCallInfo getMeetingCallInfo(int call_id)
        {
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                MeetingCallInfo call = mMeetingCallInfoList.Find(delegate(MeetingCallInfo p) { return p.call_id == call_id; });
                return call;
            }
            return null;
        }

        //返回主持人信息类
        public static MeetingCallInfo getHostMeetigCallInfo()
        {
            // The first entry in list order with a positive start_time counts as the host. For
            // example, entries with start times 0, 1700 and 1800 return the second one; if every
            // start time is 0, the result is null.
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                MeetingCallInfo call;
                for (int i = 0; i < mMeetingCallInfoList.Count; i++)
                {
                    call = mMeetingCallInfoList[i];
                    if (call != null && call.start_time > 0)
                    {
                        return call;
                    }
                }
            }
            return null;
        }

        public static MeetingCallInfo getMeetingCallInfoByOppositeUserid(String Opposite_userid)
        {
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                // Compares user ids with ==. The first match wins, and null comes back when none
                // match.
                MeetingCallInfo call = mMeetingCallInfoList.Find(delegate(MeetingCallInfo p) { return p.opposite_user_id == Opposite_userid; });
                return call;
            }
            return null;
        }

        /// <summary>
        /// Giving a call a positive start_time is what makes it count in getHostMeetigCallInfo and
        /// getMeetingCallConnectedNum.
        /// </summary>
        public static void setMeetingCallStartTimeByCallId(int call_id, long start_time)
        {
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMeetingCallInfoList.Count; i++)
                {
                    if (mMeetingCallInfoList[i].call_id == call_id)
                    {
                        mMeetingCallInfoList[i].start_time = start_time;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Counts entries with start_time above zero. For example, three entries with start times
        /// 0, 5 and 9 give 2.
        /// </summary>
        public static int getMeetingCallConnectedNum()
        {
            int num = 0;
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMeetingCallInfoList.Count; i++)
                {
                    if (mMeetingCallInfoList[i].start_time > 0)
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Accepts null entries and duplicate call ids. The finders that use Find or a call_id loop
        /// would then see only the first match.
        /// </summary>
        public static void addMeetingCallInfo(MeetingCallInfo Callinfo)
        {
            CylanexConstants.showLog(TAG, "addMeetingCallInfo...");
            if (mMeetingCallInfoList == null)
            {
                mMeetingCallInfoList = new List<MeetingCallInfo>();
            }
            mMeetingCallInfoList.Add(Callinfo);
        }

        public static void RemoveMeetingCallInfo(int call_id)
        {
            CylanexConstants.showLog(TAG, "RemoveMeetingCallInfo...");
            if (mMeetingCallInfoList != null && mMeetingCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMeetingCallInfoList.Count; i++)
                {
                    if (mMeetingCallInfoList[i].call_id == call_id)
                    {
                        mMeetingCallInfoList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the list and then sets it to null, so getMeetingCallCount reports 0 and the next
        /// addMeetingCallInfo starts a new list.
        /// </summary>
        public static void clearMeetingCallInfo()
        {
            CylanexConstants.showLog(TAG, "closeMeetingCallInfo...");
            if (mMeetingCallInfoList != null)
            {
                mMeetingCallInfoList.Clear();
                mMeetingCallInfoList = null;
            }
        }
        #endregion

        public static MeetingCallScreen getMeetingCallScreen()
        {
            return mMeetingCallScreen;
        }

        /// <summary>
        /// Closes the window but keeps the reference in mMeetingCallScreen. showMeetingWindow
        /// overwrites it later.
        /// </summary>
        public static void closeMeetingCallScreen()
        {
            CylanexConstants.showLog(TAG, "closeMeetingCallScreen...");
            if (mMeetingCallScreen != null)
            {
                mMeetingCallScreen.Close();
            }
        }

        /// <summary>
        /// Keeps at most one meeting screen referenced: any current one is closed before a new one
        /// is built for the given key, with true as its second argument, and then shown.
        /// </summary>
        public static void showMeetingWindow(string mmeetingkey, bool hasvideo, string displayname)
        {
            CylanexConstants.showLog(TAG, "showMeetingWindow...");
            if (mMeetingCallScreen != null)
                mMeetingCallScreen.Close();
            mMeetingCallScreen = new MeetingCallScreen(mmeetingkey, true, hasvideo, displayname);
            mMeetingCallScreen.Show();
        }

        public static void closeMeetingUI()
        {
            CylanexConstants.showLog(TAG, "closeMeetingUI...");
            MeetingUI.closeMeetingUI();
        }

        /// <summary>
        /// Creates the hook list on first use. No duplicate check is made per call id.
        /// </summary>
        public static void addNewMouseAndKeyboardHook(MouseAndKeyboardHook Hook)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigaddNewMouseAndKeyboardHook...");
            if (mMouseAndKeyboardHookList == null)
            {
                mMouseAndKeyboardHookList = new List<MouseAndKeyboardHook>();
            }
            mMouseAndKeyboardHookList.Add(Hook);
        }

        /// <summary>
        /// Stops the first hook whose mcall_id matches before dropping it from the list, so a
        /// removed hook is no longer running. Null entries are skipped.
        /// </summary>
        public static void removeMouseAndKeyboardHook(int callId)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigremoveMouseAndKeyboardHook...");
            if (mMouseAndKeyboardHookList != null && mMouseAndKeyboardHookList.Count > 0)
            {
                for (int i = 0; i < mMouseAndKeyboardHookList.Count; i++)
                {
                    MouseAndKeyboardHook Hook = mMouseAndKeyboardHookList[i];
                    if (Hook != null && Hook.mcall_id == callId)
                    {
                        Hook.Stop();
                        mMouseAndKeyboardHookList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first matching hook without stopping or removing it, or null when none
        /// match.
        /// </summary>
        public static MouseAndKeyboardHook getMouseAndKeyboardHook(int callId)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetMouseAndKeyboardHook...");
            if (mMouseAndKeyboardHookList != null && mMouseAndKeyboardHookList.Count > 0)
            {
                for (int i = 0; i < mMouseAndKeyboardHookList.Count; i++)
                {
                    MouseAndKeyboardHook Hook = mMouseAndKeyboardHookList[i];
                    if (Hook != null && Hook.mcall_id == callId)
                    {
                        return Hook;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stops every non-null hook, then clears the list and sets it to null. The next
        /// addNewMouseAndKeyboardHook starts a new list.
        /// </summary>
        public static void closeMouseAndKeyboardHook()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigcloseMouseAndKeyboardHook...");
            if (mMouseAndKeyboardHookList != null)
            {
                foreach (MouseAndKeyboardHook Hook in mMouseAndKeyboardHookList)
                {
                    if (Hook != null) Hook.Stop();
                }
                mMouseAndKeyboardHookList.Clear();
                mMouseAndKeyboardHookList = null;
            }
        }

        /// <summary>
        /// Adds the screen without checking for null or for a screen with the same call id.
        /// </summary>
        public static void AddNewIncomingCall(IncomingScreen screen)
        {
            CylanexConstants.showLog(TAG, "AddNewIncomingCall...");
            if (mIncomingScreenList == null)
                mIncomingScreenList = new List<IncomingScreen>();
            mIncomingScreenList.Add(screen);
        }

        /// <summary>
        /// Only the first screen whose getCallId matches is dropped from the list; the screen
        /// itself is not closed here.
        /// </summary>
        public static void RemoveIncomingCallByCall_id(int call_id)
        {
            CylanexConstants.showLog(TAG, "RemoveIncomingCall...");
            if (mIncomingScreenList != null && mIncomingScreenList.Count > 0)
            {
                for (int i = 0; i < mIncomingScreenList.Count; i++)
                {
                    if (mIncomingScreenList[i].getCallId() == call_id)
                    {
                        mIncomingScreenList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public static IncomingScreen getIncomingScreenByCallId(int call_id)
        {
            if (mIncomingScreenList != null && mIncomingScreenList.Count > 0)
            {
                for (int i = 0; i < mIncomingScreenList.Count; i++)
                {
                    if (mIncomingScreenList[i].getCallId() == call_id)
                    {
                        return mIncomingScreenList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Drops every reference and sets the list to null. The screens are not closed by this
        /// method.
        /// </summary>
        public static void closeIncomingScreen()
        {
            CylanexConstants.showLog(TAG, "closeIncomingScreen...");
            if (mIncomingScreenList != null)
            {
                mIncomingScreenList.Clear();
                mIncomingScreenList = null;
            }
        }

        public static int getIncomingCallCount()
        {
            CylanexConstants.showLog(TAG, "getIncomingCallCount...");
            // Returns 0 when the list is null, for example after closeIncomingScreen.
            return mIncomingScreenList != null ? mIncomingScreenList.Count : 0;
        }

        /// <summary>
        /// Returns the earliest-added screen still in the list, or null when there is none.
        /// </summary>
        public static IncomingScreen getIncomingScreen()
        {
            CylanexConstants.showLog(TAG, "getIncomingScreen...");
            if (mIncomingScreenList != null && mIncomingScreenList.Count > 0)
            {
                return mIncomingScreenList[0];
            }
            return null;
        }

        #region multi call info 多方通话（除了会议）
        public static List<MultiCallInfo> getMultiCallInfoList()
        {
            CylanexConstants.showLog(TAG, "getMultiCallInfoList...");
            return mMultiCallInfoList;
        }

        public static PowerDialerCallInfo getCurrPowerDialerCall()
        {
            CylanexConstants.showLog(TAG, "getCurrPowerDialerCall...");
            return mPowerDialerCallInfo;
        }

        public static void savePowerDialerCall(PowerDialerCallInfo call)
        {
            CylanexConstants.showLog(TAG, "savePowerDialerCall...");
            mPowerDialerCallInfo = call;
        }

        //返回主持人信息类
        public static MultiCallInfo getHostMultiCallInfo()
        {
            // Same rule as getHostMeetigCallInfo: the first listed call with a positive
            // start_time, or null.
            CylanexConstants.showLog(TAG, "getLastMultiCallInfo...");
            if (mMultiCallInfoList != null)
            {
                MultiCallInfo call;
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    call = mMultiCallInfoList[i];
                    if (call != null && call.start_time > 0)
                    {
                        return call;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Updates only the head image and display name of the first entry with that call_id. Call
        /// state and timing are left alone.
        /// </summary>
        public static void updateMultiCallInfoByCallId1(int call_id,
            string head_image, string display_name)
        {
            CylanexConstants.showLog(TAG, "updateMultiCallInfoByCallId1...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    if (mMultiCallInfoList[i].call_id == call_id)
                    {
                        mMultiCallInfoList[i].head_image = head_image;
                        mMultiCallInfoList[i].display_name = display_name;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Joins all display names with a bare comma in list order. For example, "alpha" and "beta"
        /// give "alpha,beta". A null or empty list gives "".
        /// </summary>
        public static string getAllMultiCallDisplayName()
        {
            CylanexConstants.showLog(TAG, "getAllMultiCallDisplayName...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                // 256 is only the starting capacity; the builder grows if the names need more
                // room.
                StringBuilder ename = new StringBuilder(256);
                ename.Append(mMultiCallInfoList[0].display_name);
                for (int i = 1; i < mMultiCallInfoList.Count; i++)
                {
                    ename.Append("," + mMultiCallInfoList[i].display_name);
                }
                return ename.ToString();
            }
            return "";
        }

        /// <summary>
        /// This overload sets call state and SIP call id. The overload taking a long sets
        /// start_time instead.
        /// </summary>
        public static void updateMultiCallInfoByCallId(int call_id, String state, String sip_call_id)
        {
            CylanexConstants.showLog(TAG, "updateMuiltiCallInfoByCallId...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    if (mMultiCallInfoList[i].call_id == call_id)
                    {
                        mMultiCallInfoList[i].callstate = state;
                        mMultiCallInfoList[i].sip_call_id = sip_call_id;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A positive start_time here makes the call count as active in hasCallActive,
        /// getActiveCallInfo and getHostMultiCallInfo.
        /// </summary>
        public static void updateMultiCallInfoByCallId(int call_id, long start_time)
        {
            CylanexConstants.showLog(TAG, "updateMuiltiCallInfoByCallId...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    if (mMultiCallInfoList[i].call_id == call_id)
                    {
                        mMultiCallInfoList[i].start_time = start_time;
                        break;
                    }
                }
            }
        }

        public static MultiCallInfo getMultiCallInfoByCallId(int call_id)
        {
            CylanexConstants.showLog(TAG, "getMultiCallInfoByCallId...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                // Find gives the first entry with the call_id, or null when none match.
                MultiCallInfo call = mMultiCallInfoList.Find(delegate(MultiCallInfo p) { return p.call_id == call_id; });
                return call;
            }
            return null;
        }

        /// <summary>
        /// Creates the list on first use and appends without checking for duplicates.
        /// </summary>
        public static void addNewCallInfo(MultiCallInfo info)
        {
            CylanexConstants.showLog(TAG, "addNewCallInfo...");
            if (mMultiCallInfoList == null)
                mMultiCallInfoList = new List<MultiCallInfo>();
            mMultiCallInfoList.Add(info);
        }

        /// <summary>
        /// Removes only the first entry with the call id. Missing ids are ignored.
        /// </summary>
        public static void removeCallInfoByCallId(int call_id)
        {
            CylanexConstants.showLog(TAG, "removeCallInfoByCallId...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    if (mMultiCallInfoList[i].call_id == call_id)
                    {
                        mMultiCallInfoList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public static int getCallInfoCount()
        {
            CylanexConstants.showLog(TAG, "getCallInfoCount...");
            return mMultiCallInfoList != null ? mMultiCallInfoList.Count : 0;
        }

        /// <summary>
        /// True only when at least one listed call has a positive start_time. hasCall, by contrast,
        /// is true for any listed call.
        /// </summary>
        public static bool hasCallActive()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfighasCallActive...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                MultiCallInfo call;
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    call = mMultiCallInfoList[i];
                    if (call != null && call.start_time > 0) return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same search as getHostMultiCallInfo, but logged under a different name.
        /// </summary>
        public static MultiCallInfo getActiveCallInfo()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetActiveCallInfo...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                MultiCallInfo call;
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    call = mMultiCallInfoList[i];
                    if (call != null && call.start_time > 0) return call;
                }
            }
            return null;
        }

        /// <summary>
        /// True as soon as any multi call is listed, whether or not it has a start time yet.
        /// </summary>
        public static bool hasCall()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigCheck hasCall...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares opposite_user_id with ==. A null or empty list gives false.
        /// </summary>
        public static bool hasSameCallInfo(string opposite_user_id)
        {
            CylanexConstants.showLog(TAG, "hasSameCallInfo...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                return mMultiCallInfoList.Exists(delegate(MultiCallInfo p) { return p.opposite_user_id == opposite_user_id; });
            }
            return false;
        }

        /// <summary>
        /// Clears the list and sets it to null, so hasCall and getCallInfoCount report none
        /// afterwards.
        /// </summary>
        public static void clearMultiCallInfo()
        {
            CylanexConstants.showLog(TAG, "clearMultiCallInfo...");
            if (mMultiCallInfoList != null)
            {
                mMultiCallInfoList.Clear();
                mMultiCallInfoList = null;
            }
        }

        /// <summary>
        /// Returns the call's is_finishCall flag. When the list is empty or the call id is not
        /// found, it returns true, so an unknown call is reported as finished.
        /// </summary>
        public static bool getFinishCallByCallId(int call_id)
        {
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0)
            {
                for (int i = 0; i < mMultiCallInfoList.Count; i++)
                {
                    if (mMultiCallInfoList[i].call_id == call_id)
                    {
                        return mMultiCallInfoList[i].is_finishCall;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each listed call is handed to the multi-call screen to hang up. Nothing happens when the
        /// screen reference is null.
        /// </summary>
        public static void hangupAllMultiCall()
        {
            CylanexConstants.showLog(TAG, "closeMultiCallScreen...");
            if (mMultiCallInfoList != null && mMultiCallInfoList.Count > 0 && mMultiCallScreen != null)
            {
                foreach (MultiCallInfo info in mMultiCallInfoList)
                {
                    mMultiCallScreen.hangupMuitiCallByCallId(info.call_id);
                }
            }
        }

        public static void closeMultiCallScreen()
        {
            CylanexConstants.showLog(TAG, "closeMultiCallScreen...");
            if (mMultiCallScreen != null)
            {
                mMultiCallScreen.Close();
            }
        }

        public static MultiCallScreen getMultiCallScreen()
        {
            return mMultiCallScreen;
        }
        #endregion

        /// <summary>
        /// Looks the provision info up through UserDAO on every call. Unlike getDomainBean, the
        /// result is not cached.
        /// </summary>
        public static ProvisionInfo getProvisionInfo()
        {
            return UserDAO.getProvisionInfo(getCurrentUserId());
        }

        public static void initCreateNewConfOrGroupChatScreen()
        {
            CylanexConfig.mCreateNewConfOrGroupChatScreen = null;
        }

        /// <summary>
        /// True for any non-empty UUID. setInConferenceCallGroupUUID and
        /// initInConferenceCallGroupUUID are the only methods here that change it.
        /// </summary>
        public static bool isInConferenceCall()
        {
            return !String.IsNullOrEmpty(mInCallConferenceGroupUUID);
        }

        public static bool isInMeetingKey()
        {
            return !String.IsNullOrEmpty(mMeetingKey);
        }

        /// <summary>
        /// Returns the registered conference window whose UUID equals the in-call UUID, or null
        /// when no call is in progress or no window matches.
        /// </summary>
        public static ConferenceGroupScreen getInCallConferenceWindow()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetInCallConferenceWindow...");
            if (!String.IsNullOrEmpty(mInCallConferenceGroupUUID) && mConferenceGroupWindowList != null && mConferenceGroupWindowList.Count > 0)
            {
                for (int i = 0; i < mConferenceGroupWindowList.Count; i++)
                {
                    if (mInCallConferenceGroupUUID.Equals(mConferenceGroupWindowList[i].getGroupUUID()))
                    {
                        return mConferenceGroupWindowList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null or empty UUID without searching. Otherwise the first window with
        /// an equal UUID is returned.
        /// </summary>
        public static ConferenceGroupScreen getConferenceWindowByGroupUUID(string groupUUID)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetConferenceWindowByGroupUUID...");
            if (!String.IsNullOrEmpty(groupUUID) && mConferenceGroupWindowList != null && mConferenceGroupWindowList.Count > 0)
            {
                for (int i = 0; i < mConferenceGroupWindowList.Count; i++)
                {
                    if (groupUUID.Equals(mConferenceGroupWindowList[i].getGroupUUID()))
                    {
                        return mConferenceGroupWindowList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The getters for the window lists never return null: a missing list is recreated empty
        /// before it is returned.
        /// </summary>
        public static List<ContactInfoWindow> getContactInfoWindowList()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetContactInfoWindowList...");
            if (mContactInfoWindowList == null)
            {
                mContactInfoWindowList = new List<ContactInfoWindow>();
            }
            return mContactInfoWindowList;
        }

        public static void addContactInfoWindow(ContactInfoWindow window)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigaddContactInfoWindow...");
            if (mContactInfoWindowList == null)
            {
                mContactInfoWindowList = new List<ContactInfoWindow>();
            }
            mContactInfoWindowList.Add(window);
        }

        /// <summary>
        /// Removes by position. An index at or past the end is ignored.
        /// </summary>
        public static void removeContactInfoWindow(int i)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigremoveContactInfoWindow...");
            if (mContactInfoWindowList != null && i < mContactInfoWindowList.Count)
            {
                mContactInfoWindowList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Closes each window in place but does not remove any entry from the list here.
        /// </summary>
        public static void closeAllContactsInfoWindow()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigcloseAllContactsInfoWindow...");
            if (mContactInfoWindowList != null && mContactInfoWindowList.Count > 0)
            {
                for (int i = 0; i < mContactInfoWindowList.Count; i++)
                {
                    mContactInfoWindowList[i].Close();
                }
            }
        }

        public static List<MessageWindow> getMessageWindowList()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetMessageWindowList...");
            if (mMessageWindowList == null)
            {
                mMessageWindowList = new List<MessageWindow>();
            }
            return mMessageWindowList;
        }

        public static void addMessageWindow(MessageWindow window)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigaddMessageWindow...");
            if (mMessageWindowList == null)
            {
                mMessageWindowList = new List<MessageWindow>();
            }
            mMessageWindowList.Add(window);
        }

        public static void removeMessageWindow(int i)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigremoveMessageWindow...");
            if (mMessageWindowList != null && i < mMessageWindowList.Count)
            {
                mMessageWindowList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes the first window whose opposite user id equals userId, without closing it.
        /// </summary>
        public static void removeMessageWindow(String userId)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigremoveMessageWindow...");
            for (int i = 0; i < mMessageWindowList.Count; i++)
            {
                String mycode = mMessageWindowList[i].getOppositeUserId();
                if (mycode.Equals(userId))
                {
                    mMessageWindowList.RemoveAt(i);
                    return;
                }
            }
        }

        public static void closeAllMessageWindow()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigcloseAllMessageWindow...");
            if (mMessageWindowList != null && mMessageWindowList.Count > 0)
            {
                // Runs from the last index down, so if closing a window removes it from this list,
                // the indices still to be visited do not shift.
                for (int i = mMessageWindowList.Count - 1; i >= 0; i--)
                {
                    mMessageWindowList[i].Close();
                }
            }
        }

        public static List<GroupWindow> getGroupWindowList()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetGroupWindowList...");
            if (mGroupWindowList == null)
            {
                mGroupWindowList = new List<GroupWindow>();
            }
            return mGroupWindowList;
        }

        public static void addGroupWindow(GroupWindow window)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigaddGroupWindow...");
            if (mGroupWindowList == null)
            {
                mGroupWindowList = new List<GroupWindow>();
            }
            mGroupWindowList.Add(window);
        }
        /// <summary>
        /// Skips windows whose group id is null or empty, and returns the first one whose id equals
        /// group_id.
        /// </summary>
        public static GroupWindow getGroupWindowByGroup_id(string group_id)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetGroupWindowByGroup_id...");
            if (mGroupWindowList != null)
            {
                for (int i = 0; i < mGroupWindowList.Count; i++)
                {
                    GroupWindow window = mGroupWindowList[i];
                    if (!string.IsNullOrEmpty(window.getGroupId()) && window.getGroupId().Equals(group_id))
                    {
                        return window;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the first matching window and does not close it. Entries with a null or
        /// empty id are skipped.
        /// </summary>
        public static void removeGroupWindow(string group_id)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigremoveConferenceGroupWindow...");
            for (int i = 0; i < mGroupWindowList.Count; i++)
            {
                String mycode = mGroupWindowList[i].getGroupId();
                if (!string.IsNullOrEmpty(mycode) && mycode.Equals(group_id))
                {
                    mGroupWindowList.RemoveAt(i);
                    return;
                }
            }
        }

        public static void closeAllGroupWindow()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigcloseAllGroupWindow...");
            if (mGroupWindowList != null && mGroupWindowList.Count > 0)
            {
                // Walks backward for the same reason as closeAllMessageWindow.
                for (int i = mGroupWindowList.Count - 1; i >= 0; i--)
                {
                    mGroupWindowList[i].Close();
                }
            }
        }

        public static List<ConferenceGroupScreen> getConferenceGroupWindowList()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfiggetConferenceGroupWindowList...");
            if (mConferenceGroupWindowList == null)
            {
                mConferenceGroupWindowList = new List<ConferenceGroupScreen>();
            }
            return mConferenceGroupWindowList;
        }

        public static void addConferenceGroupWindow(ConferenceGroupScreen window)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigaddConferenceGroupWindow...");
            if (mConferenceGroupWindowList == null)
            {
                mConferenceGroupWindowList = new List<ConferenceGroupScreen>();
            }
            mConferenceGroupWindowList.Add(window);
        }

        /// <summary>
        /// Removes by position. An index at or past the end is ignored.
        /// </summary>
        public static void removeConferenceGroupWindow(int i)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigremoveConferenceGroupWindow...");
            if (mConferenceGroupWindowList != null && i < mConferenceGroupWindowList.Count)
            {
                mConferenceGroupWindowList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes the first window whose UUID equals groupUUID, without closing it.
        /// </summary>
        public static void removeConferenceGroupWindow(String groupUUID)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigremoveConferenceGroupWindow...");
            for (int i = 0; i < mConferenceGroupWindowList.Count; i++)
            {
                String mycode = mConferenceGroupWindowList[i].getGroupUUID();
                if (!String.IsNullOrEmpty(mycode) && mycode.Equals(groupUUID))
                {
                    mConferenceGroupWindowList.RemoveAt(i);
                    return;
                }
            }
        }

        public static void closeAllConferenceGroupWindow()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigcloseAllConferenceGroupWindow...");
            if (mConferenceGroupWindowList != null && mConferenceGroupWindowList.Count > 0)
            {
                // Walks backward so that any removal triggered by Close leaves the remaining
                // indices valid.
                for (int i = mConferenceGroupWindowList.Count - 1; i >= 0; i--)
                {
                    mConferenceGroupWindowList[i].Close();
                }
            }
        }

        public static void closeAllSettingsWindow()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigcloseAllSettingsWindow...");
            // Passes the request to SettingsUI, which manages those windows itself.
            SettingsUI.closeAllSettingsWindow();
        }

        public static void closeAllDialpadNewUI()
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigcloseAllDialpadNewUI...");
            DialpadNewUI.closeAllDialpadNewUI();
        }

        /// <summary>
        /// Given to every contact window that showContactInfoView creates. When called with a
        /// contact id, it drops the first registered window with that id; it reaches the list
        /// through getContactInfoWindowList, so a null list is recreated first.
        /// </summary>
        private class CloseContactInfoListener : ContactInfoWindow.OnCloseContactInfoWindowListener
        {
            public void onCloseContactInfoWindow(int contactId)
            {
                CylanexConstants.showLog("[CYLANEX]CylanexConfigonCloseContactInfoWindow...");
                for (int i = 0; i < getContactInfoWindowList().Count; i++)
                {
                    int tmpContactId = getContactInfoWindowList()[i].getContactId();
                    if (tmpContactId == contactId)
                    {
                        getContactInfoWindowList().RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Brings an already-open window for the contact to the front instead of opening a second
        /// one. A new window is built only when the user is not an agent, so for agents this does
        /// nothing if no window is open.
        /// </summary>
        public static void showContactInfoView(int itemContactID)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigshowContactInfoView...");
            for (int i = 0; i < getContactInfoWindowList().Count; i++)
            {
                int contactId = getContactInfoWindowList()[i].getContactId();
                if (contactId == itemContactID)
                {
                    getContactInfoWindowList()[i].Activate();
                    return;
                }
            }
            if (!getIsAgent())
            {
                ContactInfoWindow window = new ContactInfoWindow(getCurrentUserId(), itemContactID, new CloseContactInfoListener());
                window.Show();
                // The window is registered after Show, tagged with CloseContactInfoListener so its
                // removal can later be found by contact id.
                getContactInfoWindowList().Add(window);
            }
        }

        /// <summary>
        /// One window per opposite user: an existing one is restored if minimized and activated.
        /// Otherwise a new window opens with empty source and UUID, is registered, and that user's
        /// messages are marked read. Marking read happens only on this new-window path.
        /// </summary>
        public static void showMessageView(String oppositeUserId)
        {

            CylanexConstants.showLog("[CYLANEX]CylanexConfigshowMessageView...");
            for (int i = 0; i < getMessageWindowList().Count; i++)
            {
                String mycode = getMessageWindowList()[i].getOppositeUserId();
                if (mycode.Equals(oppositeUserId))
                {
                    if (getMessageWindowList()[i].WindowState == System.Windows.WindowState.Minimized)
                        getMessageWindowList()[i].WindowState = System.Windows.WindowState.Normal;
                    getMessageWindowList()[i].Activate();
                    return;
                }
            }
            MessageWindow window = new MessageWindow(getCurrentUserId(), oppositeUserId, "", "");
            window.Show();
            getMessageWindowList().Add(window);
            MessageDAO.updateMessageRead(getCurrentUserId(), oppositeUserId);
        }

        /// <summary>
        /// Same flow as the two-argument overload, but passes msg_source and uuid to a newly
        /// created window. An already-open window is brought forward and does not receive them.
        /// </summary>
        public static void showMessageView(String oppositeUserId, String msg_source, String uuid)
        {

            CylanexConstants.showLog("[CYLANEX]CylanexConfigshowMessageView...");
            for (int i = 0; i < getMessageWindowList().Count; i++)
            {
                String mycode = getMessageWindowList()[i].getOppositeUserId();
                if (mycode.Equals(oppositeUserId))
                {
                    if (getMessageWindowList()[i].WindowState == System.Windows.WindowState.Minimized)
                        getMessageWindowList()[i].WindowState = System.Windows.WindowState.Normal;
                    getMessageWindowList()[i].Activate();
                    return;
                }
            }
            MessageWindow window = new MessageWindow(getCurrentUserId(), oppositeUserId, msg_source, uuid);
            window.Show();
            getMessageWindowList().Add(window);
            MessageDAO.updateMessageRead(getCurrentUserId(), oppositeUserId);
        }

        /// <summary>
        /// Unlike showMessageView, an existing window is always set to Normal, so a maximized one
        /// is restored as well. A new window is registered and its unread conference group chat is
        /// marked read under group_id.
        /// </summary>
        public static void showGroupWindow(String group_id, bool iscreate)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigshowGroupWindow...");
            for (int i = 0; i < getGroupWindowList().Count; i++)
            {
                String mycode = getGroupWindowList()[i].getGroupId();
                if (mycode.Equals(group_id))
                {
                    getGroupWindowList()[i].WindowState = System.Windows.WindowState.Normal;
                    getGroupWindowList()[i].Activate();
                    return;
                }
            }
            GroupWindow window = new GroupWindow(getCurrentUserId(), group_id, iscreate);
            window.Show();
            getGroupWindowList().Add(window);
            ConferenceDAO.updateUnreadConferenceGroupChatAsRead(getCurrentUserId(), group_id);
        }

        /// <summary>
        /// An existing window is only activated, with no change to its window state. A new one gets
        /// the group flags, is registered, and has its unread chat marked read.
        /// </summary>
        public static void showConferenceGroupWindow(String groupUUID, bool isGroupChat, bool isAcceptInvite)
        {
            CylanexConstants.showLog("[CYLANEX]CylanexConfigshowConferenceGroupWindow...");
            for (int i = 0; i < getConferenceGroupWindowList().Count; i++)
            {
                String mycode = getConferenceGroupWindowList()[i].getGroupUUID();
                if (mycode.Equals(groupUUID))
                {
                    getConferenceGroupWindowList()[i].Activate();
                    return;
                }
            }
            ConferenceGroupScreen window = new ConferenceGroupScreen(getCurrentUserId(), groupUUID, isGroupChat, isAcceptInvite);
            window.Show();
            getConferenceGroupWindowList().Add(window);
            ConferenceDAO.updateUnreadConferenceGroupChatAsRead(getCurrentUserId(), groupUUID);
        }

        /// <summary>
        /// Does nothing while a create screen is already stored. Otherwise a new screen is shown
        /// and stored, which blocks further ones until initCreateNewConfOrGroupChatScreen clears
        /// it.
        /// </summary>
        public static void showCreateNewConfOrGroupChatScreen(bool isGroupChat, bool isEdit, String groupUUID)
        {
            if (getCreateNewConfOrGroupChatScreen() != null)
            {
                return;
            }
            CreateNewConfOrGroupChatScreen screen = new CreateNewConfOrGroupChatScreen(getCurrentUserId(), isGroupChat, isEdit, groupUUID);
            screen.Show();
            setCreateNewConfOrGroupChatScreen(screen);
        }


        /// <summary>
        /// In both branches the camera list ends up non-null and empty.
        /// </summary>
        public static void clearOnvifCameraList()
        {
            if (mOnvifCameraList != null)
            {
                mOnvifCameraList.Clear();
            }
            else
            {
                mOnvifCameraList = new List<CameraBean>();
            }
        }

        /// <summary>
        /// Ensures the list exists before anything else, so even a rejected bean leaves a non-null
        /// list. Beans that are null or have no name are skipped, and duplicates are not checked.
        /// </summary>
        public static void addOnvifCamera(CameraBean bean)
        {
            if (mOnvifCameraList == null)
            {
                mOnvifCameraList = new List<CameraBean>();
            }
            if (bean == null || String.IsNullOrEmpty(bean.name))
            {
                return;
            }
            mOnvifCameraList.Add(bean);
        }

        /// <summary>
        /// Returns the stored list object, creating an empty one first if needed.
        /// </summary>
        public static List<CameraBean> getOnvifCameraList()
        {
            if (mOnvifCameraList == null)
            {
                mOnvifCameraList = new List<CameraBean>();
            }
            return mOnvifCameraList;
        }

        /// <summary>
        /// Its initializer runs when the class is first used, before any method here, so the list
        /// starts out empty rather than null.
        /// </summary>
        public static List<CameraBean> mOnvifCameraList = new List<CameraBean>();
    }
}
