/*
 * Wraps the server REST calls for contacts: head-image upload, user-info update, and adding,
 * deleting, updating and listing secondary accounts. Each call except the upload posts a form
 * dictionary to a URL built by HttpConstants from the server base. It reads the whole response as
 * UTF-8, parses it as a JSON object, and treats status "ok" as success. On success, local storage
 * is brought in line through UserDAO or ContactsDAO: directly for info and account updates, or by
 * re-fetching the full secondary list after an add or delete. Only WebException is caught, logged
 * and turned into false.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using EvsaNia.http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using EvsaNia.user;
using System.Windows;

namespace EvsaNia.Contacts
{
    class ContactsAPI
    {
        /// <summary>
        /// Sends the file as form field "myfile" along with cylanex_id and groupid, and returns the
        /// raw response text unparsed. ContactInfoWindow calls it on a worker thread and compares
        /// the text with a constant.
        /// </summary>
        public static string uploadheadImageToSever(string php_restapi, string userid,string groupid, string filename, string filepath)
        {
            String Host = HttpConstants.getUpdateHeadImage(php_restapi);

            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("cylanex_id", userid);
            parameters.Add("groupid", groupid);

            string resData = HttpWebResponseUtility.uploadfileToSever(Host, parameters, "myfile", filename, filepath, false);

            return resData;
        }

        /// <summary>
        /// The same parameters dictionary is posted and then written to both the user table and the
        /// contact row. The result is true only when the server answers "ok" and both local updates
        /// succeed. If the server accepts but a local write fails, the method returns false even
        /// though the server was changed.
        /// </summary>
        public static bool UpdateUserInfo(string php_restapi, IDictionary<string,string> parameters,string userId,int ContactId)
        {
            try
            {
                Encoding responseEncoding = Encoding.GetEncoding("utf-8");
                String UpdateUserInfoUrl = HttpConstants.UpdateUserInfoUrl(php_restapi);

                HttpWebResponse response1 = HttpWebResponseUtility.postHttpResponse(UpdateUserInfoUrl, parameters, null, null, responseEncoding, true);
                String retString;
                using (response1)
                using (Stream responseStream1 = response1.GetResponseStream())
                using (StreamReader sReader1 = new StreamReader(responseStream1, Encoding.GetEncoding("utf-8")))
                {
                    retString = sReader1.ReadToEnd();
                    sReader1.Close();
                    responseStream1.Close();
                }

                CylanexConstants.showLog("UpdateUserInfoUrl retString = " + retString);
                // The cast expects the body to be a JSON object with a "status" field; only the
                // exact string "ok" counts as success.
                JObject json = (JObject)JsonConvert.DeserializeObject(retString);
                String status = json["status"].ToString();
                if (status == "ok")
                {
                    bool bret_user = UserDAO.UpdateUsetInfo(parameters);
                    bool bret_contact = ContactsDAO.updateCompanyUserByContactId(userId, ContactId, parameters);
                    if (bret_user && bret_contact)
                    {
                        return true;
                    }
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("UpdateUserInfo failed, e : " + e.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// bean.userid is not sent to the server; it is used only to re-fetch the list afterwards.
        /// The result is the re-fetch's result, so an accepted add still returns false if the list
        /// refresh or the local save fails.
        /// </summary>
        public static bool addUserSecondary(string server,SecondaryAccBean bean)
        {
            try
            {
                Encoding responseEncoding = Encoding.GetEncoding("utf-8");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("phone",bean.phone);
                parameters.Add("sip_authid", bean.sip_authid);
                parameters.Add("sip_passwd", bean.sip_passwd);
                parameters.Add("sip_realm", bean.sip_realm);
                parameters.Add("host", bean.host);
                parameters.Add("transport", bean.transport);
                parameters.Add("port", bean.port);

                String addUserSecUrl = HttpConstants.addUserSecondaryUrl(server);

                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(addUserSecUrl, parameters, null, null, responseEncoding, true);
                String retString;
                using (response)
                using (Stream ResponseStream = response.GetResponseStream())
                using (StreamReader sReader = new StreamReader(ResponseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = sReader.ReadToEnd();
                    sReader.Close();
                    ResponseStream.Close();
                }

                JObject json = (JObject)JsonConvert.DeserializeObject(retString);
                String status = json["status"].ToString();
                if (status == "ok")
                {
                    // Re-fetches the whole list instead of inserting one row, so local storage
                    // mirrors the server, including account_id and the timestamps the server
                    // assigns.
                    bool ret = ContactsAPI.getUserSecondaryList(server, bean.userid);
                    
                    return ret;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("addUserSecondary failed, e : " + e.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Removes the account identified by the primary id and phone.
        /// </summary>
        public static bool deleteUserSecondary(string server, String primary_cylanex_id,String phone)
        {
            try
            {
                Encoding responseEncoding = Encoding.GetEncoding("utf-8");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("primary_cylanex_id", primary_cylanex_id);
                parameters.Add("phone", phone);

                String delUserSecUrl = HttpConstants.deleteUserSecondaryUrl(server);

                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(delUserSecUrl, parameters, null, null, responseEncoding, true);
                String retString;
                using (response)
                using (Stream ResponseStream = response.GetResponseStream())
                using (StreamReader sReader = new StreamReader(ResponseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = sReader.ReadToEnd();
                    sReader.Close();
                    ResponseStream.Close();
                }

                JObject json = (JObject)JsonConvert.DeserializeObject(retString);
                String status = json["status"].ToString();

                // Returns true as soon as the server answers "ok"; the refresh result is not used
                // for the return value.
                if (status == "ok")
                {
                   bool ret = ContactsAPI.getUserSecondaryList(server, primary_cylanex_id);
                    return true;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("deleteUserSecondary failed, e : " + e.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Unlike add and delete, this updates the single local row with the sent bean instead of
        /// re-fetching the list. The return value reflects that local update.
        /// </summary>
        public static bool updateUserSecondary(string server, SecondaryAccBean bean)
        {
            try
            {
                Encoding responseEncoding = Encoding.GetEncoding("utf-8");

                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("primary_cylanex_id", bean.primary_cylanex_id);
                parameters.Add("phone", bean.phone);
                parameters.Add("sip_authid", bean.sip_authid);
                parameters.Add("sip_passwd", bean.sip_passwd);
                parameters.Add("sip_realm", bean.sip_realm);
                parameters.Add("host", bean.host);
                parameters.Add("transport", bean.transport);
                parameters.Add("port", bean.port);

                String SecAccinfoUrl = HttpConstants.updateUserSecondaryUrl(server);

                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(SecAccinfoUrl, parameters, null, null, responseEncoding, true);
                String retString;
                using (response)
                using (Stream ResponseStream = response.GetResponseStream())
                using (StreamReader sReader = new StreamReader(ResponseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = sReader.ReadToEnd();
                    sReader.Close();
                    ResponseStream.Close();
                }

                JObject json = (JObject)JsonConvert.DeserializeObject(retString);
                String status = json["status"].ToString();

                if (status == "ok")
                {
                    bool ret = UserDAO.updateSecondaryAcc(bean);
                    return ret;
                }
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("addUserSecondary failed, e : " + e.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Replaces the local secondary-account list for the primary id with the server's copy.
        /// Each field is read as a string, and userid is set to the requested id rather than taken
        /// from the response.
        /// </summary>
        public static bool getUserSecondaryList(string server, String primiary_cylanex_id)
        {
            try
            {
                Encoding responseEncoding = Encoding.GetEncoding("utf-8");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("primary_cylanex_id", primiary_cylanex_id);

                String accListUrl = HttpConstants.getUserSecondaryListUrl(server);

                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(accListUrl, parameters, null, null, responseEncoding, true);
                String retString;
                using (response)
                using (Stream ResponseStream = response.GetResponseStream())
                using (StreamReader sReader = new StreamReader(ResponseStream, Encoding.GetEncoding("utf-8")))
                {
                    retString = sReader.ReadToEnd();
                    sReader.Close();
                    ResponseStream.Close();
                }

                JObject json = (JObject)JsonConvert.DeserializeObject(retString);
                String status = json["status"].ToString();
                if (status == "ok")
                {
                    bool bret = false;
                    List<SecondaryAccBean> list = new List<SecondaryAccBean>();
                    JArray results = (JArray)json["results"];
                    for (int i = 0; i < results.Count; ++i)
                    {
                        SecondaryAccBean item = new SecondaryAccBean();
                        item.primary_cylanex_id = results[i]["primary_cylanex_id"].ToString();
                        item.userid = primiary_cylanex_id;
                        item.account_id = results[i]["account_id"].ToString();
                        item.phone = results[i]["phone"].ToString();
                        item.sip_authid = results[i]["sip_authid"].ToString();
                        item.sip_passwd = results[i]["sip_passwd"].ToString();
                        item.sip_realm = results[i]["sip_realm"].ToString();
                        item.host = results[i]["host"].ToString();
                        item.transport = results[i]["transport"].ToString();
                        item.port = results[i]["port"].ToString();
                        item.create_time = results[i]["create_time"].ToString();
                        item.update_time = results[i]["update_time"].ToString();
                        list.Add(item);
                    }
                    // For example, zero results call clearSecondary, which removes the local
                    // accounts. Two results call saveSecondaryAccList with both beans. The local
                    // store's return value becomes the result.
                    bret = list.Count == 0 ? UserDAO.clearSecondary(primiary_cylanex_id) : UserDAO.saveSecondaryAccList(list, primiary_cylanex_id);
                    return bret;

                }

            }
            catch (WebException e)
            {
                CylanexConstants.showLog("addUserSecondary failed, e : " + e.Message.ToString());
            }
            return false;
        }
    }
}
