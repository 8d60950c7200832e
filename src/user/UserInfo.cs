/*
 * Plain data holders for the signed-in user, that user's STUN/TURN settings and the organization's
 * digit map, plus shared status constants. UserUtils fills UserInfo from the token reply and
 * builds StunTurnInfo and Orgdigitmap while parsing the user JSON.
 */
using System;

namespace EvsaNia.user
{
    public class UserInfo
    {
        //登录状态
        public static readonly String TCP_LOGIN = "*tcp#";
        /// <summary>
        /// Declared static readonly rather than const, so these are read at run time and cannot
        /// serve as switch case labels or attribute arguments.
        /// </summary>
        public static readonly String TLS_LOGIN = "*tls#";
        public static readonly String UDP_LOGIN = "*udp#";

        //用户在线状态
        public static readonly int USER_AGENT_STATUS_ONLINE = 0;
        /// <summary>
        /// The agent states are 0, 1 and 2. These numbers overlap the login-setting and meeting
        /// values below, so an int alone does not show which set it belongs to.
        /// </summary>
        public static readonly int USER_AGENT_STATUS_OFFLINE = 1;
        public static readonly int USER_AGENT_STATUS_NETWORK_ERROR = 2; 

        //登录状态
        public static readonly int USER_LOGIN_STATUS_NULL = 0;
        public static readonly int USER_LOGIN_STATUS_REMEMBER = 1;
        public static readonly int USER_LOGIN_STATUS_AUTO_LOGIN = 2;

        //是否加入临时会议
        public static readonly int IS_NOT_TEMPORARY_JOIN_MEETING = 0;
        public static readonly int IS_TEMPORARY_JOIN_MEETING = 1;

        //登录信息
        public string userId { get; set; }
        public string userName { get; set; }
        public string userPassword { get; set; }
        /// <summary>
        /// UserUtils.getTokenInfo sets only refreshToken, accessToken and tokenType; the other
        /// properties stay null or 0 until other code assigns them.
        /// </summary>
        public string refreshToken { get; set; }
        public string accessToken { get; set; }
        public string tokenType { get; set; }

        //普通用户信息
        public string displayName { get; set; }
        public string userPhoto { get; set; }
        public string extNumber { get; set; }
        public string phoneNumber { get; set; }
        public int loginSetting { get; set; }
        public int agentStatus { get; set; }
      
        //匿名用户信息
        public string cylanexPhone { get; set; }
        public string contactId { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string acfp_flag { get; set; }
        public string acfp_phone { get; set; }
        public string bomb_screen_baseurl { get; set; }
        public int is_crm_project_member { get; set; }

        public int is_cc_agent { get; set; }
        public string groupId { get; set; }
        public string org_id { get; set; }

        public UserInfo()
        {
        }
    }

    public class LoginUserInfo
    {
        public string userId { get; set; }
        public string userName { get; set; }
        public string userPhoto { get; set; }
        public long logintime { get; set; }

        public LoginUserInfo()
        {
            
        }
    }

    public class StunTurnInfo
    {
        /// <summary>
        /// Every field is a string, counts and flags included. updateDbAfterParseUserJson copies
        /// each one only when the user JSON has that key, so absent keys stay null, and
        /// CreateStunTurnInfoJSON writes all nine back out under the same names.
        /// </summary>
        public string stun_server_count { get; set; }
        public string stun_server_address { get; set; }
        public string turn_svrs_enabled { get; set; }
        public string turn_svrs_turn_server { get; set; }
        public string turn_svrs_realm { get; set; }
        public string turn_svrs_username { get; set; }
        public string turn_svrs_password { get; set; }
        public string turn_svrs_nouce { get; set; }
        public string turn_svrs_conn_type { get; set; }
        public StunTurnInfo()
        {
        }
    }

    public class Orgdigitmap
    {
        /// <summary>
        /// Filled field by field from the org_digitmap object only when it has entries; an empty
        /// object leaves every field null.
        /// </summary>
        public string org_id { get; set; }
        public string group_id { get; set; }
        public string priority { get; set; }
        public string digitmap_0 { get; set; }
        public string digitmap_1 { get; set; }
        public string digitmap_2 { get; set; }
        public string digitmap_3 { get; set; }
        public string digitmap_4 { get; set; }
        public string digitmap_5 { get; set; }
        public Orgdigitmap()
        {
        }
    }
}
