/*
 * Holders for one user's microphone and speaker volumes, and for ldap login credentials and login
 * status.
 */
namespace EvsaNia.User
{
    class VolumeInfo{
        public string userId { get; set; }
        public int mic_volume { get; set; }
        public int speaker_volume { get; set; }
    }

    class LdapDevUserInfo
    {
        public string ldap_userId { get; set; }
        public string ldap_password { get; set; }
        public int loginStatus { get; set; }
    }
}
