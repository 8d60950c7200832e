/*
 * Wraps the login server calls. The domain lookup for an identifier uses a fixed address; login,
 * provisioning and codec calls are addressed through the restapi or php_restapi value the caller
 * passes in. Every method reads the full response as UTF-8 and returns it as raw text. A
 * WebException is logged and its status name returned instead, and any other exception yields
 * null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using EvsaNia.http;

namespace EvsaNia.User
{
    class LoginAPI
    {
        private const string TAG="[CYLANEX]LoginAPI";

        /// <summary>
        /// identifier and type are posted as form fields, with type as its decimal text, so 2
        /// becomes "2". This is the only call here with a fixed address, so it needs no server
        /// value from the caller.
        /// </summary>
        public static string getDomainInfo(string identifier,int type)
        {
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("identifier", identifier);
                parameters.Add("type", type.ToString());
                string requestUrl = HttpConstants.DOMAINS_URL;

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

                CylanexConstants.showLog(TAG,"getDomainInfo exception status = " + e.Status.ToString());
                if (e.Response != null)
                {
                    e.Response.Close();
                }
                // A status name such as Timeout or NameResolutionFailure comes back in place of
                // reply text, and callers must check for it before parsing.
                return e.Status.ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //provision
        public static string getProvisionInfo(string restapi)
        {
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                // The provisioning address is printed to the console and then fetched with a GET
                // whose last flag is true, unlike the domain lookups, which pass false.
                string provisionUrl = HttpConstants.getProvisionUrl(restapi);
                Console.WriteLine("provision url = " + provisionUrl);
                HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(provisionUrl, null, null, true);

                Stream myResponseStream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(myResponseStream, System.Text.Encoding.GetEncoding("utf-8"));//"utf-8"了
                string retString = streamReader.ReadToEnd();
                streamReader.Close();
                myResponseStream.Close();
                return retString;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getProvisionInfo exception status = " + e.Status.ToString());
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

        /// <summary>
        /// userId and php_restapi both go into the URL and nothing is posted. The result is the
        /// reply text, a status name or null, as in the other methods.
        /// </summary>
        public static string getSipCodec(string userId, string php_restapi)
        {
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                string sipCodecUrl = HttpConstants.getSipCodecUrl(php_restapi, userId);
                Console.WriteLine("getSipCodec url = " + sipCodecUrl);
                HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(sipCodecUrl, null, null, true);

                Stream myResponseStream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(myResponseStream, System.Text.Encoding.GetEncoding("utf-8"));//"utf-8"了
                string retString = streamReader.ReadToEnd();
                streamReader.Close();
                myResponseStream.Close();
                return retString;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG, "getSipCodec exception status = " + e.Status.ToString());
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

        /**
         * Login
         */
        public static string login(string identifier, string password, string restapi)
        {
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                // The identifier is posted under the field name username, together with the
                // password; only the URL, not the credentials, is written to the console.
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("username", identifier);
                parameters.Add("password", password);
                string loginUrl = HttpConstants.getLoginUrl(restapi);
                Console.WriteLine("login url = " + loginUrl);
                // Posted with the last flag true, like the provisioning and codec GETs.
                HttpWebResponse response = HttpWebResponseUtility.postHttpResponse(loginUrl, parameters, null, null, encoding, true);

                Stream myResponseStream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(myResponseStream, System.Text.Encoding.GetEncoding("utf-8"));//"utf-8"了
                string retString = streamReader.ReadToEnd();
                streamReader.Close();
                myResponseStream.Close();
                return retString;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog(TAG,"Login exception status = " + e.Status.ToString());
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
