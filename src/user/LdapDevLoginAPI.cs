/*
 * Calls the ldap developer endpoints: one form POST looks up the domain for a developer key, and
 * one creates a user under a developer key. Each returns the UTF-8 response text unparsed or,
 * after logging a WebException, its status name. There is no general catch here, so any other
 * exception reaches the caller.
 */
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using EvsaNia.http;

namespace EvsaNia.User
{
    class LdapDevLoginAPI
    {
        private const string TAG = "[CYLANEX]LdapDevLoginAPI";
        /// <summary>
        /// Fixed values sent with every domain lookup alongside the developer key.
        /// </summary>
        private const string package_name = "cylanex_ldap";
        private const string platform = "ldap";
        //Login
        public static string getLdapDomainByDevKey(string devKey)
        {
            // The address comes from HttpConstants with no argument, unlike createUserByDevKey,
            // which builds its address from new_php_restapi.
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("developer_key", devKey);
                parameters.Add("package_name", package_name);
                parameters.Add("platform", platform);
                string requestUrl = HttpConstants.getLdapDevDomainUrl();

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
                CylanexConstants.showLog(TAG,"getLdapDomainByDevKey exception status =" + e.Status.ToString());
                if (e.Response != null)
                {
                    e.Response.Close();
                }
                return e.Status.ToString();
            }
        }

        /// <summary>
        /// Unlike the other methods, the server address comes first in the parameter list. The key,
        /// username and password are posted as form fields named developer_key, username and
        /// password.
        /// </summary>
        public static string createUserByDevKey(string new_php_restapi, string devKey, string username, string password)
        {
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");

                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("developer_key", devKey);
                parameters.Add("username", username);
                parameters.Add("password", password);
                string requestUrl = HttpConstants.createUserByDeveloperKeyUrl(new_php_restapi);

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
                CylanexConstants.showLog(TAG,"createUserByDevKey exception status =" + e.Status.ToString());
                if (e.Response != null)
                {
                    e.Response.Close();
                }
                // A status name such as Timeout comes back as an ordinary string, so callers must
                // check for it before parsing the result as a server reply.
                return e.Status.ToString();
            }

        }
    }
}
