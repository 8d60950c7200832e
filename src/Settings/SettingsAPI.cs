/*
 * Wraps the server's REST endpoints in static methods. Each method builds a URL through
 * HttpConstants, sends a GET or a form POST through HttpWebResponseUtility, reads the whole body
 * as UTF-8 text and copies JSON fields into bean objects, flags or result codes. Most methods log
 * failures through CylanexConstants.showLog and return null, false, "failed" or a failure code,
 * though several catch only WebException. The document methods share state: getDocumentList
 * refills the three static lists, and DownloadDocument later writes progress text into one entry
 * of those lists by index. Voicemail and call-record results are enriched with local contact data.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvsaNia.user;
using EvsaNia.Utils;
using System.Collections.ObjectModel;
using EvsaNia.http;
using EvsaNia.Contacts;

namespace EvsaNia.Settings
{
    /// <summary>
    /// All members are static, so callers use the class directly. The only mutable state is the
    /// three document lists, which every caller shares.
    /// </summary>
    class SettingsAPI
    {
        /// <summary>
        /// Filled by getDocumentList with entries whose document_type is USER. DownloadDocument
        /// updates downloadprecent on the entry at the index it is given, so that index must come
        /// from the current contents of this list.
        /// </summary>
        public static List<DocumentBean> userDocumentList = new List<DocumentBean>();
        /// <summary>
        /// Filled by getDocumentList with organization documents tagged ORG. DownloadDocument
        /// indexes into it when selectList is ORG.
        /// </summary>
        public static List<DocumentBean> orgDocumentList = new List<DocumentBean>();
        /// <summary>
        /// Holds the documents of every group flattened into one list. A group with three documents
        /// adds three entries, each carrying that group's group_id and group_name.
        /// </summary>
        public static List<DocumentBean> groupsDocumentList = new List<DocumentBean>();

        /// <summary>
        /// Result values of UpdateCallQueueStatus. SUCCESS means the server answered status ok.
        /// FAILED is the fallback for any other answer or an exception; its value 2 is also what
        /// the call-queue project and member methods return after an exception.
        /// </summary>
        public static int SUCCESS = 1;
        public static int FAILED = 2;
        /// <summary>
        /// These two are compared with the server's numeric code field and passed straight back to
        /// the caller, so their values must match the codes the server sends.
        /// </summary>
        public static int NOTTRANSFER_PHONE = 4;
        public static int STATUS_NOT_ONLINE = 5;
        /// <summary>
        /// Document-type codes. They are written into DocumentBean.document_type and passed to
        /// DownloadDocument as selectList to choose which static list receives progress; any value
        /// other than ORG or GROUP selects the user list.
        /// </summary>
        private const int ORG = 0;
        private const int GROUP = 1;
        private const int USER = 2;

        /*
         * 获取版本号.
         */
        public static AppVersionBean getAppVersion()
        {
            // Stays empty if the request throws before the body is read. That throw is caught
            // below and the method returns null.
            string retString = "";
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                // The Chinese update endpoint is the default. The English one replaces it only
                // when SUPPORT_CYLANEX_PHONE_EN is set.
                string url = HttpConstants.getAppVersionUrl(CylanexConstants.CH_UPDATE_VER_WEB);
                if (CylanexConstants.SUPPORT_CYLANEX_PHONE_EN)
                    url = HttpConstants.getAppVersionUrl(CylanexConstants.EN_UPDATE_VER_WEB);

                // The response is not checked for null here. A null response makes
                // GetResponseStream throw, which the catch turns into a null result.
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url, null, null, false))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                // This endpoint nests status under response, unlike most calls below, which read a
                // top-level status. A missing key makes the indexer yield null and ToString throw,
                // which also ends in a null result.
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["response"]["status"].ToString();
                if (status == "ok")
                {
                    // All seven client fields are required. If any one is missing, the throw
                    // discards the whole result as null rather than returning a half-filled bean.
                    JObject clients = (JObject)jo["response"]["clients"];
                    AppVersionBean appVer = new AppVersionBean();
                    appVer.os_type = clients["os_type"].ToString();
                    appVer.app_type = clients["app_type"].ToString();
                    appVer.app_version = clients["app_version"].ToString();
                    appVer.version = clients["version"].ToString();
                    appVer.app_build_ver = clients["app_build_ver"].ToString();
                    appVer.download_url = clients["download_url"].ToString();
                    appVer.backup_download_url = clients["backup_download_url"].ToString();
                    return appVer;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get AppVersion failed, e : " + e.Message.ToString());
            }
            // Reached both for a status other than ok and after a caught exception, so callers
            // cannot tell the two cases apart.
            return null;
        }


        /// <summary>
        /// Fetches the custom SIP account and stores it locally through
        /// UserDAO.saveCustomProvision. The boolean says only whether a status ok reply was parsed
        /// and handed to the DAO. The URL comes from the configured domain bean's new_php_restapi.
        /// </summary>
        public static bool getSipConfig(string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getSipConfigUrl(CylanexConfig.getDomainBean().new_php_restapi);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url))
                {
                    // The only request in this class that checks for a null response. It returns
                    // false without attempting a read.
                    if (response == null) return false;
                    using (Stream streamReceive = response.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                    {
                        retString = streamReader.ReadToEnd();
                        streamReader.Close();
                        streamReceive.Close();
                    }
                }

                // Only WebException is caught in this method. A malformed body, a missing key or a
                // non-numeric enable value therefore propagates to the caller as an exception
                // instead of returning false.
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status.Equals("ok"))
                {
                    ProvisionInfo info = new ProvisionInfo();
                    // sip_account feeds phone, sip_authid and username alike, so all three hold
                    // the same account string.
                    info.phone = jo["results"]["sip_account"].ToString();
                    info.sip_realm = jo["results"]["sip_address"].ToString();
                    info.sip_authid = jo["results"]["sip_account"].ToString();
                    info.sip_passwd = jo["results"]["sip_password"].ToString();
                    // The single sip_port and sip_transport values are copied into all three proxy
                    // slots, while the proxy hosts are set to empty strings. Every slot therefore
                    // carries the same port and transport.
                    info.sip_proxies_port0 = jo["results"]["sip_port"].ToString();
                    info.sip_proxies_port1 = jo["results"]["sip_port"].ToString();
                    info.sip_proxies_port2 = jo["results"]["sip_port"].ToString();
                    info.sip_proxies_host0 = "";
                    info.sip_proxies_host1 = "";
                    info.sip_proxies_host2 = "";
                    info.username = jo["results"]["sip_account"].ToString();
                    string sip_transport = jo["results"]["sip_transport"].ToString();
                    info.sip_proxies_transport0 = sip_transport;
                    info.sip_proxies_transport1 = sip_transport;
                    info.sip_proxies_transport2 = sip_transport;
                    // Int32.Parse needs the enable value to be an integer string; for example "1"
                    // becomes 1. Anything else throws past the WebException handler.
                    info.is_use_custom_sip = Int32.Parse(jo["results"]["enable"].ToString());
                    // Saving happens before returning true, so a true result means the provision
                    // was passed to the DAO.
                    UserDAO.saveCustomProvision(info);
                    return true;
                }
                return false;
            }
            catch (WebException)
            {
                return false;

            }
        }

        /// <summary>
        /// Returns the blacklisted phone numbers for a contact in server order. It returns null on
        /// any failure or when the body has no results key; an empty results array yields an empty
        /// array, not null.
        /// </summary>
        public static string[] getBlackList(string server, string contactId)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getBlackListUrl(server, contactId)))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                // A missing results key casts to null and is handled by the check below. A results
                // value that is not an array throws InvalidCastException, which is caught.
                JArray results = (JArray)jo["results"];
                if (results != null)
                {
                    // The array is sized from the results count, so two entries give a two-element
                    // array filled by index. An entry without phone_number throws and the method
                    // returns null.
                    string[] ret = new string[results.Count];
                    for (int i = 0; i < results.Count; i++)
                    {
                        JObject jo1 = (JObject)results[i];
                        ret[i] = jo1["phone_number"].ToString();
                    }
                    return ret;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get blacklist failed, e : " + e.Message.ToString());
            }
            return null;
        }


        /*
         * 获取全部文档.
         */
        public static void getDocumentList(string server, string userid)
        {
            // Rebuilds the three static document lists from one response and returns nothing.
            // Callers read userDocumentList, orgDocumentList and groupsDocumentList afterwards.
            // Failures are only logged.
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getDocumentListUrl(server, userid)))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["response"]["status"].ToString();
                if (status.Equals("ok"))
                {
                    // The lists are cleared only after a status ok reply, so a failed request
                    // keeps the previous contents. A parse error later in this block leaves the
                    // lists partly refilled, holding only what was added before the throw.
                    userDocumentList.Clear();
                    orgDocumentList.Clear();
                    groupsDocumentList.Clear();
                    // The documents object must contain userDocuments, orgDocuments and
                    // groupsDocuments. A missing one makes its Count call throw, which skips every
                    // list after it.
                    JObject doc = (JObject)jo["response"]["documents"];
                    JArray userdoc = (JArray)doc["userDocuments"];
                    int userdoc_len = userdoc.Count;
                    // This check only guards an empty loop; an empty array adds nothing either
                    // way.
                    if (userdoc_len != 0)
                    {
                        for (int i = 0; i < userdoc_len; i++)
                        {
                            DocumentBean dBean = new DocumentBean();
                            dBean.document_type = USER;
                            dBean.file_path = userdoc[i]["filename"].ToString();
                            // document_kind and file_name are both derived from file_path through
                            // DocumentBean helpers, so file_path must be set before them.
                            dBean.document_kind = DocumentBean.filekind(dBean.file_path);
                            // The explicit casts convert JSON numbers. A null or non-numeric value
                            // throws and aborts the rest of the rebuild.
                            dBean.id = (long)userdoc[i]["id"];
                            dBean.user_id = (long)userdoc[i]["user_id"];
                            dBean.name = userdoc[i]["name"].ToString();
                            dBean.desc = userdoc[i]["desc"].ToString();
                            dBean.file_name = DocumentBean.filename(dBean.file_path);
                            dBean.file_size = (Double)userdoc[i]["filesize"];
                            dBean.create_time = userdoc[i]["create_time"].ToString();
                            dBean.update_time = userdoc[i]["update_time"].ToString();
                            userDocumentList.Add(dBean);
                        }
                    }

                    JArray orgdoc = (JArray)doc["orgDocuments"];
                    int orgdoc_len = orgdoc.Count;
                    if (orgdoc_len != 0)
                    {
                        for (int i = 0; i < orgdoc_len; i++)
                        {
                            DocumentBean dBean1 = new DocumentBean();
                            dBean1.document_type = ORG;
                            dBean1.file_path = orgdoc[i]["filename"].ToString();
                            dBean1.document_kind = DocumentBean.filekind(dBean1.file_path);
                            dBean1.id = (long)orgdoc[i]["id"];
                            // Organization documents carry org_id instead of user_id. Otherwise
                            // they are built exactly like user documents, apart from
                            // document_type.
                            dBean1.org_id = (long)orgdoc[i]["org_id"];
                            dBean1.name = orgdoc[i]["name"].ToString();
                            dBean1.desc = orgdoc[i]["desc"].ToString();
                            dBean1.file_name = DocumentBean.filename(dBean1.file_path);
                            dBean1.file_size = (Double)orgdoc[i]["filesize"];
                            dBean1.create_time = orgdoc[i]["create_time"].ToString();
                            dBean1.update_time = orgdoc[i]["update_time"].ToString();
                            orgDocumentList.Add(dBean1);
                        }
                    }

                    JArray groupdoc = (JArray)doc["groupsDocuments"];
                    int groupdoc_len = groupdoc.Count;
                    if (groupdoc_len != 0)
                    {
                        for (int i = 0; i < groupdoc_len; i++)
                        {
                            // Each group entry holds its own documents array. The outer loop walks
                            // the groups and the inner loop flattens their documents into
                            // groupsDocumentList.
                            JArray d = (JArray)groupdoc[i]["documents"];
                            int r = d.Count;
                            if (r != 0)
                            {
                                for (int j = 0; j < r; j++)
                                {
                                    DocumentBean dBean2 = new DocumentBean();
                                    // group_id and group_name are read again for every document,
                                    // so each flattened entry records which group it came from.
                                    dBean2.group_id = (long)groupdoc[i]["group_id"];
                                    dBean2.group_name = groupdoc[i]["name"].ToString();

                                    dBean2.document_type = GROUP;
                                    dBean2.file_path = d[j]["filename"].ToString();
                                    dBean2.document_kind = DocumentBean.filekind(dBean2.file_path);
                                    dBean2.id = (long)d[j]["id"];
                                    dBean2.name = d[j]["name"].ToString();
                                    dBean2.desc = d[j]["desc"].ToString();
                                    dBean2.file_name = DocumentBean.filename(dBean2.file_path);
                                    dBean2.file_size = (Double)d[j]["filesize"];
                                    dBean2.create_time = d[j]["create_time"].ToString();
                                    dBean2.update_time = d[j]["update_time"].ToString();
                                    groupsDocumentList.Add(dBean2);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get DocumentList failed, e : " + e.Message.ToString());
            }
        }


        /// <summary>
        /// Fetches one page of voicemails starting at offset and pushes the paging details to
        /// VoiceMailWindow.getPaging. Returns the page's entries with caller display data, or null
        /// when the page has no items, the status is not ok, or anything throws.
        /// </summary>
        public static List<VoiceBean> getVoicemailList(string restapi, long offset, int pagesize)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getVoicemailListUrl(restapi, offset, pagesize)))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                // The raw body is logged before parsing, so it is recorded even when parsing then
                // fails.
                CylanexConstants.showLog("Get voicemail retString : " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status.Equals("ok"))
                {
                    JObject data = (JObject)jo["response"]["data"];

                    JObject info = (JObject)data["paging"];
                    Pages pages = new Pages();
                    // count is the number of items on this page, while total covers all pages. The
                    // page count and current page are then computed by Pages helpers from total,
                    // offset and pagesize.
                    pages.count = (int)info["count"];
                    pages.offset = (long)info["offset"];
                    pages.pagesize = (int)info["pagesize"];
                    pages.total = (long)info["total"];
                    pages.pagescount = Pages.pagesCount(pages.total, pages.pagesize);
                    pages.currentpage = Pages.currentPage(pages.offset, pages.pagesize, pages.total);
                    // The window receives paging data even when the page holds no items; in that
                    // case this method still returns null.
                    VoiceMailWindow.getPaging(pages);
                    if (pages.count > 0)
                    {
                        // Caches contact lookups per caller number for this call only. A page with
                        // the same caller five times queries SettingsDAO once.
                        Dictionary<string, string[]> voice_user = new Dictionary<string, string[]>();

                        JArray items = (JArray)data["items"];
                        List<VoiceBean> vlist = new List<VoiceBean>();
                        // The loop runs pages.count times and indexes items directly, so items
                        // must hold at least count entries. With fewer, the indexer throws and the
                        // method returns null.
                        for (int i = 0; i < pages.count; i++)
                        {
                            VoiceBean vBean = new VoiceBean();
                            // Duration arrives as seconds and is stored as display text produced
                            // by SecondsConvertToString.
                            vBean.duration = SecondsConvertToString.ConvertToString((long)items[i]["duration"]);
                            vBean.id = (long)items[i]["id"];
                            vBean.mark_read = (Boolean)items[i]["mark_read"];
                            vBean.caller = items[i]["caller"].ToString();
                            vBean.org_id = (long)items[i]["org_id"];
                            vBean.vm_file = items[i]["vm_file"].ToString();
                            vBean.called = items[i]["called"].ToString();
                            vBean.cylanex_id = items[i]["cylanex_id"].ToString();
                            vBean.user_id = (long)items[i]["user_id"];
                            vBean.create_time = items[i]["create_time"].ToString();

                            string[] info1 = null;
                            // A null lookup result is cached too, because Dictionary.Add accepts a
                            // null value. An unknown caller is therefore not looked up again on
                            // the same page.
                            if (!voice_user.TryGetValue(vBean.caller, out info1))
                            {
                                info1 = SettingsDAO.getVoiceUserInfo(CylanexConfig.getCurrentUserId(), vBean.caller);
                                voice_user.Add(vBean.caller, info1);
                            }

                            // The DAO result is used only when it has at least three slots, read
                            // in order as head image, display name and sort key. Otherwise the
                            // caller number stands in for both display name and sort key, and the
                            // head image is empty.
                            if (info1 != null && info1.Length >= 3)
                            {
                                vBean.Head_image = info1[0];
                                vBean.display_name = info1[1];
                                vBean.sort_key = info1[2];
                            }
                            else
                            {
                                vBean.Head_image = "";
                                vBean.display_name = vBean.caller;
                                vBean.sort_key = vBean.caller;
                            }

                            vlist.Add(vBean);
                        }
                        return vlist;
                    }
                }

            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get voicemail failed, e : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Downloads a voicemail recording by id into the local voice folder under the name
        /// vm_file. It skips the download when a file of that name already exists, and failures are
        /// only logged.
        /// </summary>
        public static void getVoicemailFile(string restapi, long Id, string vm_file)
        {
            // isPlainFileName rejects empty names, characters invalid in a file name such as path
            // separators, and the names . and .., so vm_file cannot add directory parts to the
            // local path.
            if (!isPlainFileName(vm_file))
            {
                CylanexConstants.showLog("Get VoicemailFile failed, invalid file name : " + vm_file);
                return;
            }
            // An existing local file is kept as it is; no request is made for it.
            if (FileUtils.IsVoiceFileExist(vm_file))
            {
                CylanexConstants.showLog("VoiceMailFile Is Exist !");
            }
            else
            {
                try
                {
                    Encoding encoding = Encoding.GetEncoding("utf-8");
                    using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getVoicemailFileUrl(restapi, Id)))
                    using (Stream streamReceive = response.GetResponseStream())
                    {
                        // FileMode.Create creates the file or truncates an existing one. The
                        // response body is copied in full before the file is closed.
                        FileStream fs = new FileStream(FileUtils.getVoiceFileUrl(vm_file), FileMode.Create);
                        streamReceive.CopyTo(fs);
                        fs.Close();
                        streamReceive.Close();
                    }

                }
                catch (Exception e)
                {
                    CylanexConstants.showLog("Get VoicemailFile failed, e : " + e.Message.ToString());
                }
            }
        }

        /// <summary>
        /// Returns auto-call projects, each with its customers attached as children. Returns null
        /// when the reply fails the status and code check or anything throws.
        /// </summary>
        public static ObservableCollection<AutoCallProjectBean> getAutoCallList(string server, string userid)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getAutoCallUrl(server, userid)))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                string code = jo["code"].ToString();
                // Both status ok and code "1" are required. An ok status with any other code falls
                // through to the null result.
                if (status == "ok" && code == "1")
                {
                    ObservableCollection<AutoCallProjectBean> autocall = new ObservableCollection<AutoCallProjectBean>();
                    JArray items = (JArray)jo["datas"];
                    int nCount = items.Count;
                    for (int i = 0; i < nCount; i++)
                    {
                        JObject project1 = (JObject)(items[i]["project"]);
                        AutoCallProjectBean mAutoCallProjectBean = new AutoCallProjectBean();

                        mAutoCallProjectBean.id = (int)project1["id"];
                        mAutoCallProjectBean.org_id = (int)project1["org_id"];
                        mAutoCallProjectBean.name = project1["name"].ToString();
                        mAutoCallProjectBean.visibility = project1["visibility"].ToString();
                        mAutoCallProjectBean.user_list = project1["user_list"].ToString();
                        mAutoCallProjectBean.create_time = project1["create_time"].ToString();
                        mAutoCallProjectBean.is_auto_call = (int)project1["is_auto_call"];
                        mAutoCallProjectBean.is_full_auto_called = (int)project1["is_full_auto_called"];
                        mAutoCallProjectBean.switch_full_auto_call = (int)project1["switch_full_auto_call"];
                        // The project is added before its customers are filled in. Because the
                        // collection holds the same object, the returned collection still shows
                        // every child.
                        autocall.Add(mAutoCallProjectBean);

                        JArray customers_lists = (JArray)(items[i]["customers_list"]);
                        int nCount1 = customers_lists.Count;
                        for (int j = 0; j < nCount1; j++)
                        {
                            AutoCallBean mAutoCallBean = new AutoCallBean();
                            // Each customer's id becomes customer_id on the child bean, while the
                            // project's own id stays on the parent.
                            mAutoCallBean.customer_id = (int)customers_lists[j]["id"];
                            mAutoCallBean.phone = customers_lists[j]["phone"].ToString();
                            mAutoCallBean.customer_name = customers_lists[j]["name"].ToString();
                            mAutoCallProjectBean.Children.Add(mAutoCallBean);
                        }
                    }
                    return autocall;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get AutoCallList failed, e : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts cylanex_id and type as form fields and returns the server's auto_call_status text
        /// when the status is ok, otherwise null. The raw body is logged before parsing.
        /// </summary>
        public static string getAutoCallStatus(string server, string phone, string type)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", phone);
                parameters.Add("type", type);
                string url = HttpConstants.getAutoCallStatusUrl(server);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                CylanexConstants.showLog("getAutoCallStatus retString = " + retString);

                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status == "ok")
                {
                    string auto_call_status = jo["auto_call_status"].ToString();
                    return auto_call_status;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get getAutoCallStatus failed, e : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Sends the same form fields as getAutoCallStatus plus phone_book_id. Returns true only
        /// for a status ok reply; a non-ok status, a missing status key or a request failure all
        /// give false.
        /// </summary>
        public static bool processAutoCallStatus(string server, string phone, string type, string phone_book_id)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", phone);
                parameters.Add("type", type);
                parameters.Add("phone_book_id", phone_book_id);
                string url = HttpConstants.processAutoCallStatusUrl(server);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                CylanexConstants.showLog("processAutoCallStatus retString = " + retString);

                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status == "ok")
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("processAutoCallStatus failed, e : " + e.Message.ToString());
            }
            return false;
        }


        /// <summary>
        /// Returns the call records sent by Userid, with the other party's name and image filled
        /// from contacts. An empty list means no record matched; null means the request or parsing
        /// failed.
        /// </summary>
        public static List<CallRecordBean> getCallRecordInfoByUrl(string restapi, string Userid)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(HttpConstants.getCallRecordInfoUrl(restapi)))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                // Unlike the other calls, this endpoint's body is a bare JSON array. A body that
                // is a JSON object makes the cast throw and the method return null.
                JArray jo = (JArray)JsonConvert.DeserializeObject(retString);
                int len = jo.Count;
                List<CallRecordBean> rlist = new List<CallRecordBean>();
                for (int i = 0; i < len; i++)
                {
                    CallRecordBean rBean = new CallRecordBean();

                    rBean.from_user = jo[i]["from_user"].ToString();
                    // Rows are filtered on the client by exact string equality on from_user.
                    // Non-matching rows are dropped after only from_user has been read.
                    if (rBean.from_user == Userid)
                    {
                        rBean.call_id = jo[i]["call_id"].ToString();
                        rBean.record_count = (int)jo[i]["record_count"];
                        rBean.direction = jo[i]["direction"].ToString();
                        rBean.to_user = jo[i]["to_user"].ToString();
                        rBean.answer_time = jo[i]["answer_time"].ToString();
                        // The contact is looked up by the pair of users; the other party is
                        // to_user.
                        CompanyUser user = ContactsDAO.getCompanyUserByUserId(rBean.from_user, rBean.to_user);
                        if (user != null)
                        {
                            rBean.opposite_head_image = user.head_image;
                            rBean.opposite_display_name = user.display_name;
                            // A contact with an empty display name falls back to the to_user
                            // number, as a missing contact does. The shown name is then empty only
                            // if to_user itself is.
                            if (string.IsNullOrEmpty(rBean.opposite_display_name))
                            {
                                rBean.opposite_display_name = rBean.to_user;
                            }
                        }
                        else
                        {
                            rBean.opposite_head_image = "";
                            rBean.opposite_display_name = rBean.to_user;
                        }

                        rlist.Add(rBean);
                    }
                }
                return rlist;

            }
            catch (Exception e)
            {
                CylanexConstants.showLog("Get getCallRecordlist failed, e : " + e.Message.ToString());
            }
            return null;
        }


        /// <summary>
        /// Uploads a local file in the multipart field named file, with the target folder sent as
        /// the folder field. Returns true only for a status ok reply. Only WebException is caught,
        /// so a reply that is not the expected JSON throws to the caller.
        /// </summary>
        public static bool UploadDocument(string web, string upload_field, string filename, string filepath)
        {
            try
            {
                string url = HttpConstants.getUploadFilesUrl(web);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("folder", upload_field);

                string retString = HttpWebResponseUtility.uploadfileToSever(url, parameters, "file", filename, filepath);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status.Equals("ok"))
                {
                    return true;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("UploadDocument failed, ex : " + e.Message.ToString());
            }

            return false;
        }

        /// <summary>
        /// True only for a non-empty single file name. Path.GetInvalidFileNameChars includes the
        /// path separators on Windows, and . and .. are rejected separately because they use valid
        /// characters yet name directories. For example, report.pdf passes, while ..\a.txt and an
        /// empty string fail.
        /// </summary>
        private static bool isPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "."
                && name != "..";
        }

        /// <summary>
        /// Streams Webserver plus file_path into the local documents folder under file_name.
        /// Progress text goes into the list chosen by selectList at position index. Returns true
        /// once the whole body has been written, false on any failure.
        /// </summary>
        public static Boolean DownloadDocument(int selectList, int index, string Webserver, string file_path, string file_name)
        {
            // Checked before any request, so an unusable name never creates a file or changes the
            // lists.
            if (!isPlainFileName(file_name))
            {
                CylanexConstants.showLog("DownloadDocument failed, invalid file name : " + file_name);
                return false;
            }
            // Declared outside the try so the catch can close it before deleting the partial file.
            Stream streamFile = null;
            try
            {
                CylanexConstants.showLog("DownloadDocument...");
                Encoding encoding = Encoding.GetEncoding("utf-8");
                // The URL is plain string concatenation, so Webserver and file_path must join into
                // a valid address, with exactly one slash between them.
                var url = Webserver + file_path;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url))
                {
                    // ContentLength is the size the server declared; the progress below is
                    // measured against it.
                    long totalBytes = response.ContentLength;
                    using (Stream streamResponse = response.GetResponseStream())
                    {
                        string document_path = FileUtils.getDocumentUrl(file_name);
                        streamFile = new FileStream(document_path, FileMode.Create);
                        // Reads in 1024-byte chunks, so progress is updated once per chunk.
                        byte[] nRead = new byte[1024];
                        long totalDownloadedByte = 0;
                
                        float percent = 0;
                        int nReadSize = streamResponse.Read(nRead, 0, nRead.Length);
                        while (nReadSize > 0)
                        {
                            // The running total includes the chunk being written now.
                            totalDownloadedByte = nReadSize + totalDownloadedByte;
                            streamFile.Write(nRead, 0, nReadSize);
                            nReadSize = streamResponse.Read(nRead, 0, nRead.Length);
                            // Computed from the bytes written so far. For example, 512 of 2048
                            // declared bytes gives 25.0, stored as "25%" after the int cast drops
                            // any fraction.
                            percent = (float)totalDownloadedByte / (float)totalBytes * 100;
                            // The index must be valid for the chosen list. Otherwise the indexer
                            // throws, and the catch closes the file, deletes it and returns false.
                            if (selectList == ORG)
                                SettingsAPI.orgDocumentList[index].downloadprecent = ((int)percent).ToString() + "%";
                            else if (selectList == GROUP)
                                SettingsAPI.groupsDocumentList[index].downloadprecent = ((int)percent).ToString() + "%";
                            else
                                SettingsAPI.userDocumentList[index].downloadprecent = ((int)percent).ToString() + "%";
                        }

                        streamFile.Close();
                        streamResponse.Close();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("DownloadDocument failed, e : " + e.Message.ToString());
                // The file is closed before File.Delete so that the open handle cannot block the
                // removal.
                if (streamFile != null)
                {
                    streamFile.Close();
                }
                string document_path = FileUtils.getDocumentUrl(file_name);
                // Any failure, including an invalid index or a dropped connection, removes the
                // local file when it exists, so a false result does not leave a partial document
                // in place.
                if (FileUtils.IsDocumentExisByUrl(file_name))
                {
                    File.Delete(document_path);
                }
                return false;
            }
        }



        /// <summary>
        /// Returns call-queue projects, each holding its queues as children, or null for a non-ok
        /// status or any exception. Every queue field is kept as a string, including ids,
        /// force_acfp and status.
        /// </summary>
        public static ObservableCollection<CallQueueProject> getCallQueue(string server, string userid)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string URI = HttpConstants.getCallQueueListUrl(server, userid);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(URI))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status == "ok")
                {
                    ObservableCollection<CallQueueProject> ret = new ObservableCollection<CallQueueProject>();
                    JArray call_queue_lists = (JArray)jo["call_queue_lists"];
                    for (int i = 0; i < call_queue_lists.Count; i++)
                    {
                        CallQueueProject c = new CallQueueProject();
                        c.project_id = call_queue_lists[i]["project_id"].ToString();
                        c.project_name = call_queue_lists[i]["project_name"].ToString();
                        // The project is added before its queues are filled in; the returned
                        // collection holds the same object, so all children appear.
                        ret.Add(c);
                        JArray call_queue = (JArray)call_queue_lists[i]["call_queue"];
                        for (int j = 0; j < call_queue.Count; j++)
                        {
                            CallQueueBean cb = new CallQueueBean();
                            cb.queue_id = call_queue[j]["queue_id"].ToString();
                            cb.queue_name = call_queue[j]["queue_name"].ToString();
                            cb.org_id = call_queue[j]["org_id"].ToString();
                            cb.queue_number = call_queue[j]["queue_number"].ToString();
                            cb.force_acfp = call_queue[j]["force_acfp"].ToString();
                            cb.status = call_queue[j]["status"].ToString();
                            c.children.Add(cb);
                        }
                    }
                    return ret;
                }

            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getCallQueue failed, e : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts the queue id, status and force_acfp from Bean for the user and maps the reply to
        /// one of the class's result codes. The raw reply is logged first.
        /// </summary>
        public static int UpdateCallQueueStatus(string userid, CallQueueBean Bean, string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.UpdateCallQueueStatusUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("queue_id", Bean.queue_id);
                parameters.Add("status", Bean.status);
                parameters.Add("force_acfp", Bean.force_acfp);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("UpdateCallQueueStatus retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status == "ok")
                {
                    return SUCCESS;
                }
                else
                {

                    // A non-ok reply is classified by its numeric code: 4 and 5 pass through as
                    // NOTTRANSFER_PHONE and STATUS_NOT_ONLINE. Any other code, for example 3,
                    // falls to FAILED below. A missing code makes the int cast throw, which also
                    // ends in FAILED.
                    int code = (int)jo["code"];
                    if (code == NOTTRANSFER_PHONE)
                    {
                        return NOTTRANSFER_PHONE;
                    }
                    else if (code == STATUS_NOT_ONLINE)
                    {
                        return STATUS_NOT_ONLINE;
                    }
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("UpdateCallQueueStatus failed, e : " + e.Message.ToString());
            }
            return FAILED;
        }

        /// <summary>
        /// Returns every call-center project listed for the user, with organization, name,
        /// description and project id as strings. Returns null on a non-ok reply or any exception.
        /// </summary>
        public static ObservableCollection<CallCenterProjectBean> getAllCallQueueProject(string server, string userid)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getAllCallQueueProjectUrl(server, userid);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status == "ok")
                {
                    ObservableCollection<CallCenterProjectBean> ret = new ObservableCollection<CallCenterProjectBean>();
                    JArray callCenterProjects = (JArray)jo["callCenterProjects"];
                    for (int i = 0; i < callCenterProjects.Count; i++)
                    {
                        CallCenterProjectBean cb = new CallCenterProjectBean();
                        cb.org_id = callCenterProjects[i]["org_id"].ToString();
                        cb.name = callCenterProjects[i]["name"].ToString();
                        cb.desc = callCenterProjects[i]["desc"].ToString();
                        cb.project_id = callCenterProjects[i]["project_id"].ToString();
                        ret.Add(cb);
                    }
                    return ret;
                }

            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getAllCallQueueProject failed, e : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns the queues of one project. Any queue whose status is failed is reloaded on the
        /// spot through ReloadCallqueue before being added.
        /// </summary>
        public static ObservableCollection<CallCenterProject_CallQueueBean> getQueueListWithCylanexIdAndProject(string server, string userid, string project_id)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getQueueListWithCylanexIdAndProjectUrl(server, userid, project_id);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status == "ok")
                {
                    ObservableCollection<CallCenterProject_CallQueueBean> ret = new ObservableCollection<CallCenterProject_CallQueueBean>();
                    JArray queueLists = (JArray)jo["queueList"];
                    for (int i = 0; i < queueLists.Count; i++)
                    {
                        CallCenterProject_CallQueueBean cb = new CallCenterProject_CallQueueBean();
                        cb.project_id = queueLists[i]["project_id"].ToString();
                        cb.org_id = queueLists[i]["org_id"].ToString();
                        cb.queue_number = queueLists[i]["queue_number"].ToString();
                        cb.queue_name = queueLists[i]["queue_name"].ToString();
                        cb.queue_strategy = queueLists[i]["queue_strategy"].ToString();
                        cb.call_ring_timeout = queueLists[i]["call_ring_timeout"].ToString();
                        cb.max_wait_users = queueLists[i]["max_wait_users"].ToString();
                        cb.max_wait_time = queueLists[i]["max_wait_time"].ToString();
                        cb.prompt_tone_interval = queueLists[i]["prompt_tone_interval"].ToString();
                        cb.re_answer_response_time = queueLists[i]["re_answer_response_time"].ToString();
                        cb.record = queueLists[i]["record"].ToString();
                        cb.crm_project_id = queueLists[i]["crm_project_id"].ToString();
                        cb.status = queueLists[i]["status"].ToString();
                        cb.queue_id = queueLists[i]["queue_id"].ToString();
                        // Each failed queue costs one extra blocking POST. The status becomes ok
                        // only if the reload answer is exactly ok; otherwise it stays failed. A
                        // reload exception never reaches here, because ReloadCallqueue catches it
                        // and returns "failed".
                        if (cb.status == "failed")
                        {
                            string status1 = SettingsAPI.ReloadCallqueue(server, userid, cb.queue_id);
                            if (status1 == "ok")
                            {
                                cb.status = "ok";
                            }
                        }
                        ret.Add(cb);
                    }
                    return ret;
                }

            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getQueueListWithCylanexIdAndProject failed, e : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts the user and queue id and returns the server's status string unchanged, so callers
        /// compare it with ok themselves. Any exception, including a reply without status, yields
        /// "failed".
        /// </summary>
        public static string ReloadCallqueue(string server, string userid, string queue_id)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.ReloadCallqueueUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("queue_id", queue_id);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("UpdateCallQueueStatus retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                return status;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("ReloadCallqueue failed, e : " + e.Message.ToString());
            }
            return "failed";
        }

        /// <summary>
        /// Returns the server's numeric code unchanged for the caller to interpret. After an
        /// exception, including a reply with no code, it returns 2, the same value as FAILED.
        /// </summary>
        public static int AddCallQueueProject(string server, string userid, string name, string desc)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.AddCallQueueProjectUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("name", name);
                parameters.Add("desc", desc);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("AddCallQueueProject retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("AddCallQueueProject failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Sends a new name and desc for an existing project_id. The code handling is the same as
        /// in AddCallQueueProject, including 2 after an exception.
        /// </summary>
        public static int UpdateCallQueueProject(string server, string userid, string name, string desc, string project_id)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.UpdateCallQueueProjectUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("name", name);
                parameters.Add("desc", desc);
                parameters.Add("project_id", project_id);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("UpdateCallQueueProject retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("UpdateCallQueueProject failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Identifies the project only by project_id and the user's id, and returns the server code
        /// or 2 after an exception.
        /// </summary>
        public static int RemoveCallQueueProject(string server, string userid, string project_id)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.RemoveCallQueueProjectUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("project_id", project_id);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("RemoveCallQueueProject retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("RemoveCallQueueProject failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Sends the bean's editable queue settings keyed by queue_id. prompt_tone_interval,
        /// crm_project_id and status are not among the fields sent.
        /// </summary>
        public static int UpdateCallQueue(string server, string userid, CallCenterProject_CallQueueBean mCallCenterProject_CallQueueBean)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.UpdateCallQueueUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("queue_id", mCallCenterProject_CallQueueBean.queue_id);
                parameters.Add("queue_name", mCallCenterProject_CallQueueBean.queue_name);
                parameters.Add("queue_strategy", mCallCenterProject_CallQueueBean.queue_strategy);
                parameters.Add("call_ring_timeout", mCallCenterProject_CallQueueBean.call_ring_timeout);
                parameters.Add("max_wait_users", mCallCenterProject_CallQueueBean.max_wait_users);
                parameters.Add("max_wait_time", mCallCenterProject_CallQueueBean.max_wait_time);
                parameters.Add("re_answer_response_time", mCallCenterProject_CallQueueBean.re_answer_response_time);
                parameters.Add("record", mCallCenterProject_CallQueueBean.record);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("UpdateCallQueue retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("UpdateCallQueue failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// The project id comes from the project bean and every queue setting from the queue bean.
        /// No queue_id is sent, unlike UpdateCallQueue.
        /// </summary>
        public static int CreateCallQueue(string server, string userid, CallCenterProjectBean callCenterProjectBean, CallCenterProject_CallQueueBean callCenterProject_CallQueueBean)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.CreateCallQueueUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("project_id", callCenterProjectBean.project_id);
                parameters.Add("queue_name", callCenterProject_CallQueueBean.queue_name);
                parameters.Add("queue_strategy", callCenterProject_CallQueueBean.queue_strategy);
                parameters.Add("call_ring_timeout", callCenterProject_CallQueueBean.call_ring_timeout);
                parameters.Add("max_wait_users", callCenterProject_CallQueueBean.max_wait_users);
                parameters.Add("max_wait_time", callCenterProject_CallQueueBean.max_wait_time);
                parameters.Add("re_answer_response_time", callCenterProject_CallQueueBean.re_answer_response_time);
                parameters.Add("record", callCenterProject_CallQueueBean.record);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("CreateCallQueue retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("CreateCallQueue failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Only queue_id is read from the bean. The result is the server code, or 2 after an
        /// exception.
        /// </summary>
        public static int DeleteCallQueue(string server, string userid, CallCenterProject_CallQueueBean callCenterProject_CallQueueBean)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.DeleteCallQueue(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("queue_id", callCenterProject_CallQueueBean.queue_id);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("DeleteCallQueue retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("DeleteCallQueue failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Posts the queue id and returns the members as cylanex_id and status string pairs.
        /// Returns null when the reply is not ok or anything throws.
        /// </summary>
        public static ObservableCollection<CallCenterProject_CallQueueMembBean> getQueueMembers(string server, string userid, CallCenterProject_CallQueueBean callCenterProject_CallQueueBean)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.GetQueueMembersUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("queue_id", callCenterProject_CallQueueBean.queue_id);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status == "ok")
                {
                    ObservableCollection<CallCenterProject_CallQueueMembBean> ret = new ObservableCollection<CallCenterProject_CallQueueMembBean>();
                    JArray queueMembers = (JArray)jo["queueMembers"];
                    for (int i = 0; i < queueMembers.Count; i++)
                    {
                        CallCenterProject_CallQueueMembBean item = new CallCenterProject_CallQueueMembBean();
                        item.cylanex_id = queueMembers[i]["cylanex_id"].ToString();
                        item.status = queueMembers[i]["status"].ToString();
                        ret.Add(item);
                    }
                    return ret;
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("getQueueMembers failed, e : " + e.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts the ids in a field named add_cylanex_ids, the same field name
        /// AddMembersToCallQueue uses; only the endpoint URL differs. The string is sent as given,
        /// so joining several ids is up to the caller.
        /// </summary>
        public static int DeleteMembersToCallQueue(string server, string userid, string queue_id, string add_cylanex_ids)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.DeleteMembersToCallQueueUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("queue_id", queue_id);
                parameters.Add("add_cylanex_ids", add_cylanex_ids);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("DeleteMembersToCallQueue retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("DeleteMembersToCallQueue failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Same form fields as DeleteMembersToCallQueue, sent to the add endpoint. Returns the
        /// server code, or 2 after an exception.
        /// </summary>
        public static int AddMembersToCallQueue(string server, string userid, string queue_id, string add_cylanex_ids)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.AddMembersToCallQueueUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", userid);
                parameters.Add("queue_id", queue_id);
                parameters.Add("add_cylanex_ids", add_cylanex_ids);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                CylanexConstants.showLog("AddMembersToCallQueue retString = " + retString);
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                int code = (int)jo["code"];
                return code;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("AddMembersToCallQueue failed, e : " + e.Message.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Posts a limit and returns alarm video records, with location details when the record has
        /// an address. Only WebException is caught, so a malformed reply or a non-numeric duration
        /// or is_handled value throws to the caller.
        /// </summary>
        public static List<AlarmVideoBean> getalarmvideo(string server, int limit)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getAlarmVideoUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());

                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status.Equals("ok"))
                {
                    List<AlarmVideoBean> alist = new List<AlarmVideoBean>();
                    JArray results = (JArray)jo["results"];
                    for (int i = 0; i < results.Count; i++)
                    {
                        AlarmVideoBean mAlarmVideoBean = new AlarmVideoBean();

                        mAlarmVideoBean.id = results[i]["id"].ToString();
                        mAlarmVideoBean.cylanex_id = results[i]["cylanex_id"].ToString();
                        mAlarmVideoBean.to_cylanex_id = results[i]["to_cylanex_id"].ToString();
                        mAlarmVideoBean.time = results[i]["time"].ToString();
                        JObject video = (JObject)results[i]["video"];
                        mAlarmVideoBean.name = video["name"].ToString();
                        mAlarmVideoBean.upload_uuid = video["upload_uuid"].ToString();
                        // duration is parsed from its text form into seconds before formatting, so
                        // both "65" and 65 are accepted.
                        mAlarmVideoBean.duration = SecondsConvertToString.ConvertToString(long.Parse(video["duration"].ToString()));
                        mAlarmVideoBean.create_time = video["create_time"].ToString();
                        mAlarmVideoBean.update_time = video["update_time"].ToString();
                        // A missing address key throws here. An empty address selects the fallback
                        // branch, which fills only the address and leaves is_handled, the
                        // coordinates and the note at their defaults.
                        if (!string.IsNullOrEmpty(results[i]["address"].ToString()))
                        {
                            mAlarmVideoBean.address = results[i]["address"].ToString();
                            // Any is_handled value other than 0 counts as handled; for example, 2
                            // gives true.
                            mAlarmVideoBean.is_handled = ((int.Parse(results[i]["is_handled"].ToString())) == 0) ? false : true;
                            JObject loaction = (JObject)results[i]["location"];
                            mAlarmVideoBean.longitude = loaction["longitude"].ToString();
                            mAlarmVideoBean.latitude = loaction["latitude"].ToString();
                            mAlarmVideoBean.note = loaction["note"].ToString();
                        }
                        else
                        {
                            // The fallback text comes from the application resources under the key
                            // not_know. TryFindResource returns null when the key is absent, which
                            // leaves the address null.
                            mAlarmVideoBean.address = Application.Current.TryFindResource("not_know") as string;
                        }
                        alist.Add(mAlarmVideoBean);
                    }
                    return alist;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("getalarmvideo failed, ex : " + e.Status.ToString());
            }
            return null;
        }

        /// <summary>
        /// Marks an alarm video as handled or not, identified by its upload uuid. The reply body is
        /// read and discarded, so the caller gets no success signal. Only WebException is caught.
        /// </summary>
        public static void handleAlarmInfo(string server, string upload_uuid, bool is_handled)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.handleAlarmInfoUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("video_upload_uuid", upload_uuid);
                // The boolean is sent as "1" or "0", matching the 0-or-not reading in
                // getalarmvideo.
                parameters.Add("is_handled", is_handled ? "1" : "0");

                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    string retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("handleAlarmInfo failed, ex : " + e.Status.ToString());
            }
        }

        /// <summary>
        /// Returns storage credentials: the endpoint, the access key id and secret, the bucket
        /// name, and an expiration read as a long. Returns null on a non-ok reply or WebException;
        /// other parse failures throw to the caller.
        /// </summary>
        public static Aliyun_OssAuthBean getOssAuth(string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getOssAuthUrl(server);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status.Equals("ok"))
                {
                    Aliyun_OssAuthBean info = new Aliyun_OssAuthBean();
                    info.expiration = (long)jo["expiration"];
                    info.endpoint = jo["auth"]["endpoint"].ToString();
                    info.accessKeyId = jo["auth"]["accessKeyId"].ToString();
                    info.accessKeySecret = jo["auth"]["accessKeySecret"].ToString();
                    info.bucketName = jo["auth"]["bucketName"].ToString();
                    return info;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("getOssAuth failed, ex : " + e.Status.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns one RemoteDevBean per entry of results.cylanex_ids. Each entry is converted with
        /// ToString, so numeric ids arrive as their text.
        /// </summary>
        public static List<RemoteDevBean> getRemoteControlAccount(string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getRemoteControlAccountUrl(server);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status.Equals("ok"))
                {

                    JArray cylanex_ids = (JArray)jo["results"]["cylanex_ids"];

                    List<RemoteDevBean> rlist = new List<RemoteDevBean>();
                    for (int i = 0; i < cylanex_ids.Count; i++)
                    {
                        RemoteDevBean mRemoteDevBean = new RemoteDevBean();
                        mRemoteDevBean.cylanex_id = cylanex_ids[i].ToString();
                        rlist.Add(mRemoteDevBean);
                    }
                    return rlist;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("getRemoteControlAccount failed, ex : " + e.Status.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts cylanex_id and type and discards the reply. Only a WebException is logged, and
        /// nothing is returned.
        /// </summary>
        public static void remoteControlWatchPlus(string server, string cylanex_id, string type)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.remoteControlWatchPlusUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cylanex_id", cylanex_id);
                parameters.Add("type", type);

                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    string retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("remoteControlWatchPlus failed, ex : " + e.Status.ToString());
            }
        }

        /// <summary>
        /// Posts an empty form and returns the raw body for getAlarmDeviceInfoByJson to parse. A
        /// WebException yields an empty string instead.
        /// </summary>
        public static string getAlarmNumbersWeb(string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getAlarmNumbersUrl(server);
                IDictionary<string, string> parameters = new Dictionary<string, string>();

                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, parameters, null, null, encoding))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    string retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                    // Returning from inside the using blocks still disposes the reader, the stream
                    // and the response.
                    return retString;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("getAlarmNumbersWeb failed, ex : " + e.Status.ToString());
            }
            return "";
        }//获取告警设备列表

        /// <summary>
        /// Parses the alarm device list. There is no try block here, so a reply that is not JSON or
        /// lacks a field throws to the caller. An empty body from a failed request returns null
        /// before parsing.
        /// </summary>
        public static ObservableCollection<AlarmNumberBean> getAlarmDeviceInfoByJson(string server)
        {
            string retString = getAlarmNumbersWeb(server);
            if (string.IsNullOrEmpty(retString))
                return null;

            JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
            string status = jo["status"].ToString();
            if (status.Equals("ok"))
            {
                ObservableCollection<AlarmNumberBean> blist = new ObservableCollection<AlarmNumberBean>();
                JArray results = (JArray)jo["results"];
                for (int i = 0; i < results.Count; i++)
                {
                    AlarmNumberBean mAlarmNumberBean = new AlarmNumberBean();

                    mAlarmNumberBean.id = results[i]["id"].ToString();
                    mAlarmNumberBean.cylanex_id = results[i]["cylanex_id"].ToString();
                    mAlarmNumberBean.name = results[i]["name"].ToString();
                    // alarm_status, status and is_login are parsed as integers from their text, so
                    // "1" and 1 both work, but an empty or non-numeric value throws.
                    mAlarmNumberBean.alarm_status = int.Parse(results[i]["alarm_status"].ToString());
                    mAlarmNumberBean.status = int.Parse(results[i]["status"].ToString());
                    mAlarmNumberBean.is_login = int.Parse(results[i]["is_login"].ToString());
                    mAlarmNumberBean.longitude = results[i]["longitude"].ToString();
                    mAlarmNumberBean.latitude = results[i]["latitude"].ToString();
                    mAlarmNumberBean.create_time = results[i]["create_time"].ToString();
                    mAlarmNumberBean.update_time = results[i]["update_time"].ToString();
                    blist.Add(mAlarmNumberBean);
                }

                return blist;
            }
            return null;

        }//获取报警设备列表

        /*
         * 获取底部版权信息.
         */
        public static AppFooterInfo getFooterInfo(string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getAppFooterInfoUrl(server);
                string retString;
                using (HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(url, null, null, null, encoding, false))
                using (Stream streamReceive = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(streamReceive, Encoding.GetEncoding("utf-8")))
                {
                    retString = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReceive.Close();
                }

                JObject jo = (JObject)JsonConvert.DeserializeObject(retString);
                string status = jo["status"].ToString();
                if (status.Equals("ok"))
                {
                    AppFooterInfo appfooter = new AppFooterInfo();
                    JObject jsoninfo = (JObject)jo["results"];
                    // All four results fields are required; any one missing throws before the bean
                    // is returned.
                    appfooter.company = jsoninfo["company"].ToString();
                    appfooter.website = jsoninfo["website"].ToString();
                    appfooter.email = jsoninfo["email"].ToString();
                    appfooter.copyright = jsoninfo["copyright"].ToString();
                    return appfooter;
                }
                return null;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("getFooterInfo failed, ex : " + e.Status.ToString());
            }
            return null;
        }
    }
}
