/*
 * Plain data holders: ConferenceMember is one row of a conference member list, filled by
 * ConferenceJSONUtils, and ConferenceMemberAction is a parsed member event.
 */
namespace EvsaNia.Conference
{
    class ConferenceMember
    {
        /// <summary>
        /// Values for contact_type, set through the two-argument constructor.
        /// </summary>
        public static readonly int TYPE_COMPANY = 0;
        public static readonly int TYPE_NATIVE = 1;
        public static readonly int TYPE_UNKNOWN = 2;
        
        public int contact_type;
        public long contact_id;
        public string group_id;

        public string cylanex_id;
        public string display_name;
        public string phone_number;
        public string email;
        //贀侭状态 0、喜唲 1、韌院 2、嶕毇哃劀虙
        //禍檂劀虙暺曉耣飆甝睅
        public int state;
        //艆蹾兊
        public string head_image;
        //0 primaray host ,1 others
        public int user_type;
        /// <summary>
        /// Set to 1 or 0 from the isGroupChat argument when the member list is built.
        /// </summary>
        public int is_group_chat;

        public ConferenceMember() { }

        public ConferenceMember(int contactType, long contactId)
        {
            this.contact_type = contactType;
            this.contact_id = contactId;
        }
    }

    public class ConferenceMemberAction
    {
        /// <summary>
        /// Possible values of action, compared against the raw server string.
        /// </summary>
        public const string START_TALKING = "start-talking";
        public const string STOP_TALKING = "stop-talking";
        public const string ADD_MEMBER = "add-member";
        public const string DEL_MEMBER = "del-member";
        public string server_conf_name;
        public string cylanex_id;
        public string action;
        public ConferenceMemberAction() { }
    }
}
