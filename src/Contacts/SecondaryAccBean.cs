namespace EvsaNia.Contacts
{
    /// <summary>
    /// One secondary SIP account of a user, as stored in SecondaryAccountTable.
    /// </summary>
    public class SecondaryAccBean
    {
        public string userid { get; set; }
        public string primary_cylanex_id { get; set; }
        public string account_id { get; set; }
        public string phone { get; set; }
        public string sip_authid { get; set; }
        public string sip_passwd { get; set; }
        public string sip_realm { get; set; }
        public string host { get; set; }
        public string transport { get; set; }
        public string port { get; set; }
        public string create_time { get; set; }
        public string update_time { get; set; }
    }
}
