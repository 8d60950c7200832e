/*
 * Calls the developer endpoints: a GET that looks up the domain for a developer key, and a form
 * POST that fetches user details for a developer key, token and account. Both read the whole
 * response as UTF-8 text and return it unparsed. On a WebException they log and return the status
 * name instead, and any other exception makes them return null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using EvsaNia.http;

namespace EvsaNia.User
{
    class DevLoginAPI
    {
        private const string TAG = "[CYLANEX]DevLoginAPI";

        //Dev api
        //Get domain by developer key
        public static string getDomainByDevKey(string devKey)
        {
            // The key goes only into the URL built by HttpConstants.getDevDomainUrl; no form
            // fields are sent.
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                string requestUrl = HttpConstants.getDevDomainUrl(devKey);
                HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(requestUrl, null, null, false);

                Stream streamReceive = response.GetResponseStream();
                //"utf-8"了
                StreamReader streamReader = new StreamReader(streamReceive, System.Text.Encoding.GetEncoding("utf-8"));
                string retString = streamReader.ReadToEnd();
                streamReader.Close();
                streamReceive.Close();
                return retString;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG,"getDomainByDevKey exception status = " + e.Status.ToString());
                if (e.Response != null)
                {
                    e.Response.Close();
                }
                // Callers get the WebExceptionStatus name, such as Timeout or ConnectFailure, in
                // place of a body, so they must tell these strings apart from real replies.
                return e.Status.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts developer_key, token and username, with account sent as username, to the address
        /// built from php_restapi. The return value follows the same three cases as
        /// getDomainByDevKey: reply text, status name or null.
        /// </summary>
        public static string getDevUserInfo(string devKey, string token, string account, string php_restapi)
        {
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("developer_key", devKey);
                parameters.Add("token", token);
                parameters.Add("username", account);
                string requestUrl = HttpConstants.getUserInfoByDevInfo(php_restapi);
                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(requestUrl, parameters, null, null, encoding, false);

                Stream myResponseStream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(myResponseStream, System.Text.Encoding.GetEncoding("utf-8"));//"utf-8"了
                string retString = streamReader.ReadToEnd();
                streamReader.Close();
                myResponseStream.Close();
                return retString;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getDevUserInfo exception status = " + e.Status.ToString());
                if (e.Response != null)
                {
                    e.Response.Close();
                }
                return e.Status.ToString();
            }
            catch (Exception e)
            {
                return null;
            }

        }
    }
}
