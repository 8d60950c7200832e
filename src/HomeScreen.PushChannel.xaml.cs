/*
 * Receives push messages over a WebSocket and applies them to the local database and the open
 * windows. The socket's OnMessage handler adds each raw text frame to messageQueue under a lock
 * and sets autoResetEvent. webSocketBackgroundWorker_DoWork takes frames off the queue one by one,
 * parses them, writes chats, groups, whatsup rows and messages through the DAO classes, and then
 * calls ReportProgress with a kind code and a payload. webSocketBackgroundWorker_ProgressChanged
 * switches on that code and calls one progress_* handler, which updates group windows, the meeting
 * screen and the home lists inside Dispatcher.Invoke. A 5-second DispatcherTimer rebuilds or
 * reconnects the socket, and a separate relogin worker refreshes the tokens and then calls
 * initPJSIP.
 */
using EvsaNia.Conference;
using EvsaNia.Contacts;
using EvsaNia.Meeting;
using EvsaNia.Messages;
using EvsaNia.Sockets;
using EvsaNia.SqliteHelpers;
using EvsaNia.user;
using EvsaNia.User;
using EvsaNia.Utils;
using EvsaNia.Widgets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using WebSocketSharp;

namespace EvsaNia
{
    /// <summary>
    /// HomeScreen.xaml 的交互逻辑
    /// </summary>
    public partial class HomeScreen : Window
    {
        /// <summary>
        /// Endless consumer loop on the worker thread. It handles one frame per pass and blocks on
        /// autoResetEvent when the queue is empty. Every handled case ends with continue, so the
        /// loop never returns on its own. An exception from a parse or DAO call ends the loop and
        /// arrives in webSocketBackgroundWorker_RunWorkerCompleted as e.Error.
        /// </summary>
        private void webSocketBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                // Count is read outside the lock. Only this loop dequeues, so a positive count
                // means the Dequeue below has an item. If a frame arrives between an empty check
                // and WaitOne, the event is still set, so WaitOne returns at once and the frame is
                // not missed.
                if (messageQueue.Count > 0)
                {
                    string message = string.Empty;
                    // Uses the same lock object as the OnMessage handler that enqueues, because
                    // Queue<string> is not safe for a reader and a writer on different threads.
                    lock (messageQueue)
                    {
                        message = messageQueue.Dequeue();
                    }
                    // Skips an empty frame without parsing it. Control goes to the continue at the
                    // bottom and the queue is checked again.
                    if (!string.IsNullOrEmpty(message))
                    {
                        // A null result from the parser drops the frame silently.
                        MessageJSONBean bean = MessageJSONUtils.readMessageJSON(message);
                        if (bean != null)
                        {
                            // GROUP-type frames carry the group id in to_user_id. Every other
                            // type, including group membership changes and one-to-one messages,
                            // goes to the else branch, where the group id is in group_id.
                            if (bean.type.Equals(MessageType.MSG_TYPE_GROUP))
                            {
                                // create_time doubles as the conference chat's chat_local_id. A
                                // frame whose create_time is already stored is dropped, so a
                                // repeated frame is applied once. This check runs before the
                                // graffiti, invite and notify cases too.
                                if (ConferenceDAO.checkConferenceChatBychat_local_id(CylanexConfig.getCurrentUserId(), bean.create_time))
                                    continue;
                                // Graffiti is not stored. The Status carries the sender id and the
                                // raw content with action 0, and progress_socket_group_graffiti
                                // uses them to redraw that sender's drawing window.
                                if (bean.msg_type == MessageType.MSG_TYPE_GRAFFITI)
                                {
                                    Status status = new Status(bean.from_user_id, bean.msg_content, 0);
                                    // on_message_lock is held only around the ReportProgress call,
                                    // and every report in this loop is wrapped the same way.
                                    // ReportProgress posts the call to ProgressChanged and returns
                                    // without waiting for it.
                                    Monitor.Enter(on_message_lock);
                                    webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_GRAFFITI, status);
                                    Monitor.Exit(on_message_lock);

                                    continue;
                                }
                                else if (bean.msg_type == MessageType.MSG_TYPE_CONF_INVITE)
                                {
                                    // The invite is saved before it is reported, so the UI handler
                                    // can read the stored conference by the group_uuid it
                                    // receives.
                                    ConferenceBean conferenceBean = ConferenceJSONUtils.getConferenceBeanByJSON(bean.msg_content);
                                    ConferenceDAO.saveConferenceBean(CylanexConfig.getCurrentUserId(), conferenceBean);
                                    LogUtils.info(TAG, "Conference invite group uuid = " + conferenceBean.group_uuid);
                                    Monitor.Enter(on_message_lock);
                                    webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_CONFERENCE_INVITE, conferenceBean.group_uuid);
                                    Monitor.Exit(on_message_lock);

                                    continue;
                                }
                                else if (bean.msg_type == MessageType.MSG_TYPE_CONF_NOTIFY)
                                {
                                    // Nothing is stored for a member action. Each conference group
                                    // window gets the action by a direct call from this worker
                                    // thread rather than through ReportProgress.
                                    ConferenceMemberAction action = ConferenceJSONUtils.getConferenceMemberActionByJson(bean.msg_content);
                                    if (CylanexConfig.getConferenceGroupWindowList() != null)
                                    {
                                        for (int i = 0; i < CylanexConfig.getConferenceGroupWindowList().Count; i++)
                                        {
                                            CylanexConfig.getConferenceGroupWindowList().ElementAt(i).updateConferenceMemberList(action);
                                        }
                                    }
                                    continue;
                                }
                                else
                                {
                                    // An ordinary group chat message. It is always saved first,
                                    // and the Status holds the group id and create_time with
                                    // action 1 for the meeting screen.
                                    CylanexConstants.showLog("pjsip_onMessage 1 enter...");
                                    ConferenceDAO.saveReceivedConferenceChat(CylanexConfig.getCurrentUserId(), bean);
                                    Status status = new Status(bean.to_user_id, bean.create_time, 1);
                                    MeetingCallScreen meetingCallScreen = CylanexConfig.getMeetingCallScreen();
                                    // In C#, string == compares values, so this matches when the
                                    // meeting screen shows the same group id.
                                    if (meetingCallScreen != null && meetingCallScreen.getGroupUUID() == bean.to_user_id)
                                    {
                                        Monitor.Enter(on_message_lock);
                                        webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_CHAT_UPDATE, status);
                                        Monitor.Exit(on_message_lock);
                                    }
                                    else
                                    {
                                        // When the group is not in the local table, it is fetched
                                        // first so the lookup below can find it. If the lookup
                                        // still returns null, the frame is dropped after its chat
                                        // has already been saved.
                                        if (!GroupDAO.isGroupExist(CylanexConfig.getCurrentUserId(), bean.to_user_id))
                                        {
                                            WebSocketsAPI.updateGroupBygroup_id(CylanexConfig.getCurrentUserId(), bean.to_user_id);
                                        }
                                        GroupBean group = GroupDAO.getGroupByGroupId(CylanexConfig.getCurrentUserId(), bean.to_user_id);
                                        if (group == null)
                                            continue;
                                        // Builds the whatsup summary row for the group.
                                        // last_content is a fixed marker string rather than the
                                        // message text, and the head image falls back to a fixed
                                        // marker string.
                                        WhatsupBean whatsup = new WhatsupBean();
                                        whatsup.update_time = bean.create_time;
                                        whatsup.summary_type = SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_GROUP_CHAT;
                                        whatsup.opposite_user_name = group.name;
                                        whatsup.opposite_user_id = bean.to_user_id;
                                        whatsup.last_content = "cylanex_group_chat";
                                        whatsup.opposite_head_image = (group != null ? group.head_image : "cylanex_group_chat_head_image");

                                        MessageDAO.addWhatsupBean(CylanexConfig.getCurrentUserId(), whatsup);

                                        CylanexConstants.showLog("pjsip_onMessage 1 exit...");

                                        Monitor.Enter(on_message_lock);
                                        // Passes the whole bean. progress_update_scoket_conf_group
                                        // reads its to_user_id and create_time.
                                        webSocketBackgroundWorker.ReportProgress(PROGRESS_UPDATE_SOCKET_CONF_GROUP, bean);
                                        Monitor.Exit(on_message_lock);
                                    }
                                }
                            }
                            else
                            {
                                // Handles a group change. Removals run first and may fall through
                                // to additions. The additions branch always ends with continue, so
                                // the rename branch runs only when add_members is empty. If none
                                // of the three fields is set, control falls through to the
                                // duplicate check below.
                                if (bean.msg_type == MessageType.MSG_TYPE_GROUP_UPDATE)
                                {
                                    if (ConferenceDAO.checkConferenceChatBychat_local_id(CylanexConfig.getCurrentUserId(), bean.create_time))
                                        continue;
                                    // One chat bean is reused for each notice in this frame.
                                    // chat_local_id is create_time, the same key the duplicate
                                    // check tests. notify_type is set per branch: 2 for removals,
                                    // 1 for additions, 3 for renames.
                                    ConferenceChatBean chat_bean = new ConferenceChatBean();
                                    chat_bean.update_time = bean.create_time;
                                    chat_bean.chat_local_id = bean.create_time;
                                    chat_bean.group_uuid = bean.group_id;
                                    chat_bean.has_read = 1;
                                    chat_bean.chat_state = 5;
                                    Status status = new Status(bean.group_id, bean.create_time, 1);
                                    if (!string.IsNullOrEmpty(bean.del_members))
                                    {
                                        // del_members is expected to end with a comma. For
                                        // example, "u1,u2," splits into ["u1","u2",""], and
                                        // RemoveAt drops the trailing empty entry. Without a
                                        // trailing comma, the last real id would be dropped
                                        // instead.
                                        List<string> del_members_list = bean.del_members.Split(',').ToList();
                                        del_members_list.RemoveAt(del_members_list.Count - 1);
                                        // save conference chat
                                        chat_bean.from_user_id = bean.del_members;
                                        chat_bean.notify_type = 2;
                                        ConferenceDAO.saveConferenceChat(CylanexConfig.getCurrentUserId(), chat_bean);
                                        // update group chat message when group window is opened.
                                        MeetingCallScreen meetingCallScreen = CylanexConfig.getMeetingCallScreen();
                                        // When the meeting screen shows this group and the current
                                        // user is among those removed, the screen is told first
                                        // and then all chats of the group are deleted.
                                        if (meetingCallScreen != null && meetingCallScreen.getGroupUUID() == bean.group_id)
                                        {
                                            if (del_members_list.Contains(CylanexConfig.getCurrentUserId()))
                                            {
                                                Monitor.Enter(on_message_lock);
                                                webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_CHAT_UPDATE, status);
                                                Monitor.Exit(on_message_lock);
                                                ConferenceDAO.deleteAllGroupChat(CylanexConfig.getCurrentUserId(), bean.group_id);
                                            }
                                        }
                                        // update Whatsup and group members.
                                        List<string> memberList = bean.members.Split(',').ToList();
                                        memberList.RemoveAt(memberList.Count - 1);
                                        StringBuilder builder = new StringBuilder();
                                        // Collects the head images of the first five members only,
                                        // because the loop breaks when i reaches 5. Each entry is
                                        // followed by a comma, and an unknown contact gives an
                                        // empty entry. For example, "u1,u2," with u2 unknown gives
                                        // "img1,,".
                                        for (int i = 0; i < memberList.Count; i++)
                                        {
                                            if (i > 4)
                                                break;
                                            CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), memberList[i]);
                                            builder.AppendFormat("{0},", user != null ? user.head_image : "");
                                        }
                                        // The whatsup row and the group row get the same
                                        // head-image string. The group row also stores the raw
                                        // members list.
                                        MessageDAO.updateWhatsupHeadImage(CylanexConfig.getCurrentUserId(), bean.group_id, builder.ToString());
                                        GroupDAO.updateGroupMembersByGroup_id(CylanexConfig.getCurrentUserId(), bean.group_id, bean.members, builder.ToString());
                                        Monitor.Enter(on_message_lock);
                                        webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_MESSAGE_UPDATE, status);
                                        Monitor.Exit(on_message_lock);
                                        // When the current user was removed, the group, its
                                        // whatsup row and its chats are deleted locally after the
                                        // member update has been reported.
                                        if (del_members_list.Contains(CylanexConfig.getCurrentUserId()))
                                        {
                                            GroupDAO.deleteGroup(CylanexConfig.getCurrentUserId(), bean.group_id);
                                            MessageDAO.removeWhatsupItem(CylanexConfig.getCurrentUserId(), bean.group_id);
                                            ConferenceDAO.deleteAllGroupChat(CylanexConfig.getCurrentUserId(), bean.group_id);
                                            //report progress to refresh group list.
                                            if (CylanexConfig.getGroupWindowByGroup_id(bean.group_id) != null)
                                            {
                                                Monitor.Enter(on_message_lock);
                                                webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_REMOVE, bean.group_id);
                                                Monitor.Exit(on_message_lock);
                                                continue;
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(bean.add_members))
                                    {
                                        // Takes the sender out of the added list by removing
                                        // "sender," from the string. For example, from "a" and
                                        // add_members "a,b,c," the result is "b,c,".
                                        string to_members = bean.add_members.Replace(bean.from_user_id + ",", "");
                                        chat_bean.from_user_id = bean.from_user_id;
                                        chat_bean.to_user_id = to_members;
                                        chat_bean.notify_type = 1;
                                        ConferenceDAO.saveConferenceChat(CylanexConfig.getCurrentUserId(), chat_bean);
                                        // update group chat message when group window is opened.
                                        MeetingCallScreen meetingCallScreen = CylanexConfig.getMeetingCallScreen();
                                        // While the meeting screen shows this group, only the chat
                                        // view is told. The member, head-image and whatsup refresh
                                        // below is skipped.
                                        if (meetingCallScreen != null && meetingCallScreen.getGroupUUID() == bean.group_id)
                                        {
                                            Monitor.Enter(on_message_lock);
                                            webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_CHAT_UPDATE, status);
                                            Monitor.Exit(on_message_lock);
                                            continue;
                                        }
                                        else
                                        {
                                            // Fetches an unknown group first so the member update
                                            // below has a row to change.
                                            if (!GroupDAO.isGroupExist(CylanexConfig.getCurrentUserId(), bean.group_id))
                                            {
                                                WebSocketsAPI.updateGroupBygroup_id(CylanexConfig.getCurrentUserId(), bean.group_id);
                                            }
                                        }
                                        // update Whatsup and group members.
                                        List<string> memberList = bean.members.Split(',').ToList();
                                        memberList.RemoveAt(memberList.Count - 1);
                                        StringBuilder builder = new StringBuilder();
                                        for (int i = 0; i < memberList.Count; i++)
                                        {
                                            if (i > 4)
                                                break;
                                            CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), memberList[i]);
                                            builder.AppendFormat("{0},", user != null ? user.head_image : "");
                                        }
                                        MessageDAO.updateWhatsupHeadImage(CylanexConfig.getCurrentUserId(), bean.group_id, builder.ToString());
                                        GroupDAO.updateGroupMembersByGroup_id(CylanexConfig.getCurrentUserId(), bean.group_id, bean.members, builder.ToString());
                                        Monitor.Enter(on_message_lock);
                                        webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_MESSAGE_UPDATE, status);
                                        Monitor.Exit(on_message_lock);
                                        continue;
                                    }
                                    // Handles a rename, reached only when add_members was empty.
                                    if (!string.IsNullOrEmpty(bean.group_name))
                                    {
                                        chat_bean.from_user_id = bean.from_user_id;
                                        chat_bean.display_name = bean.group_name;
                                        chat_bean.notify_type = 3;
                                        ConferenceDAO.saveConferenceChat(CylanexConfig.getCurrentUserId(), chat_bean);
                                        MeetingCallScreen meetingCallScreen = CylanexConfig.getMeetingCallScreen();
                                        // While the meeting screen shows this group, only the
                                        // notice chat is saved. The whatsup name, the group name
                                        // and any report are skipped.
                                        if (meetingCallScreen != null && meetingCallScreen.getGroupUUID() == bean.group_id)
                                        {
                                            continue;
                                        }
                                        // update Whatsup and group name.
                                        MessageDAO.updateWhatsupDisplayName(CylanexConfig.getCurrentUserId(), bean.group_id, bean.group_name);
                                        GroupDAO.updateGroupNameByGroup_id(CylanexConfig.getCurrentUserId(), bean.group_id, bean.group_name);
                                        Monitor.Enter(on_message_lock);
                                        webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_MESSAGE_UPDATE, status);
                                        Monitor.Exit(on_message_lock);
                                        continue;
                                    }
                                }
                                else if (bean.msg_type == MessageType.MSG_TYPE_GROUP_DELETE)
                                {
                                    //delete all group chat messages.
                                    ConferenceDAO.deleteAllGroupChat(CylanexConfig.getCurrentUserId(), bean.group_id);
                                    // update Whatsup and group.
                                    GroupDAO.deleteGroup(CylanexConfig.getCurrentUserId(), bean.group_id);
                                    MessageDAO.removeWhatsupItem(CylanexConfig.getCurrentUserId(), bean.group_id);
                                    // close group window when group window is opened.
                                    Monitor.Enter(on_message_lock);
                                    // The payload is the bare group id.
                                    // progress_socket_group_delete calls ToString on it to match
                                    // open group windows.
                                    webSocketBackgroundWorker.ReportProgress(PROGRESS_SOCKET_GROUP_DELETE, bean.group_id);
                                    Monitor.Exit(on_message_lock);
                                    continue;
                                }

                                // Reached by every non-GROUP frame except a deletion and a group
                                // update that hit a continue. A frame is skipped when its
                                // local_msg_id is already stored or when it was sent by the
                                // current user (mUserId).
                                if (MessageDAO.getMessagesBymsg_id(CylanexConfig.getCurrentUserId(), bean.local_msg_id) || mUserId == bean.from_user_id)
                                    continue;
                                // Only text, image, voice, file and video messages are stored and
                                // announced. Any other type falls through and is dropped.
                                if ((bean.msg_type == MessageType.MSG_TYPE_TEXT) || (bean.msg_type == MessageType.MSG_TYPE_IMAGE)
                                    || (bean.msg_type == MessageType.MSG_TYPE_VOICE) || (bean.msg_type == MessageType.MSG_TYPE_FILE) || (bean.msg_type == MessageType.MSG_TYPE_VIDEO))
                                {
                                    // saveReceivedMessage writes the message row and returns the
                                    // summary row. The report hands that row to
                                    // receive_user_message on the UI thread.
                                    WhatsupBean whatsup = saveReceivedMessage(bean);
                                    Monitor.Enter(on_message_lock);
                                    webSocketBackgroundWorker.ReportProgress(PROGRESS_RECEIVE_USER_SOCKET_MESSAGE, whatsup);
                                    Monitor.Exit(on_message_lock);
                                }
                            }
                        }
                    }
                    // Goes back to the queue check without waiting, so a backlog drains before the
                    // loop sleeps again.
                    continue;
                }
                else
                {
                    // Blocks until OnMessage calls Set. An AutoResetEvent resets itself after
                    // releasing one waiter, so each Set wakes the loop once.
                    autoResetEvent.WaitOne();
                }
            }
        }

        // Stores a received one-to-one message and returns the whatsup entry that announces it.
        private WhatsupBean saveReceivedMessage(MessageJSONBean bean)
        {
            // The contact lookup feeds both the head image and the display name. A missing contact
            // gives an empty head image, and the name falls back to the sender id.
            CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), bean.from_user_id);
            MessageBean msgBean = new MessageBean();
            // message_id is local_msg_id as text. This is the same local_msg_id the loop passes to
            // getMessagesBymsg_id for its duplicate check.
            msgBean.message_id = bean.local_msg_id.ToString();
            msgBean.uuid = bean.uuid;
            msgBean.message_content = bean.msg_content;
            msgBean.message_state = SQLiteHelperUtils.MessageTable.STATE_RECEIVED;
            msgBean.message_type = bean.msg_type;
            msgBean.msg_source = bean.msg_source;
            msgBean.opposite_user_id = bean.from_user_id;
            msgBean.opposite_user_name = "";
            msgBean.opposite_head_image = user != null ? user.head_image : "";
            // For attachments, attach_name is sender and file name joined by a colon, e.g.
            // "u7:a.pdf". Content that does not start with "http" is replaced by
            // formatShareServerFileContent(file_name, "").
            if (!string.IsNullOrEmpty(bean.file_name))
            {
                msgBean.attach_name = bean.from_user_id + ":" + bean.file_name;
                if (!bean.msg_content.StartsWith("http"))
                {
                    msgBean.message_content = MessageFileUtils.formatShareServerFileContent(bean.file_name, "");
                }
                msgBean.local_file_path = bean.file_name;
            }
            // Runs after the attachment block, so an image ends up with an empty path and empty
            // content even when file_name was set.
            if (bean.msg_type == MessageType.MSG_TYPE_IMAGE)
            {
                msgBean.local_file_path = "";
                msgBean.message_content = "";
            }
            msgBean.send_attach_name = "";
            msgBean.create_time = bean.create_time;
            // has_read 0 stores the message as unread.
            msgBean.has_read = 0;
            CylanexConstants.showLog("pjsip_onMessage 2 enter...");
            MessageDAO.addMessageItem(CylanexConfig.getCurrentUserId(), msgBean);
            CylanexConstants.showLog("pjsip_onMessage 2 exit...");
            WhatsupBean whatsup = new WhatsupBean();
            whatsup.update_time = bean.create_time;
            whatsup.message_source = bean.msg_source;
            whatsup.opposite_head_image = user != null ? user.head_image : "";
            whatsup.opposite_user_id = bean.from_user_id;
            whatsup.uuid = bean.uuid;
            // For a "web" source, the name comes from EchatDAO's visitor info and falls back to
            // the sender id.
            if (bean.msg_source == "web")
            {
                EchatInfo info = EchatDAO.getVistorInfoByCylanexId(bean.from_user_id);
                whatsup.opposite_user_name = info != null ? info.displayname : bean.from_user_id;
            }
            else
            {
                whatsup.opposite_user_name = user != null ? user.display_name : bean.from_user_id;
            }
            whatsup.summary_type = SQLiteHelperUtils.WhatsUpSummaryTable.TYPE_MESSAGE;
            whatsup.message_id = bean.local_msg_id.ToString();
            // A text message shows its own content in the summary, and the other four types show
            // fixed marker strings. File and video share one marker. The caller passes only these
            // five types, so last_content is always set.
            if (bean.msg_type == MessageType.MSG_TYPE_TEXT)
            {
                whatsup.last_content = bean.msg_content;
            }
            else if (bean.msg_type == MessageType.MSG_TYPE_IMAGE)
            {
                whatsup.last_content = "cylanex_image";
            }
            else if (bean.msg_type == MessageType.MSG_TYPE_VOICE)
            {
                whatsup.last_content = "cylanex_voice";
            }
            else if (bean.msg_type == MessageType.MSG_TYPE_FILE)
            {
                whatsup.last_content = "cylanex_file";
            }
            else if (bean.msg_type == MessageType.MSG_TYPE_VIDEO)
            {
                whatsup.last_content = "cylanex_file";
            }
            return whatsup;
        }

        /// <summary>
        /// ProgressPercentage here is a kind code, not a percent. UserState's type depends on the
        /// code: a WhatsupBean, a MessageJSONBean, a Status or a group id. Codes without a case are
        /// ignored.
        /// </summary>
        private void webSocketBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:webSocketBackgroundWorker_ProgressChanged...");
            if (e == null)
                return;

            LogUtils.info(TAG, "webSocketBackgroundWorker_ProgressChanged progress = " + e.ProgressPercentage);

            switch (e.ProgressPercentage)
            {
                case PROGRESS_RECEIVE_USER_SOCKET_MESSAGE:
                    {
                        progress_ReceiveUserSocketMessage(e.UserState);
                        break;
                    }
                case PROGRESS_UPDATE_SOCKET_CONF_GROUP:
                    {
                        progress_update_scoket_conf_group(e.UserState);
                        break;
                    }
                case PROGRESS_SOCKET_CONFERENCE_INVITE:
                    {
                        progress_socket_ConferenceInvite(e.UserState);
                        break;
                    }
                case PROGRESS_SOCKET_GROUP_ADD:
                    {
                        progress_socket_group_add(e.UserState);
                        break;
                    }
                case PROGRESS_SOCKET_GROUP_REMOVE:
                    {
                        progress_socket_group_remove(e.UserState);
                        break;
                    }
                case PROGRESS_SOCKET_GROUP_DELETE:
                    {
                        progress_socket_group_delete(e.UserState);
                        break;
                    }
                case PROGRESS_SOCKET_GROUP_MESSAGE_UPDATE:
                    {
                        progress_socket_group_message_update(e.UserState);
                        break;
                    }
                case PROGRESS_SOCKET_GROUP_CHAT_UPDATE:
                    {
                        progress_socket_group_chat_update(e.UserState);
                        break;
                    }
                case PROGRESS_SOCKET_GROUP_GRAFFITI:
                    {
                        progress_socket_group_graffiti(e.UserState);
                        break;
                    }
            }
        }

        /// <summary>
        /// The DoWork loop never returns normally, so this runs only when an exception has escaped
        /// it. The error text is shown in a message box.
        /// </summary>
        private void webSocketBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:webSocketBackgroundWorker_RunWorkerCompleted...");
            if (e.Error != null)
            {
                MessageBoxUI.Show(e.Error.ToString());
            }
        }

        // open the push channel: frames go to messageQueue, webSocketBackgroundWorker handles them
        private void web_socket_start_listen()
        {
            // Each shared object is created only when null, so repeated calls reuse the queue,
            // event, worker and timer. The WebSocket is rebuilt on every call. The timer is
            // started before the URL check, so an empty URL is retried 5 seconds later by
            // MCheckTimer_Tick.
            try
            {
                // The queue and event must exist before the socket is created, because the
                // OnMessage handler uses both.
                if (messageQueue == null) messageQueue = new Queue<string>();
                if (autoResetEvent == null) autoResetEvent = new AutoResetEvent(false);
                if (webSocketBackgroundWorker == null)
                {
                    webSocketBackgroundWorker = new BackgroundWorker();
                    webSocketBackgroundWorker.WorkerReportsProgress = true;
                    webSocketBackgroundWorker.WorkerSupportsCancellation = true;
                    webSocketBackgroundWorker.DoWork += webSocketBackgroundWorker_DoWork;
                    webSocketBackgroundWorker.ProgressChanged += webSocketBackgroundWorker_ProgressChanged;
                    webSocketBackgroundWorker.RunWorkerCompleted += webSocketBackgroundWorker_RunWorkerCompleted;
                    // Starts the consumer loop once. If this is called on the UI thread,
                    // ProgressChanged runs there as well.
                    webSocketBackgroundWorker.RunWorkerAsync();
                }
                if (webSocketTimer == null)
                {
                    webSocketTimer = new System.Windows.Threading.DispatcherTimer();
                    webSocketTimer.Interval = TimeSpan.FromMilliseconds(5000);
                    webSocketTimer.Tick += MCheckTimer_Tick;
                    webSocketTimer.Start();
                }
                string url = WebSocketsAPI.getChannelUrl();
                if (string.IsNullOrEmpty(url)) return;
                webSocket = new WebSocket(url);
                // Limits the secure connection to TLS 1.2.
                webSocket.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
                // Runs on the socket library's thread. The raw text is enqueued under the shared
                // lock, and the event is set afterwards so the worker finds the frame when it
                // wakes.
                webSocket.OnMessage += (s, e) =>
                {
                    lock (messageQueue)
                    {
                        messageQueue.Enqueue(e.Data);
                    }
                    autoResetEvent.Set();
                };
                webSocket.OnError += (s, e) => CylanexConstants.showLog("[CYLANEX]HomeScreen:WebSocket error: " + e.Message);
                webSocket.OnClose += (s, e) => CylanexConstants.showLog("[CYLANEX]HomeScreen:WebSocket closed: " + e.Code);
                // ConnectAsync returns before the connection is made, so webSocket_running is set
                // whatever the outcome. Failures only show up in OnError, OnClose and IsAlive.
                webSocket.ConnectAsync();
                webSocket_running = true;
            }
            catch (Exception ex)
            {
                // Any setup exception is logged and swallowed. Objects created before the throw
                // stay in place for the next call.
                CylanexConstants.showLog("[CYLANEX]HomeScreen:web_socket_start_listen failed.ex:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Stops the timer and closes the socket. The worker, queue and event are left as they are,
        /// so the consumer keeps waiting and a later start reuses them.
        /// </summary>
        private void web_socket_stop_listen()
        {
            try
            {
                if (webSocketTimer != null)
                {
                    webSocketTimer.Stop();
                    // Clearing the field lets the next web_socket_start_listen create and start a
                    // fresh timer.
                    webSocketTimer = null;
                }
                if (webSocket != null)
                {
                    webSocket.Close();
                    // Clearing the socket also means a timer tick would rebuild it, but the timer
                    // has already been stopped above.
                    webSocket = null;
                }
                webSocket_running = false;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("[CYLANEX]HomeScreen:web_socket_stop_listen failed.ex:" + ex.Message.ToString());
            }
        }

        //时间轮询，如果失去连接，重连
        private void MCheckTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (webSocket == null)
                    web_socket_start_listen();
                if (webSocket != null && !webSocket.IsAlive)
                {
                    webSocket.ConnectAsync();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("[CYLANEX]HomeScreen:WebSocketsClient Check Connect is failed.ex:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Dispatcher.Invoke waits until receive_user_message has finished with the WhatsupBean on
        /// the UI thread.
        /// </summary>
        private void progress_ReceiveUserSocketMessage(Object o)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                receive_user_message(o);
            }));
        }

        //update conference group chat and group chat.
        private void progress_update_scoket_conf_group(object o)
        {
            // Every open group window whose id equals the message's group id is told about the new
            // chat by its create_time. The whatsup list and the unread badge are always refreshed
            // afterwards.
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_update_conf_group...");

            // An exception thrown inside Invoke comes back out of Invoke, so this catch also
            // covers the UI-thread work.
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageJSONBean bean = o as MessageJSONBean;
                    if (CylanexConfig.getGroupWindowList() != null && CylanexConfig.getGroupWindowList().Count > 0)
                    {
                        for (int i = 0; i < CylanexConfig.getGroupWindowList().Count; i++)
                        {
                            if (CylanexConfig.getGroupWindowList()[i].getGroupId().Equals(bean.to_user_id))
                            {
                                CylanexConfig.getGroupWindowList()[i].receiveNewGroupChat(bean.create_time);
                            }
                        }
                    }
                    updateWhatsUp();
                    updateUnreadMessageView();
                }));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_update_conf_group failed, ex : " + ex.Message.ToString());
            }
        }

        private void progress_socket_ConferenceInvite(Object o)
        {
            // The payload is the invited conference's group_uuid, handed on unchanged.
            progress_ConferenceInvite(o);
        }

        private void progress_socket_group_graffiti(Object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_socket_group_graffiti...");
            if (o == null)
                return;

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Status.userid is the sender whose drawing window is updated, and str is the
                    // raw drawing content.
                    Status status = o as Status;
                    if (CylanexConfig.getMeetingCallScreen() != null)
                    {
                        if (CylanexConfig.getMeetingCallScreen().getDrawWindow(status.userid) != null)
                        {
                            CylanexConfig.getMeetingCallScreen().getDrawWindow(status.userid).updateDrawWindow(status.userid, status.str);
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_socket_group_message failed, ex : " + ex.Message.ToString());
            }
        }

        private void progress_socket_group_chat_update(Object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_socket_group_chat_update...");
            if (o == null)
                return;

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Chats of the shown group are marked read for mUserId before the window is
                    // told and the unread count is recomputed. The count is recomputed whenever a
                    // meeting screen exists, even for another group.
                    Status status = o as Status;
                    if (CylanexConfig.getMeetingCallScreen() != null)
                    {
                        if ((CylanexConfig.getMeetingCallScreen().getGroupChatWindow() != null) && CylanexConfig.getMeetingCallScreen().getGroupUUID() == status.userid)
                        {
                            ConferenceDAO.updateUnreadConferenceGroupChatAsRead(mUserId, status.userid);
                            CylanexConfig.getMeetingCallScreen().getGroupChatWindow().updateMessageNotify(status.action, status.local_id);
                        }
                        CylanexConfig.getMeetingCallScreen().initGroupChatUnReadCount();
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_socket_group_message failed, ex : " + ex.Message.ToString());
            }
        }

        private void progress_socket_group_message_update(Object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_socket_group_message...");
            if (o == null)
                return;

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Notifies each open group window for this group with the Status action and
                    // local id, then always refreshes the whatsup and group lists.
                    Status status = o as Status;
                    if (CylanexConfig.getGroupWindowList() != null && CylanexConfig.getGroupWindowList().Count > 0)
                    {
                        for (int i = 0; i < CylanexConfig.getGroupWindowList().Count; i++)
                        {
                            if (CylanexConfig.getGroupWindowList()[i].getGroupId().Equals(status.userid))
                            {
                                CylanexConfig.getGroupWindowList()[i].updateMessageNotify(status.action, status.local_id);
                            }
                        }
                    }
                    updateWhatsUp();
                    updateGroups();
                }));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_socket_group_message failed, ex : " + ex.Message.ToString());
            }
        }

        private void progress_socket_group_add(Object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_socket_group_notify...");
            if (o == null)
                return;

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Only open windows for the group are notified. The lists are not refreshed
                    // here.
                    string groupId = o.ToString();
                    if (CylanexConfig.getGroupWindowList() != null && CylanexConfig.getGroupWindowList().Count > 0)
                    {
                        for (int i = 0; i < CylanexConfig.getGroupWindowList().Count; i++)
                        {
                            if (CylanexConfig.getGroupWindowList()[i].getGroupId().Equals(groupId))
                            {
                                CylanexConfig.getGroupWindowList()[i].receiveNewGroupNotify();
                            }
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_socket_group_notify failed, ex : " + ex.Message.ToString());
            }
        }

        private void progress_socket_group_remove(Object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_socket_group_remove...");
            if (o == null)
                return;

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // When any group window is open, only matching windows are notified. The
                    // whatsup and group lists are refreshed only when no group window is open.
                    String groupId = o.ToString();
                    if (CylanexConfig.getGroupWindowList() != null && CylanexConfig.getGroupWindowList().Count > 0)
                    {
                        for (int i = 0; i < CylanexConfig.getGroupWindowList().Count; i++)
                        {
                            if (CylanexConfig.getGroupWindowList()[i].getGroupId().Equals(groupId))
                            {
                                CylanexConfig.getGroupWindowList()[i].removeGroupMemberNotify();
                            }
                        }
                    }
                    else
                    {
                        updateWhatsUp();
                        updateGroups();
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_socket_group_remove failed, ex : " + ex.Message.ToString());
            }
        }

        private void progress_socket_group_delete(Object o)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:progress_socket_group_delete...");
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Matching windows are told the group is gone, and both lists are always
                    // refreshed.
                    String groupId = o.ToString();
                    if (CylanexConfig.getGroupWindowList() != null && CylanexConfig.getGroupWindowList().Count > 0)
                    {
                        for (int i = 0; i < CylanexConfig.getGroupWindowList().Count; i++)
                        {
                            if (CylanexConfig.getGroupWindowList()[i].getGroupId().Equals(groupId))
                            {
                                CylanexConfig.getGroupWindowList()[i].deleteGroupNotify();
                            }
                        }
                    }
                    updateWhatsUp();
                    updateGroups();
                }));
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "progress_socket_group_delete failed, ex : " + ex.Message.ToString());
            }
        }

        // relogin.
        private void relogin()
        {
            // Disables the status view so further clicks are ignored while the relogin worker
            // runs. A new worker is created on each call.
            NetworkStateView.IsEnabled = false;
            mReloginBackgroundWorker = new BackgroundWorker();
            mReloginBackgroundWorker.WorkerReportsProgress = false;
            mReloginBackgroundWorker.WorkerSupportsCancellation = true;
            mReloginBackgroundWorker.RunWorkerCompleted += mReloginBackgroundWorker_RunWorkerCompleted;
            mReloginBackgroundWorker.DoWork += mReloginBackgroundWorker_DoWork;
            mReloginBackgroundWorker.RunWorkerAsync();
        }

        private void mReloginBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure the error is shown, and the view is re-enabled and turned back into a
            // relogin prompt.
            if (e.Error != null)
            {
                MessageBoxUI.Show(e.Error.ToString());
                NetworkStateView.IsEnabled = true;
                NetworkStateView.Visibility = Visibility.Visible;
                NetworkStateTextBlock.Text = TryFindResource("click_relogin") as string;
                return;
            }

            // On success the status view is hidden and initPJSIP is called again.
            NetworkStateView.Visibility = Visibility.Collapsed;
            // start pjsip init thread again.
            initPJSIP();
        }

        private void mReloginBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Steps run in order and any failure throws, which ends up as e.Error in the completed
            // handler. The steps are: read the stored password, log in, set the access token,
            // fetch provision info, save the tokens and provision, and send the login notice.
            UserInfo dbInfo = UserDAO.getUserInfoByUserId(CylanexConfig.getCurrentUserId());
            if (dbInfo == null)
                throw new InvalidOperationException("Stored user info not found.");

            string responseBody = LoginAPI.login(CylanexConfig.getCurrentUserId(), dbInfo.userPassword, CylanexConfig.getDomainBean().restapi);
            UserInfo info = UserUtils.getTokenInfo(responseBody);
            if (info == null)
                throw new InvalidOperationException("Login token could not be obtained.");
            // The access token is set before the provision request is made.
            CylanexConfig.setAccessToken(info.accessToken);

            string provisionBody = LoginAPI.getProvisionInfo(CylanexConfig.getDomainBean().restapi);
            ProvisionInfo mProvisionInfo = UserUtils.getProvisionInfo(provisionBody);
            if (mProvisionInfo == null)
                throw new InvalidOperationException("Provision info could not be obtained.");

            // The new tokens and provision are saved only after both the login and the provision
            // request have succeeded.
            UserDAO.updateUserToken(CylanexConfig.getCurrentUserId(), info.accessToken, info.refreshToken);
            UserDAO.saveProvision(mProvisionInfo);

            // Sends a login notice whose content is the platform marker followed by this PC's
            // identifier, stamped with getNetDatetime's time, to the provisioned phone.
            MessageJSONBean bean = new MessageJSONBean();
            bean.msg_type = MessageType.MSG_TYPE_OTHER_LOGIN;
            bean.msg_content = MessageType.MSG_OS_PLATFORM + PCIdentifier.getPCIdentifier();
            bean.create_time = MessageUtils.getNetDatetime();
            string login_json = MessageJSONUtils.createMessageLoginJSON(bean);
            MessageAPI.sendloginMessage(mProvisionInfo.phone, login_json, CylanexConfig.getDomainBean().php_restapi);
        }

        //handle click event of NetworkState control,to relogin and to start pjsip thread
        private void NetworkStateView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignored while a relogin is running (the view is disabled) or while there is no
            // network.
            if (!NetworkStateView.IsEnabled)
                return;
            if (!CylanexConfig.getNetworkConnectedState())
                return;
            NetworkStateView.Visibility = Visibility.Visible;
            NetworkStateTextBlock.Text = TryFindResource("connecting") as string;

            // CancelAsync only sets CancellationPending. The old worker stops only if its loop
            // checks that flag, and dropping the reference lets initPJSIP create a new one.
            if (mPJSIPBackgroundWorker != null && mPJSIPBackgroundWorker.IsBusy)
            {
                mPJSIPBackgroundWorker.CancelAsync();
                mPJSIPBackgroundWorker = null;
            }

            relogin();
        }
    }
}
