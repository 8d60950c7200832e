/*
 * Turns server contact data into locally stored company-directory rows and maps stored status
 * codes to display strings and images. The two parseCompanyUserAndSaveToDB overloads build
 * CompanyUser lists, either from agent status beans or from a JSON directory response, and hand
 * them with group links to ContactsDAO.saveCompanyUserList. parseCompanyUserStatusAndSave folds
 * each endpoint's device states into one status code per contact and writes them through
 * ContactsDAO.updateCompanyUserStatus. The remaining helpers are lookups that the UI calls with
 * those stored codes, returning localized resource text, relative image paths or BitmapImage
 * instances. Parsing methods report failure by logging and returning false rather than throwing.
 */
using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;
using EvsaNia.user;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EvsaNia.Contacts
{
    /// <summary>
    /// Has no declared access modifier, so it is internal to the assembly. Every member is static,
    /// and no instance state is kept.
    /// </summary>
    class ContactsUtils
    {
        /// <summary>
        /// Public static and not readonly, so any code in the program can reassign this text.
        /// </summary>
        public static String RET_UPLOAD_HEADIMAGE = "\nfile upload successful！";

        /// <summary>
        /// Builds one CompanyUser per agent status bean. For each one it looks up the locally
        /// stored user contact with the same easiioid. When a stored contact is found, its
        /// extension, contact id and display name win over the bean's. Otherwise the bean's ext and
        /// name are used and contact_id is 0. Status fields always come from the bean. The
        /// connection list stays empty, so no group links are saved from this path. An empty result
        /// list still calls the save with an empty list. Any exception is logged and turns into
        /// false.
        /// </summary>
        public static bool parseCompanyUserAndSaveToDB(string userId, List<AgentStatusBean> result,String server)
        {
            try
            {
                List<CompanyUser> companyUserList = new List<CompanyUser>();
                List<CompanyConnection> companyConnectionList = new List<CompanyConnection>();

                for (int i = 0; i < result.Count; i++)
                {
                    companyContactslist companyUser = ContactsDAO.getContactByEasiioid(userId, ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL, result[i].easiioid);

                    CompanyUser user = new CompanyUser();
                    user.ext = companyUser == null ? result[i].ext : companyUser.Company_Ext_Number;
                    user.contact_id = companyUser == null ? 0 : companyUser.Company_Contact_ID;
                    user.display_name = companyUser == null ? result[i].name : companyUser.Company_Contact_Display_Name;
                    user.contact_user_id = result[i].easiioid;
                    user.agent_status = result[i].status;
                    user.call_status = result[i].state;
                    user.queue_id = result[i].queue_id;
                    user.queue_name = result[i].queue_name;
                    // -1 matches none of the STATUS_* codes mapped by getCompanyUserStatus, so
                    // these rows show no presence text until a status update replaces it.
                    user.status = -1;
                    companyUserList.Add(user);
                }
                return ContactsDAO.saveCompanyUserList(userId, companyUserList, companyConnectionList, server);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("parseCompanyUserAndSaveToDB failed e : " + e.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Expects a JSON object whose "response" has status "ok". From it, users, groups and
        /// devices become CompanyUser rows, and usergroups become CompanyConnection links, all
        /// saved in one saveCompanyUserList call. A missing "response" or status, malformed JSON,
        /// or a status other than "ok" yields false and nothing is saved.
        /// </summary>
        public static bool parseCompanyUserAndSaveToDB(string userId, string result, String server)
        {
            try
            {
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(result);
                string status = ((JValue)jsonResult["response"]["status"]).ToString();
                if (status.Equals("ok"))
                {
                    // A missing key gives a null token, and casting null to JArray or JObject is
                    // allowed. That is why each array is null-checked before use instead of
                    // failing here.
                    JArray users = (JArray)jsonResult["response"]["users"];
                    JObject organization = (JObject)jsonResult["response"]["organization"];
                    List<CompanyUser> companyUserList = new List<CompanyUser>();
                    List<CompanyConnection> companyConnectionList = new List<CompanyConnection>();
                    // The user's own fields are read outside any per-user try. A missing id,
                    // firstname, lastname, userid, department, headimage, title or group_id
                    // throws, because ToString is then called on null. A non-numeric id or
                    // group_id also throws. Either way the outer catch aborts the whole parse and
                    // returns false.
                    if (users != null && users.Count > 0)
                    {
                        for (int i = 0; i < users.Count; i++)
                        {
                            JObject myuser = (JObject)users[i];
                            CompanyUser user = new CompanyUser();
                            user.contact_type = SQLiteHelperUtils.CompanyUserTable.TYPE_USER;
                            // contact_id must be set before contactinfo is read, because each
                            // email and phone entry copies it as its owning contact.
                            user.contact_id = Int32.Parse(((JValue)myuser["id"]).ToString());
                            user.first_name = ((JValue)myuser["firstname"]).ToString();
                            user.last_name = ((JValue)myuser["lastname"]).ToString();
                            var displayName = myuser.Property("displayname") != null ? ((JValue)myuser["displayname"]).ToString() : "";
                            // For example, firstname "Ann", lastname "Lee" and displayname "AL"
                            // give "Ann Lee(AL)". A missing or empty displayname gives just "Ann
                            // Lee".
                            user.display_name = string.IsNullOrEmpty(displayName) ? user.first_name + " " + user.last_name : user.first_name + " " + user.last_name + "(" + displayName + ")";
                            user.contact_user_id = ((JValue)myuser["userid"]).ToString();
                            user.department = ((JValue)myuser["department"]).ToString();
                            user.head_image = ((JValue)myuser["headimage"]).ToString();
                            user.title = ((JValue)myuser["title"]).ToString();
                            user.group_id = Int32.Parse(((JValue)myuser["group_id"]).ToString());

                            JObject contactInfo = (JObject)myuser["contactinfo"];
                            // A failure anywhere in contactinfo, such as Email not being an array,
                            // is logged and skipped. The user is still added, without
                            // contact_info_list set.
                            try
                            {
                                if (contactInfo != null)
                                {
                                    List<CompanyUserInfo> contact_info_list = new List<CompanyUserInfo>();
                                    JArray emails = (JArray)contactInfo["Email"];
                                    JArray phones = (JArray)contactInfo["Phone"];
                                    if (emails != null && emails.Count > 0)
                                    {
                                        for (int j = 0; j < emails.Count; j++)
                                        {
                                            // Each email entry is parsed in its own try, so one
                                            // bad entry is logged and dropped while the rest are
                                            // kept.
                                            try
                                            {
                                                CompanyUserInfo info = new CompanyUserInfo();
                                                info.contact_type = SQLiteHelperUtils.CompanyUserInfoTable.TYPE_EMAIL;
                                                info.contact_id = user.contact_id;
                                                info.label = ((JValue)emails[j]["emailLabel"]).ToString();
                                                info.content = ((JValue)emails[j]["emailAddress"]).ToString();
                                                contact_info_list.Add(info);
                                            }
                                            catch (Exception e)
                                            {
                                                CylanexConstants.showLog("parseCompanyUserAndSaveToDB email failed j = " + j + ", e : " + e.Message.ToString());
                                            }
                                        }
                                    }
                                    if (phones != null && phones.Count > 0)
                                    {
                                        for (int j = 0; j < phones.Count; j++)
                                        {
                                            try
                                            {
                                                CompanyUserInfo info = new CompanyUserInfo();
                                                info.contact_type = SQLiteHelperUtils.CompanyUserInfoTable.TYPE_PHONE;
                                                info.contact_id = user.contact_id;
                                                info.label = ((JValue)phones[j]["phoneLabel"]).ToString();
                                                info.content = ((JValue)phones[j]["phoneNumber"]).ToString();
                                                contact_info_list.Add(info);
                                                // The comparison is case-sensitive against "ext". If
                                                // several phones carry that label, the last one
                                                // processed becomes user.ext.
                                                if (info.label.Equals("ext"))
                                                {
                                                    user.ext = info.content;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                CylanexConstants.showLog("parseCompanyUserAndSaveToDB phone failed j = " + j + ", e : " + e.Message.ToString());
                                            }
                                        }
                                    }
                                    user.contact_info_list = contact_info_list;
                                }
                            }
                            catch (Exception e)
                            {
                                CylanexConstants.showLog("parseCompanyUserAndSaveToDB contactinfo failed i = " + i + ", e : " + e.Message.ToString());
                            }
                            companyUserList.Add(user);
                        }
                    }
                    // Groups are stored as CompanyUser rows of TYPE_GROUP in the same list as
                    // users. A bad group entry is skipped on its own. A failure reading the groups
                    // array itself is swallowed silently, and the save still goes ahead.
                    try
                    {

                        JArray groups = (JArray)jsonResult["response"]["groups"];
                        if (groups != null && groups.Count > 0)
                        {
                            for (int i = 0; i < groups.Count; i++)
                            {
                                try
                                {
                                    JObject group = (JObject)groups[i];
                                    CompanyUser user = new CompanyUser();
                                    user.contact_type = SQLiteHelperUtils.CompanyUserTable.TYPE_GROUP;
                                    user.contact_id = Int32.Parse(((JValue)group["id"]).ToString());
                                    // parent_group_id, id and admin_id must all be integer text.
                                    // Otherwise the group is logged and skipped.
                                    user.parent_id = Int32.Parse(((JValue)group["parent_group_id"]).ToString());
                                    user.display_name = ((JValue)group["name"]).ToString();
                                    user.description = ((JValue)group["description"]).ToString();
                                    user.group_ext = ((JValue)group["ext"]).ToString();
                                    user.group_phone = ((JValue)group["phone"]).ToString();
                                    user.head_image = ((JValue)group["head_image"]).ToString();
                                    user.admin_id = Int32.Parse(((JValue)group["admin_id"]).ToString());
                                    user.status = -1;
                                    companyUserList.Add(user);
                                }
                                catch (Exception e)
                                {
                                    CylanexConstants.showLog("parseCompanyUserAndSaveToDB group failed i = " + i + ", e : " + e.Message.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    // Devices are also stored as CompanyUser rows, of TYPE_DEVICE. Their
                    // contact_user_id comes from the cylanex_id field, and status stays at the
                    // object's default rather than -1.
                    try
                    {

                        JArray devices = (JArray)jsonResult["response"]["devices"];
                        if (devices != null && devices.Count > 0)
                        {

                            for (int i = 0; i < devices.Count; i++)
                            {
                                try
                                {
                                    JObject device = (JObject)devices[i];
                                    CompanyUser user = new CompanyUser();
                                    user.contact_type = SQLiteHelperUtils.CompanyUserTable.TYPE_DEVICE;
                                    user.contact_id = Int32.Parse(((JValue)device["id"]).ToString());
                                    user.contact_user_id = ((JValue)device["cylanex_id"]).ToString();
                                    user.display_name = ((JValue)device["name"]).ToString();
                                    user.head_image = ((JValue)device["picture"]).ToString();
                                    user.device_name = ((JValue)device["device_name"]).ToString();

                                    companyUserList.Add(user);
                                }
                                catch (Exception e)
                                {
                                    CylanexConstants.showLog("parseCompanyUserAndSaveToDB device failed i = " + i + ", e : " + e.Message.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    // Each usergroups entry links a user id to a group id. Entries with
                    // non-integer ids are logged and left out, and other links are still saved.
                    try
                    {

                        JArray user_groups = (JArray)jsonResult["response"]["usergroups"];
                        if (user_groups != null && user_groups.Count > 0)
                        {
                            for (int i = 0; i < user_groups.Count; i++)
                            {
                                try
                                {
                                    CompanyConnection companyConnection = new CompanyConnection();
                                    companyConnection.contact_id = Int32.Parse(((JValue)user_groups[i]["user_id"]).ToString());
                                    companyConnection.group_id = Int32.Parse(((JValue)user_groups[i]["group_id"]).ToString());
                                    companyConnectionList.Add(companyConnection);
                                }
                                catch (Exception e)
                                {
                                    CylanexConstants.showLog("parseCompanyUserAndSaveToDB usergroup failed i = " + i + ", e : " + e.Message.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    // Reached with whatever subset parsed successfully, even if every section was
                    // empty or failed item by item.
                    return ContactsDAO.saveCompanyUserList(userId, companyUserList, companyConnectionList, server);
                }
                else
                {
                    // A response whose status is anything other than "ok" is treated as a failure
                    // without logging.
                    return false;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("parseCompanyUserAndSaveToDB failed e : " + e.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads "response.endpoints" and derives one presence code per user_id, then updates the
        /// stored statuses in a single call. A missing endpoints array throws on Count, and the
        /// outer catch returns false. A single bad endpoint is logged and skipped.
        /// </summary>
        public static bool parseCompanyUserStatusAndSave(string userId, string result)
        {
            try
            {
                List<CompanyUserStatus> companyUserStatusList = new List<CompanyUserStatus>();

                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(result);
                string status = ((JValue)jsonResult["response"]["status"]).ToString();
                if (status.Equals("ok"))
                {
                    JArray endpoints = (JArray)jsonResult["response"]["endpoints"];
                    for (int i = 0; i < endpoints.Count; i++)
                    {
                        try
                        {
                            JObject endpoint = (JObject)endpoints[i];
                            CompanyUserStatus companyUserStatus = new CompanyUserStatus();
                            companyUserStatus.contactId = Int32.Parse(((JValue)endpoint["user_id"]).ToString());
                            // Absent device fields count as "offline", so only an explicit
                            // "online" value raises the status.
                            string mobile1_status = endpoint.Property("mobile1_status") != null ? ((JValue)endpoint["mobile1_status"]).ToString() : "offline";
                            string hardphone1_status = endpoint.Property("hardphone1_status") != null ? ((JValue)endpoint["hardphone1_status"]).ToString() : "offline";
                            string hardphone2_status = endpoint.Property("hardphone2_status") != null ? ((JValue)endpoint["hardphone2_status"]).ToString() : "offline";
                            string hardphone3_status = endpoint.Property("hardphone3_status") != null ? ((JValue)endpoint["hardphone3_status"]).ToString() : "offline";

                            // Any of the three hardphones online gives HARDPHONE_ONLINE. A mobile
                            // that is online then upgrades the result. For example, hardphone2
                            // "online" with mobile1 "online" yields STATUS_ALL_ONLINE, while
                            // mobile1 "online" alone yields STATUS_MOBILE_ONLINE.
                            companyUserStatus.status = SQLiteHelperUtils.CompanyUserTable.STATUS_OFFLINE;
                            if (hardphone1_status.Equals("online"))
                            {
                                companyUserStatus.status = SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE;
                            }
                            else if (hardphone2_status.Equals("online"))
                            {
                                companyUserStatus.status = SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE;
                            }
                            else if (hardphone3_status.Equals("online"))
                            {
                                companyUserStatus.status = SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE;
                            }
                            if (mobile1_status.Equals("online"))
                            {
                                if (companyUserStatus.status == SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE)
                                {
                                    companyUserStatus.status = SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE;
                                }
                                else
                                {
                                    companyUserStatus.status = SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE;
                                }
                            }
                            //Agent个人不显示在线状态
                            UserInfo currentUser = UserDAO.getUserInfoByUserId(userId);
                            // The current user is looked up again for every endpoint. When
                            // is_cc_agent is 1, every contact gets -1, which maps to no text and
                            // no image in the helpers below. If this lookup throws, only that
                            // endpoint is logged and skipped.
                            if (currentUser.is_cc_agent == 1)
                            {
                                companyUserStatus.status = -1;
                            }
                            companyUserStatusList.Add(companyUserStatus);
                        }
                        catch (Exception e)
                        {
                            CylanexConstants.showLog("parseCompanyUserStatusAndSave failed i = "+i+", e : " + e.Message.ToString());
                        }
                    }
                    return ContactsDAO.updateCompanyUserStatus(userId, companyUserStatusList);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("parseCompanyUserStatusAndSave failed e : " + e.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Maps a stored presence code to a localized string from application resources. Codes
        /// outside the four STATUS_* values, including -1, give an empty string. A resource that is
        /// not a string gives null because of the as-cast.
        /// </summary>
        public static string getCompanyUserStatus(int status)
        {
            string strStatus = "";
            if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE)
            {
                strStatus = System.Windows.Application.Current.FindResource("company_user_all_online") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE)
            {
                strStatus = System.Windows.Application.Current.FindResource("company_user_mobile_online") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE)
            {
                strStatus = System.Windows.Application.Current.FindResource("company_user_phone_online") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_OFFLINE)
            {
                strStatus = System.Windows.Application.Current.FindResource("company_user_offline") as string;
            }
            return strStatus;
        }

        /// <summary>
        /// Returns a relative image path for visitor online or offline codes, and an empty string
        /// for any other code.
        /// </summary>
        public static string getEchatContactHeadImage(int status) {
            string headimage = "";
            if (status == SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_OFFLINE)
            {
                headimage = "Resources/images/icon_contact_list_defalut_offline.png";
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_ONLINE)
            {
                headimage = "Resources/images/icon_contact_list_defalut_online.png";
            }
            return headimage;
        }

        /// <summary>
        /// Any agent value other than the empty string gives the chatting icon. This includes null,
        /// since null != "" holds. Only "" gives the waiting icon.
        /// </summary>
        public static string getAgentChatStatus(string agent)
        {
            string chatstatus = "";
            if (agent != "" )
            {
                chatstatus = "Resources/images/icon_chatting.png";
            }
            else
            {
                chatstatus = "Resources/images/icon_wait_chating.png";
            }
            return chatstatus;
        }

        /// <summary>
        /// Resolves an agent id to the display name stored among the current user's company
        /// contacts. It falls back to the raw id when no contact matches. An empty agent gives ""
        /// without any lookup.
        /// </summary>
        public static string getAgentName(string agent)
        {
            string agentName = "";
            if (agent != "" )
            {
                CompanyUser user = ContactsDAO.getCompanyUserByUserId(CylanexConfig.getCurrentUserId(), agent);
                agentName = user == null ? agent : user.display_name;
            }
            return agentName;
        }


        /// <summary>
        /// Creates a new BitmapImage from a pack URI in the application's resources on every call.
        /// Codes other than the two visitor states return null.
        /// </summary>
        public static BitmapImage getVistorHeadImage(int status)
        {
            BitmapImage headimage = null;
            if (status == SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_OFFLINE)
            {
                headimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_offline.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_ONLINE)
            {
                headimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_mobile_online.png"));
            }
            return headimage;
        }
        /// <summary>
        /// Matches exact strings only, so "2,1" or "1, 2" fall through to the empty string.
        /// </summary>
        public static string getAgentQueueStr(string queue_id)
        {
            string queueStr = "" ;
            if (queue_id == "1")
            {
                queueStr = "EN";
            }
            else if (queue_id == "2")
            {
                queueStr = "CN";
            }
            else if (queue_id == "1,2")
            {
                queueStr = "EN , CN";
            }
            return queueStr;
        }

        /// <summary>
        /// Converts a sender timestamp in milliseconds since the Unix epoch into elapsed whole
        /// minutes, formatted as "Nmin". Empty input gives "". Non-numeric input makes Int64.Parse
        /// throw to the caller.
        /// </summary>
        public static string getFormatTime(string time)
        {
            string totalTime = "" ;
            if (time =="")
            {
                totalTime = "";
            }
            else
            {
                //算当前时间和客人发送消息的时间差
             
                long ticks_1970 = 621355968000000000;
                // ticks_1970 is the .NET tick count of 1970-01-01. Subtracting it from the UTC
                // tick count and dividing by 10000 ticks per millisecond gives the current Unix
                // time in milliseconds.
                DateTime dt = DateTime.Now;
                dt = dt.ToUniversalTime();
                long ticks_current = (dt.Ticks - ticks_1970) / 10000;
                long ticks_client = Int64.Parse(time);
                // Integer division truncates. A 90000 ms gap gives 1, and a 30000 ms gap gives 0,
                // which is printed as "1min" rather than "0min". A timestamp later than now gives
                // a negative count.
                long ticks_min = (ticks_current - ticks_client) / 1000 / 60;
                totalTime = ticks_min==0 ? "1min" : ticks_min + "min";
                 
            }
            return totalTime;
        }

        /// <summary>
        /// Maps visitor online and offline codes to resource text. Offline reuses the company-user
        /// offline string. Other codes give "".
        /// </summary>
        public static string getEChatUserStatus(int status)
        {
            string strStatus = "";
            if (status == SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_OFFLINE)
            {
                strStatus = System.Windows.Application.Current.FindResource("company_user_offline") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.VISITOR_STATUS_ONLINE)
            {
                strStatus = System.Windows.Application.Current.FindResource("echat_visitor_online") as string;
            }
            return strStatus;
        }

        /// <summary>
        /// Maps the four agent availability codes to localized text, and anything else to "".
        /// </summary>
        public static string getAgentUserStatus(int status)
        {
            string strStatus = "";
            if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_AVAILABLE)
            {
                strStatus = System.Windows.Application.Current.FindResource("agent_available") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_BREAK)
            {
                strStatus = System.Windows.Application.Current.FindResource("agent_break") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_OFFLINE)
            {
                strStatus = System.Windows.Application.Current.FindResource("agent_offline") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_BUSY)
            {
                strStatus = System.Windows.Application.Current.FindResource("agent_busy") as string;
            }
            else
            {
                strStatus = "";
            }
            return strStatus;
        }

        /// <summary>
        /// Maps agent call states (waiting, ringing, talking) to localized text, and any other code
        /// to "".
        /// </summary>
        public static string getAgentCallStatus(int status)
        {
            string strStatus = "";
            if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_WAITING)
            {
                strStatus = System.Windows.Application.Current.FindResource("agent_waiting") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_RINGING)
            {
                strStatus = System.Windows.Application.Current.FindResource("agent_ringing") as string;
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_TALKING)
            {
                strStatus = System.Windows.Application.Current.FindResource("agent_talking") as string;
            }
            else
            {
                strStatus = "";
            }
            return strStatus;
        }

        /// <summary>
        /// STATUS_ALL_ONLINE and STATUS_MOBILE_ONLINE share the mobile icon, so the two are told
        /// apart only by getCompanyUserStatus text. Unknown codes, including -1, give null.
        /// </summary>
        public static BitmapImage getCompanyUserStatusImg(int status)
        {
            BitmapImage bitmapImg = null;
            if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_ALL_ONLINE)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_mobile_online.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_MOBILE_ONLINE)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_mobile_online.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_HARDPHONE_ONLINE)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_hardphone_online.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.STATUS_OFFLINE)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_offline.png"));
            }
            return bitmapImg;
        }

        /// <summary>
        /// Agent availability icons. Any code other than the four AGENT_* values returns null.
        /// </summary>
        public static BitmapImage getAgentUserStatusImg(int status)
        {
            BitmapImage bitmapImg = null;
            if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_AVAILABLE)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_lanvolio_online_status.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_BREAK)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_lanvolio_break_status.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_OFFLINE)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_lanvolio_offline_status.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_BUSY)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_lanvolio_busy_status.png"));
            }
           
            return bitmapImg;
        }



        /// <summary>
        /// The comparison is case-sensitive, so "high" or "High" return null, as does any other
        /// value.
        /// </summary>
        public static BitmapImage getHsPriorityImage(String priority)
        {
            BitmapImage bitmapImg = null;
            if (priority == "HIGH")
            {
                bitmapImg = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_hsticket_high.png"));
            }
            else if (priority == "MEDIUM")
            {
                bitmapImg = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_hsticket_medium.png"));
            }
            else if (priority == "LOW")
            {
                bitmapImg = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_hsticket_low.png"));
            }
            return bitmapImg;
        }

        /// <summary>
        /// Reuses the agent availability icons for call states: waiting shows the online icon,
        /// ringing the break icon and talking the offline icon. Other codes return null.
        /// </summary>
        public static BitmapImage getAgentCallStatusImg(int status)
        {
            BitmapImage bitmapImg = null;
            if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_WAITING)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_lanvolio_online_status.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_RINGING)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_lanvolio_break_status.png"));
            }
            else if (status == SQLiteHelperUtils.CompanyUserTable.AGENT_TALKING)
            {
                bitmapImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_lanvolio_offline_status.png"));
            }

            return bitmapImg;
        }
    }
}
