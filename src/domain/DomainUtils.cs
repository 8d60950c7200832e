/*
 * Sorts a login identifier into one of four login types, and turns server JSON replies into
 * DomainBean objects. parserDomains reads a list nested under "response". parserDomainBean and
 * parserLdapDomain read a single object under "domains" with the status at the top level. Every
 * parser returns null for empty input, a status other than "ok", or any parsing error.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using EvsaNia.user;

namespace EvsaNia.domain
{
    class DomainUtils
    {
        public static readonly int LOGIN_TYPE_CYLANEX_ID = 0;
        public static readonly int LOGIN_TYPE_EMAIL = 1;
        public static readonly int LOGIN_TYPE_PHONE = 2;
        public static readonly int LOGIN_TYPE_USER_NAME = 3;

        public const int ALIYUN_1_ENVIRONMENT_DOMAIN_ID = 7;
        public const int TEST_ENVIRONMENT_DOMAIN_ID = 8;
        public const int AWS_ENVIRONMENT_DOMAIN_ID = 9;

        /// <summary>
        /// The checks run in order, so the first UserUtils test that accepts the identifier decides
        /// the type, and an identifier accepted by none of them counts as a user name. The starting
        /// value is always replaced by one of the branches.
        /// </summary>
        public static int getDomainTypeByLoginStr(string identifier)
        {
            int logintype = LOGIN_TYPE_CYLANEX_ID;
            if (UserUtils.isCylanexId(identifier))
            {
                logintype = LOGIN_TYPE_CYLANEX_ID;
            }
            else if (UserUtils.isEmail(identifier))
            {
                logintype = LOGIN_TYPE_EMAIL;
            }
            else if (UserUtils.isPhoneNumber(identifier))
            {
                logintype = LOGIN_TYPE_PHONE;
            }
            else
            {
                logintype = LOGIN_TYPE_USER_NAME;
            }
            return logintype;
        }
        /// <summary>
        /// Expects {"response":{"status":"ok","domains":[...]}}. An empty array yields an empty
        /// list, not null.
        /// </summary>
        public static List<DomainBean> parserDomains(string json) {
			if(String.IsNullOrEmpty(json)) {
                return null;
			}
			try {
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(json);
                string  statusResult = jsonResult["response"]["status"].ToString();

				if(statusResult.Equals("ok")) {
                    string domains = jsonResult["response"]["domains"].ToString();
                    // The domains value is turned back into text and parsed again as a JArray; a
                    // non-array value fails the cast and the method returns null.
                    JArray ja = (JArray)JsonConvert.DeserializeObject(domains);
                    var domainList = new List<DomainBean>();
                    for (var i = 0; i < ja.Count; i++)
                    {
                         DomainBean bean = new DomainBean();
                         // cylanex_id is optional: a missing key gives a null token, and ToString
                         // on it throws. The throw is caught here, so the field stays null.
                         try
                         {
                             bean.cylanex_id = ja[i]["cylanex_id"].ToString();
                         }
                         catch (Exception ex)
                         {

                         }
                           // These keys are required. One missing key in any entry throws to the
                           // outer catch, which discards the whole list and returns null.
                           bean.domain_id = ja[i]["domain_id"].ToString();
                           bean.org_name = ja[i]["org_name"].ToString();
                           bean.name = ja[i]["name"].ToString();
                           bean.web = ja[i]["web"].ToString();
                           bean.restapi = ja[i]["restapi"].ToString();
                           bean.php_restapi = ja[i]["php_restapi"].ToString();
                           bean.download = ja[i]["download"].ToString();
                           bean.new_php_restapi = ja[i]["new_php_restapi"].ToString();
                           bean.uim = ja[i]["uim"].ToString();
                           domainList.Add(bean);
					}
					return domainList;
				}
			}
			catch(Exception ex) {
				
			}
			return null;
		}
        /// <summary>
        /// Expects "status" at the top level and a single object, not an array, under "domains".
        /// cylanex_id, new_php_restapi and uim stay null.
        /// </summary>
        public static DomainBean parserDomainBean(string json)
        {
            if (String.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(json);
                string statusResult = jsonResult["status"].ToString();

                if (statusResult.Equals("ok"))
                {
                    DomainBean bean = new DomainBean();
                    bean.domain_id = jsonResult["domains"]["domain_id"].ToString();
                    // org_name takes the same "name" value as name, because this reply shape has
                    // no separate organization field.
                    bean.org_name = jsonResult["domains"]["name"].ToString();
                    bean.name = jsonResult["domains"]["name"].ToString();
                    bean.web = jsonResult["domains"]["web"].ToString();
                    bean.restapi = jsonResult["domains"]["restapi"].ToString();
                    bean.php_restapi = jsonResult["domains"]["php_restapi"].ToString();
                    bean.download = jsonResult["domains"]["download"].ToString();
                    return bean;
                }
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// Reads the same reply shape as parserDomainBean, but also fills new_php_restapi and
        /// leaves org_name, cylanex_id and uim null.
        /// </summary>
        public static DomainBean parserLdapDomain(string json)
        {            
            if (String.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(json);
                string statusResult = jsonResult["status"].ToString();

                if (statusResult.Equals("ok"))
                {
                    DomainBean bean = new DomainBean();
                    bean.domain_id = jsonResult["domains"]["domain_id"].ToString();
                    bean.name = jsonResult["domains"]["name"].ToString();
                    bean.web = jsonResult["domains"]["web"].ToString();
                    bean.restapi = jsonResult["domains"]["restapi"].ToString();
                    bean.php_restapi = jsonResult["domains"]["php_restapi"].ToString();
                    bean.download = jsonResult["domains"]["download"].ToString();
                    bean.new_php_restapi = jsonResult["domains"]["new_php_restapi"].ToString();
                    return bean;
                }
            }
            catch (Exception ex)
            {

            }
            return null;
        }
    }
}
