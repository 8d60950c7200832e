/*
 * Exposes a native library, ezpjsipwrapper.dll, to managed code as static calls for accounts,
 * calls, audio and video devices, desktop sharing, presence, logging and NAT traversal settings.
 * Every import uses the cdecl convention. Most string arguments are converted to null-terminated
 * ANSI copies that exist only for the length of the call, so text outside the current ANSI code
 * page does not survive the trip. All call and device state lives behind the native boundary. The
 * class itself keeps only read-only constants: callback names, call-state names, audio level
 * bounds and orientations. Its one managed body, getnotify, turns a native text pointer into a
 * StringBuilder, and two imports register managed delegates that the native side calls back later.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace EvsaNia
{
    /// <summary>
    /// Has only static members and default internal accessibility, so it acts as a holder for
    /// imports; an instance would carry nothing, since no instance members exist.
    /// </summary>
    class PJSIPFunc
    {
        /// <summary>
        /// The runtime resolves the library and each entry point lazily, on the first call to that
        /// import. A missing DLL or a misspelled export therefore surfaces as DllNotFoundException
        /// or EntryPointNotFoundException at that call, not at startup. Two ints in and one int out
        /// means no marshaling work happens here.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int newAdd(int a, int b);

        /// <summary>
        /// Arguments cross the boundary by position only, so these ten parameters must stay in
        /// exactly the order the native export expects. Swapping two strings still compiles and
        /// silently sends the wrong values. The port travels as text rather than an int, and a null
        /// string arrives on the native side as a null pointer.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int setupuac(int accountid, [MarshalAs(UnmanagedType.LPStr)] string username, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.LPStr)] string domain, [MarshalAs(UnmanagedType.LPStr)] string proxy, int useproxy, [MarshalAs(UnmanagedType.LPStr)] string sipauthid, [MarshalAs(UnmanagedType.LPStr)] string transport, [MarshalAs(UnmanagedType.LPStr)] string port, [MarshalAs(UnmanagedType.LPStr)] string instanceid);

        /// <summary>
        /// The ANSI copy of the version text is released when the call returns, so the native side
        /// must copy it if it keeps it; the same holds for every LPStr argument in this class.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int setuaversion([MarshalAs(UnmanagedType.LPStr)] string version_string);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int resetcodec();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int setcodec([MarshalAs(UnmanagedType.LPStr)] string codec, int priority);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int teardownuac();

        /// <summary>
        /// The misspelled parameter name loaclnumber has no effect, because names do not cross the
        /// P/Invoke boundary; only position and type matter. Every later makecall and
        /// makecallwithheader variant keeps these four leading arguments and appends more after
        /// them.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int makecall([MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string loaclnumber, [MarshalAs(UnmanagedType.LPStr)] string domain, int hasvideo);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int makecall2([MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string loaclnumber, [MarshalAs(UnmanagedType.LPStr)] string domain, int hasvideo, int natType);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int makecall3([MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string loaclnumber, [MarshalAs(UnmanagedType.LPStr)] string domain, int hasvideo, int natType, [MarshalAs(UnmanagedType.LPStr)] string conf_number);

        /// <summary>
        /// The header name and value travel as two separate ANSI strings. Nothing on the managed
        /// side escapes or validates them, so the given text reaches the native call as is.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int makecallwithheader([MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string loaclnumber, [MarshalAs(UnmanagedType.LPStr)] string domain, int hasvideo, [MarshalAs(UnmanagedType.LPStr)] string headername, [MarshalAs(UnmanagedType.LPStr)] string headervalue);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int makecallwithheader2([MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string loaclnumber, [MarshalAs(UnmanagedType.LPStr)] string domain, int hasvideo, [MarshalAs(UnmanagedType.LPStr)] string headername, [MarshalAs(UnmanagedType.LPStr)] string headervalue, int remotenattype);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int transfercall(int callid, [MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string domain);

        /// <summary>
        /// The hasvideo flag is passed alongside the call id here and in answercall below, so the
        /// caller supplies it rather than the binding looking it up.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hangcall(int callId, int hasvideo);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int dialdtmf(int callId, [MarshalAs(UnmanagedType.LPStr)] string sdtmfstr);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int streamfile(int callId, [MarshalAs(UnmanagedType.LPStr)] string smediastr);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int answercall(int callId, int responsecode, int hasvideo);

        /// <summary>
        /// Level and mute travel as separate ints here, while mic_mute and mic_unmute below change
        /// mute with no level. Nothing on the managed side keeps these two paths in step.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int adjustmiclevel(int miclevel, int ismute);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int adjustspeakerlevel(int speakerlevel, int ismute);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mic_mute();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mic_unmute();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int speaker_mute();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int speaker_unmute();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hold(int callid);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int unhold(int callid);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int sendmessage([MarshalAs(UnmanagedType.LPStr)] string sdesturl, [MarshalAs(UnmanagedType.LPStr)] string localnumber, [MarshalAs(UnmanagedType.LPStr)] string smimetype, [MarshalAs(UnmanagedType.LPStr)] string scontent);

        /// <summary>
        /// The runtime builds a native function pointer for the delegate, but that pointer stays
        /// valid only while the delegate object is alive. The caller must hold its own reference,
        /// for example in a static field, for as long as the native side may call back. Otherwise
        /// the garbage collector can reclaim the delegate and the next callback has nothing to run.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_notify_callback(SipStackCallback callback);

        /// <summary>
        /// Imported under a private name, with EntryPoint set to the real export, so the public
        /// name getnotify is free for the managed wrapper below. Because the return type is IntPtr,
        /// the marshaler neither copies nor frees the text, and the native side keeps ownership of
        /// that buffer.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", EntryPoint = "getnotify", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr getnotify_native();

        /// <summary>
        /// Copies the native notification text into managed memory immediately, so later native
        /// changes to that buffer do not affect the result. Each call returns a new StringBuilder.
        /// </summary>
        public static StringBuilder getnotify()
        {
            // If the native pointer is IntPtr.Zero, PtrToStringAnsi returns null, and the
            // StringBuilder constructor treats null as empty. The caller then gets an empty
            // builder rather than an exception. Otherwise text is read up to the first zero byte
            // and decoded with the system ANSI code page.
            return new StringBuilder(Marshal.PtrToStringAnsi(getnotify_native()));
        }

        /// <summary>
        /// The timeout is passed through as a bare int; the native side decides its unit.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void keepAliveFunction(int timeout);

        /// <summary>
        /// No MarshalAs is given, and with no CharSet on the attribute the default Ansi setting
        /// applies. The name is therefore converted the same way as the LPStr strings elsewhere.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VideoCaptureDeviceId(string name);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getMicCount();

        /// <summary>
        /// For a string return value, the marshaler copies the native text and then releases the
        /// returned pointer with CoTaskMemFree. The native function must therefore return memory
        /// that this call can free. The same rule covers getSndDeviceName, getCameraName and
        /// getCameraNames, while getnotify sidesteps it by importing an IntPtr.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string getMicName(int index);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getSndDeviceCount();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string getSndDeviceName(int index);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getCameraCount();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string getCameraName(int index);

        /// <summary>
        /// The StringBuilder is marshaled as a writable buffer sized by its Capacity, and the
        /// native side writes the name into it. No length argument tells the native code how much
        /// room there is. Callers must create it with enough capacity for the longest name plus its
        /// terminating zero; the default capacity is only 16 characters.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getCameraName2(int index, StringBuilder name);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setMicAndPlaybackDevice(int snddev, int playbackdev);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setVideoDevice(int vid_capture_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getVideoDevice();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getMicId();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getSndDeviceId();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int notifyScreenOrientationChanged(int callid, int orientation);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setVideoStreamIsCylanex(int flag);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setVideoDisplayScreenSize(int width, int height);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setVideoCodec([MarshalAs(UnmanagedType.LPStr)] string codecName, int priority);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void requestSendKeyFrame(int callid);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void startSendKeyframe(int callid);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setEnabledBfcp(int flag);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int subscribeToPresence([MarshalAs(UnmanagedType.LPStr)] string phone);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int unsubscribeToPresence([MarshalAs(UnmanagedType.LPStr)] string phone);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int unsubscribeToAllPresence();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int setOnlineStatus(int isonline);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int setOnlineStatusText(int isonline, int activity, [MarshalAs(UnmanagedType.LPStr)] string note);

        /// <summary>
        /// EntryPoint maps the snake_case exports to camelCase managed names. Each EntryPoint
        /// string must match its export exactly, or the first call throws
        /// EntryPointNotFoundException.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", EntryPoint = "start_desktop_share", CallingConvention = CallingConvention.Cdecl)]
        public static extern int startDesktopShare(int callId);

        [DllImport("ezpjsipwrapper.dll", EntryPoint = "stop_desktop_share", CallingConvention = CallingConvention.Cdecl)]
        public static extern int stopDesktopShare(int callId);

        /// <summary>
        /// buf is a raw pointer, so the caller must keep the image memory valid and unmoved for the
        /// whole call, for example by pinning a managed array or using locked bitmap data.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", EntryPoint = "set_desktop_image", CallingConvention = CallingConvention.Cdecl)]
        public static extern int setDesktopImage(int callId, int type, IntPtr buf, int stride_frame, int width, int height);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getAudioPktLostRate(int callId);

        /// <summary>
        /// Returns a double, while getAudioPktLostRate above returns an int, so the two results are
        /// not interchangeable at the call site.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern double getAudioAvePktLostRate(int callId);

        /// <summary>
        /// Six ints passed by position; videoSetSettings below takes the same values without the
        /// leading camera index.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void videoSetAllSettings(int cameraIndex, int width, int height, int frame_rate, int bit_rate, int p2pSupport);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string getCameraNames();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getOnvifDeviceCount();

        /// <summary>
        /// The returned pointer is handed back untouched, with no copy and no free. Reading it and
        /// managing its lifetime are left to the caller, as with startOnvifPreview and
        /// get_video_windows_hwnd.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr getOnvifDeviceInfo(int index);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void startOnvifVideoStream(int call_id, [MarshalAs(UnmanagedType.LPStr)] string url);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopOnvifVideoStream(int call_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_display_layout_mode(int mode);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr startOnvifPreview([MarshalAs(UnmanagedType.LPStr)] string url);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopOnvifPreview();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setLogDir([MarshalAs(UnmanagedType.LPStr)] string logDir);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void printLog([MarshalAs(UnmanagedType.LPStr)] string logStr);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void clearLogDir();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void enable_ice(int enable);

        /// <summary>
        /// Seven arguments, five of them strings, in a fixed order. As with setupuac, only position
        /// matters, so realm, username, password and nouce must be given in exactly this sequence.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setTurnSvr(int enabled, [MarshalAs(UnmanagedType.LPStr)] string turn_svr, [MarshalAs(UnmanagedType.LPStr)] string realm, [MarshalAs(UnmanagedType.LPStr)] string username, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.LPStr)] string nouce, int conn_type);

        /// <summary>
        /// The count travels separately from four fixed URL slots, so the managed side does not
        /// derive it from how many URLs are set. A caller with fewer servers still supplies all
        /// four string arguments.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setStunSvr(int count, [MarshalAs(UnmanagedType.LPStr)] string url1, [MarshalAs(UnmanagedType.LPStr)] string url2, [MarshalAs(UnmanagedType.LPStr)] string url3, [MarshalAs(UnmanagedType.LPStr)] string url4, int ignore_failure);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void request_remote_control(int call_id, int value);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void send_remote_control_response(int call_id, int value1, int value2);

        /// <summary>
        /// The size argument is passed exactly as given and is not computed from the string here;
        /// the same applies to send_mouse_data below.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void send_keyboard_data(int call_id, int size, [MarshalAs(UnmanagedType.LPStr)] string buffer);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void send_mouse_data(int call_id, int size, [MarshalAs(UnmanagedType.LPStr)] string buffer);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void request_show_main_screen(int call_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void request_show_desktopshare(int call_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_speaker_screen_index(int call_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void fix_speaker_screen(int call_id, int index);

        /// <summary>
        /// MarshalAs U1 sends isWn as a single byte, 1 or 0, instead of the four-byte Win32 BOOL
        /// that bool maps to by default. The window handle travels as an int.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void desktop_share_loop(int callId, int typed, int hwnd, [MarshalAs(UnmanagedType.U1)] bool isWn, int width, int height);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void qsync_avc_frame_test();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_hard_encode_use_hw();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_hard_encode_enable(int enable);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void nvidia_cuda_test();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mute_unmute_multi_party_caller(int call_id, int is_myself, int is_mute);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void unmute_all_by_conf();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mute_all_by_conf();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void send_switch_upstream_request(int call_id, [MarshalAs(UnmanagedType.LPStr)] string user_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void videoSetSettings(int width, int height, int frame_rate, int bit_rate, int p2p_support);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void videoSetResolution(int width, int height);

        /// <summary>
        /// The byte array is passed as a pointer to its first element, pinned for the call, with no
        /// length argument. The caller chooses the text encoding by how it fills the bytes, and the
        /// native side has to find the end by itself.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_meeting_username(byte[] display_name);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void vid_send_call_action_command(int call_id, int action, int param, [MarshalAs(UnmanagedType.LPStr)] string target);

        /// <summary>
        /// Returns a count while also filling the StringBuilder, so the capacity rule described at
        /// getCameraName2 applies here too.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getCamerasCount(StringBuilder devicesstr);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getSpeakersCount();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getMicsCount();

        /// <summary>
        /// Same capacity rule as getCameraName2; the same applies to getMicNameByindex below.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getSpeakerNameByindex(int index, StringBuilder name);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getMicNameByindex(int index, StringBuilder name);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_default_speaker_index();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_default_mic_index();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_default_speaker_by_index(int index);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_default_mic_by_index(int index);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_aud_support_p2p(int enable);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_session_has_video(int call_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_session_has_audio(int call_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int reinvite_call(int call_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int controlaudiodevice();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_pause_display_video(int pause);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_vid_layout_mode();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_audio_only_meeting(int audio_only);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int show_preview_window();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hide_preview_window();

        /// <summary>
        /// The parent window handle goes as a 32-bit int, as in desktop_share_loop, while
        /// get_video_windows_hwnd returns a pointer-sized IntPtr. Converting between the two forms
        /// is left to the caller.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_sdl_parent_window(int hwnd);

        /// <summary>
        /// Extends the makecall3 argument list with a trailing account_id. Here the parameter is
        /// spelled localnumber, which changes nothing at the boundary.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int makecall4([MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string localnumber, [MarshalAs(UnmanagedType.LPStr)] string domain, int hasvideo, int remoteNatType, [MarshalAs(UnmanagedType.LPStr)] string conf_number, int account_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int makecallwithheader4([MarshalAs(UnmanagedType.LPStr)] string callnumber, [MarshalAs(UnmanagedType.LPStr)] string localnumber, [MarshalAs(UnmanagedType.LPStr)] string domain, int hasvideo, [MarshalAs(UnmanagedType.LPStr)] string headerName, [MarshalAs(UnmanagedType.LPStr)] string headerValue, int remoteNatType, [MarshalAs(UnmanagedType.LPStr)] string conf_number, int account_id);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int clear_snd_acc_info();

        /// <summary>
        /// Takes the same ten leading parameters as setupuac, in the same order, plus a trailing
        /// disabled int. Argument order must match the native export just as strictly.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int set_second_acc_info(int accountid, [MarshalAs(UnmanagedType.LPStr)] string username, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.LPStr)] string domain, [MarshalAs(UnmanagedType.LPStr)] string proxy, int useproxy, [MarshalAs(UnmanagedType.LPStr)] string sipauthid, [MarshalAs(UnmanagedType.LPStr)] string transport, [MarshalAs(UnmanagedType.LPStr)] string port, [MarshalAs(UnmanagedType.LPStr)] string instanceid, int disabled);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int add_secondary_acc();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int media_foundation_start_record([MarshalAs(UnmanagedType.LPStr)] string filepath);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int media_foundation_stop_record();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void videoSupportP2P(int p2pSupport);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_video_windows_hwnd();

        /// <summary>
        /// The same delegate lifetime rule as set_notify_callback applies: the caller must keep the
        /// delegate referenced while the native side may still invoke it.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_sdl_win_event_callback(SipSdlCallback callback);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_use_for_ipphone(int enabled);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stoprecordwave();

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int recordwave([MarshalAs(UnmanagedType.LPStr)] string filename);

        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopstreamfile(int player_id);

        /// <summary>
        /// Declared with the same signature as streamfile but bound to a separate export.
        /// stopstreamfile above takes a player id rather than a call id.
        /// </summary>
        [DllImport("ezpjsipwrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int streamfile1(int callId, [MarshalAs(UnmanagedType.LPStr)] string smediastr);

        /// <summary>
        /// These names are static readonly fields, not const, so they cannot serve as case labels
        /// in a switch. Matching notification text against them needs if/else with == or
        /// string.Equals, which compare ordinally and case-sensitively by default.
        /// </summary>
        public static readonly string CALLBACK_ONINCOMINGCALL = "onIncomingCall";
        public static readonly string CALLBACK_ONMESSAGE = "onMessage";
        public static readonly string CALLBACK_ONMESSAGESTATUS = "onMessageStatus";
        public static readonly string CALLBACK_ONCALLSTATE = "onCallState";
        public static readonly string CALLBACK_ONREGISTERSTATUS = "onRegisterStatus";
        public static readonly string CALLBACK_ONVIDSTREAMACTIONREQ = "onVidStreamActionReq";
        public static readonly string CALLBACK_ONVIDEORECEIVETIMEOUT = "onVideoReceiveTimeout";
        /// <summary>
        /// Not a callback name, though it is declared among them.
        /// </summary>
        public static readonly string CALL_VIDEO_WINDOW = "Cylanex video";

        /// <summary>
        /// The key and mouse constants have values ending in Key and Mouse, shorter than their
        /// field names suggest. Matching must use the field values, not text derived from the field
        /// names.
        /// </summary>
        public static readonly string CALLBACK_ONREMOTECONTROLREQ = "onRemoteControlReq";
        public static readonly string CALLBACK_ONREMOTECONTROLRSP = "onRemoteControlRsp";
        public static readonly string CALLBACK_ONREMOTECONTROLKEYOPS = "onRemoteControlKey";
        public static readonly string CALLBACK_ONREMOTECONTROLMOUSECTRL = "onRemoteControlMouse";

        /// <summary>
        /// All call-state values are lowercase. Because default string comparison is
        /// case-sensitive, a state reported as "Confirmed" would not equal CALL_STATE_CONFIRMED.
        /// </summary>
        public static readonly string CALL_STATE_CALLING = "calling";
        public static readonly string CALL_STATE_EARLY = "early";
        public static readonly string CALL_STATE_CONNECTING = "connecting";
        public static readonly string CALL_STATE_CONFIRMED = "confirmed";
        public static readonly string CALL_STATE_DISCONNECTED = "disconnected";
        public static readonly string CALL_STATE_INCOMING = "incoming";

        /// <summary>
        /// Mic and speaker levels both run from 0 to 30, with defaults of 5 and 10, and both mute
        /// values equal the bottom of that range, 0. The level imports pass values straight through
        /// without clamping, so a value such as 45 reaches the native side unchanged.
        /// </summary>
        public static readonly int MAX_MIC_LEVEL = 30;
        public static readonly int DEFAULT_MIC_LEVEL = 5;
        public static readonly int MUTE_MIC = 0;
        public static readonly int MAX_SPEAKER_LEVEL = 30;
        public static readonly int DEFAULT_SPEAKER_LEVEL = 10;
        public static readonly int MUTE_SPEAKER = 0;
        /// <summary>
        /// Portrait is 0 and landscape is 1. notifyScreenOrientationChanged takes a plain int, and
        /// nothing in this class limits that argument to these two values.
        /// </summary>
        public static readonly int ORIENTATION_PORTRAIT = 0;
        public static readonly int ORIENTATION_LANDSCAPE = 1;
    }
}
