/*
 * Turns the server's JSON replies into token, provisioning, developer and codec objects, checks
 * identifiers against fixed number and email patterns, and wraps Rijndael encryption for stored
 * strings. The parsers index required keys directly, so a missing key gives a null token whose
 * ToString throws inside the try, and the method logs and returns null or false; only a few
 * optional keys are checked with Property first. updateDbAfterParseUserJson sets CylanexConfig
 * flags and passes the parsed values to UserDAO.updateUserInfo, while parseSipCodecAndSave
 * replaces the stored codec list through UserDAO.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using EvsaNia.User;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace EvsaNia.user
{
    /// <summary>
    /// Internal class with static methods only; it holds no state between calls.
    /// </summary>
    class UserUtils
    {
        public static bool isCylanexId(string identifier)
        {
            // Ten digits in all: a 788 or 799 prefix and exactly seven more. "7991234567" matches
            // and the eleven-digit "79912345678" does not. A null identifier makes Regex.Match
            // throw, and nothing here catches that.
            string str = "^((788\\d{7})|(799\\d{7}))$";
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(str);
            System.Text.RegularExpressions.Match ma1 = reg1.Match(identifier);
            return ma1.Success;
        }

        public static bool isEmail(string email)
        {
            string str = "^([a-z0-9A-Z]+[-|\\.]?)+[a-z0-9A-Z]@([a-z0-9A-Z]+(-[a-z0-9A-Z]+)?\\.)+[a-zA-Z]{2,}$";
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(str);
            System.Text.RegularExpressions.Match ma1 = reg1.Match(email);
            return ma1.Success;
        }
        /*
         * 参数：str1：域名  str2：号码  value1：easiio号码   value2：分机号码
         * 返回值：ture：是云pbx用户    false：不是云pbx用户
         */ 
        public static bool isCloudpbx(string str1, string str2, string value1, string value2)
        {
            // value1 and value2 go into the pattern as written, and str1 and str2 must both match
            // the one pattern. With value1 "788" and value2 "8" the pattern is
            // ^(788\d{7}|8\d{3})$, so ("7881234567", "8001") gives true and ("7881234567",
            // "80012") gives false. Either alternative may match either string, so ("8001",
            // "8002") is also true.
            string str = "^(" + value1 + "\\d{7}|" + value2 + "\\d{3})$";
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(str);

            System.Text.RegularExpressions.Match ma1 = reg1.Match(str1);
            System.Text.RegularExpressions.Match ma2 = reg1.Match(str2);
            return ma1.Success && ma2.Success;
        }
        /*
         * 参数：str1：域名  str2：号码
         * 返回值：ture：是云pbx用户    false：不是云pbx用户
         */ 
        public static bool isDigitmap(string str1, string str2, string value)
        {
            // The same check with a single prefix: value "6" builds ^6\d{3}$, so "6001" and "6123"
            // give true, while any string of another length gives false.
            string str = "^" + value + "\\d{3}$";
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(str);

            System.Text.RegularExpressions.Match ma1 = reg1.Match(str1);
            System.Text.RegularExpressions.Match ma2 = reg1.Match(str2);
            return ma1.Success && ma2.Success;
        }

        public static bool isCallNumber(string number)
        {
            // Accepts a 788/799 ten-digit ID, any four digits, eleven digits starting 13 or 18,
            // those with an 86 or 886 prefix, or any ten digits. The last alternative also covers
            // both ID forms, and "13812345678" passes while nine digits fail.
            string str = "^(788\\d{7})$|^(799\\d{7})$|^(\\d{4})$|^(1[38]\\d{9})$|^(861[38]\\d{9})$|^(8861[38]\\d{9})$"
                        +"|^(\\d{10})$";
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(str);
            System.Text.RegularExpressions.Match ma1 = reg1.Match(number);
            return ma1.Success;
        }
        public static bool isPhoneNumber(string user)
        {
            // Only the mobile forms from isCallNumber: eleven digits starting 13 or 18, optionally
            // prefixed 86 or 886. "8613812345678" (thirteen digits) matches; a four-digit
            // extension does not.
            string str = "^(1[38]\\d{9})$|^(861[38]\\d{9})$|^(8861[38]\\d{9})$";
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(str);
            System.Text.RegularExpressions.Match ma1 = reg1.Match(user);
            return ma1.Success;
        }

        public static UserInfo getTokenInfo(string result)
        {
            // A null or empty reply returns null before the JSON parser is called.
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            try
            {
                // The cast throws when the reply is an array or a scalar. A missing key yields
                // null from the indexer, so ToString throws. The catch below turns both cases into
                // a null result.
                JObject jsonobject = (JObject)JsonConvert.DeserializeObject(result);

                UserInfo userInfo = new UserInfo();
                userInfo.refreshToken = jsonobject["refresh_token"].ToString();
                userInfo.accessToken = jsonobject["access_token"].ToString();
                userInfo.tokenType = jsonobject["token_type"].ToString();

                return userInfo;

            }
            catch (Exception e)
            {
                System.Console.WriteLine("getTokenInfo failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        public static ProvisionInfo getProvisionInfo(string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            try
            {
                // Same null-on-failure contract as getTokenInfo; the five string fields are
                // required.
                JObject jsonobject = (JObject)JsonConvert.DeserializeObject(result);

                ProvisionInfo provisionInfo = new ProvisionInfo();
                provisionInfo.sip_passwd = jsonobject["sip_passwd"].ToString();
                provisionInfo.phone = jsonobject["phone"].ToString();
                provisionInfo.sip_realm = jsonobject["sip_realm"].ToString();
                provisionInfo.sip_authid = jsonobject["sip_authid"].ToString();
                provisionInfo.username = jsonobject["username"].ToString();

                // sip_proxies is turned back into text and parsed again as an array; if it is not
                // an array, the cast throws and the whole result is null.
                JArray jsonArray = (JArray)JsonConvert.DeserializeObject(jsonobject["sip_proxies"].ToString());

                // Only the first three proxies are kept, in array order, in slots 0, 1 and 2;
                // later entries are ignored. With two proxies, only slots 0 and 1 are filled, and
                // slot 2 stays as a new ProvisionInfo leaves it.
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    if (i == 0)
                    {
                        provisionInfo.sip_proxies_host0 = jsonArray[i]["host"].ToString();
                        provisionInfo.sip_proxies_transport0 = jsonArray[i]["transport"].ToString();
                        provisionInfo.sip_proxies_port0 = jsonArray[i]["port"].ToString();
                    }
                    else if (i == 1) {
                        provisionInfo.sip_proxies_host1 = jsonArray[i]["host"].ToString();
                        provisionInfo.sip_proxies_transport1 = jsonArray[i]["transport"].ToString();
                        provisionInfo.sip_proxies_port1 = jsonArray[i]["port"].ToString();
                    }
                    else if (i == 2) {
                        provisionInfo.sip_proxies_host2 = jsonArray[i]["host"].ToString();
                        provisionInfo.sip_proxies_transport2 = jsonArray[i]["transport"].ToString();
                        provisionInfo.sip_proxies_port2 = jsonArray[i]["port"].ToString();
                    }
                }

                return provisionInfo;
            }
            catch (Exception e) {
                System.Console.WriteLine("getProvisionInfo failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        public static void parseSipCodecAndSave(string userId, string result)
        {
            try
            {
                JObject jsonobject = (JObject)JsonConvert.DeserializeObject(result);
                JArray sipCodecList = (JArray)jsonobject["response"]["codecs"];
                // All codecs are parsed into a list before anything is stored, so a malformed
                // entry aborts before clearSipCodec runs and the codecs saved earlier survive.
                List<SipCodec> parsedCodecs = new List<SipCodec>();

                for (int i = 0; i < sipCodecList.Count; i++)
                {
                    SipCodec sipCodec = new SipCodec();
                    sipCodec.codec = sipCodecList[i]["codec"].ToString();
                    sipCodec.priority = sipCodecList[i]["priority"].ToString();

                    parsedCodecs.Add(sipCodec);
                }

                // Clearing and then saving replaces the user's codec set in list order instead of
                // adding to it; an empty codecs array leaves none stored.
                UserDAO.clearSipCodec(userId);
                foreach (SipCodec sipCodec in parsedCodecs)
                {
                    UserDAO.saveSipCodec(userId, sipCodec);
                }

            }
            catch(Exception e)
            {
                // Failures are only logged. The method returns nothing, so callers cannot tell
                // whether the stored codecs changed.
                CylanexConstants.showLog("parseSipCodecAndSave failed, ex : " + e.Message.ToString());
            }
        }

        // 加密
        public static string Encrypt(string encryptStr, string key)
        {
            // Null or empty input returns "" rather than ciphertext, so an encrypted empty value
            // looks the same as no value.
            if (string.IsNullOrEmpty(encryptStr))
            {
                return "";
            }

            // The key's UTF-8 bytes are used directly as the Rijndael key, so they must total 16,
            // 24 or 32 bytes or setting Key throws; a non-ASCII character counts as several bytes.
            byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(encryptStr);
            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            // ECB with PKCS7 padding and the default 128-bit block encrypts each 16-byte block
            // separately and pads the length upward. A 5-byte input yields 16 bytes (24 Base64
            // characters); a 16-byte input yields 32 bytes (44 characters).
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = rDel.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        // 解密
        public static string Decrypt(string decryptStr, string key)
        {

            // Mirrors Encrypt: empty in, empty out.
            if (string.IsNullOrEmpty(decryptStr))
            {
                return "";
            }

            byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
            // Text that is not valid Base64 throws FormatException, and a wrong key or damaged
            // data will usually fail the padding check with CryptographicException; this method
            // catches neither.
            byte[] toDecryptArray = Convert.FromBase64String(decryptStr);
            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = rDel.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            // Decodes the plaintext as UTF-8, the encoding Encrypt used.
            return UTF8Encoding.UTF8.GetString(resultArray);
        }

        public static bool updateDbAfterParseUserJson(string result)
        {
            try
            {
                JObject jsonobject = (JObject)JsonConvert.DeserializeObject(result);
                // Any status other than the exact lowercase "ok" skips all parsing and returns
                // false below.
                string status = jsonobject["response"]["status"].ToString();
                if (status.Equals("ok"))
                {
                    JObject user = (JObject)jsonobject["response"]["user"];

                    // These keys are required: a missing one throws and the method returns false,
                    // and int.Parse on org_id or is_cc_agent also throws on non-numeric text.
                    string firstname = user["firstname"].ToString();
                    int org_id = int.Parse(user["org_id"].ToString());
                    string lastname = user["lastname"].ToString();
                    // displayname is optional; the Property check turns a missing key into ""
                    // instead of an exception.
                    string displayname = user.Property("displayname") != null ? user["displayname"].ToString() : "";
                    string userid = user["userid"].ToString();
                    string groupId = user["group_id"].ToString();
                    int is_cc_agent = int.Parse(user["is_cc_agent"].ToString());
                    string headimage = user["headimage"].ToString();

                    string acfp_flag = user["acfp_flag"].ToString();
                    string acfp_phone = user["acfp_phone"].ToString();
                    string meet_flag = user["meet_flag"].ToString();
                    string audio_support_p2p = user["audio_support_p2p"].ToString();


                    string extensionNumber = "";
                    string cylanexNumber = "";
                    string mobileNumber = "";
                    string email = "";

                    // Both contact lists must be present as arrays. When several entries share a
                    // label, the later one wins, since each match overwrites the variable; labels
                    // that never appear leave their value "".
                    JArray email_contact_list = (JArray)user["contactinfo"]["Email"];
                    for (int i = 0; i < email_contact_list.Count; i++)
                    {
                        string emailLabel = email_contact_list[i]["emailLabel"].ToString();
                        if (emailLabel.Equals("email"))
                        {
                            email = email_contact_list[i]["emailAddress"].ToString();
                        }
                    }

                    JArray phone_contact_list = (JArray)user["contactinfo"]["Phone"];
                    for (int i = 0; i < phone_contact_list.Count; i++)
                    {
                        string phoneLabel = phone_contact_list[i]["phoneLabel"].ToString();
                        if (phoneLabel.Equals("ext"))
                        {
                            extensionNumber = phone_contact_list[i]["phoneNumber"].ToString();
                        }
                        else if (phoneLabel.Equals("easiiophone"))
                        {
                            cylanexNumber = phone_contact_list[i]["phoneNumber"].ToString();
                        }
                        else if (phoneLabel.Equals("mobile"))
                        {
                            mobileNumber = phone_contact_list[i]["phoneNumber"].ToString();
                        }
                    }

                    // "Ann", "Lee" and "Boss" give "Ann Lee(Boss)"; with no display name the
                    // result is "Ann Lee".
                    string userName = firstname + " " + lastname;
                    userName = userName + (string.IsNullOrEmpty(displayname) ? "" : "(" + displayname + ")");

                    string id = user["id"].ToString();
                    string bombScreenUrl = user["bomb_screen_baseurl"].ToString();
                    int is_crm_project_member = int.Parse(user["is_crm_project_member"].ToString());

                    StunTurnInfo stunTurnInfo = new StunTurnInfo();
                    // Each STUN/TURN field is copied only when its key exists, so a reply without
                    // them leaves those fields null instead of failing the whole update.
                    if (user.Property("stun_server_count") != null) stunTurnInfo.stun_server_count = user["stun_server_count"].ToString();
                    if (user.Property("stun_server_address") != null) stunTurnInfo.stun_server_address = user["stun_server_address"].ToString();
                    if (user.Property("turn_svrs_enabled") != null) stunTurnInfo.turn_svrs_enabled = user["turn_svrs_enabled"].ToString();
                    if (user.Property("turn_svrs_turn_server") != null) stunTurnInfo.turn_svrs_turn_server = user["turn_svrs_turn_server"].ToString();
                    if (user.Property("turn_svrs_realm") != null) stunTurnInfo.turn_svrs_realm = user["turn_svrs_realm"].ToString();
                    if (user.Property("turn_svrs_username") != null) stunTurnInfo.turn_svrs_username = user["turn_svrs_username"].ToString();
                    if (user.Property("turn_svrs_password") != null) stunTurnInfo.turn_svrs_password = user["turn_svrs_password"].ToString();
                    if (user.Property("turn_svrs_nouce") != null) stunTurnInfo.turn_svrs_nouce = user["turn_svrs_nouce"].ToString();
                    if (user.Property("turn_svrs_conn_type") != null) stunTurnInfo.turn_svrs_conn_type = user["turn_svrs_conn_type"].ToString();
                    // 外呼按照号码
                    JObject dig = (JObject)user["org_digitmap"];
                    Orgdigitmap orgdigitmap = new Orgdigitmap();

                    // org_digitmap itself is required: if it is absent, dig is null, dig.Count
                    // throws, and the method returns false. An empty object skips the copy and
                    // leaves every Orgdigitmap field null.
                    if (dig.Count > 0)
                    {
                        orgdigitmap.org_id = dig["org_id"].ToString();
                        orgdigitmap.group_id = dig["group_id"].ToString();
                        orgdigitmap.priority = dig["priority"].ToString();
                        orgdigitmap.digitmap_0 = dig["digitmap_0"].ToString();
                        orgdigitmap.digitmap_1 = dig["digitmap_1"].ToString();
                        orgdigitmap.digitmap_2 = dig["digitmap_2"].ToString();
                        orgdigitmap.digitmap_3 = dig["digitmap_3"].ToString();
                        orgdigitmap.digitmap_4 = dig["digitmap_4"].ToString();
                        orgdigitmap.digitmap_5 = dig["digitmap_5"].ToString();
                    }


                    // The config flags are set only after every field above has parsed, so a parse
                    // failure leaves CylanexConfig untouched. They are set before the DAO call, so
                    // they stay changed even when updateUserInfo returns false. meet_flag and
                    // audio_support_p2p must be integers or int.Parse throws here.
                    CylanexConfig.setUserManage(int.Parse(meet_flag), int.Parse(audio_support_p2p));
                    // Only an is_cc_agent value of exactly 1 counts as an agent; 0, 2 or any other
                    // number gives false.
                    CylanexConfig.setIsAgent((is_cc_agent == 1) ? true : false);
                    return UserDAO.updateUserInfo(userid, groupId, org_id, is_cc_agent, userName, headimage, extensionNumber,
                            cylanexNumber, id, acfp_flag, acfp_phone, email, mobileNumber, firstname, lastname, bombScreenUrl,is_crm_project_member, stunTurnInfo, orgdigitmap);

                }
                // Reached only when the status is not "ok".
                return false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("updateDbAfterParseUserJson failed, ex : " + e.Message.ToString());
                return false;
            }
        }

        public static DevUserInfo parseDevUserInfo(string result)
        {
            try
            {
                // Reads three fields nested under userInfo, with user_type taken from the
                // camel-case key "userType"; a missing object or key is logged and gives null.
                DevUserInfo devUserInfo = new DevUserInfo();
                JObject jsonobject = (JObject)JsonConvert.DeserializeObject(result);

                devUserInfo.cylanex_id = jsonobject["userInfo"]["cylanex_id"].ToString();
                devUserInfo.password = jsonobject["userInfo"]["password"].ToString();
                devUserInfo.user_type = jsonobject["userInfo"]["userType"].ToString();

                return devUserInfo;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("parseDevUserInfo failed, ex : " + e.Message.ToString());
                return null;
            }
        }

        public static string CreateStunTurnInfoJSON(StunTurnInfo info)
        {
            // A null info gives null. Otherwise all nine fields are written, and unset ones appear
            // as JSON null.
            if (info == null)
            {
                return null;
            }

            try
            {
                // The keys match the ones updateDbAfterParseUserJson reads from the user object,
                // and JObject.ToString produces indented JSON.
                JObject json_object = new JObject(); //最外层的大括号
                //JSON格式的数据

                json_object.Add("stun_server_count", info.stun_server_count);
                json_object.Add("stun_server_address", info.stun_server_address);
                json_object.Add("turn_svrs_enabled", info.turn_svrs_enabled);
                json_object.Add("turn_svrs_turn_server", info.turn_svrs_turn_server);
                json_object.Add("turn_svrs_realm", info.turn_svrs_realm);
                json_object.Add("turn_svrs_username", info.turn_svrs_username);
                json_object.Add("turn_svrs_password", info.turn_svrs_password);
                json_object.Add("turn_svrs_nouce", info.turn_svrs_nouce);
                json_object.Add("turn_svrs_conn_type", info.turn_svrs_conn_type);

                return json_object.ToString();
            }
            catch (Exception) { return null; }

        }
    }
}
