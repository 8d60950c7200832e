/*
 * Wraps the dialer's REST calls. Most public methods build a request body, either as form fields
 * or as a JSON string from one of the create*JSON helpers. They get the URL from HttpConstants,
 * send the request through HttpWebResponseUtility, read the whole UTF-8 reply and pick fields out
 * of the parsed JObject. Results go back to the caller or into shared state: task lists into
 * CallTaskDao and the looked-up caller into CallConstants.INCOMMING_CONTACT. createContact chains
 * into createTickets when the server answers status "ok". The network methods catch only
 * WebException, so JSON parse, cast and int.Parse errors reach the caller.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Net;
using EvsaNia.http;
using EvsaNia;
using System.Windows.Controls;
using System.Collections;
using EvsaNia.Widgets;
using System.Data.SQLite;

namespace EvsaNia.Call
{
    /// <summary>
    /// Has no instance state and every member is static; shared data is read from CylanexConfig or
    /// written to CallTaskDao and CallConstants.
    /// </summary>
    class CallAPI
    {
        /// <summary>
        /// Log prefix that most catch blocks below pass to CylanexConstants.showLog.
        /// </summary>
        private const String TAG = "[CYLANEX]CallAPI";
        /// <summary>
        /// 设置手机P2P网络适配参数
        /// </summary>
        /// <param name="server"></param>
        /// <param name="platform"></param>
        /// <param name="audio_support_p2p">0或1，0代表手机不支持P2P，1代表手机支持P2P</param>
        /// <returns></returns>
        public static int setAudioP2P_Params(String server, String platform, int audio_support_p2p)
        {
            // Sends platform and the 0/1 flag as form fields and returns the integer "code" from
            // the JSON reply, so a reply of {"code": 1} returns 1. On WebException it logs and
            // returns 0, so the caller sees a network failure and a server code of 0 as the same
            // result. A reply without "code" becomes "" and makes int.Parse throw FormatException,
            // which is not caught.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, String> dicPostData = new Dictionary<String, String>();
                dicPostData.Add("platform", platform);
                // Form values are strings, so the flag is concatenated to text: 1 becomes "1".
                dicPostData.Add("audio_support_p2p", audio_support_p2p + "");
                String url = HttpConstants.setParamsUrl(server);
                String ret;
                // The stacked using blocks dispose the reader, the stream and the response in
                // reverse order when the block exits, including when ReadToEnd throws.
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, dicPostData, 2000, null, encoding, true))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                // The cast requires the reply's top level to be a JSON object; an array or scalar
                // reply throws InvalidCastException, which the WebException handler does not
                // catch.
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                int code = int.Parse(ret_obj["code"] + "");
                return code;
            }
            catch (WebException e)
            {
                // Logging the WebExceptionStatus (for example Timeout or ConnectFailure) is what
                // tells different network failures apart, because the caller only receives 0.
                CylanexConstants.showLog(TAG, "setAudioP2P_Params exception status =" + e.Status.ToString());
            }
            return 0;
        }
        /// <summary>
        /// 本质上来说调用makecall
        /// </summary>
        /// <param name="phone_number"></param>
        /// <param name="call_time"></param>
        public static void makeCall(String phone_number, int call_time)
        {
            // makecall fills strMessageBox through the ref parameter, and a non-empty value is
            // shown to the user before the attempt is recorded.
            String strMessageBox = String.Empty;
            CallUtils.makecall(1, false, phone_number, false, null, ref strMessageBox);
            if (!string.IsNullOrEmpty(strMessageBox))
                EvsaNia.Widgets.MessageBoxUI.Show(strMessageBox);

            // Stores call_time + 1 as the new attempt count for this number under the current
            // user, so a task passed in with 2 is saved as 3. The count is written whether or not
            // makecall reported a message.
            CallTaskDao.updateCallTime(CylanexConfig.getCurrentUserId(), phone_number, call_time + 1);
            if (CallConstants.IS_AUTO_CALL)
            {
                // In auto-call mode the power dialer list is redrawn so it shows the count just
                // written.
                PowerDialerScreen.refreshListView();
            }
        }
        /// <summary>
        /// Posts the record as the JSON body from createCdrJSON and returns nothing, so a failed
        /// upload shows up only in the log.
        /// </summary>
        public static void postCdr(String cylanex_id, CallRecordInfo cdr)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                // The base address comes from the current domain's new_php_restapi value, while
                // getQueueInfo, obtainCustomer and the other lookups take server as an argument.
                String url = HttpConstants.postCdrUrl(CylanexConfig.getDomainBean().new_php_restapi);
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, createCdrJSON(cdr), null, null, encoding))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getCallTaskList exception status =" + e.Status.ToString());
            }
        }
        /// <summary>
        /// Posts a body from createTicketInfoJSON for the given contact and message to the endpoint
        /// built from new_php_restapi. Like postCdr, it returns nothing and logs only network
        /// errors.
        /// </summary>
        public static void createTickets(String cylanex_id, hscontact contact, String message)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.getCeateTicketsUrl(CylanexConfig.getDomainBean().new_php_restapi);
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, createTicketInfoJSON(contact, cylanex_id, message), null, null, encoding))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getCallTaskList exception status =" + e.Status.ToString());
            }
        }
        /// <summary>
        /// Creates the contact remotely from createContactInfoJSON and calls createTickets only
        /// when the reply's status is exactly "ok". A contact that fails to save therefore gets no
        /// ticket.
        /// </summary>
        public static void createContact(String cylanex_id, hscontact contact)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.getCreateConatactUrl(CylanexConfig.getDomainBean().new_php_restapi);
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, createContactInfoJSON(contact), null, null, encoding))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
                if (status.Equals("ok"))
                {
                    // The message joins the contact's phone and the given id: phone "123" and id
                    // "7" give "Call 123 to 7".
                    createTickets(cylanex_id, contact, "Call " + contact.phone + " to " + cylanex_id);
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getCallTaskList exception status =" + e.Status.ToString());
            }
        }
        /// <summary>
        /// Sends {"phone_number": phonenumber} to the endpoint from freeCustomerUrl; the outcome is
        /// only logged on a network error and never returned.
        /// </summary>
        public static void freeCustomer(String cylanex_id, String phonenumber)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.freeCustomerUrl(CylanexConfig.getDomainBean().new_php_restapi);
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, createFreeCustomJson(phonenumber), null, null, encoding))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "freeCustom exception status =" + e.Status.ToString());
            }
        }
        /// <summary>
        /// Builds the body for obtainCustomer and sends the count as a string, so 5 becomes
        /// {"obtain_count": "5"}. JObject.ToString produces indented JSON text.
        /// </summary>
        public static String createObtainCountJSON(int count)
        {
            try
            {
                JObject obj1 = new JObject();
                obj1.Add("obtain_count", count + "");

                return obj1.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Request body for getContactAndTickets, for example {"phone": "123"}.
        /// </summary>
        public static String createPhoneJSON(String phone)
        {
            try
            {
                JObject obj1 = new JObject();
                obj1.Add("phone", phone);

                return obj1.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public static String createCdrJSON(CallRecordInfo cdr)
        {
            // call_status and duration are turned into strings before they are added. The other
            // fields go in through JToken's implicit conversions. A null cdr throws inside the
            // try, so the method returns null, and that null is what postCdr hands to the HTTP
            // helper as its body.
            try
            { 
                JObject obj1 = new JObject();
                obj1.Add("call_time", cdr.call_time);
                obj1.Add("called_name", cdr.called_name);
                obj1.Add("called_number", cdr.called_number);
                obj1.Add("call_status", cdr.call_status + "");
                obj1.Add("note", cdr.note);
                obj1.Add("cdr_tag", cdr.cdr_tag);
                obj1.Add("duration", cdr.duration + "");
                obj1.Add("direction", cdr.direction);

                return obj1.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public static String createContactInfoJSON(hscontact contact)
        {
            // A null contact throws NullReferenceException inside the try, so the method returns
            // null instead of a body, and createContact still posts with that null.
            try
            {//JSON数据格式
                //{“company”,”company”, “email”, "email", “phone”, "phone", “firstname”, "firstname", “lastname”, "lastname", “website”, "website"}

                JObject obj1 = new JObject();
                obj1.Add("company", contact.company);
                obj1.Add("email", contact.email);
                obj1.Add("phone", contact.phone);
                obj1.Add("firstname", contact.firstname);
                obj1.Add("lastname", contact.lastname);
                obj1.Add("website", contact.website);

                return obj1.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public static String createTicketInfoJSON(hscontact contact, String cylanex_id, String message)
        {
            try
            {
                JObject obj1 = new JObject();
                // Unlike createContactInfoJSON, a null or empty company is replaced with a fixed
                // default string, firstname is sent under the key "name", and lastname and website
                // are left out.
                obj1.Add("company", string.IsNullOrEmpty(contact.company) ? "cylanex" : contact.company);
                obj1.Add("email", contact.email);
                obj1.Add("phone", contact.phone);
                obj1.Add("name", contact.firstname);
                obj1.Add("message", message);

                return obj1.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public static incommingcallInfo getQueueInfo(String server, String queuename)
        {
            // Fetches the queue with a GET and maps the reply into incommingcallInfo with member
            // and agent lists. Returns null when the helper gives no response or on WebException.
            // Every scalar is read with + "", so a missing key becomes an empty string rather than
            // an error.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.getQueueInfoUrl(server, queuename);

                IDictionary<String, String> dicPostData = new Dictionary<String, String>();
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url, 2000, null, false))
                {
                    // Returning here is allowed inside the using because a using statement accepts
                    // a null resource and just skips disposal.
                    if (response == null) return null;
                    using (Stream backstream = response.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                    {
                        ret = streamReader.ReadToEnd();
                        streamReader.Close();
                        backstream.Close();
                    }
                }
                // The raw reply is logged in full before parsing, so a later parse failure can be
                // matched to the text actually received.
                CylanexConstants.showLog(TAG, "getQueueInfo ret = " + ret);
                incommingcallInfo callinfo = new incommingcallInfo();
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);

                //member
                List<member> members = new List<member>(); 
                // members can arrive as an array or as an empty object {}. Casting an object to
                // JArray throws InvalidCastException, so the empty-object case is detected on the
                // raw text and leaves the list empty. The text test matches only the compact form,
                // with no space after the colon.
                if (ret_obj["members"] != null)
                {
                    if (!ret.Contains("\"members\":{}"))
                    {
                        JArray ret_results_arr = (JArray)ret_obj["members"];
                        foreach (JToken ret_result_obj in ret_results_arr)
                        {
                            member mb = new member();
                            // Each member field is kept as text; a member without serving_agent
                            // gets "".
                            String wait_seconds = ret_result_obj["wait_seconds"] + "";
                            String cid_number = ret_result_obj["cid_number"] + "";
                            String state = ret_result_obj["state"] + "";
                            String serving_agent = ret_result_obj["serving_agent"] + "";
                            mb.wait_seconds = wait_seconds;
                            mb.cid_number = cid_number;
                            mb.state = state;
                            mb.serving_agent = serving_agent;
                            members.Add(mb);
                        }
                    }
                }

                //agents
                List<agent> agents = new List<agent>();
                // agents has no empty-object guard, so when the key is present it must hold an
                // array, or the cast throws an exception that leaves the method uncaught.
                if (ret_obj["agents"] != null)
                {
                    JArray ret_results_arr = (JArray)ret_obj["agents"];
                    foreach (JToken ret_result_obj in ret_results_arr)
                    {
                        agent ag = new agent();
                        String status = ret_result_obj["status"] + "";
                        String cylanex_id = ret_result_obj["cylanex_id"] + "";
                        String state = ret_result_obj["state"] + "";
                        String name = ret_result_obj["name"] + "";
                        String type = ret_result_obj["type"] + "";
                        ag.status = status;
                        ag.cylanex_id = cylanex_id;
                        ag.state = state;
                        ag.name = name;
                        ag.type = type;
                        agents.Add(ag);
                    }
                }

                // Top-level queue settings are copied as strings without checking them; a reply
                // lacking max_wait_time yields "".
                String org_id = ret_obj["org_id"] + "";
                String qnum = ret_obj["qnum"] + "";
                String display = ret_obj["display"] + "";
                String strategy = ret_obj["strategy"] + "";
                String max_wait_time = ret_obj["max_wait_time"] + "";

                callinfo.org_id = org_id;
                callinfo.qnum = qnum;
                callinfo.display = display;
                callinfo.strategy = strategy;
                callinfo.max_wait_time = max_wait_time;
                callinfo.members = members;
                callinfo.agents = agents;
                // members and agents are always non-null lists in the returned object, though
                // either can be empty.
                return callinfo;

            }
            catch (WebException e)
            {
                CylanexConstants.showLog("getQueueInfo failed, ex: " + e.Message.ToString());
            }
            return null;
        }
        /// <summary>
        /// Body for freeCustomer, for example {"phone_number": "123"}.
        /// </summary>
        public static String createFreeCustomJson(String phoneNumber)
        {
            try
            {
                JObject obj = new JObject();
                obj.Add("phone_number", phoneNumber);
                return obj.ToString();
            }
            catch(Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// 获取客户信息
        /// </summary>
        /// <param name="server"></param>
        /// <param name="cylanex_id"></param>
        /// <param name="count">获取客户数量</param>
        public static String obtainCustomer(String server, String cylanex_id, int count)
        {
            // Requests count new customers and saves them with saveCallTaskList without first
            // calling the CallTaskDao.clear that getCallTaskList uses. Returns "ok" on success,
            // the server's message text for any other status, and "" after a WebException. A
            // non-ok reply without a message key also gives "", which the caller cannot tell apart
            // from a network failure.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.obtainCustomerUrl(server);
                IDictionary<String, String> dicPostData = new Dictionary<String, String>();
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, createObtainCountJSON(count), null, null, encoding))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
                String message = ret_obj["message"] + "";
                if (status.Equals("ok"))
                {
                    JArray ret_results_arr = (JArray)ret_obj["results"];
                    List<callTask> callTaskList = new List<callTask>();
                    // The integer fields go through int.Parse, so a missing or non-numeric id,
                    // org_id, group_id, user_id, user_level or already_call_times throws
                    // FormatException, which the WebException handler does not catch.
                    for (int i = 0; i < ret_results_arr.Count; i++)
                    {
                        callTask ct = new callTask();
                        ct.id = int.Parse(ret_results_arr[i]["id"] + "");
                        ct.org_id = int.Parse(ret_results_arr[i]["org_id"] + "");
                        ct.group_id = int.Parse(ret_results_arr[i]["group_id"] + "");
                        ct.user_id = int.Parse(ret_results_arr[i]["user_id"] + "");
                        ct.company_name = ret_results_arr[i]["company_name"] + "";
                        ct.name = ret_results_arr[i]["name"] + "";
                        ct.position = ret_results_arr[i]["position"] + "";
                        ct.phone_number = ret_results_arr[i]["phone_number"] + "";
                        ct.user_level = int.Parse(ret_results_arr[i]["user_level"] + "");
                        ct.already_call_times = int.Parse(ret_results_arr[i]["already_call_times"] + "");
                        callTaskList.Add(ct);
                    }
                    CallTaskDao.saveCallTaskList(cylanex_id, callTaskList);
                    // The literal "ok" is the success marker; any other return value, including
                    // "", means nothing was saved.
                    return "ok";
                }
                return message;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getCallTaskList exception status =" + e.Status.ToString());
                return "";
            }
        }
        public static hscontact getContactAndTickets(String server, String phone)
        {
            // Looks up a caller by phone number and returns the contact with its tickets attached.
            // Returns null when there is no response, when the status is not "ok", or on
            // WebException.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.getContactAndTicketsUrl(server);
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponseforSocket(url, createPhoneJSON(phone), null, null,encoding))
                {
                    if (response == null) return null;
                    using (Stream backstream = response.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                    {
                        ret = streamReader.ReadToEnd();
                        streamReader.Close();
                        backstream.Close();
                    }
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
                if (status.Equals("ok"))
                {
                    // results must hold both a tickets array and a contact array. If either key is
                    // missing, the cast gives null and the Count in the loops below throws
                    // NullReferenceException.
                    JArray ret_results_arr_tickets = (JArray)ret_obj["results"]["tickets"];
                    JArray ret_results_arr_contact = (JArray)ret_obj["results"]["contact"];
                    List<hsticket> tickets = new List<hsticket>();
                    String firstname = string.Empty.ToString();
                    String lastname = string.Empty.ToString();
                    String email = string.Empty.ToString();
                    hscontact contact = new hscontact();
                    // Each pass overwrites the same contact object, so with several contacts only
                    // the last one's name and email remain. phone is copied from the argument only
                    // inside this loop.
                    for (int i = 0; i < ret_results_arr_contact.Count; i++)
                    {
                        firstname = ret_results_arr_contact[i]["properties"]["firstname"] + "";
                        lastname = ret_results_arr_contact[i]["properties"]["lastname"] + "";
                        email = ret_results_arr_contact[i]["properties"]["email"] + "";
                        contact.phone = phone;
                        contact.email = email;
                        contact.firstname = firstname;
                        contact.lastname = lastname;
                    }
                    for (int i = 0; i < ret_results_arr_tickets.Count; i++)
                    {
                        hsticket ticket = new hsticket();
                        // Ticket ids go through int.Parse; the other ticket properties stay as
                        // text, and a missing one becomes "".
                        ticket.id = int.Parse(ret_results_arr_tickets[i]["id"] + "");
                        ticket.content = ret_results_arr_tickets[i]["properties"]["content"] + "";
                        ticket.createdate = ret_results_arr_tickets[i]["properties"]["createdate"] + "";
                        ticket.hs_ticket_priority = ret_results_arr_tickets[i]["properties"]["hs_ticket_priority"] + "";
                        ticket.subject = ret_results_arr_tickets[i]["properties"]["subject"] + "";

                        tickets.Add(ticket);
                    }
                    // The shared incoming-call contact is replaced only when phone is non-empty,
                    // which holds when at least one contact came back for a non-empty phone
                    // argument. Otherwise the previous value stays.
                    if (!String.IsNullOrEmpty(contact.phone)) {
                        CallConstants.INCOMMING_CONTACT = contact;//这是一个静态变量
                    }
                    contact.tickets = tickets;
                    return contact;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getCallTaskList exception status =" + e.Status.ToString());
            }
            return null;
        }
        /// <summary>
        /// 获取呼叫任务列表
        /// </summary>
        /// <param name="server"></param>
        /// <param name="cylanex_id"></param>
        /// <returns></returns>
        public static List<callTask> getCallTaskList(String server, String cylanex_id)
        {
            // Downloads the full task list and returns it, or null for a non-ok status or a
            // WebException. In those cases the stored tasks are left untouched.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.getCallTaskUrl(server);
                IDictionary<String, String> dicPostData = new Dictionary<String, String>();
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, null, 2000, null, encoding))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
                if (status.Equals("ok"))
                {
                    JArray ret_results_arr = (JArray)ret_obj["results"];
                    List<callTask> callTaskList = new List<callTask>();
                    // Same per-field mapping and int.Parse rules as in obtainCustomer.
                    for (int i = 0; i < ret_results_arr.Count; i++)
                    {
                        callTask ct = new callTask();
                        ct.id = int.Parse(ret_results_arr[i]["id"] + "");
                        ct.org_id = int.Parse(ret_results_arr[i]["org_id"] + "");
                        ct.group_id = int.Parse(ret_results_arr[i]["group_id"] + "");
                        ct.user_id = int.Parse(ret_results_arr[i]["user_id"] + "");
                        ct.company_name = ret_results_arr[i]["company_name"] + "";
                        ct.name = ret_results_arr[i]["name"] + "";
                        ct.position = ret_results_arr[i]["position"] + "";
                        ct.phone_number = ret_results_arr[i]["phone_number"] + "";
                        ct.user_level = int.Parse(ret_results_arr[i]["user_level"] + "");
                        ct.already_call_times = int.Parse(ret_results_arr[i]["already_call_times"] + "");
                        callTaskList.Add(ct);
                    }
                    // clear must run before saveCallTaskList so the store holds exactly the
                    // server's list; in the opposite order the tasks just saved would be wiped.
                    CallTaskDao.clear(cylanex_id);
                    CallTaskDao.saveCallTaskList(cylanex_id, callTaskList);
                    return callTaskList;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getCallTaskList exception status =" + e.Status.ToString());
            }
            return null;
        }
        /// <summary>
        /// 获取P2P配置参数
        /// </summary>
        /// <param name="server"></param>
        /// <param name="cylanex_id"></param>
        /// <returns></returns>
        public static List<audioP2PInfo> getAudioP2P_Params(String server, String cylanex_id)
        {
            // Posts cylanex_id as a form field and returns one audioP2PInfo per entry in results,
            // or null on a non-ok status or a WebException.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                String url = HttpConstants.getParamsUrl(server);
                IDictionary<String, String> dicPostData = new Dictionary<String, String>();
                dicPostData.Add("cylanex_id", cylanex_id);
                String ret;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, dicPostData, 2000, null, encoding))
                using (Stream backstream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(backstream, Encoding.GetEncoding("utf-8")))
                {
                    ret = streamReader.ReadToEnd();
                    streamReader.Close();
                    backstream.Close();
                }
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
                if (status.Equals("ok"))
                {
                    JArray ret_results_arr = (JArray)ret_obj["results"];
                    List<audioP2PInfo> audioP2PInfoList = new List<audioP2PInfo>();
                    for (int i = 0; i < ret_results_arr.Count; i++)
                    {
                        audioP2PInfo audioP2PInfoBean = new audioP2PInfo();
                        audioP2PInfoBean.cylanex_id = ret_results_arr[i]["cylanex_id"] + "";
                        audioP2PInfoBean.platform = ret_results_arr[i]["platform"] + "";
                        // audio_support_p2p is parsed with int.Parse, so a missing or non-numeric
                        // value throws FormatException.
                        audioP2PInfoBean.audio_support_p2p = int.Parse(ret_results_arr[i]["audio_support_p2p"] + "");
                        // lastlogin_platform is read from the top level of the reply, not from the
                        // entry, so every item in the list gets the same value.
                        audioP2PInfoBean.lastlogin_platform = ret_obj["lastlogin_platform"] + "";
                        audioP2PInfoList.Add(audioP2PInfoBean);
                    }
                    return audioP2PInfoList;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getAudioP2P_Params exception status =" + e.Status.ToString());
            }
            return null;
        }
        /// <summary>
        /// 上传头像图片到人脸抓拍记录 ，返回1代表成功，返回0代表失败
        /// </summary>
        /// <param name="web"></param>
        /// <param name="userid"></param>
        /// <param name="caller_id"></param>
        /// <param name="called_id"></param>
        /// <param name="person_names"></param>
        /// <param name="time"></param>
        /// <param name="filepath"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static int uploadMonitorFace(String web, String userid, String caller_id, String called_id, String person_names, String time, String filepath, String filename)
        {
            // Sends the five text fields as form data, with the file attached under the field name
            // "files[]". Returns 1 only when the reply status is "ok"; any other status or a
            // WebException gives 0.
            try
            {
                String url = HttpConstants.uploadMonitorFaceUrl(web);
                IDictionary<String, String> dicPostData = new Dictionary<String, String>();
                dicPostData.Add("cylanex_id", userid);
                dicPostData.Add("from_cylanex_id", caller_id);
                dicPostData.Add("to_cylanex_id", called_id);
                dicPostData.Add("person_name", person_names);
                dicPostData.Add("time", time);
                // The upload helper returns the reply text directly, so no response stream has to
                // be read here.
                String ret = HttpWebResponseUtility.uploadfileToSever(url, dicPostData, "files[]", filename, filepath);
                JObject ret_obj = (JObject)JsonConvert.DeserializeObject(ret);
                String status = ret_obj["status"] + "";
                String code = ret_obj["code"] + "";
                if (status.Equals("ok"))
                {
                    return 1;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "uploadMonitorFace exception status =" + e.Status.ToString());
            }
            return 0;
        }
    }
}
