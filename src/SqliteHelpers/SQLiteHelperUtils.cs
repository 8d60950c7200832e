using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using EvsaNia.SqliteHelpers.DataAccess;

namespace EvsaNia.SqliteHelpers
{
    /// <summary>
    /// Only static members live here, so no instance state is shared between callers. Each nested
    /// table class keeps the column names used by queries and the definition used to create the
    /// table in the same string fields, so the two cannot drift apart as long as SQL elsewhere is
    /// built from these fields rather than typed literals.
    /// </summary>
    class SQLiteHelperUtils
    {
        /// <summary>
        /// Shared column names reused by nearly every nested table, so any per-account table can be
        /// filtered by the logged-in account through the same USER_ID field.
        /// </summary>
        public static readonly string ID = "id";
        public static readonly string USER_ID = "userId";
        /// <summary>
        /// Used only by CurrentLdapUserTable; the other tables key their rows on USER_ID instead.
        /// </summary>
        public static readonly string LDAP_USER_ID = "ldap_userId";

        public class CurrentUserTable
        {
            /// <summary>
            /// TABLE_NAME is a const here and in CurrentLdapUserTable, so it may appear in switch
            /// labels or attribute arguments; most other tables declare it static readonly, which
            /// C# does not allow in those places.
            /// </summary>
            public const string TABLE_NAME = "CurrentUserTab";

            /// <summary>
            /// Creates the table only if sqlite_master has no table of this name; an existing table
            /// keeps whatever columns it already has until doUpgradeTable runs.
            /// </summary>
            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);
                // 本地生成的id
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // userId is built with the same five-argument constructor form as the id column,
                // unlike the two-flag form most other tables use for userId.
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, false, false, true, ""));
                return tb;
            }
        }

        public class CurrentLdapUserTable
        {
            public const string TABLE_NAME = "CurrentLdapUserTab";

            public const string LDAP_PASSWORD = "ldap_password";
            /// <summary>
            /// This column is login_status, not the loginStatus column of UserInfoTable, so
            /// constants from the two classes must not be swapped in queries.
            /// </summary>
            public const string LOGIN_STATUS = "login_status";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);
                // 本地生成的id
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // ldap_userId takes the place userId has in CurrentUserTable and uses the same
                // argument pattern.
                tb.Columns.Add(new SQLiteColumn(LDAP_USER_ID, ColType.Text, false, false, true, ""));
                tb.Columns.Add(new SQLiteColumn(LDAP_PASSWORD, ColType.Text));
                // Stored as Integer, so readers should parse it as a number rather than compare it
                // as text.
                tb.Columns.Add(new SQLiteColumn(LOGIN_STATUS, ColType.Integer));
                return tb;
            }
        }

        /// <summary>
        /// Holds the profile of each account that has logged in on this machine: credentials,
        /// tokens, dial and network settings and login-screen hints. All field values are column
        /// names; the numeric meaning of each column lives in the code that writes it, not in this
        /// class.
        /// </summary>
        public class UserInfoTable
        {
            public static readonly string TABLE_NAME = "UserInfoTab";

            //用户登录账户名
            public static readonly string USER_NAME = "userName";
            // 密码
            public static readonly string PASSWORD = "password";
            // 用户显示名
            public static readonly string DISPLAY_NAME = "displayName";
            // 用户头像
            public static readonly string HEAD_IMAGE = "headImage";
            // 坐席状态
            public static readonly string AGENT_STATUS = "agentStatus";
            // 登录状态
            public static readonly string LOGIN_STATUS = "loginStatus";
            // 上次登录时间
            public static readonly string LAST_LOGIN_TIME = "lastLoginTime";
            // 网关登录刷新token
            public static readonly string REFRESH_TOKEN = "refreshToken";
            public static readonly string ACCESS_TOKEN = "accessToken";
            public static readonly string LAST_CALL_NUMBER = "lastCallNumber";
            /// <summary>
            /// UUID from cylanex gateway server, send to sip server for calc stun key
            /// </summary>
            public static readonly string LOGIN_UUID = "loginUUID";
            // 分机号
            public static readonly string EXT_NUMBER = "extNumber";
            // easiio手机号
            public static readonly string CYLANEX_PHONE = "cylanexPhone";

            /// <summary>
            /// 公司信息以字符形式保存
            /// 用于处理登录时,为登录界面提供公司选择
            /// 第一次登录时,尚未加载公司相关信息,暂时保存
            /// </summary>
            public static readonly string COMPANY_INFO = "companyInfo";
            /// <summary>
            /// contactID here and CompanyUserInfoTable's Contact_ID are columns of different
            /// tables; SQLite would treat the two names as equal if they ever met in one table,
            /// because column names are compared without regard to case.
            /// </summary>
            public static readonly string CONTACT_ID = "contactID";
            public static readonly string GROUP_ID = "group_id";

            public static readonly string ACFP_FLAG = "acfp_flag";
            public static readonly string ACFP_PHONE = "acfp_phone";
            // 记录登录人的EMail，在再次登录时显示在登录界面中
            public static readonly string EMAIL = "email";
            // 记录登录人的手机号，在再次登录时显示在登录界面中
            public static readonly string MOBILE = "mobile";
            // 用户姓
            public static readonly string FIRSTNAME = "firstname";
            // 用户名
            public static readonly string LASTNAME = "lastname";
            // 炸屏服务器
            public static readonly string BOMB_SCREEN_BASEURL = "bomb_screen_baseurl";
            // 是否CRM项目成员
            public static readonly string CRM_PROJECT_MEMBER = "is_crm_project_member";
            /// <summary>
            /// The STUN count and all TURN settings, including the enabled flag, are stored as Text
            /// (see getTable), so a reader has to parse them before using them as a number or a
            /// boolean.
            /// </summary>
            public static readonly string STUN_SERVER_COUNT = "stun_server_count";
            public static readonly string STUN_SERVER_ADDRESS = "stun_server_address";
            public static readonly string TURN_SVRS_ENABLED = "turn_svrs_enabled";
            public static readonly string TURN_SVRS_TURN_SERVER = "turn_svrs_turn_server";
            public static readonly string TURN_SVRS_REALM = "turn_svrs_realm";
            public static readonly string TURN_SVRS_USERNAME = "turn_svrs_username";
            public static readonly string TURN_SVRS_PASSWORD = "turn_svrs_password";
            public static readonly string TURN_SVRS_NOUCE = "turn_svrs_nouce";
            public static readonly string TURN_SVRS_CONN_TYPE = "turn_svrs_conn_type";

            // user type: 0 temporary user, 1 eapbx user
            public static readonly string TEMPORARY_USER = "temporary_user";
            // 是否带CC坐席功能，默认不带
            public static readonly string IS_CC_AGENT = "is_cc_agent";
            /// <summary>
            /// org_id is an Integer column, while the digitmap org and group ids below are Text, so
            /// the same organisation number is held in two different storage types in this one row.
            /// </summary>
            public static readonly string ORG_ID = "org_id";

            public static readonly string DIGITMAP_ORG_ID = "digitmap_org_id";

            public static readonly string DIGITMAP_GROUP_ID = "digitmap_group_id";

            public static readonly string DIGITMAP_PRIORITY = "digitmap_priority";

            /// <summary>
            /// Six fixed digitmap slots, numbered 0 to 5; each is its own Text column, so a seventh
            /// entry would need a new field and column. The column names come from the string
            /// values, not the field names, so queries must always go through these fields and
            /// never rebuild a name from its index.
            /// </summary>
            public static readonly string DIGITMAP_ID_0 = "digitmap_id_0";

            public static readonly string DIGITMAP_ID_1 = "digitmap_id_1";

            public static readonly string DIGITMAP_ID_2 = "digitmap_id_2";

            public static readonly string DIGITMAP_ID_3 = "digitmao_id_3";

            public static readonly string DIGITMAP_ID_4 = "digitmap_id_4";

            public static readonly string DIGITMAP_ID_5 = "digitmap_id_5";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            /// <summary>
            /// Column order follows the order of the Add calls below: the local id first, then
            /// userId, then the profile columns.
            /// </summary>
            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // Every locally keyed table starts with this same id definition, which keeps the
                // generated row key consistent across the whole database.
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                //用KEY保存EasiioID
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, true));

                tb.Columns.Add(new SQLiteColumn(USER_NAME, ColType.Text));
                // password encode by base64
                tb.Columns.Add(new SQLiteColumn(PASSWORD, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DISPLAY_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(HEAD_IMAGE, ColType.Text));
                // Agent status, login status and last login time are Integer columns, so they are
                // compared as numbers; lastLoginTime sorts chronologically only while every writer
                // uses the same time unit.
                tb.Columns.Add(new SQLiteColumn(AGENT_STATUS, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(LOGIN_STATUS, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(LAST_LOGIN_TIME, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(REFRESH_TOKEN, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(ACCESS_TOKEN, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(LAST_CALL_NUMBER, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(LOGIN_UUID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(EXT_NUMBER, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CYLANEX_PHONE, ColType.Text));

                // companyInfo keeps the company data as one string, so parsing and reformatting it
                // is entirely up to the code that reads and writes it.
                tb.Columns.Add(new SQLiteColumn(COMPANY_INFO, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CONTACT_ID, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(GROUP_ID, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(ACFP_FLAG, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(ACFP_PHONE, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(EMAIL, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MOBILE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(FIRSTNAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(LASTNAME, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(BOMB_SCREEN_BASEURL, ColType.Text));
                // Stored as Integer even though the value is a yes/no membership, so readers
                // compare it with a number rather than a boolean.
                tb.Columns.Add(new SQLiteColumn(CRM_PROJECT_MEMBER, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(STUN_SERVER_COUNT, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(STUN_SERVER_ADDRESS, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TURN_SVRS_ENABLED, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TURN_SVRS_TURN_SERVER, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TURN_SVRS_REALM, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TURN_SVRS_USERNAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TURN_SVRS_PASSWORD, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TURN_SVRS_NOUCE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TURN_SVRS_CONN_TYPE, ColType.Text));

                // temporary_user, is_cc_agent and org_id are Integer columns; the 0 and 1 meanings
                // of temporary_user come from its field comment above.
                tb.Columns.Add(new SQLiteColumn(TEMPORARY_USER, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(IS_CC_AGENT, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(ORG_ID, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(DIGITMAP_ORG_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_GROUP_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_PRIORITY, ColType.Text));

                // The six slots are added in index order, so the on-disk order matches 0 to 5 even
                // though one stored column name does not follow the pattern of the others.
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_ID_0, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_ID_1, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_ID_2, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_ID_3, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_ID_4, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIGITMAP_ID_5, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps one row of server endpoints and organisation data per account. IS_SUCCESS records
        /// the outcome using the SUCCESS and FAILED codes declared below.
        /// </summary>
        public class DomainTable
        {
            public static readonly string TABLE_NAME = "DomainTab";

            public static readonly string DOMAIN_ID = "domainId";

            public static readonly string DOMAIN_NAME = "domainName";

            // 帐号所属的组织代码等信息
            public static readonly string ORG_NAME = "orgName";
            public static readonly string WEB = "web";
            public static readonly string REST_API = "restAPI";
            public static readonly string PHP_REST_API = "phpRestAPI";
            public static readonly string DOWNLOAD = "download";
            public static readonly string IS_SUCCESS = "isSuccess";
            public static readonly string NEW_PHP_REST_API = "new_php_restapi";
            public static readonly string UIM = "uim";
            /// <summary>
            /// SUCCESS is 0 and FAILED is 1, so a success check must compare isSuccess with
            /// SUCCESS; treating the column as a true/false flag would invert the result.
            /// </summary>
            public const int SUCCESS = 0;
            public const int FAILED = 1;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);
                // 本地生成的唯一键值
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, true));
                // EA-PBX域名ID
                tb.Columns.Add(new SQLiteColumn(DOMAIN_ID, ColType.Text));

                // domainName sits next to domainId; both are Text, so an id made only of digits is
                // still compared as a string.
                tb.Columns.Add(new SQLiteColumn(DOMAIN_NAME, ColType.Text));
                // 帐号所属的组织代码等信息
                tb.Columns.Add(new SQLiteColumn(ORG_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(WEB, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(REST_API, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PHP_REST_API, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DOWNLOAD, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(IS_SUCCESS, ColType.Integer));

                // new_php_restapi and uim are added after isSuccess, so they occupy the last
                // positions of the created table.
                tb.Columns.Add(new SQLiteColumn(NEW_PHP_REST_API, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(UIM, ColType.Text));

                return tb;
            }
        }

        /// <summary>
        /// Keeps one row per codec per account, with userId and Codec stored together; priority
        /// decides the order in which codecs are offered.
        /// </summary>
        public class SipCodecTable
        {
            public static readonly string TABLE_NAME = "SipCodecTab";
            public static readonly string CODEC = "Codec";
            /// <summary>
            /// Priority is a Text column. Within the documented range 0 to 7 every value is one
            /// digit, so text order matches numeric order ("0" &lt; "3" &lt; "7"); a two-digit
            /// value such as "10" would sort before "2" in an ORDER BY on this column.
            /// </summary>
            public static readonly string PRIORITY = "Priority";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                //（G729/PCMA/PCMU/GSM/AMR/SILK8000/SILK12000/SILK16000/OPUS）
                tb.Columns.Add(new SQLiteColumn(CODEC, ColType.Text, true, false));
                //从高到低(0-7) "0" is the highest;
                tb.Columns.Add(new SQLiteColumn(PRIORITY, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Holds the SIP provisioning for each account: password, phone, realm and auth id, plus up
        /// to three proxy entries in slots 0, 1 and 2.
        /// </summary>
        public class ProvisionTable
        {
            public static readonly string TABLE_NAME = "ProvisionTab";

            // SIP服务器的密码
            public static readonly string SIP_PASSWORD = "SIP_Password";
            // 登录电话
            public static readonly string SIP_PHONE = "SIP_Phone";
            // SIP服务器地址
            public static readonly string SIP_REALM = "SIP_Realm";
            // 记录登录的ID，sip服务器用此字段进行身份效验
            public static readonly string SIP_AUTHID = "SIP_Authid";

            // 记录登录的分机号/登录帐号
            public static readonly string SIP_USER_NAME = "SIP_User_Name";

            // SIP代理本地的服务器地址
            public static readonly string SIP_PROXIES_HOST0 = "SIP_Proxies_Host0";
            // 传输数据的方式
            public static readonly string SIP_PROXIES_TRANSPORT0 = "SIP_Proxies_Transport0";
            // 服务的端口号
            public static readonly string SIP_PROXIES_PORT0 = "SIP_Proxies_Port0";

            /// <summary>
            /// Slots 1 and 2 repeat the host/transport/port triple of slot 0; all three ports are
            /// Text, so they must be parsed before being used as numbers.
            /// </summary>
            public static readonly string SIP_PROXIES_HOST1 = "SIP_Proxies_Host1";
            public static readonly string SIP_PROXIES_TRANSPORT1 = "SIP_Proxies_Transport1";
            public static readonly string SIP_PROXIES_PORT1 = "SIP_Proxies_Port1";

            public static readonly string SIP_PROXIES_HOST2 = "SIP_Proxies_Host2";
            public static readonly string SIP_PROXIES_TRANSPORT2 = "SIP_Proxies_Transport2";
            public static readonly string SIP_PROXIES_PORT2 = "SIP_Proxies_Port2";

            // 是否使用用户自定义SIP，此客户只见于测试环境
            public static readonly string IS_USE_CUSTOM_SIP = "IS_USE_CUSTOM_SIP";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                //用accountid保存EasiioID
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, true));
                // The password, phone, realm and auth id columns use the same true, false flag
                // pair as userId in the per-row tables.
                tb.Columns.Add(new SQLiteColumn(SIP_PASSWORD, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(SIP_PHONE, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(SIP_REALM, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(SIP_AUTHID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(SIP_USER_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_HOST0, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_TRANSPORT0, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_PORT0, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_HOST1, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_TRANSPORT1, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_PORT1, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_HOST2, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_TRANSPORT2, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SIP_PROXIES_PORT2, ColType.Text));
                // IS_USE_CUSTOM_SIP is the only column in this file given "0" as its final
                // argument, where the id columns pass an empty string.
                tb.Columns.Add(new SQLiteColumn(IS_USE_CUSTOM_SIP, ColType.Integer, false, false, true, "0"));
                return tb;
            }

        }

        /// <summary>
        /// Stores the company directory in a single table: users, groups and devices are told apart
        /// by Company_Contact_Type, using TYPE_USER, TYPE_GROUP and TYPE_DEVICE. Parent and group
        /// ids link entries into a tree. Agent and queue columns hold contact-centre state for each
        /// entry.
        /// </summary>
        public class CompanyUserTable
        {
            public static readonly string TABLE_NAME = "CompanyUserTab";

            // 联系人类型0：用户；1：组；2：设备
            public static readonly string COMPANY_CONTACT_TYPE = "Company_Contact_Type";
            // 联系人ID
            public static readonly string COMPANY_CONTACT_ID = "Company_Contact_ID";
            // 父组织ID
            public static readonly string COMPANY_PARENT_ID = "Company_Parent_ID";
            // 联系人组织ID
            public static readonly string COMPANY_GROUP_ID = "Company_Group_ID";
            // 联系人显示名
            public static readonly string COMPANY_CONTACT_DISPLAY_NAME = "Company_Contact_Display_Name";
            // 联系人FirstName
            public static readonly string COMPANY_CONTACT_FIRST_NAME = "Company_Contact_First_Name";
            // 联系人LastName
            public static readonly string COMPANY_CONTACT_LAST_NAME = "Company_Contact_Last_Name";
            // 显示对象ID
            public static readonly string COMPANY_CONTACT_USER_ID = "Company_Contact_User_ID";
            // 显示对象的头像
            public static readonly string COMPANY_CONTACT_HEAD_IMAGE = "Company_Contact_Head_Image";
            // 显示对象的部门
            public static readonly string COMPANY_CONTACT_DEPARTMENT = "Company_Contact_Department";
            // 显示对象职位
            public static readonly string COMPANY_CONTACT_TITLE = "Company_Contact_Title";
            // 显示对象描述
            public static readonly string COMPANY_CONTACT_DESCRIPTION = "Company_Group_Description";
            // 首字母
            public static readonly string COMPANY_CONTACT_SORT_KEY = "Company_Contact_Sort_Key";
            // 组注册用户的分机号
            public static readonly string COMPANY_GROUP_EXT = "Company_Group_Ext";
            // 组注册用户的登录号码
            public static readonly string COMPANY_GROUP_PHONE = "Company_Group_Phone";
            // 联系人状态
            public static readonly string COMPANY_CONTACT_STATUS = "Company_Contact_Status";

            // 分机号
            public static readonly string COMPANY_EXT_NUMBER = "Company_Ext_Number";
            // 坐席状态
            public static readonly string COMPANY_DEV_STATUS = "Company_Dev_Status";
            // 坐席所有设备状态信息
            public static readonly string COMPANY_DEV_NAME = "Company_Dev_Name";
            // 坐席以及队列管理员ID
            public static readonly string COMPANY_GROUP_ADMING_ID = "Company_Group_Admin_ID";
            // agent status
            public static readonly string COMPANY_AGENT_STATUS = "Company_Agent_Status";
            // call status
            public static readonly string COMPANY_CALL_STATUS = "Company_Call_Status";
            // group id
            public static readonly string COMPANY_QUEUN_ID = "Company_Queue_id";
            // group name
            public static readonly string COMPANY_QUEUN_NAME = "Company_Queue_name";

            /// <summary>
            /// Codes for Company_Contact_Type; a group row and a user row can sit side by side and
            /// are separated only by this value.
            /// </summary>
            public static readonly int TYPE_USER = 0;
            public static readonly int TYPE_GROUP = 1;
            public static readonly int TYPE_DEVICE = 2;

            /// <summary>
            /// Codes 0 to 3. They are plain ints and not an enum, so nothing stops another integer
            /// from being written to the Integer columns, and readers must handle values outside
            /// this set.
            /// </summary>
            public static readonly int STATUS_OFFLINE = 0;
            public static readonly int STATUS_MOBILE_ONLINE = 1;
            public static readonly int STATUS_HARDPHONE_ONLINE = 2;
            public static readonly int STATUS_ALL_ONLINE = 3;

            // visitor status
            public static readonly int VISITOR_STATUS_OFFLINE = 0;
            public static readonly int VISITOR_STATUS_ONLINE = 1;

            /// <summary>
            /// Agent codes start at 1, so a stored 0 matches none of them.
            /// </summary>
            public static readonly int AGENT_AVAILABLE = 1;
            public static readonly int AGENT_BUSY = 2;
            public static readonly int AGENT_BREAK = 3;
            public static readonly int AGENT_OFFLINE = 4;

            /// <summary>
            /// These reuse the numbers 1 to 3 of the agent codes above (1 is both AGENT_AVAILABLE
            /// and AGENT_WAITING), so the column being read decides which set applies.
            /// </summary>
            public static readonly int AGENT_WAITING = 1;
            public static readonly int AGENT_RINGING = 2;
            public static readonly int AGENT_TALKING = 3;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // Every contact row belongs to the account in userId, so the same company contact
                // is stored once for each local account that loaded it.
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                // Type, contact id, parent id and group id are Integer columns;
                // CompanyGroupUserTable and CompanyUserInfoTable hold their matching ids as
                // Integer too.
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_TYPE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_ID, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_PARENT_ID, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_GROUP_ID, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_DISPLAY_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_FIRST_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_LAST_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_USER_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_HEAD_IMAGE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_DEPARTMENT, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_TITLE, ColType.Text));
                // This column is named Company_Group_Description on disk even though its field is
                // COMPANY_CONTACT_DESCRIPTION; SQL has to use the field and not a name guessed
                // from it.
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_DESCRIPTION, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_GROUP_EXT, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_GROUP_PHONE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_STATUS, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_EXT_NUMBER, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_DEV_STATUS, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_DEV_NAME, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(COMPANY_GROUP_ADMING_ID, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_AGENT_STATUS, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_CALL_STATUS, ColType.Integer));
                // The queue id is Text, unlike the Integer group ids above, so comparing the two
                // needs a conversion on one side.
                tb.Columns.Add(new SQLiteColumn(COMPANY_QUEUN_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(COMPANY_QUEUN_NAME, ColType.Text));
                // The sort-key column is added last, after the queue columns, so it is the final
                // column of a newly created table.
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_SORT_KEY, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Links contacts to groups: each row pairs one contact id with one group id for one
        /// account.
        /// </summary>
        public class CompanyGroupUserTable
        {
            public static readonly string TABLE_NAME = "CompanyGroupUser";

            public static readonly string COMPANY_CONTACT_ID = "Company_Contact_ID";
            public static readonly string COMPANY_GROUP_ID = "Company_Group_ID";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable() {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                // These two columns reuse the exact names Company_Contact_ID and Company_Group_ID
                // from CompanyUserTable, so a join between the tables can match on identical
                // names, and both sides are Integer.
                tb.Columns.Add(new SQLiteColumn(COMPANY_CONTACT_ID, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(COMPANY_GROUP_ID, ColType.Integer));
                return tb;
            }

            /// <summary>
            /// The fixed-name form of the query that isTableExist builds. C# runs static
            /// initializers in textual order, so TABLE_NAME is already set when this concatenation
            /// runs; moving this field above TABLE_NAME would concatenate null, which C# treats as
            /// an empty string. The name contains no quote, so it needs no escaping.
            /// </summary>
            public static readonly string SQL_TABLE_EXIST = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='" + TABLE_NAME + "'";
            /// <summary>
            /// Spells out the same four columns as raw SQL: an autoincrement integer primary key
            /// id, a NOT NULL varchar userId, and two integer id columns.
            /// </summary>
            public static readonly string SQL_TABLE_CREATE = "create table [" + TABLE_NAME + "] (id integer NOT NULL PRIMARY KEY autoincrement, ["
                               + USER_ID + "] varchar NOT NULL, [" + COMPANY_CONTACT_ID + "] integer, [" + COMPANY_GROUP_ID + "] integer)";
        }

        /// <summary>
        /// Keeps a contact's phone numbers, emails and URLs as separate rows, each with a label and
        /// a text value; CONTACT_TYPE takes TYPE_PHONE, TYPE_EMAIL or TYPE_URL.
        /// </summary>
        public class CompanyUserInfoTable
        {
            public static readonly string TABLE_NAME = "CompanyUserInfoTab";

            public static readonly string CONTACT_ID = "Contact_ID";
            public static readonly string CONTACT_TYPE = "Contact_Type";
            public static readonly string CONTACT_LABEL = "Contact_Label";
            public static readonly string CONTACT_TEXT = "Contact_Text";

            /// <summary>
            /// Codes for Contact_Type: one contact with two phones and one email gives three rows,
            /// two with 0 and one with 1.
            /// </summary>
            public static readonly int TYPE_PHONE = 0;
            public static readonly int TYPE_EMAIL = 1;
            public static readonly int TYPE_URL = 2;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable() {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(CONTACT_ID, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(CONTACT_TYPE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(CONTACT_LABEL, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CONTACT_TEXT, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps one summary row per conversation for the conversation list: the other party, the
        /// last content and its time. WHATS_UP_SUMMARY_TYPE says whether the row is a message,
        /// group chat, conference or meeting.
        /// </summary>
        public class WhatsUpSummaryTable
        {
            public static readonly string TABLE_NAME = "WhatsUpSummaryTab";

            // 会话类型
            public static readonly string WHATS_UP_SUMMARY_TYPE = "Whats_Up_Summary_Type";

            // 会话内通讯另一方的ID
            public static readonly string OPPOSITE_USER_ID = "Opposite_User_ID";

            // 通话另一方的用户名
            public static readonly string OPPOSITE_USER_NAME = "Opposite_User_Name";

            // 通话另一方的头像
            public static readonly string OPPOSITE_HEAD_IMAGE = "Opposite_Head_Image";

            // 本次会话最后一条消息的内容
            public static readonly string LAST_CONTENT = "Last_Content";

            // 本次会话最后一条消息的时间
            public static readonly string UPDATE_TIME = "Update_Time";

            // 当前消息来源
            public static readonly string MSG_SOURCE = "Message_Source";

            // 会议的uuid
            public static readonly string UUID = "Uuid";

            // 首字母
            public static readonly string SORT_KEY = "Sort_Key";

            /// <summary>
            /// Codes for Whats_Up_Summary_Type, 0 to 3.
            /// </summary>
            public static readonly int TYPE_MESSAGE = 0;
            public static readonly int TYPE_GROUP_CHAT = 1;
            public static readonly int TYPE_CONFERENCE = 2;
            public static readonly int TYPE_MEETING = 3;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // 本地生成的唯一键值
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));

                tb.Columns.Add(new SQLiteColumn(WHATS_UP_SUMMARY_TYPE, ColType.Integer));

                // Opposite_User_ID uses the same true, false flags as userId; the pair identifies
                // whom a summary row is about.
                tb.Columns.Add(new SQLiteColumn(OPPOSITE_USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(OPPOSITE_USER_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(OPPOSITE_HEAD_IMAGE, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(LAST_CONTENT, ColType.Text));
                // Update_Time is Integer, so ordering by it sorts the conversations numerically by
                // time as long as all writers use one unit.
                tb.Columns.Add(new SQLiteColumn(UPDATE_TIME, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(SORT_KEY, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MSG_SOURCE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(UUID, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps individual chat messages per account and per other party, including their send
        /// state, read flag and attachment references.
        /// </summary>
        public class MessageTable
        {
            public static readonly string TABLE_NAME = "MessageTab";

            // 消息类型
            public static readonly string MESSAGE_TYPE = "Message_Type";

            // 发送状态
            public static readonly string MESSAGE_STATE = "Message_State";

            // 消息的对方用户ID
            public static readonly string OPPOSITE_USER_ID = "Opposite_User_ID";

            // 消息的对方用户名
            public static readonly string OPPOSITE_USER_NAME = "Opposite_User_Name";

            // 消息的对方头像
            public static readonly string OPPOSITE_HEAD_IMAGE = "Opposite_Head_Image";

            // 消息的内容
            public static readonly string MESSAGE_CONTENT = "Message_Content";

            // 附件的服务端名称
            public static readonly string ATTACH_NAME = "Attach_Name";

            // 发送时的附件地址
            public static readonly string SEND_ATTACH_NAME = "Send_Attach_Name";

            //本地附件地址
            public static readonly string LOCAL_FILE_PATH = "Local_File_Path";

            // 消息产生的时间
            public static readonly string CREATE_TIME = "Update_Time";

            //消息ID
            public static readonly string MESSAGE_ID = "Message_ID";

            // 是否已读
            public static readonly string HAS_READ = "Has_Read";

            // 是否有视频附件
            public static readonly string HAS_VIDEO = "Has_Video";
            /// <summary>
            /// Values for the Has_Read column. They are const, like the values in
            /// ConferenceChatTable, so both can be used in switch labels.
            /// </summary>
            public const int UNREAD = 0;
            public const int READ = 1;

            // 消息来源
            public static readonly string MESSAGE_SOURCE = "Message_Source";

            // 会议标题
            public static readonly string MEETING_DISPLAY_NAME = "Meeting_Display_Name";

            // 未发送
            public static readonly int STATE_INIT = 0;
            // 发送成功
            public static readonly int STATE_SENT = 1;
            // 发送失败
            public static readonly int STATE_ERROR = 2;
            // 草稿
            public static readonly int STATE_DRAFT = 3;
            // 接收数据
            public static readonly int STATE_RECEIVED = 4;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // 本地生成的唯一键值
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));

                // Message_ID is Text, separate from the local autoincrement id, so a message can
                // be looked up by the id that came with it as well as by the local key.
                tb.Columns.Add(new SQLiteColumn(MESSAGE_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MESSAGE_TYPE, ColType.Integer));
                // Message_State takes STATE_INIT to STATE_RECEIVED (0 to 4). These numbers differ
                // from ConferenceChatTable's states, where draft is 0 and here it is 3, so state
                // values must never be copied between the two tables.
                tb.Columns.Add(new SQLiteColumn(MESSAGE_STATE, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(OPPOSITE_USER_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(OPPOSITE_USER_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(OPPOSITE_HEAD_IMAGE, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(MESSAGE_CONTENT, ColType.Text));

                // Three attachment references are kept apart: the server name, the name used when
                // sending, and the local file path added further down.
                tb.Columns.Add(new SQLiteColumn(ATTACH_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEND_ATTACH_NAME, ColType.Text));

                // CREATE_TIME writes the column named Update_Time, the same stored name
                // WhatsUpSummaryTable uses for its own time column.
                tb.Columns.Add(new SQLiteColumn(CREATE_TIME, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(HAS_READ, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(HAS_VIDEO, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(LOCAL_FILE_PATH, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MESSAGE_SOURCE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MEETING_DISPLAY_NAME, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps conference groups per account. The dial-in number, host and guest access and
        /// password are Text, and IS_GROUP_CHAT separates real conferences from group-chat
        /// sessions.
        /// </summary>
        public class ConferenceTable
        {
            public static readonly string TABLE_NAME = "ConferenceTab";

            // 会议组组UUID
            // 1. 会议组并没有提供UUID
            // 2. Server端以会议接入号作为会议组索引的主键
            // 3. Client目前无需自已生成UUID，以接入号为主键即可
            public static readonly string GROUP_UUID = "Group_UUID";

            /// <summary>
            /// Cylanex_ID also appears in ConferenceMemberTable and ConferenceChatTable under the
            /// same column name.
            /// </summary>
            public static readonly string CYLANEX_ID = "Cylanex_ID";

            // 会议接入号
            public static readonly string DIALIN_NUMBER = "Dialin_Number";

            // 主席匙
            public static readonly string HOST_ACCESS = "Host_Access";

            // 参与匙
            public static readonly string GUEST_ACCESS = "Guest_Access";

            // 会议组名
            public static readonly string CONF_NAME = "Conf_Name";

            // CylanexID + Easiio接入号
            public static readonly string CONF_ID = "Conf_ID";

            // ALL/CylanexID
            public static readonly string TYPE = "Type";

            /// <summary>
            /// Recurring is stored as Text, so whatever form the writer chose is kept unchanged.
            /// </summary>
            public static readonly string RECURRING = "Recurring";

            // 会议密码
            public static readonly string PASSWORD = "Password";

            // 服务器会议名称
            public static readonly string SERVER_CONF_NAME = "Server_Conf_Name";


            // 会议组创建时间
            public static readonly string CREATE_TIME = "Create_Time";

            // 是否是组聊会话（原会议）
            public static readonly string IS_GROUP_CHAT = "Is_Group_Chat";

            // 是否用户单独开启了自己的摄像头
            public static readonly string HAS_VIDEO = "Has_Video";

            /// <summary>
            /// Values for Is_Group_Chat; ConferenceChatTable declares the same two numbers, so the
            /// flag means the same thing in both tables.
            /// </summary>
            public const int NOT_GROUP_CHAT_GROUP_CHAT = 0; // 真正的会议
            public const int IS_GROUP_CHAT_GROUP_CHAT = 1; // 群聊会话

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // 本地生成的唯一键值
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(GROUP_UUID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CYLANEX_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DIALIN_NUMBER, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(HOST_ACCESS, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(GUEST_ACCESS, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CONF_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CONF_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TYPE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(RECURRING, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PASSWORD, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SERVER_CONF_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(IS_GROUP_CHAT, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(HAS_VIDEO, ColType.Integer));
                // Create_Time is added last as an Integer; it is a different column from the
                // Update_Time used by the message tables.
                tb.Columns.Add(new SQLiteColumn(CREATE_TIME, ColType.Integer));
                return tb;
            }
        }

        /// <summary>
        /// Keeps one row per member of each conference group, linked to ConferenceTable through the
        /// Group_UUID column, with mute, video and online state.
        /// </summary>
        public class ConferenceMemberTable
        {
            public static readonly string TABLE_NAME = "ConferenceMemberTab";

            // 会议组UUID
            public static readonly string GROUP_UUID = "Group_UUID";

            public static readonly string CYLANEX_ID = "Cylanex_ID";

            // 会议成员的显示名称
            public static readonly string DISPLAY_NAME = "Display_Name";

            // 会议成员的号码
            public static readonly string PHONE_NUMBER = "Phone_Number";

            // 会议成员的头像
            public static readonly string HEAD_IMAGE = "Head_Image";

            // 客户的Email
            public static readonly string EMAIL = "Email";

            // 会议成员的状态 0:离线 1:临时在线 2:在线
            public static readonly string STATE = "State";

            // 会议成员的类型 0:会议组主持人 1:会议组成员
            public static readonly string USER_TYPE = "User_Type";

            // 是否是组聊会话（原会议）
            public static readonly string IS_GROUP_CHAT = "Is_Group_Chat";

            /// <summary>
            /// Is_Mute and Is_Video take the MUTE_STATE_ and VIDEO_ codes below, where 0 means off
            /// in both cases.
            /// </summary>
            public static readonly string IS_MUTE = "Is_Mute";
            public static readonly string IS_VIDEO = "Is_Video";

            /// <summary>
            /// STATE_ codes go with the State column. The mute, video and user-type codes each
            /// reuse 0 and 1, so a value can only be read once its column is known.
            /// </summary>
            public const int STATE_OFFLINE = 0;
            public const int STATE_TEMPORARY_ONLINE = 1;
            public const int STATE_ONLINE = 2;
            public const int MUTE_STATE_UNMUTE = 0;
            public const int MUTE_STATE_MUTE = 1;
            public const int VIDEO_CLOSE = 0;
            public const int VIDEO_OPEN = 1;

            /// <summary>
            /// Values for User_Type: 0 is the host, so a member row written with no explicit type
            /// would look like a host if it were stored as 0.
            /// </summary>
            public const int USER_TYPE_HOST_USER = 0;
            public const int USER_TYPE_MEMBER = 1;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // 本地生成的唯一键值
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                // Group_UUID here has the same column name as in ConferenceTable, so members can
                // be joined to their conference on equal names.
                tb.Columns.Add(new SQLiteColumn(GROUP_UUID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CYLANEX_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DISPLAY_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PHONE_NUMBER, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(HEAD_IMAGE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(EMAIL, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(STATE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(USER_TYPE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(IS_GROUP_CHAT, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(IS_MUTE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(IS_VIDEO, ColType.Integer));
                return tb;
            }
        }

        // 一个会议会话就是一个单聊会话
        // 参与者都会存一份
        public class ConferenceChatTable
        {
            /// <summary>
            /// Holds the chat lines of conferences and group chats; every participant keeps its own
            /// copy, as the comment above states.
            /// </summary>
            public static readonly string TABLE_NAME = "ConferenceChatTab";

            // 会议组ID
            public static readonly string GROUP_UUID = "Group_ID";

            public static readonly string CYLANEX_ID = "Cylanex_ID";

            // 会议成员的显示名称
            public static readonly string DISPLAY_NAME = "Display_Name";

            // 会议成员的头像
            public static readonly string HEAD_IMAGE = "Head_Image";

            // 消息的内容
            public static readonly string CHAT_CONTENT = "Chat_Content";

            // 附件的服务端名称
            public static readonly string CHAT_ATTACHMENT = "Chat_Attachment";
            /// <summary>
            /// The attachment size is Text, so it must be parsed before arithmetic or a numeric
            /// comparison.
            /// </summary>
            public static readonly string CHAT_ATTACHMENT_SIZE = "Chat_Attachment_Size";

            // 消息类型
            public static readonly string CHAT_TYPE = "Chat_Type";

            // 发送状态
            public static readonly string CHAT_STATE = "Chat_State";

            //消息本地ID
            public static readonly string CHAT_LOCAL_ID = "Chat_Local_ID";

            // 消息产生的时间
            public static readonly string UPDATE_TIME = "Update_Time";

            // 是否已读
            public static readonly string HAS_READ = "Has_Read";
            /// <summary>
            /// Same 0 and 1 read codes as MessageTable.
            /// </summary>
            public const int UNREAD = 0;
            public const int READ = 1;

            // 是否是组聊会话（原会议）
            public static readonly string IS_GROUP_CHAT = "Is_Group_Chat";
            public const int NOT_GROUP_CHAT_GROUP_CHAT = 0; // 真正的会议
            public const int IS_GROUP_CHAT_GROUP_CHAT = 1; // 群聊会话

            //本地附件地址
            public static readonly string LOCAL_FILE_PATH = "Local_File_Path";

            // 未发送
            public const int STATE_DRAFT = 0;
            /// <summary>
            /// Chat states run 0 to 5, with draft at 0 and notify at 5; they do not line up with
            /// MessageTable's states.
            /// </summary>
            public const int STATE_INIT = 1;
            // 发送失败
            public const int STATE_FAILED = 2;
            // 发送成功
            public const int STATE_SENT = 3;
            public const int STATE_RECEIVED = 4;
            // 如邀请他人加入等
            public const int STATE_NOTIFY = 5;

            // 发送消息的用户ID
            public static readonly string FROM_USER_ID = "From_User_Id";
            // 接收消息的用户ID
            public static readonly string TO_USER_ID = "To_User_Id";
            // 聊天界面显示灰色通知
            public static readonly string NOTIFY_TYPE = "Notify_Type";
            /// <summary>
            /// Notify_Type codes start at 1, so 0 marks a row that is not a grey notice line.
            /// </summary>
            public const int NOTIFY_TYPE_INVITE_JOIN = 1;
            public const int NOTIFY_TYPE_EXIT = 2;
            public const int NOTIFY_TYPE_GROUP_NAME = 3;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // 本地生成的唯一键值
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                // GROUP_UUID in this class names the column Group_ID, while ConferenceTable and
                // ConferenceMemberTable store Group_UUID; a join across them must pair each
                // table's own field.
                tb.Columns.Add(new SQLiteColumn(GROUP_UUID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CYLANEX_ID, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(DISPLAY_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(HEAD_IMAGE, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(CHAT_CONTENT, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(CHAT_ATTACHMENT, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CHAT_ATTACHMENT_SIZE, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(CHAT_TYPE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(CHAT_STATE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(CHAT_LOCAL_ID, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(UPDATE_TIME, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(HAS_READ, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(IS_GROUP_CHAT, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(LOCAL_FILE_PATH, ColType.Text));
                // From and to user ids are stored as well as userId, so a row records the sender
                // and receiver independently of the account that owns it.
                tb.Columns.Add(new SQLiteColumn(FROM_USER_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(TO_USER_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(NOTIFY_TYPE, ColType.Integer));
                return tb;
            }
        }

        /// <summary>
        /// Stores per-account media, device and transport settings, one row per userId. Every
        /// setting column is Integer and holds one of the codes declared below.
        /// </summary>
        public class SipSettingTable
        {
            /// <summary>
            /// The stored table name carries a 2 suffix, so queries must go through this field
            /// rather than a name derived from the class.
            /// </summary>
            public static readonly string TABLE_NAME = "SipSettingTab2";

            // 视频解析度
            public static readonly string VIDEO_RESOLUTION = "Video_Resolution";
            // 视频传输解析度(帧/秒)
            public static readonly string VIDEO_FPS = "Video_FPS";
            // 视频编码格式
            public static readonly string VIDEO_ENCODING = "Video_Encoding";
            // 音频编码格式
            public static readonly string AUDIO_ENCODING = "Audio_Encoding";

            // 视频传输是否开启P2P
            public static readonly string P2P = "P2P";
            // 摄像头索引
            public static readonly string CAMERA_INDEX = "Camera_Index";
            // 视频是否使用硬编码 默认1 使用手机硬解编码/ 关闭使用软解编码
            public static readonly string VIDEO_HARD_ENCODE = "Video_Hard_Encode";
            // 扬声器索引
            public static readonly string SPEAKER_INDEX = "Speaker_Index";
            // 传声器索引
            public static readonly string MICROPHONE_INDEX = "Microphone_index";
            // 音频是否使用P2P 默认0 不使用
            public static readonly string AUDIO_P2P = "Audio_p2p";
            // 是否使用IP电话
            public static readonly string USE_IP_PHOPNE = "Use_IP_Phone";
            // 传输方式
            public static readonly string TRANSPORT = "Transport";

            //设置界面中需要入库的设置项字段
            public static readonly string CALL_ACCOUNT = "Call_Account";
            // Mic音量
            public static readonly string MIC_LEVEL = "Mic_Level";
            // Speaker音量
            public static readonly string SPEAKER_LEVEL = "Speaker_Level";
            // 开机自启
            public static readonly string SELF_START = "Self_Start";
            // 关闭时回到桌面
            public static readonly string CLOSE_HOME = "Close_Home";

            /// <summary>
            /// The mic level runs from MUTE_MIC (0) to MAX_MIC_LEVEL (30), and the default of 5
            /// lies inside that range.
            /// </summary>
            public const int MAX_MIC_LEVEL = 30;
            public const int DEFAULT_MIC_LEVEL = 5;
            public const int MUTE_MIC = 0;

            /// <summary>
            /// The speaker level uses the same 0 to 30 range with a default of 10.
            /// </summary>
            public const int MAX_SPEAKER_LEVEL = 30;
            public const int DEFAULT_SPEAKER_LEVEL = 10;
            public const int MUTE_SPEAKER = 0;

            // 视频解析度
            public const int VIDEO_RESOLUTION_QVGA = 0;
            /// <summary>
            /// Resolution codes 0 to 3 grow with picture size: QVGA, VGA, 720P, 1080P.
            /// </summary>
            public const int VIDEO_RESOLUTION_VGA = 1;
            public const int VIDEO_RESOLUTION_720P = 2;
            public const int VIDEO_RESOLUTION_1080P = 3;

            // 视频传输解析度(帧/秒)
            public const int VIDEO_FPS_5 = 0;
            /// <summary>
            /// FPS codes are indexes, not frame rates: a stored 1 means 15 frames per second and a
            /// stored 2 means 30.
            /// </summary>
            public const int VIDEO_FPS_15 = 1;
            public const int VIDEO_FPS_30 = 2;

            // 音频编码格式
            public const int AUDIO_ENCODING_OPUS = 0;
            /// <summary>
            /// Audio codec codes 0 to 4; they index this list and have nothing to do with the
            /// Priority ordering in SipCodecTable.
            /// </summary>
            public const int AUDIO_ENCODING_PCMU = 1;
            public const int AUDIO_ENCODING_PCMA = 2;
            public const int AUDIO_ENCODING_SILK = 3;
            public const int AUDIO_ENCODING_SILK16 = 4;

            // 视频编码格式
            public const int VIDEO_ENCODING_H264 = 0;
            /// <summary>
            /// Video codec codes are 0, 1 and 3, with 2 unassigned among them, so readers should
            /// map a stored value through these constants and not by list position.
            /// </summary>
            public const int VIDEO_ENCODING_H263 = 1;
            public const int VIDEO_ENCODING_VP8 = 3;

            /// <summary>
            /// Transport codes 0 to 2; the on/off pairs that follow all use 0 for off and 1 for on.
            /// </summary>
            public const int TRANSPORT_TLS = 0;
            public const int TRANSPORT_TCP = 1;
            public const int TRANSPORT_UDP = 2;
            public const int VIDEO_HARD_ENCODE_CLOSE = 0;
            public const int VIDEO_HARD_ENCODE_OPEN = 1;
            public const int P2P_CLOSE = 0;
            public const int P2P_OPEN = 1;
            public const int AUDIO_P2P_OFF = 0;
            public const int AUDIO_P2P_ON = 1;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                //用accountid保存EasiioID
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, true));
                tb.Columns.Add(new SQLiteColumn(VIDEO_RESOLUTION, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(VIDEO_FPS, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(VIDEO_ENCODING, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(AUDIO_ENCODING, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(P2P, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(CAMERA_INDEX, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(VIDEO_HARD_ENCODE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(SPEAKER_INDEX, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(MICROPHONE_INDEX, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(AUDIO_P2P, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(USE_IP_PHOPNE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(TRANSPORT, ColType.Integer));

                // The start-at-login, call-account and close-to-home settings are Integer columns
                // added after the media codes.
                tb.Columns.Add(new SQLiteColumn(SELF_START, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(CALL_ACCOUNT, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(CLOSE_HOME, ColType.Integer));

                // Mic and speaker levels are added last; valid stored values are the 0 to 30
                // ranges declared above.
                tb.Columns.Add(new SQLiteColumn(MIC_LEVEL, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(SPEAKER_LEVEL, ColType.Integer));
                return tb;
            }

        }

        /// <summary>
        /// Keeps camera stream addresses per account. It has no locally generated id column, so a
        /// row can only be picked out by its userId and cam_rtsp values.
        /// </summary>
        public class MonitorCamsInfoTable
        {
            // "cam_rtsp": "rtsp://ip:port/path";
            public static readonly string TABLE_NAME = "MonitorCamsTab";
            public static readonly string CAM_RTSP = "cam_rtsp";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // userId is built with the five-argument form that the other tables use for their
                // id column.
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false, true, ""));
                tb.Columns.Add(new SQLiteColumn(CAM_RTSP, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps the participants of each meeting, linked to MeetingTable through Meeting_key,
        /// which both tables use as the column name.
        /// </summary>
        public class MeetingMemberTable
        {
            public static readonly string TABLE_NAME = "MeetingMemberTab";
            public static readonly string MEETING_KEY = "Meeting_key";
            public static readonly string PARTICIPANTS_USER_ID = "Participants_user_id";
            public static readonly string PARTICIPANTS_HEAD_IMAGE = "Participants_head_image";
            public static readonly string PARTICIPANTS_DISPLAY_NAME = "Participants_display_name";
            // 被邀请人是否已回应
            public static readonly string PARTICIPANTS_INVITE_ACK = "Participants_invite_ack";

            /// <summary>
            /// Values for Participants_invite_ack; 0 means the invitee has not answered yet.
            /// </summary>
            public const int INVITE_UNKNOWN = 0;
            public const int INVITE_ACCEPT = 1;
            public const int INVITE_REJECT = 2;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(MEETING_KEY, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PARTICIPANTS_USER_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PARTICIPANTS_HEAD_IMAGE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PARTICIPANTS_DISPLAY_NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PARTICIPANTS_INVITE_ACK, ColType.Integer));
                return tb;
            }
        }

        /// <summary>
        /// Keeps the meetings an account is in, with the way it joined stored in In_meeting_type as
        /// one of the codes below.
        /// </summary>
        public class MeetingTable
        {
            public static readonly string TABLE_NAME = "MeetingTab";
            public static readonly string IN_MEETING_TYPE = "In_meeting_type";
            public static readonly string MEETING_KEY = "Meeting_key";
            public static readonly string DISPLAY_NAME = "Display_name";
            /// <summary>
            /// In-meeting codes 0 to 2: temporary, joined or host.
            /// </summary>
            public const int TEMPORARY_IN_TYPE = 0;
            public const int JOIN_IN_TYPE = 1;
            public const int HOST_IN_TYPE = 2;

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(IN_MEETING_TYPE, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(MEETING_KEY, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DISPLAY_NAME, ColType.Text));

                return tb;
            }
        }

        // 临时组
        public class GroupTable
        {
            /// <summary>
            /// Temporary groups per account. Members is a single Text column, so the whole member
            /// list is stored and replaced as one value.
            /// </summary>
            public static readonly string TABLE_NAME = "GroupTab";

            // 当前临时组ID
            public static readonly string GROUP_ID = "Group_id";
            // 当前临时组UUID
            public static readonly string UUID = "Uuid";
            // 组名称
            public static readonly string NAME = "Name";
            // 组成员
            public static readonly string MEMBERS = "Members";
            // 创建人
            public static readonly string CREATE_BY = "Create_by";
            // 创建时间
            public static readonly string CREATE_TIME = "Create_time";
            // 修改人
            public static readonly string MODIFY_BY = "Modify_by";
            // 修改时间
            public static readonly string MODIFY_TIME = "Modify_time";
            //tempgrp head i
            public static readonly string GROUP_HEAD_IMAGE = "Head_image";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(GROUP_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(UUID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(NAME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MEMBERS, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CREATE_BY, ColType.Text));
                // Create and modify times are Integer columns, while the creator and modifier are
                // Text.
                tb.Columns.Add(new SQLiteColumn(CREATE_TIME, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(MODIFY_BY, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MODIFY_TIME, ColType.Integer));
                tb.Columns.Add(new SQLiteColumn(GROUP_HEAD_IMAGE, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps FAQ entries per account. Its Id is a Text column filled by the writer, not a
        /// generated integer key.
        /// </summary>
        public class FQATable
        {
            public static readonly string TABLE_NAME = "FQATab";

            /// <summary>
            /// SQLite compares column names without regard to case, so this Id would clash with the
            /// shared id column if both were ever added to one table.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string OrgId = "OrgId";
            public static readonly string Question = "Question";
            public static readonly string Answer = "Answer";
            public static readonly string CreateTime = "CreateTime";
            public static readonly string UpdateTime = "UpdateTime";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // No local integer key is added, so rows can be told apart only by Id, userId and
                // their other values.
                tb.Columns.Add(new SQLiteColumn(Id, ColType.Text));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(OrgId, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Question, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Answer, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CreateTime, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(UpdateTime, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Stores answer entries with the same Text Id scheme as FQATable plus a Type column.
        /// </summary>
        public class AnswerTable
        {
            public static readonly string TABLE_NAME = "AnswerTab";

            public static readonly string Id = "Id";
            public static readonly string OrgId = "OrgId";
            public static readonly string Type = "Type";
            public static readonly string Answer = "Answer";
            public static readonly string CreateTime = "CreateTime";
            public static readonly string UpdateTime = "UpdateTime";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(Id, ColType.Text));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(OrgId, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Type, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Answer, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CreateTime, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(UpdateTime, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Stores company file records, including name, description, file name, URL and keywords,
        /// all as Text.
        /// </summary>
        public class CompanyFilesTable
        {
            public static readonly string TABLE_NAME = "CompanyFilesTab";

            public static readonly string Id = "Id";
            public static readonly string OrgId = "OrgId";
            public static readonly string Name = "Name";
            public static readonly string Desc = "Desc";
            public static readonly string Filename = "Filename";
            public static readonly string Fileurl = "Fileurl";
            public static readonly string Keywords = "Keywords";
            public static readonly string CreateTime = "CreateTime";
            public static readonly string UpdateTime = "UpdateTime";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(Id, ColType.Text));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(OrgId, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Name, ColType.Text));
                // Filename is added before Desc, so on-disk column order differs from the order of
                // the fields above; code that reads by name is not affected.
                tb.Columns.Add(new SQLiteColumn(Filename, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Desc, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Fileurl, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Keywords, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CreateTime, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(UpdateTime, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps the call-task list per account: the contacts to call and how many times each has
        /// been called.
        /// </summary>
        public class CallTaskTable
        {
            public static readonly string TABLE_NAME = "CallTaskTab";

            // 当前任务Id
            public static readonly string Id = "Id";
            // 组织Id
            public static readonly string OrgId = "OrgId";
            // 分组Id
            public static readonly string GroupId = "GroupId";
            // 员工Id
            public static readonly string UserId = "CallUserId";
            // 公司名
            public static readonly string CompanyName = "CompanyName";
            // 姓名
            public static readonly string Name = "Name";
            // 职位
            public static readonly string Position = "Position";
            // 电话
            public static readonly string PhoneNumber = "PhoneNumber";
            // 员工级别
            public static readonly string UserLevel = "UserLevel";
            // 呼叫次数
            public static readonly string AlreadyCallTimes = "AlreadyCallTimes";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                // As in FQATable, Id is a caller-supplied Text key.
                tb.Columns.Add(new SQLiteColumn(Id, ColType.Text));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(OrgId, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(GroupId, ColType.Text));
                // The UserId field maps to CallUserId because SQLite treats column names without
                // regard to case: a column called UserId would be the same column as the shared
                // userId added just above.
                tb.Columns.Add(new SQLiteColumn(UserId, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CompanyName, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Name, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Position, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(PhoneNumber, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(UserLevel, ColType.Text));
                // AlreadyCallTimes is Text, so incrementing it means parsing the stored value,
                // adding one and writing the result back as a string.
                tb.Columns.Add(new SQLiteColumn(AlreadyCallTimes, ColType.Text));

                return tb;
            }
        }

        /// <summary>
        /// Keeps chat-channel session records with the visitor's profile, location and
        /// voice-message fields, keyed by the Text Id.
        /// </summary>
        public class EChatTable
        {
            public static readonly string TABLE_NAME = "EChatTab";

            public static readonly string Id = "Id";
            public static readonly string UUID = "Uuid";
            public static readonly string MSG_SOURCE = "Msg_source";
            public static readonly string Nickname = "Nickname";
            public static readonly string Headimgurl = "Headimgurl";
            public static readonly string Time = "Time";
            public static readonly string Status = "Status";

            public static readonly string Country = "Country";
            //国家国家代码，ISO3166国别码标准
            public static readonly string CountryCode = "CountryCode";

            public static readonly string Region = "Region";
            public static readonly string Province = "Province";
            public static readonly string City = "City";
            //语音文件url
            public static readonly string Url = "Url";
            //语音时长
            public static readonly string Duration = "Duration";
            //额外信息
            public static readonly string DisPlayName = "DisPlayName";
            public static readonly string Agent = "Agent";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);

                tb.Columns.Add(new SQLiteColumn(Id, ColType.Text));
                // 登录帐号
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(UUID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(MSG_SOURCE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Nickname, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Headimgurl, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Time, ColType.Text));
                // Status is the only Integer column here; Time and Duration are Text.
                tb.Columns.Add(new SQLiteColumn(Status, ColType.Integer));

                tb.Columns.Add(new SQLiteColumn(Country, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(CountryCode, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Region, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Province, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(City, ColType.Text));

                tb.Columns.Add(new SQLiteColumn(Url, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Duration, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(DisPlayName, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(Agent, ColType.Text));
                return tb;
            }
        }

        /// <summary>
        /// Keeps extra SIP accounts tied to a primary account, each with its own auth id, password,
        /// realm, host, transport and port.
        /// </summary>
        public class SecondaryAccountTable
        {
            public static readonly string TABLE_NAME = "SecondaryAccountTab";

            //primary account id.
            public static readonly string SEC_ACC_PRIMARY_TORTARO_ID = "sec_acc_primary_tortaro_id";
            public static readonly string SEC_ACC_ACCOUNT_ID = "sec_acc_account_id";
            public static readonly string SEC_ACC_PHONE = "sec_acc_phone";
            public static readonly string SEC_ACC_SIP_AUTHID = "sec_acc_sip_authid";
            public static readonly string SEC_ACC_SIP_PASSWD = "sec_acc_sip_passwd";
            public static readonly string SEC_ACC_SIP_REALM = "sec_acc_sip_realm";
            public static readonly string SEC_ACC_HOST = "sec_acc_host";
            public static readonly string SEC_ACC_TRANSPORT = "sec_acc_transport";
            public static readonly string SEC_ACC_PORT = "sec_acc_port";
            public static readonly string SEC_ACC_CREATE_TIME = "sec_acc_create_time";
            public static readonly string SEC_ACC_UPDATE_TIME = "sec_acc_update_time";

            public static void initTable()
            {
                doInitTable(TABLE_NAME, getTable());
            }

            public static SQLiteTable getTable()
            {
                SQLiteTable tb = new SQLiteTable(TABLE_NAME);
                tb.Columns.Add(new SQLiteColumn(ID, ColType.Integer, true, true, true, ""));
                tb.Columns.Add(new SQLiteColumn(USER_ID, ColType.Text, true, false));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_PRIMARY_TORTARO_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_ACCOUNT_ID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_PHONE, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_SIP_AUTHID, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_SIP_PASSWD, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_SIP_REALM, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_HOST, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_TRANSPORT, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_PORT, ColType.Text));
                // Create and update times are Text here, unlike the Integer times in the message
                // tables.
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_CREATE_TIME, ColType.Text));
                tb.Columns.Add(new SQLiteColumn(SEC_ACC_UPDATE_TIME, ColType.Text));
                return tb;
            }
        }

        private static readonly object _lock = new object();

        /// <summary>
        /// Runs at startup: first create every absent table, then apply any structure upgrade.
        /// Table creation comes first so that the upgrade step always finds the tables it changes
        /// already in place.
        /// </summary>
        public static void initDatabase()
        {
            try
            {
                // doInitTable catches its own exceptions and isTableExist never throws, so a
                // failure on one table still lets the following tables be created.
                CurrentLdapUserTable.initTable();
                CurrentUserTable.initTable();
                UserInfoTable.initTable();
                DomainTable.initTable();
                SipCodecTable.initTable();
                ProvisionTable.initTable();
                CompanyUserTable.initTable();
                CompanyGroupUserTable.initTable();
                CompanyUserInfoTable.initTable();
                WhatsUpSummaryTable.initTable();
                MessageTable.initTable();
                ConferenceTable.initTable();
                ConferenceMemberTable.initTable();
                ConferenceChatTable.initTable();
                SipSettingTable.initTable();
                MonitorCamsInfoTable.initTable();
                MeetingMemberTable.initTable();
                SecondaryAccountTable.initTable();
                MeetingTable.initTable();
                GroupTable.initTable();
                EChatTable.initTable();
                FQATable.initTable();
                CompanyFilesTable.initTable();
                AnswerTable.initTable();
                CallTaskTable.initTable();

                // Runs last. The outer catch mainly guards this call, because the Int32.Parse of
                // the configured version inside updateTable is not caught there.
                updateTable();
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("init sqlite table ex:" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Creates one table from its definition when none of that name exists. The existence check
        /// opens and releases its own connection before this method takes one.
        /// </summary>
        private static void doInitTable(string table_name, SQLiteTable tb)
        {
            // An existing table is left exactly as it is: columns added to getTable later reach it
            // only through doUpgradeTable.
            if (isTableExist(table_name))
            {
                return;
            }

            SQLiteConnection connection = null;
            try
            {
                connection = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    var helper = new SQLiteHelper(command);
                    // CreateTable creates only a missing table, so a table that a failed existence
                    // check missed keeps its rows.
                    helper.CreateTable(tb);
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("doInitTable failed, table name = " + table_name + ", ex : " + ex.Message.ToString());
            }
            finally
            {
                // Runs on every path, including when GetConnection itself throws, so each call to
                // this method ends with a ReleaseConn.
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        /// <summary>
        /// Upgrades only when the configured data-source version is higher than the one stored in
        /// the file.
        /// </summary>
        private static void updateTable()
        {
            if (isNewVersion())
            {
                // Throws if DataSourceVersion is not an integer; isNewVersion has already returned
                // true for that case, so the exception is caught in initDatabase.
                int verion_newVersion = Int32.Parse(config.DataSourceVersion);
                // The new version is written to the file only after the table structures are
                // updated, so a failed upgrade runs again at the next start.
                if (doUpgradeTable())
                    setNewVersion(verion_newVersion);
            }
        }

        /// <summary>
        /// Hands the current definition of each listed table to UpdateTableStructure over one
        /// connection and command. All calls share a single try, so an exception in one skips the
        /// tables after it and the method returns false.
        /// </summary>
        private static bool doUpgradeTable()
        {
            SQLiteConnection connection = null;
            try
            {
                connection = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    var helper = new SQLiteHelper(command);
                    // SipSettingTable comes first; the rest follow roughly the order of
                    // initDatabase.
                    helper.UpdateTableStructure(SipSettingTable.TABLE_NAME, SipSettingTable.getTable());
                    helper.UpdateTableStructure(CurrentLdapUserTable.TABLE_NAME, CurrentLdapUserTable.getTable());
                    helper.UpdateTableStructure(CurrentUserTable.TABLE_NAME, CurrentUserTable.getTable());
                    helper.UpdateTableStructure(UserInfoTable.TABLE_NAME, UserInfoTable.getTable());
                    helper.UpdateTableStructure(DomainTable.TABLE_NAME, DomainTable.getTable());
                    helper.UpdateTableStructure(SipCodecTable.TABLE_NAME, SipCodecTable.getTable());
                    helper.UpdateTableStructure(ProvisionTable.TABLE_NAME, ProvisionTable.getTable());
                    helper.UpdateTableStructure(CompanyUserTable.TABLE_NAME, CompanyUserTable.getTable());
                    helper.UpdateTableStructure(CompanyGroupUserTable.TABLE_NAME, CompanyGroupUserTable.getTable());
                    helper.UpdateTableStructure(CompanyUserInfoTable.TABLE_NAME, CompanyUserInfoTable.getTable());
                    helper.UpdateTableStructure(WhatsUpSummaryTable.TABLE_NAME, WhatsUpSummaryTable.getTable());
                    helper.UpdateTableStructure(MessageTable.TABLE_NAME, MessageTable.getTable());
                    helper.UpdateTableStructure(ConferenceTable.TABLE_NAME, ConferenceTable.getTable());
                    helper.UpdateTableStructure(ConferenceMemberTable.TABLE_NAME, ConferenceMemberTable.getTable());
                    helper.UpdateTableStructure(ConferenceChatTable.TABLE_NAME, ConferenceChatTable.getTable());
                    helper.UpdateTableStructure(MonitorCamsInfoTable.TABLE_NAME, MonitorCamsInfoTable.getTable());

                    helper.UpdateTableStructure(MeetingMemberTable.TABLE_NAME, MeetingMemberTable.getTable());
                    helper.UpdateTableStructure(SecondaryAccountTable.TABLE_NAME, SecondaryAccountTable.getTable());

                    helper.UpdateTableStructure(MeetingTable.TABLE_NAME, MeetingTable.getTable());
                    helper.UpdateTableStructure(GroupTable.TABLE_NAME, GroupTable.getTable());
                    helper.UpdateTableStructure(EChatTable.TABLE_NAME, EChatTable.getTable());

                    // Only the tables passed in this block get structure updates; FQATable,
                    // AnswerTable and CompanyFilesTable keep the structure they were created with.
                    helper.UpdateTableStructure(CallTaskTable.TABLE_NAME, CallTaskTable.getTable());
                }
                return true;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("doUpgradeTable failed, ex : " + ex.Message.ToString());
                return false;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        /// <summary>
        /// Returns true when an upgrade should run: the configured version is higher than the
        /// stored one, no version row came back, or reading failed.
        /// </summary>
        private static bool isNewVersion()
        {
            try
            {
                // SQLite stores user_version in the database header and reports 0 for a new file,
                // so a fresh database with a configured version of 1 or more is always treated as
                // new.
                string sql_version = "PRAGMA user_version";
                DataTable dt = getDataTable(sql_version);
                // getDataTable returns null on any error, so the null check must come before
                // touching Rows.
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    int v_old = Int32.Parse(dt.Rows[0]["user_version"].ToString());

                    int v_new = Int32.Parse(config.DataSourceVersion);

                    // For example, stored 3 and configured "4" gives 4 > 3, so true; on the next
                    // start stored 4 against 4 gives false, and no upgrade runs.
                    return (v_new > v_old) ? true : false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("SQLiteHelperUtils isNewVersion failed, ex = " + ex.Message.ToString());
                // Any failure, including a non-numeric configured version, counts as new.
                return true;
            }
        }

        /// <summary>
        /// Writes the integer into the file's user_version header field.
        /// </summary>
        private static void setNewVersion(int newVersion)
        {
            try
            {
                string sql_version = "PRAGMA user_version = " + newVersion;
                // executeSql catches and logs its own errors and returns false, and that result is
                // ignored here, so the catch below sees little.
                executeSql(sql_version);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("SQLiteHelperUtils setNewVersion failed, ex = " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs one statement and reports success as true or false; it returns no row count and no
        /// data.
        /// </summary>
        public static bool executeSql(string sql)
        {
            SQLiteConnection conn = null;
            try
            {
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    var helper = new SQLiteHelper(cmd);
                    helper.Execute(sql);
                    // The using block disposes the command before the finally releases the
                    // connection.
                    return true;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("executeSql failed, ex : " + ex.Message.ToString() + ", sql = " + sql);
                return false;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        /// <summary>
        /// Returns the first column of the first row as an int, or 0 when the result is null or
        /// anything throws, so a caller cannot tell a real 0 from a failure.
        /// </summary>
        public static int executeScalar(string sql)
        {
            SQLiteConnection conn = null;
            try
            {
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    var helper = new SQLiteHelper(cmd);
                    object obj = helper.ExecuteScalar(sql);
                    if (obj != null)
                    {
                        // For example, SELECT COUNT(*) returns 1 as an object whose text is "1",
                        // which parses to 1; a result that is not an integer string throws and
                        // ends in the catch, returning 0.
                        return int.Parse(obj.ToString());
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("executeScalar failed, ex : " + ex.Message.ToString() + ", sql = " + sql);
                return 0;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        /// <summary>
        /// Inserts one row of the named table built from the dictionary; returns true only when
        /// Insert finishes without throwing.
        /// </summary>
        public static bool addNewItem(string table_name, Dictionary<string, object> dic)
        {
            SQLiteConnection conn = null;
            try
            {
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    var helper = new SQLiteHelper(cmd);
                    helper.Insert(table_name, dic);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("addNewItem failed, ex : " + ex.Message.ToString() + ", tablename = " + table_name);
                return false;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        /// <summary>
        /// Returns the query result as a DataTable, or null when the query fails, so every caller
        /// must check for null.
        /// </summary>
        public static DataTable getDataTable(string sql)
        {
            SQLiteConnection conn = null;
            try
            {
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    var helper = new SQLiteHelper(cmd);
                    DataTable dt = null;
                    try
                    {
                        dt = helper.Select(sql);
                    }
                    catch (Exception ex)
                    {
                        // Passes any Select error on to the outer catch, which logs the SQL and
                        // returns null.
                        throw ex;
                    }
                    return dt;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("getDataTable failed, ex : " + ex.Message.ToString() + ", sql = " + sql);
                return null;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        // 使用事务批量处理插入请求
        public static bool commitExecuteTranscation(List<string> sqlList)
        {
            // Runs all statements inside one transaction and returns true only when every
            // statement and the commit succeed.
            SQLiteConnection conn = null;
            try
            {
                conn = SqliteConn.GetInstance().GetConnection();
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    var helper = new SQLiteHelper(cmd);
                    // The transaction starts before any statement, so all statements in the list
                    // are committed together.
                    helper.BeginTransaction();
                    for (int i = 0; i < sqlList.Count; i++)
                    {
                        // The first statement that throws jumps to the catch, so Commit is never
                        // reached and false is returned.
                        helper.Execute(sqlList[i]);
                    }
                    // For an empty list this still begins and commits an empty transaction and
                    // returns true.
                    helper.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("commitExecuteTranscation failed, ex : " + ex.Message.ToString());
                return false;
            }
            finally
            {
                SqliteConn.GetInstance().ReleaseConn();
            }
        }

        // 判断数据库中指定表是否存在
        public static bool isTableExist(string tableName)
        {
            // Escapes single quotes by doubling them, and a null name becomes empty: a name O'Tab
            // is sent as 'O''Tab'. Only entries of type table are counted, so a view of the same
            // name does not count.
            string sql = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='" + (tableName ?? "").Replace("'", "''") + "'";
            // executeScalar returns 0 on any error, so a failed check reads as "table absent".
            int result = executeScalar(sql);

            // COUNT(*) is 0 or more, so any positive count means the table exists.
            return (result > 0) ? true : false;
        }
    }
}
