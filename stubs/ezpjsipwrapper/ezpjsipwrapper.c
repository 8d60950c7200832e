/*
 * Stand-in for ezpjsipwrapper, the native SIP/media engine that the client drives through
 * PJSIPFunc. The real engine is a device library that can't be had here, so this file only
 * exports every function PJSIPFunc imports, with the same C signature, and does no SIP or media
 * work: set-up and control calls succeed (0), a call attempt to a number gets a new call id as the
 * engine's would (-1 without a number), device counts are 0, names are empty and the notify
 * callback is kept but never called, as nothing happens on the network. printLog is real: it appends each line to the file named by EZPJSIPWRAPPER_LOG, else
 * to ezpjsipwrapper.log in the folder given to setLogDir, else in the current folder.
 *
 * Build: gcc -shared -fPIC -o libezpjsipwrapper.so ezpjsipwrapper.c
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

/* SipStackCallback: one engine notification (JSON). SipSdlCallback: video window event. */
typedef void (*sip_stack_callback)(const char *notify);
typedef void (*sip_sdl_callback)(int type, int data1, int data2);

static sip_stack_callback notify_callback;
static sip_sdl_callback sdl_callback;
static char log_dir[1024];
static int next_call_id;

/* Returned strings are freed by the caller's marshaller, so each one is a fresh heap copy. */
static char *empty_string(void) { return strdup(""); }

static void clear_buf(char *buf) { if (buf) buf[0] = '\0'; }

/* The id of a new outgoing call; the app places calls from one worker thread. */
static int new_call(const char *callnumber) { return callnumber && *callnumber ? next_call_id++ : -1; }

static const char *log_path(char *buf, size_t size)
{
    const char *env = getenv("EZPJSIPWRAPPER_LOG");
    if (env && *env) return env;
    snprintf(buf, size, "%s%sezpjsipwrapper.log", log_dir, log_dir[0] ? "/" : "");
    return buf;
}

EXPORT void printLog(const char *logStr)
{
    char buf[1100];
    size_t len;
    FILE *f;
    if (!logStr) return;
    f = fopen(log_path(buf, sizeof buf), "a");
    if (!f) return;
    len = strlen(logStr);
    fputs(logStr, f);
    if (len == 0 || logStr[len - 1] != '\n') fputc('\n', f);
    fclose(f);
}

EXPORT void setLogDir(const char *logDir) { snprintf(log_dir, sizeof log_dir, "%s", logDir ? logDir : ""); }
EXPORT void clearLogDir(void) { char buf[1100]; remove(log_path(buf, sizeof buf)); }

EXPORT void set_notify_callback(sip_stack_callback callback) { notify_callback = callback; }
EXPORT void set_sdl_win_event_callback(sip_sdl_callback callback) { sdl_callback = callback; }
EXPORT char *getnotify(void) { return empty_string(); }

EXPORT int newAdd(int a, int b) { return a + b; }
EXPORT int setupuac(int accountid, const char *username, const char *password, const char *domain, const char *proxy, int useproxy, const char *sipauthid, const char *transport, const char *port, const char *instanceid) { return 0; }
EXPORT int setuaversion(const char *version_string) { return 0; }
EXPORT int resetcodec(void) { return 0; }
EXPORT int setcodec(const char *codec, int priority) { return 0; }
EXPORT int teardownuac(void) { return 0; }
EXPORT int makecall(const char *callnumber, const char *loaclnumber, const char *domain, int hasvideo) { return new_call(callnumber); }
EXPORT int makecall2(const char *callnumber, const char *loaclnumber, const char *domain, int hasvideo, int natType) { return new_call(callnumber); }
EXPORT int makecall3(const char *callnumber, const char *loaclnumber, const char *domain, int hasvideo, int natType, const char *conf_number) { return new_call(callnumber); }
EXPORT int makecallwithheader(const char *callnumber, const char *loaclnumber, const char *domain, int hasvideo, const char *headername, const char *headervalue) { return new_call(callnumber); }
EXPORT int makecallwithheader2(const char *callnumber, const char *loaclnumber, const char *domain, int hasvideo, const char *headername, const char *headervalue, int remotenattype) { return new_call(callnumber); }
EXPORT int transfercall(int callid, const char *callnumber, const char *domain) { return 0; }
EXPORT int hangcall(int callId, int hasvideo) { return 0; }
EXPORT int dialdtmf(int callId, const char *sdtmfstr) { return 0; }
EXPORT int streamfile(int callId, const char *smediastr) { return 0; }
EXPORT int answercall(int callId, int responsecode, int hasvideo) { return 0; }
EXPORT int adjustmiclevel(int miclevel, int ismute) { return 0; }
EXPORT int adjustspeakerlevel(int speakerlevel, int ismute) { return 0; }
EXPORT int mic_mute(void) { return 0; }
EXPORT int mic_unmute(void) { return 0; }
EXPORT int speaker_mute(void) { return 0; }
EXPORT int speaker_unmute(void) { return 0; }
EXPORT int hold(int callid) { return 0; }
EXPORT int unhold(int callid) { return 0; }
EXPORT int sendmessage(const char *sdesturl, const char *localnumber, const char *smimetype, const char *scontent) { return 0; }
EXPORT void keepAliveFunction(int timeout) { }
EXPORT int VideoCaptureDeviceId(const char *name) { return 0; }
EXPORT int getMicCount(void) { return 0; }
EXPORT char *getMicName(int index) { return empty_string(); }
EXPORT int getSndDeviceCount(void) { return 0; }
EXPORT char *getSndDeviceName(int index) { return empty_string(); }
EXPORT int getCameraCount(void) { return 0; }
EXPORT char *getCameraName(int index) { return empty_string(); }
EXPORT void getCameraName2(int index, char *name) { clear_buf(name); }
EXPORT void setMicAndPlaybackDevice(int snddev, int playbackdev) { }
EXPORT void setVideoDevice(int vid_capture_id) { }
EXPORT int getVideoDevice(void) { return 0; }
EXPORT int getMicId(void) { return 0; }
EXPORT int getSndDeviceId(void) { return 0; }
EXPORT int notifyScreenOrientationChanged(int callid, int orientation) { return 0; }
EXPORT void setVideoStreamIsCylanex(int flag) { }
EXPORT void setVideoDisplayScreenSize(int width, int height) { }
EXPORT void setVideoCodec(const char *codecName, int priority) { }
EXPORT void requestSendKeyFrame(int callid) { }
EXPORT void startSendKeyframe(int callid) { }
EXPORT void setEnabledBfcp(int flag) { }
EXPORT int subscribeToPresence(const char *phone) { return 0; }
EXPORT int unsubscribeToPresence(const char *phone) { return 0; }
EXPORT int unsubscribeToAllPresence(void) { return 0; }
EXPORT int setOnlineStatus(int isonline) { return 0; }
EXPORT int setOnlineStatusText(int isonline, int activity, const char *note) { return 0; }
EXPORT int start_desktop_share(int callId) { return 0; }
EXPORT int stop_desktop_share(int callId) { return 0; }
EXPORT int set_desktop_image(int callId, int type, void *buf, int stride_frame, int width, int height) { return 0; }
EXPORT int getAudioPktLostRate(int callId) { return 0; }
EXPORT double getAudioAvePktLostRate(int callId) { return 0.0; }
EXPORT void videoSetAllSettings(int cameraIndex, int width, int height, int frame_rate, int bit_rate, int p2pSupport) { }
EXPORT char *getCameraNames(void) { return empty_string(); }
EXPORT int getOnvifDeviceCount(void) { return 0; }
EXPORT void *getOnvifDeviceInfo(int index) { return NULL; }
EXPORT void startOnvifVideoStream(int call_id, const char *url) { }
EXPORT void stopOnvifVideoStream(int call_id) { }
EXPORT void set_display_layout_mode(int mode) { }
EXPORT void *startOnvifPreview(const char *url) { return NULL; }
EXPORT void stopOnvifPreview(void) { }
EXPORT void enable_ice(int enable) { }
EXPORT void setTurnSvr(int enabled, const char *turn_svr, const char *realm, const char *username, const char *password, const char *nouce, int conn_type) { }
EXPORT void setStunSvr(int count, const char *url1, const char *url2, const char *url3, const char *url4, int ignore_failure) { }
EXPORT void request_remote_control(int call_id, int value) { }
EXPORT void send_remote_control_response(int call_id, int value1, int value2) { }
EXPORT void send_keyboard_data(int call_id, int size, const char *buffer) { }
EXPORT void send_mouse_data(int call_id, int size, const char *buffer) { }
EXPORT void request_show_main_screen(int call_id) { }
EXPORT void request_show_desktopshare(int call_id) { }
EXPORT int get_speaker_screen_index(int call_id) { return 0; }
EXPORT void fix_speaker_screen(int call_id, int index) { }
EXPORT void desktop_share_loop(int callId, int typed, int hwnd, unsigned char isWn, int width, int height) { }
EXPORT void qsync_avc_frame_test(void) { }
EXPORT int get_hard_encode_use_hw(void) { return 0; }
EXPORT void set_hard_encode_enable(int enable) { }
EXPORT void nvidia_cuda_test(void) { }
EXPORT void mute_unmute_multi_party_caller(int call_id, int is_myself, int is_mute) { }
EXPORT void unmute_all_by_conf(void) { }
EXPORT void mute_all_by_conf(void) { }
EXPORT void send_switch_upstream_request(int call_id, const char *user_id) { }
EXPORT void videoSetSettings(int width, int height, int frame_rate, int bit_rate, int p2p_support) { }
EXPORT void videoSetResolution(int width, int height) { }
EXPORT void set_meeting_username(const unsigned char *display_name) { }
EXPORT void vid_send_call_action_command(int call_id, int action, int param, const char *target) { }
EXPORT int getCamerasCount(char *devicesstr) { clear_buf(devicesstr); return 0; }
EXPORT int getSpeakersCount(void) { return 0; }
EXPORT int getMicsCount(void) { return 0; }
EXPORT void getSpeakerNameByindex(int index, char *name) { clear_buf(name); }
EXPORT void getMicNameByindex(int index, char *name) { clear_buf(name); }
EXPORT int get_default_speaker_index(void) { return 0; }
EXPORT int get_default_mic_index(void) { return 0; }
EXPORT void set_default_speaker_by_index(int index) { }
EXPORT void set_default_mic_by_index(int index) { }
EXPORT void set_aud_support_p2p(int enable) { }
EXPORT int get_session_has_video(int call_id) { return 0; }
EXPORT int get_session_has_audio(int call_id) { return 0; }
EXPORT int reinvite_call(int call_id) { return 0; }
EXPORT int controlaudiodevice(void) { return 0; }
EXPORT void set_pause_display_video(int pause) { }
EXPORT int get_vid_layout_mode(void) { return 0; }
EXPORT void set_audio_only_meeting(int audio_only) { }
EXPORT int show_preview_window(void) { return 0; }
EXPORT int hide_preview_window(void) { return 0; }
EXPORT void set_sdl_parent_window(int hwnd) { }
EXPORT int makecall4(const char *callnumber, const char *localnumber, const char *domain, int hasvideo, int remoteNatType, const char *conf_number, int account_id) { return new_call(callnumber); }
EXPORT int makecallwithheader4(const char *callnumber, const char *localnumber, const char *domain, int hasvideo, const char *headerName, const char *headerValue, int remoteNatType, const char *conf_number, int account_id) { return new_call(callnumber); }
EXPORT int clear_snd_acc_info(void) { return 0; }
EXPORT int set_second_acc_info(int accountid, const char *username, const char *password, const char *domain, const char *proxy, int useproxy, const char *sipauthid, const char *transport, const char *port, const char *instanceid, int disabled) { return 0; }
EXPORT int add_secondary_acc(void) { return 0; }
EXPORT int media_foundation_start_record(const char *filepath) { return 0; }
EXPORT int media_foundation_stop_record(void) { return 0; }
EXPORT void videoSupportP2P(int p2pSupport) { }
EXPORT void *get_video_windows_hwnd(void) { return NULL; }
EXPORT void set_use_for_ipphone(int enabled) { }
EXPORT void stoprecordwave(void) { }
EXPORT int recordwave(const char *filename) { return 0; }
EXPORT void stopstreamfile(int player_id) { }
EXPORT int streamfile1(int callId, const char *smediastr) { return 0; }
