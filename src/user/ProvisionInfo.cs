/*
 * Holds a user's SIP provisioning settings as plain settable properties with no logic. Any value,
 * including null, can be assigned to the string properties.
 */
namespace EvsaNia.user
{
    class ProvisionInfo
    {
        public string sip_passwd
        {
            get;
            set;
        }

        public string phone
        {
            get;
            set;
        }

        public string sip_realm
        {
            get;
            set;
        }

        public string sip_authid
        {
            get;
            set;
        }

        public string username
        {
            get;
            set;
        }

        /// <summary>
        /// Up to three proxies are described by matching host, transport and port properties with
        /// the suffixes 0 to 2. Each port is kept as a string rather than a number.
        /// </summary>
        public string sip_proxies_host0
        {
            get;
            set;
        }

        public string sip_proxies_transport0
        {
            get;
            set;
        }
        public string sip_proxies_port0
        {
            get;
            set;
        }
        public string sip_proxies_host1
        {
            get;
            set;
        }

        public string sip_proxies_transport1
        {
            get;
            set;
        }
        public string sip_proxies_port1
        {
            get;
            set;
        }
        public string sip_proxies_host2
        {
            get;
            set;
        }

        public string sip_proxies_transport2
        {
            get;
            set;
        }
        public string sip_proxies_port2
        {
            get;
            set;
        }
        /// <summary>
        /// This is the only non-string property, and it defaults to 0 when never set.
        /// </summary>
        public int is_use_custom_sip
        {
            get;
            set;
        }
    }
}
